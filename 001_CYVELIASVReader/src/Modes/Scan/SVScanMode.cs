using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Utils.Actions;

namespace CYVELIA.SVReader.Modes.Scan
{
    /// <summary>
    /// The scan run of a start-scan action; it comes with the scan job engine (issue 11).
    /// </summary>
    public class SVScanMode : ModeNotAvailable
    {
        public SVScanMode(Controller.SVReader reader, ActionUserStartScanBase startAction, DataLayer2 dataLayer)
            : base("Scanning", false)
        {
        }
    }
}
