namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
    /// <summary>
    /// The rack teach-in run; it comes with issue 15.
    /// </summary>
    public class SVRackTeachInMode : ModeNotAvailable
    {
        public SVRackTeachInMode() : base("The rack teach-in", false)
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
