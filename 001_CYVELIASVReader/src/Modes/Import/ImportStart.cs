namespace CYVELIA.SVReader.Modes.Import
{
    /// <summary>
    /// The GAL file import run; it comes with issue 16.
    /// </summary>
    public class ImportStart : ModeNotAvailable
    {
        public ImportStart() : base("The GAL file import", false)
        {
        }

        public void Init()
        {
        }
    }
}
