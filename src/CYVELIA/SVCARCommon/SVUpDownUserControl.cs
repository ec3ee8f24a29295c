/*
 * Builds the drop-down of a property editor around one NumericUpDown, set up from the value,
 * limits and step it is given. Enter closes the drop-down through the editor service the owner
 * stores in _wfes.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace CYVELIA.SVCARCommon
{
    /// <summary>
    /// The drop-down of SVUpDownEditor: an up-down box within the range of the property's
    /// SVUpDownUserControlAttribute. Enter closes the drop-down.
    /// </summary>
    public class SVUpDownUserControl : UserControl
    {
        private readonly NumericUpDown _upDown;

        internal IWindowsFormsEditorService _wfes;

        public SVUpDownUserControl(decimal value, decimal min, decimal max, decimal increment)
        {
            // DecimalPlaces takes the scale byte of the increment (bits 16-23 of decimal's flags
            // word), so an increment of 0.05m gives two places. Value is clamped into [min, max]
            // before it is assigned.
            _upDown = new NumericUpDown
            {
                Dock = DockStyle.Fill,
                Minimum = min,
                Maximum = max,
                Increment = increment,
                DecimalPlaces = BitConverter.GetBytes(decimal.GetBits(increment)[3])[2],
                Value = Math.Max(min, Math.Min(max, value))
            };
            _upDown.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter && _wfes != null)
                    _wfes.CloseDropDown();
            };
            Controls.Add(_upDown);
            Height = _upDown.PreferredHeight;
        }

        public decimal Value
        {
            get { return _upDown.Value; }
        }
    }
}
