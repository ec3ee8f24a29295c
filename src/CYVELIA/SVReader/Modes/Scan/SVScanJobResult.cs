/*
 * Collects a scan job's header and the experiment results, and writes or reads them as XML.
 * ExchangeResult keeps at most one result per ExperimentID. ToXml puts the header on the root
 * element and lets each result append its own element. ReadHeaderFromXML and
 * ReadExperimentsFromXML each load the file separately, one for the root's attributes and one for
 * the AssayResult children, so either can be used without the other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Modes.Scan
{
    /// <summary>
    /// The result of a scan job: its id, rack and times and the result of each experiment (well).
    /// Stored as &lt;job&gt;.xml in the job's result folder: root ScanJobResult with one
    /// AssayResult per experiment (the layout ScanJob.xsl reads).
    /// </summary>
    public class SVScanJobResult : ScanJobResult, IModeResult
    {
        /// <summary>
        /// The result list starts empty, and FinishTime is not set here.
        /// </summary>
        public SVScanJobResult(string jobId, string rackName, DateTime startTime)
        {
            ScanJobID = jobId;
            RackName = rackName;
            StartTime = startTime;
            ExperimentResults = new List<ExperimentResult>();
        }

        public string RackName { get; private set; }

        public List<ExperimentResult> ExperimentResults { get; private set; }

        /// <summary>
        /// Replaces the result of the same experiment (re-analysis).
        /// </summary>
        public void ExchangeResult(SVExperimentResult result)
        {
            // The lookup is by ExperimentID. A re-analysed well replaces its entry at the same
            // position, keeping the order; an unknown ID is appended at the end.
            int index = ExperimentResults.FindIndex(r => r.ExperimentID == result.ExperimentID);
            if (index < 0)
            {
                ExperimentResults.Add(result);
            }
            else
            {
                ExperimentResults[index] = result;
            }
        }

        public override string ToXml()
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("ScanJobResult");
            root.SetAttribute("ID", ScanJobID);
            root.SetAttribute("Rack", RackName);
            // The round-trip format "o" keeps the DateTimeKind, which ReadHeaderFromXML restores
            // by parsing with RoundtripKind.
            root.SetAttribute("StartTime", StartTime.ToString("o", CultureInfo.InvariantCulture));
            root.SetAttribute("FinishTime", FinishTime.ToString("o", CultureInfo.InvariantCulture));
            doc.AppendChild(root);
            foreach (ExperimentResult result in ExperimentResults)
            {
                // Each result receives the document and the root so it can add its own element
                // under it.
                result.ToXml(doc, root);
            }
            using (var writer = new StringWriter())
            {
                doc.Save(writer);
                // A StringWriter reports UTF-16, so the saved declaration says utf-16; the replace
                // makes it name utf-8 as the declaration created above does.
                return writer.ToString().Replace("utf-16", "utf-8");
            }
        }

        public void ReadHeaderFromXML(string fileName)
        {
            // A missing attribute gives an empty string. TryParse then fails, and the time keeps
            // its earlier value.
            XmlElement root = Load(fileName).DocumentElement;
            ScanJobID = root.GetAttribute("ID");
            RackName = root.GetAttribute("Rack");
            DateTime time;
            if (DateTime.TryParse(root.GetAttribute("StartTime"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time))
                StartTime = time;
            if (DateTime.TryParse(root.GetAttribute("FinishTime"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time))
                FinishTime = time;
        }

        /// <summary>
        /// The experiments' results; a file that is a single experiment's result gives none.
        /// </summary>
        public void ReadExperimentsFromXML(string fileName)
        {
            XmlDocument doc = Load(fileName);
            // The list is cleared before the root check, so a file with another root leaves it
            // empty.
            ExperimentResults.Clear();
            if (doc.DocumentElement.Name != "ScanJobResult")
            {
                return;
            }
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("AssayResult"))
            {
                // The blank IDs are replaced by ReadFromXml from the node.
                var result = new SVExperimentResult("", "");
                result.ReadFromXml(doc, node);
                ExperimentResults.Add(result);
            }
        }

        private static XmlDocument Load(string fileName)
        {
            // With a null XmlResolver, external DTDs and entities are not fetched while the file
            // loads.
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(fileName);
            return doc;
        }
    }
}
