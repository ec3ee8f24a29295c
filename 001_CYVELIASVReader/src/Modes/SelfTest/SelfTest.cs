namespace CYVELIA.SVReader.Modes.SelfTest
{
    /// <summary>
    /// The self-test run; it comes with issue 16 (its start button is disabled while no self-test
    /// config is loaded).
    /// </summary>
    public class SelfTest : ModeNotAvailable
    {
        public SelfTest() : base("The self-test", true)
        {
        }

        public void Init(string jobId, string destFolder)
        {
        }

        public void DeInit()
        {
        }
    }
}
