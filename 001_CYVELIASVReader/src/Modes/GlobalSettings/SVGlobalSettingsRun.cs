namespace CYVELIA.SVReader.Modes.GlobalSettings
{
    /// <summary>
    /// The global settings run; it comes with issue 16.
    /// </summary>
    public class SVGlobalSettingsRun : ModeNotAvailable
    {
        public SVGlobalSettingsRun() : base("The global settings", false)
        {
        }
    }
}
