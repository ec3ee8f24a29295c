/*
 * Abstract base for a whole experiment result. It fixes ID and name at construction and leaves XML
 * output, file saving and the success test to derived classes.
 */
using System;
using System.Xml;
using CYVELIA.SVReader;
namespace CYVELIA.SVReader
{
    public abstract class ExperimentResult
    {
        protected string m_ExperimentID;
        protected string m_ExperimentName;
        protected ExperimentResult(string experimentID, string experimentName)
        {
            m_ExperimentID = experimentID;
            m_ExperimentName = experimentName;
        }
        public abstract void ToXml(XmlDocument xmlDoc, XmlNode xmlNode);
        public abstract String ToXml();
        public abstract void SaveToXmlFile(string jobId, string filePath);
        public abstract bool Succeeded();
        
        
        public string ExperimentID => m_ExperimentID;

        public string ExperimentName {
            get => m_ExperimentName;
            set => m_ExperimentName = value;
        }
    }
}
