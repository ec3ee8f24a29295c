/*
 * Carries an array of plate holder mounts next to the scan request data kept by
 * ActionUserStartScanBase. Its constructors mirror the base ones.
 */
namespace CYVELIA.SVReader.Utils.Actions
{
    internal class ActionUserStartScanMultiScans : ActionUserStartScanBase
    {
        private readonly int[] m_plateholderMounts;
        public ActionUserStartScanMultiScans(string jobID, string scanJobName, string destFolder)
            : base(jobID, scanJobName, destFolder)
        {
            // A request without scan positions gets a one-element array holding mount 1.
            m_plateholderMounts = new[] { 1 };
        }

        public ActionUserStartScanMultiScans(string jobID, string scanJobName, string[] aScanPositions, int[] aPlateHolderMounts, string destFolder, bool bRepeatScan)
            : base(jobID, scanJobName, aScanPositions, destFolder, bRepeatScan)
        {
            // The caller's array is stored by reference, not copied. Later changes to its elements
            // show through PlateHolderMounts, and a null argument is kept as null.
            m_plateholderMounts = aPlateHolderMounts;
        }

        public ActionUserStartScanMultiScans(string jobID, string rack, string[] aScanPositions, int[] aPlateHolderMounts, System.Collections.Generic.Dictionary<string, string> aExperiments, string destFolder, bool bRepeatScan)
            : base(jobID, rack, aScanPositions, aExperiments, destFolder, bRepeatScan)
        {
            m_plateholderMounts = aPlateHolderMounts;
        }

        public int[] PlateHolderMounts
        {
            get
            {
                return m_plateholderMounts;
            }
        }
    }
}
