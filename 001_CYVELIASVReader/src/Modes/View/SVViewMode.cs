using CYVELIA.SVReader.DataLayer;

namespace CYVELIA.SVReader.Modes.View
{
    /// <summary>
    /// The view of one scan job's results; it comes with issue 13.
    /// </summary>
    public class SVViewMode : ModeNotAvailable
    {
        public SVViewMode() : base("The view mode", false)
        {
        }

        public void Init(string scanJobId, ViewModeEnvironment environment)
        {
        }

        public void DeInit()
        {
        }
    }
}
