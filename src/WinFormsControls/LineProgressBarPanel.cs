/*
 * A user control that shows a vertical marker line over a progress bar, using a one-pixel-wide
 * label that spans the full height. Setting LineValue maps the value linearly from the bar's
 * Minimum–Maximum range onto the control width and moves the label there.
 */
namespace WinFormsControls {
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// ParentControlDesigner lets child controls be dropped onto this control in the designer.
    /// </summary>
    [Designer(
            "System.Windows.Forms.Design.ParentControlDesigner, System.Design",
            typeof(System.ComponentModel.Design.IDesigner))]
    public class LineProgressBarPanel
            : UserControl {

        #region Constants

        private const int ProgressBarLeft = 1;

        #endregion
        #region Attributes

        private int _lineValue;

        private ProgressBar _progressBar;
        private Label _lineLabel;
        private readonly IContainer components;

        #endregion
        #region Properties

        [Description("This determines the line color.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Category("Appearance")]
        public Color LineColor {
            get {
                return this._lineLabel.BackColor;
            }
            set {
                this._lineLabel.BackColor = value;
            }
        }
        [Description("This determines the line position.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Category("Appearance")]
        public int LineValue {
            get {
                return _lineValue;
            }
            set {
                this._lineValue = value;
                // Adding 0.5 before the int cast rounds non-negative positions to the nearest
                // pixel, e.g. range 0–100, width 565, value 50: 28250/100 = 282.5, +0.5 gives 283,
                // minus 1 is 282.
                this._lineLabel.Left = (int)((double)((this.LineValue - this.ProgressBar.Minimum) * this.Width) / (this.ProgressBar.Maximum - this.ProgressBar.Minimum) + 0.5) -
                                       LineProgressBarPanel.ProgressBarLeft;
            }
        }
        public ProgressBar ProgressBar {
            get {
                return _progressBar;
            }
        }

        #endregion
        #region (De)initalization

        public LineProgressBarPanel() {
            this.InitializeComponent();
        }
        protected override void Dispose( bool disposing) {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The label is added before the bar so it is drawn in front, and the 20-pixel top and
        /// bottom padding lets the line extend beyond the filled bar.
        /// </summary>
        private void InitializeComponent() {
        #region Constants

        const int height = 96;

        #endregion

            this._progressBar = new ProgressBar();
            this._lineLabel = new Label();
            this.SuspendLayout();
            this._progressBar.Dock = DockStyle.Fill;
            this._progressBar.Location = new Point(0, 20);
            this._progressBar.Name = "_progressBar";

            this._progressBar.Size = new Size(565, height - 2 * 20);
            this._progressBar.TabIndex = 0;
            this._progressBar.Value = 50;
            this._lineLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Top;

            this._lineLabel.BackColor = Color.Maroon;
            this._lineLabel.Location = new Point(25, 0);
            this._lineLabel.Name = "_lineLabel";

            this._lineLabel.Size = new Size(1, height);
            this._lineLabel.TabIndex = 1;

            this.BackColor = SystemColors.ButtonHighlight;
            this.Controls.Add(this._lineLabel);
            this.Controls.Add(this._progressBar);
            this.Name = "LineProgressBarPanel";
            this.Padding = new Padding(0, 20, 0, 20);
            this.Size = new Size(565, height);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
