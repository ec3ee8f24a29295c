/*
 * Carries the job ID and destination folder for a self test started by the user.
 */
namespace CYVELIA.SVReader.Utils.Actions
{
    internal class ActionUserStartSelfTest : ActionUser
    {
        private readonly string m_JobID;
        private readonly string m_DestFolder;

        public ActionUserStartSelfTest(string jobID, string destFolder)
        {
            m_JobID = jobID;
            // string.Copy makes a separate string instance and throws ArgumentNullException when
            // destFolder is null.
            m_DestFolder = string.Copy(destFolder);
        }

        public string JobID
        {
            get
            {
                return m_JobID;
            }
        }

        public string DestFolder
        {
            get
            {
                return m_DestFolder;
            }
        }
    }
}
