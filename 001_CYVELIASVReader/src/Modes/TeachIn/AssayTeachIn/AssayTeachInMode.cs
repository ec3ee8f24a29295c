namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn
{
    /// <summary>
    /// The assay teach-in run; it comes with issue 14.
    /// </summary>
    public class AssayTeachInMode : ModeNotAvailable
    {
        public AssayTeachInMode() : base("The assay teach-in", false)
        {
        }

        public void Init()
        {
        }

        public void DeInit()
        {
        }
    }
}
