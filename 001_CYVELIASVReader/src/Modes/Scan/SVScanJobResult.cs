using System;
using System.Xml;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Modes.Scan
{
    /// <summary>
    /// The result of a scan job: its id, rack and times (the experiments' results come with the scan
    /// job engine).
    /// </summary>
    public class SVScanJobResult : ScanJobResult, IModeResult
    {
        public SVScanJobResult(string jobId, string rackName, DateTime startTime)
        {
            ScanJobID = jobId;
            RackName = rackName;
            StartTime = startTime;
        }

        public string RackName { get; private set; }

        public override string ToXml()
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("ScanJobResult");
            root.SetAttribute("ID", ScanJobID);
            root.SetAttribute("Rack", RackName);
            root.SetAttribute("StartTime", StartTime.ToString("o"));
            root.SetAttribute("FinishTime", FinishTime.ToString("o"));
            doc.AppendChild(root);
            return doc.OuterXml;
        }
    }
}
