/*
 * Builds the dialog's label, progress bar and Cancel button in code. The owner shows the window,
 * drives it through SetHint, ProgressValue and ButtonEnabled, and subscribes to CancelClicked to
 * learn that the user wants to stop.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WinFormsControls
{
    /// <summary>
    /// A small modeless progress window: a hint text, a progress bar (0..100 %) and a Cancel
    /// button that raises CancelClicked (the window stays open; its owner closes it).
    /// </summary>
    public class DlgProgressBar : Form
    {
        private readonly Label _lblHint;
        private readonly ProgressBar _progressBar;
        private readonly Button _btnCancel;

        public event EventHandler CancelClicked;

        public DlgProgressBar()
        {
            _lblHint = new Label { Location = new Point(12, 12), Size = new Size(336, 20), Name = "_lblHint" };
            _progressBar = new ProgressBar { Location = new Point(12, 38), Size = new Size(336, 23), Minimum = 0, Maximum = 100, Name = "_progressBar" };
            _btnCancel = new Button { Location = new Point(273, 72), Size = new Size(75, 25), Text = "Cancel", Name = "_btnCancel" };
            _btnCancel.Click += (s, e) =>
            {
                // The delegate is copied to a local first, so a subscriber removed between the
                // null check and the call cannot cause a NullReferenceException.
                var handler = CancelClicked;
                if (handler != null) handler(this, EventArgs.Empty);
            };
            ClientSize = new Size(360, 108);
            Controls.Add(_lblHint);
            Controls.Add(_progressBar);
            Controls.Add(_btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // Without the control box the title bar has no close button, so ending the window is
            // left to the owner.
            ControlBox = false;
            ShowInTaskbar = false;
            Text = "Progress";
            Name = "DlgProgressBar";
        }

        /// <summary>
        /// Progress in percent; values outside 0..100 are clamped.
        /// </summary>
        public double ProgressValue
        {
            get { return _progressBar.Value; }
            // ProgressBar.Value throws outside Minimum..Maximum, so the value is clamped first and
            // then truncated. For example, 250 gives 100, -3 gives 0 and 42.9 gives 42, which the
            // getter then reports.
            set { _progressBar.Value = (int)Math.Max(0, Math.Min(100, value)); }
        }

        public bool ButtonEnabled
        {
            get { return _btnCancel.Enabled; }
            set { _btnCancel.Enabled = value; }
        }

        public void SetHint(string hint)
        {
            _lblHint.Text = hint;
        }
    }
}
