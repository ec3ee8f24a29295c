using System.Collections.Generic;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader.Utils.Actions
{
    /// <summary>
    /// An action the user started (through the GUI or the remote control).
    /// </summary>
    public class ActionUser : SVAction
    {
    }

    public class ActionUserOpenTray : ActionUser
    {
    }

    public class ActionUserCloseTray : ActionUser
    {
    }

    public class ActionUserAbortScan : ActionUser
    {
    }

    public class ActionUserAbortView : ActionUser
    {
    }

    public class ActionUserAbortTeachIn : ActionUser
    {
    }

    /// <summary>
    /// Starts a scan job: by the name of a stored scan job, optionally with chosen positions, or by
    /// rack, positions and the assay of each position.
    /// </summary>
    public class ActionUserStartScanBase : ActionUser
    {
        public ActionUserStartScanBase(string jobID, string scanJobName, string destFolder)
        {
            JobID = jobID;
            ScanJobName = scanJobName;
            DestFolder = destFolder;
        }

        public ActionUserStartScanBase(string jobID, string scanJobName, string[] aScanPositions, string destFolder, bool bRepeatScan)
            : this(jobID, scanJobName, destFolder)
        {
            ScanPositions = aScanPositions;
            RepeatScanJob = bRepeatScan;
        }

        public ActionUserStartScanBase(string jobID, string rack, string[] aScanPositions, Dictionary<string, string> aExperiments, string destFolder, bool bRepeatScan)
            : this(jobID, null, aScanPositions, destFolder, bRepeatScan)
        {
            Rack = rack;
            Experiments = aExperiments;
        }

        public string JobID { get; private set; }
        public string ScanJobName { get; private set; }
        public string Rack { get; private set; }
        public string[] ScanPositions { get; private set; }
        public Dictionary<string, string> Experiments { get; private set; }
        public string DestFolder { get; private set; }
        public bool RepeatScanJob { get; private set; }
    }
}
