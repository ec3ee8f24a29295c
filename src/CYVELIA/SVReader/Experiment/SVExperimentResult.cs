/*
 * Holds the result of one assay run and turns it to and from XML. SVExperimentResult keeps a
 * reference pattern result, an array-to-pattern relation and a list of per-channel results. ToXml
 * writes these as children of an AssayResult element, with each channel in an element named
 * ChannelConfig plus its channel ID, and ReadFromXml reads the children back by name. The save
 * methods build file names from the job ID and the experiment ID. ReferencePatternResult and
 * SVExperimentResultItem are small holders for pattern-fit values and for a feature list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader.Experiment
{
    public class ReferencePatternResult
    {
        public enum eStatus
        {
            Valid = 0,
            Invalid
        }

        private eStatus m_status;
        private double m_rotation;
        private double m_scaling;
        private SVVec2D m_positionTopLeft;
        private SVVec2D m_positionTopLeftDisplacement;
        private long m_millisecondsNeeded;

        public ReferencePatternResult()
        {
            // A new result starts as invalid, with no rotation and a scale of 1, so an unfitted
            // pattern reads as an identity fit.
            Status = eStatus.Invalid;
            Rotation = 0;
            Scaling = 1;
        }

        public eStatus Status
        {
            get { return m_status; }
            set { m_status = value; }
        }

        public double Rotation
        {
            get { return m_rotation; }
            set { m_rotation = value; }
        }

        public double Scaling
        {
            get { return m_scaling; }
            set { m_scaling = value; }
        }

        public SVVec2D PositionTopLeft
        {
            get { return m_positionTopLeft; }
            set { m_positionTopLeft = value; }
        }

        public SVVec2D PositionTopLeftDisplacement
        {
            get { return m_positionTopLeftDisplacement; }
            set { m_positionTopLeftDisplacement = value; }
        }

        public long MillisecondsNeeded
        {
            get { return m_millisecondsNeeded; }
            set { m_millisecondsNeeded = value; }
        }

        public XmlElement ToXml(XmlDocument xmlDoc)
        {
            var xmlNode = xmlDoc.CreateElement("ReferencePatternResult");

            XMLHelper.AddAttributeToNode(xmlDoc, xmlNode, "Status", Status);
            XMLHelper.AddAttributeToNode(xmlDoc, xmlNode, "Rotation", Rotation);
            XMLHelper.AddAttributeToNode(xmlDoc, xmlNode, "Scaling", Scaling);
            // Only status, rotation, scaling and the top-left position are written; the
            // displacement and MillisecondsNeeded are not part of the XML, so ReadFromXml leaves
            // them unset.
            XMLHelper.AddAttributeToNode(xmlDoc, xmlNode, "PositionTopLeft.X", PositionTopLeft.X);
            XMLHelper.AddAttributeToNode(xmlDoc, xmlNode, "PositionTopLeft.Y", PositionTopLeft.Y);

            return xmlNode;
        }

        public void ReadFromXml(XmlDocument xmlDoc, XmlNode xmlNode)
        {
            // xmlNode is the parent element, not ReferencePatternResult itself;
            // SVExperimentResult.ReadFromXml passes the AssayResult node.
            XmlNode refPattern = xmlNode.SelectSingleNode("ReferencePatternResult");

            XMLHelper.GetAttributeFromNode(refPattern, "Status", out m_status);
            XMLHelper.GetAttributeFromNode(refPattern, "Scaling", out m_scaling);
            XMLHelper.GetAttributeFromNode(refPattern, "Rotation", out m_rotation);

            double x;
            XMLHelper.GetAttributeFromNode(refPattern, "PositionTopLeft.X", out x);
            double y;
            XMLHelper.GetAttributeFromNode(refPattern, "PositionTopLeft.Y", out y);
            // The two coordinates are read separately and joined into a new vector, matching the
            // two attributes that ToXml writes.
            m_positionTopLeft = new SVVec2D(x, y);
        }
    }

    public class SVExperimentResultItem
    {
        public SVExperimentResultItem(string id)
        {
            ID = id;
            // The 10 is only an initial capacity; the list grows as features are added.
            m_features = new System.Collections.ArrayList(10);
        }

        public string ID { get; set; }

        private readonly System.Collections.ArrayList m_features;

        public System.Collections.ArrayList Features
        {
            get { return m_features; }
        }
    }

    public class SVExperimentResult : ExperimentResult
    {
        private ReferencePatternResult m_referencePatternResult;
        private MicroArrayRefPattern2.Array2RefPattern m_array2RefPat;
        private readonly List<SVExperimentChannelResult> m_expChannelResults;

        public SVExperimentResult(string experimentID, string experimentName)
            : base(experimentID, experimentName)
        {
            m_referencePatternResult = new ReferencePatternResult();
            m_expChannelResults = new List<SVExperimentChannelResult>();
            m_array2RefPat = new MicroArrayRefPattern2.Array2RefPattern();
        }

        public ReferencePatternResult ReferencePatternResult
        {
            get { return m_referencePatternResult; }
            set { m_referencePatternResult = value; }
        }

        public MicroArrayRefPattern2.Array2RefPattern Array2RefPattern
        {
            get { return m_array2RefPat; }
            set { m_array2RefPat = value; }
        }

        public void Add(SVExperimentChannelResult chanResult)
        {
            m_expChannelResults.Add(chanResult);
        }

        public bool IsEmpty()
        {
            return m_expChannelResults.Count == 0;
        }

        public int Count()
        {
            return m_expChannelResults.Count;
        }

        public SVExperimentChannelResult this[int Index]
        {
            get { return m_expChannelResults[Index]; }
            set { m_expChannelResults[Index] = value; }
        }

        public void SaveToCSVFile(string jobId, string filePath)
        {
            foreach (SVExperimentChannelResult chanResult in m_expChannelResults)
            {
                // Each channel writes its own file. The name prefix is the job ID, an underscore
                // and the experiment ID, so job "J1" and experiment "E2" give "J1_E2".
                chanResult.SaveToCSVFile(filePath, jobId + "_" + ExperimentID);
            }
        }

        /// <summary>
        ///  Saves the experiment analysis results into an xml file (overridden)
        /// </summary>
        /// <param name="jobId">the ID of the job</param>
        /// <param name="filePath">the folder of the result xml file</param>
        public override void SaveToXmlFile(string jobId, string filePath)
        {
            // For example, job "J1" and experiment "E2" give J1_E2.xml in filePath.
            string fileName = Path.Combine(filePath, (jobId + "_" + ExperimentID + ".xml"));

            // The XML is built before the old file is deleted, so a failing conversion keeps it;
            // deleting first makes the new results fully replace an existing file.
            string xml = ToXml();
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            using (var file = new StreamWriter(fileName))
            {
                file.Write(xml);
            }
        }

        /// <summary>
        /// Adds the experiment result to the given Xml node
        /// </summary>
        /// <param name="xmlDoc">The Xml document that should used to create the new node</param>
        /// <param name="xmlNode">the Xml node that receives the result</param>
        public override void ToXml(XmlDocument xmlDoc, XmlNode xmlNode)
        {
            // When the caller passes the AssayResult node itself, as ToXml() does, the attributes
            // and children go straight into it. Otherwise a new AssayResult element is made and
            // appended to xmlNode at the end.
            var resultDocument = xmlNode.Name == "AssayResult" ? xmlNode : xmlDoc.CreateElement("AssayResult");

            XMLHelper.AddAttributeToNode(xmlDoc, resultDocument, "ID", ExperimentID);
            XMLHelper.AddAttributeToNode(xmlDoc, resultDocument, "Type", ExperimentName);

            // add reference pattern as subnode
            XmlElement xmlRefPat = m_referencePatternResult.ToXml(xmlDoc);
            resultDocument.AppendChild(xmlRefPat);

            // add microarray data as subnode
            XmlElement xmlArray2RefPat = m_array2RefPat.ToXml(xmlDoc);
            resultDocument.AppendChild(xmlArray2RefPat);

            // the data
            XmlElement node;
            foreach (SVExperimentChannelResult anExperimentChannelResult in m_expChannelResults)
            {
                // The element name carries the channel ID, so ChannelID 2 gives ChannelConfig2;
                // ReadFromXml takes the digits back out of this name.
                node = xmlDoc.CreateElement("ChannelConfig" + anExperimentChannelResult.ChannelID);
                // add channel result as subnode
                anExperimentChannelResult.ToXml(xmlDoc, node);
                resultDocument.AppendChild(node);
            }

            // The element is appended only when a new one was made, which keeps the node from
            // being appended to itself.
            if (xmlNode != resultDocument)
                xmlNode.AppendChild(resultDocument);
        }

        public override string ToXml()
        {
            // Realize through CreateElment and NOT
            // by importing  results from a format. Otherwise 
            // we get a deep copy of the 2nd document! 
            var xmlDoc = new XmlDocument();
            // The root is created first so that the overload above finds an AssayResult node and
            // fills it directly.
            xmlDoc.LoadXml("<AssayResult></AssayResult>");

            ToXml(xmlDoc, xmlDoc.SelectSingleNode("AssayResult"));

            string xmlString;
            using (var stringWriter = new StringWriter())
            {
                xmlDoc.Save(stringWriter);

                // A StringWriter holds UTF-16 text, so the XML declaration says utf-16. The
                // replace makes it say utf-8, which is the default encoding of the StreamWriter
                // used by SaveToXmlFile.
                xmlString = stringWriter.ToString().Replace("utf-16", "utf-8");
            }

            xmlDoc.RemoveAll();

            return xmlString;
        }

        /// <summary>
        ///  Evaluates experiment analysis results from an xml node 
        /// </summary>
        /// <param name="xmlNode">the xml node contianing the data</param>
        public void ReadFromXml(XmlDocument xmlDoc, XmlNode xmlNode)
        {
            // Accepts either the AssayResult element itself or its parent.
            XmlNode node = xmlNode.Name == "AssayResult" ? xmlNode : xmlNode.SelectSingleNode("AssayResult");

            // Old channel results are dropped first, so reading twice does not duplicate them; the
            // reference pattern and array relation objects are reused and overwritten instead.
            m_expChannelResults.Clear();

            XMLHelper.GetAttributeFromNode(node, "ID", out m_ExperimentID);
            XMLHelper.GetAttributeFromNode(node, "Type", out m_ExperimentName);

            // Read always the channel config. Than we know which features and how many feature values
            foreach (XmlNode item in node)
            {
                if (item.Name.StartsWith("ChannelConfig"))
                {
                    // Splitting on every non-digit and joining the pieces keeps only the digits,
                    // so ChannelConfig12 gives "12", which is used as the channel ID.
                    string nodeName = string.Join(null, System.Text.RegularExpressions.Regex.Split(item.Name, "[^\\d]"));
                    var chnRes = new SVExperimentChannelResult(m_ExperimentID, m_ExperimentName, nodeName);
                    chnRes.ReadFromXml(xmlDoc, item);

                    m_expChannelResults.Add(chnRes);
                }
                else if (item.Name == "ReferencePatternResult")
                {
                    // The parent node is passed, not item, because these ReadFromXml methods look
                    // up their own element by name under the parent.
                    m_referencePatternResult.ReadFromXml(xmlDoc, node);
                }
                else if (item.Name == "RelationArrayToRefPattern")
                {
                    m_array2RefPat.ReadFromXml(xmlDoc, node);
                }
            }
        }


        public override bool Succeeded()
        {
            // All returns true for an empty list, so a result with no channels counts as
            // succeeded; otherwise every channel must have ErrorID 0.
            return m_expChannelResults.All(chanRes => chanRes.ErrorID == 0);
        }
    }
}
