/*
 * Builds four fixed buttons in one column at x 120. Each click raises Finished with a
 * StartPageResult naming that button's run and the FINISHED next step, which StartPageTeachIn
 * passes on as its own OnFinished.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.SVReader.Controller;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.UserControls
{
    /// <summary>
    /// The teach-in choices as buttons; each finishes the page with the run it selects (Back: the
    /// start page).
    /// </summary>
    public class StartPageTeachInGUI : UserControl
    {
        public event EventHandler<ModeFinishedEventArgs> Finished;

        public StartPageTeachInGUI()
        {
            AddButton("Assay teach-in", 40, eRuns.ASSAY_TEACHIN_MODE);
            AddButton("Rack teach-in", 130, eRuns.RACK_TEACHIN_MODE);
            AddButton("GAL file import", 220, eRuns.IMPORT_GAL_FILE);
            // The buttons are 60 high, so the first three span 40–100, 130–190 and 220–280 with 30
            // px gaps; Back at 340 leaves a 60 px gap after them.
            AddButton("Back", 340, eRuns.START_PAGE);
        }

        private void AddButton(string text, int top, eRuns run)
        {
            // Name is m_btn plus the enum name, e.g. m_btnSTART_PAGE for Back.
            var button = new Button
            {
                Text = text,
                Location = new Point(120, top),
                Size = new Size(300, 60),
                Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold),
                ForeColor = Color.MidnightBlue,
                Name = "m_btn" + run
            };
            // The lambda captures the run parameter, so each button finishes with its own run.
            button.Click += (sender, e) =>
            {
                var handler = Finished;
                if (handler != null) handler(this, new ModeFinishedEventArgs(new StartPageResult(run), eModeNextStep.FINISHED));
            };
            Controls.Add(button);
        }
    }
}
