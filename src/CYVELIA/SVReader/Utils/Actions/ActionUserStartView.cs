/*
 * Carries the scan job file path for a user request to start a view.
 */
namespace CYVELIA.SVReader.Utils.Actions
{
    internal class ActionUserStartView : ActionUser
    {
        private readonly string m_ScanJobFile;
        public ActionUserStartView(string ScanJobFile)
        {
            m_ScanJobFile = ScanJobFile;
        }

        public string ScanJobFile
        {
            get
            {
                return m_ScanJobFile;
            }
        }
    }
}
