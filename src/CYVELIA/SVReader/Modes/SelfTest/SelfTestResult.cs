/*
 * Holds one self-test's outcome and writes it as a small XML document: a SelfTestResult root with
 * the job id and time, and one Acquisition element with channel, intensity, exposure and image
 * file name.
 */
using System;
using System.Globalization;
using System.Xml;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Modes.SelfTest
{
    /// <summary>
    /// The outcome of one self-test: its id, when it ran, what was acquired and the image file it
    /// stored; saved as &lt;jobId&gt;.xml beside the image.
    /// </summary>
    public class SelfTestResult : IModeResult
    {
        public SelfTestResult(string jobId, DateTime processTime)
        {
            JobID = jobId;
            ProcessTime = processTime;
        }

        public string JobID { get; private set; }
        public DateTime ProcessTime { get; private set; }
        public string Channel { get; set; }
        public double Intensity { get; set; }
        public double ExposureMs { get; set; }
        public string ImageFileName { get; set; }

        public string ToXml()
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("SelfTestResult");
            doc.AppendChild(root);
            root.SetAttribute("JobID", JobID);
            // The round-trip format in the invariant culture keeps the full time, including
            // fractions of a second and the kind.
            root.SetAttribute("ProcessTime", ProcessTime.ToString("o", CultureInfo.InvariantCulture));
            XmlElement acquisition = doc.CreateElement("Acquisition");
            acquisition.SetAttribute("Channel", Channel);
            // The invariant culture keeps the decimal point, so 12.5 is written as "12.5" in every
            // locale.
            acquisition.SetAttribute("Intensity", Intensity.ToString(CultureInfo.InvariantCulture));
            acquisition.SetAttribute("ExposureMs", ExposureMs.ToString(CultureInfo.InvariantCulture));
            acquisition.SetAttribute("Image", ImageFileName);
            root.AppendChild(acquisition);
            return doc.OuterXml;
        }

        public void SaveToXmlFile(string path)
        {
            var doc = new XmlDocument();
            // The string is parsed back into a document only to write it to the file.
            doc.LoadXml(ToXml());
            doc.Save(path);
        }
    }
}
