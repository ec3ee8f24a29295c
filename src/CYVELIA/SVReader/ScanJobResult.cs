/*
 * Abstract base for scan job results that holds the job ID and the start and finish times.
 * Subclasses supply the XML text through ToXml, and SaveToXmlFile writes that text to disk.
 */
using System.IO;
using CYVELIA.SVLib;
using System;

namespace CYVELIA.SVReader
{
    ///<summary>
    /// Base class for both complete scan job result and partial scan job result
    ///</summary>
    public abstract class ScanJobResult
    {
        protected string m_ScanJobID;
        protected DateTime m_StartTime;
        protected DateTime m_FinishTime;

        /// <summary>
        /// This is the serialised form that SaveToXmlFile writes; each subclass defines its
        /// content.
        /// </summary>
        public abstract string ToXml();

        public string ScanJobID
        {
            get { return m_ScanJobID; }
            set { m_ScanJobID = value; }
        }

        public DateTime StartTime
        {
            get { return m_StartTime; }
            set { m_StartTime = value; }
        }

        public DateTime FinishTime
        {
            get
            {
                return m_FinishTime;
            }
            set
            {
                m_FinishTime = value;
            }
        }

        /// <summary>
        /// Save xml file to disk
        /// </summary>
        /// <param name="fileName"></param>
        public virtual void SaveToXmlFile(string fileName)
        {
            // ToXml runs before the file is touched, so if it throws, an existing file is left as
            // it was.
            string xml = ToXml();
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            // StreamWriter writes UTF-8 without a byte-order mark by default, and the using block
            // closes it even if Write throws.
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                writer.Write(xml);
            }
        }
    }
}
