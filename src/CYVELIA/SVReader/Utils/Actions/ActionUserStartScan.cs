/*
 * Carries one plate holder mount number next to the scan request data kept by
 * ActionUserStartScanBase. The three constructors mirror the base ones and add only the mount.
 */
namespace CYVELIA.SVReader.Utils.Actions
{
    internal class ActionUserStartScan : ActionUserStartScanBase
    {
        private readonly int m_plateholderMount;
        #region Konstruktor

        public ActionUserStartScan(string jobID, string scanJobName, string destFolder) : base(jobID, scanJobName, destFolder)
        {
            // This constructor takes no scan positions and no mount argument, so it sets the mount
            // to 1.
            m_plateholderMount = 1;
        }

        public ActionUserStartScan(string jobID, string scanJobName, string[] aScanPositions, int plateHolderMount, string destFolder, bool bRepeatScan) : base(jobID, scanJobName, aScanPositions, destFolder, bRepeatScan)
        {
            m_plateholderMount = plateHolderMount;
        }

        public ActionUserStartScan(string jobID, string rack, string[] aScanPositions, int plateHolderMount, System.Collections.Generic.Dictionary<string, string> aExperiments, string destFolder, bool bRepeatScan) : base(jobID, rack, aScanPositions, aExperiments, destFolder, bRepeatScan)
        {
            m_plateholderMount = plateHolderMount;
        }
        #endregion

        /// <summary>
        /// Read-only: the mount is set once in a constructor and cannot change afterwards.
        /// </summary>
        public int PlateHolderMount
        {
            get
            {
                return m_plateholderMount;
            }
        }
    }
}
