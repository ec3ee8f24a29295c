using System.Windows.Forms;
using CYVELIA.SVReader.Controller;
using CYVELIA.SVReader.Modes;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.UserControls
{
    /// <summary>
    /// The teach-in selection page (assay, rack, GAL import); it comes with issues 14 to 16. Until
    /// then it tells the user and returns to the start page.
    /// </summary>
    public class StartPageTeachIn : ModeNotAvailable
    {
        public StartPageTeachIn() : base("The teach-in", false)
        {
        }

        public override void Start(ModeParams modeParams, Control gui)
        {
            if (Globals.Reader != null)
            {
                Globals.Reader.EventError(-1, "The teach-in is not available in this version.", null);
            }
            Finish(new StartPageResult(eRuns.START_PAGE), eModeNextStep.FINISHED);
        }
    }
}
