using System;
using System.Drawing;
using System.Windows.Forms;

namespace CYVELIA.SVReader.Utils
{
    /// <summary>
    /// A small progress window: a hint, a progress bar (0..100) and a Cancel button that raises
    /// CancelClicked.
    /// </summary>
    public class DlgProgressBar : Form
    {
        private readonly Label _hint = new Label { Dock = DockStyle.Top, Height = 30, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ProgressBar _progress = new ProgressBar { Dock = DockStyle.Top, Height = 24, Minimum = 0, Maximum = 100 };
        private readonly Button _cancel = new Button { Text = "Cancel", Anchor = AnchorStyles.Bottom | AnchorStyles.Right };

        public event EventHandler CancelClicked;

        public DlgProgressBar()
        {
            Size = new Size(400, 140);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            Padding = new Padding(10);
            _cancel.Location = new Point(300, 70);
            _cancel.Click += (s, e) =>
            {
                var h = CancelClicked;
                if (h != null) h(this, EventArgs.Empty);
            };
            Controls.Add(_cancel);
            Controls.Add(_progress);
            Controls.Add(_hint);
        }

        /// <summary>
        /// Percent; values out of 0..100 are limited to it.
        /// </summary>
        public double ProgressValue
        {
            get { return _progress.Value; }
            set { _progress.Value = (int)Math.Max(0, Math.Min(100, value)); }
        }

        public bool ButtonEnabled
        {
            get { return _cancel.Enabled; }
            set { _cancel.Enabled = value; }
        }

        public void SetHint(string hint)
        {
            _hint.Text = hint;
        }
    }
}
