/*
 * Base for a per-channel experiment result that holds identity, processing time and error details.
 * Its XML methods do nothing here: ToXml() returns an empty string, and derived classes override
 * them to write real output. The ID can only be set through the protected field.
 */
using System;
using System.Xml;
using CYVELIA.SVReader;

namespace CYVELIA.SVReader
{
    public class ExperimentChannelResult
    {
        protected string m_ExperimentID;
        protected string m_ExperimentName;
        protected DateTime m_ProcessTime;
        protected Exception m_Error;
        protected int m_ErrorID;
        protected string m_ErrorMessage;
        protected string m_storedImageFileName;
        public ExperimentChannelResult()
        {
            // Starts with the text "no error" until an error or message is set.
            m_ErrorMessage = "no error";
        }

        public virtual void ToXml(XmlDocument xmlDoc, XmlNode xmlNode)
        {}

        public virtual String ToXml()
        {
            return "";
        }

        public virtual void SaveToXmlFile(string fileName)
        {}

        
        public string ExperimentID => m_ExperimentID;
        public string ExperimentName
        {
            get => m_ExperimentName;
            set => m_ExperimentName = value;
        }

        public DateTime ProcessTime
        {
            get => m_ProcessTime;
            set => m_ProcessTime = value;
        }

        public Exception Error
        {
            get => m_Error;
            // Setting an exception also replaces ErrorMessage with that exception's Message, so
            // the two stay in step; ErrorMessage can still be set on its own afterwards.
            set
            {
                m_Error = value;
                ErrorMessage = m_Error.Message;
            }
        }

        public int ErrorID
        {
            get => m_ErrorID;
            set => m_ErrorID = value;
        }

        public string ErrorMessage
        {
            get => m_ErrorMessage;
            set => m_ErrorMessage = value;
        }

        public string StoredImageFileName
        {
            get => m_storedImageFileName;
            set => m_storedImageFileName = value;
        }

        
    }
}
