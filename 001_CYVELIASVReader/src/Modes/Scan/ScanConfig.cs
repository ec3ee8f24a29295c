namespace CYVELIA.SVReader.Modes.Scan
{
    /// <summary>
    /// The scan configuration run (ScanConfigGUI); its screens come with the scan (issue 11).
    /// </summary>
    public class ScanConfig : ModeNotAvailable
    {
        public ScanConfig() : base("The scan configuration", false)
        {
        }
    }
}
