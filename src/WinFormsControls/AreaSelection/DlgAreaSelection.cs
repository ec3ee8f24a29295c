using System;
using System.Drawing;
using System.Windows.Forms;

namespace WinFormsControls.AreaSelection
{
    /// <summary>
    /// A dialog around UcAreaSelection: shows the layout with the given areas selected; OK gives
    /// the selected areas (SelectedAreas), Cancel leaves them.
    /// </summary>
    public class DlgAreaSelection : Form
    {
        private readonly UcAreaSelection _areaSelection;
        private readonly string[] _initialAreas;

        public DlgAreaSelection(BaseLayoutConfig layoutConfig, string[] selectedAreas)
        {
            _initialAreas = selectedAreas ?? new string[0];
            Size = new Size(551, 404);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MinimizeBox = false;
            MaximizeBox = false;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;

            _areaSelection = new UcAreaSelection { Dock = DockStyle.Fill };
            _areaSelection.UpdateLayoutConfig(layoutConfig);
            Controls.Add(_areaSelection);
            Controls.Add(buttons);
        }

        public bool AllowInteraction
        {
            get { return _areaSelection.AllowInteraction; }
            set { _areaSelection.AllowInteraction = value; }
        }

        public bool SingleSelection
        {
            get { return _areaSelection.SingleSelection; }
            set { _areaSelection.SingleSelection = value; }
        }

        public bool IsHeaderVisibleY
        {
            get { return _areaSelection.IsHeaderVisibleY; }
            set { _areaSelection.IsHeaderVisibleY = value; }
        }

        public string[] SelectedAreas
        {
            get { return _areaSelection.GetSelectedAreas(); }
        }

        /// <summary>
        /// The given areas are selected once the selection mode is set.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            foreach (string id in _initialAreas)
            {
                _areaSelection.SelectArea(id);
            }
            base.OnLoad(e);
        }
    }
}
