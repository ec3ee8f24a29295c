using System;
using System.Drawing;
using System.Windows.Forms;

namespace CYVELIA.SVReader.Modes.Scan
{
    /// <summary>
    /// The scan run's page: the scan information (job, rack, progress, time, last well) beside
    /// the rack's areas with their scan state, and the Abort button.
    /// </summary>
    public class SVScanModeGUI : UserControl
    {
        public SVScanModeGUI()
        {
            ScanInfo = new UcScanInfo { Dock = DockStyle.Left };
            WellList = new UcWellList { Dock = DockStyle.Fill };
            AbortButton = new Button { Text = "Abort", Dock = DockStyle.Bottom, Height = 50, Font = new Font(Font.FontFamily, 12f) };
            var left = new Panel { Dock = DockStyle.Left, Width = ScanInfo.Width };
            ScanInfo.Dock = DockStyle.Fill;
            left.Controls.Add(ScanInfo);
            left.Controls.Add(AbortButton);
            Controls.Add(WellList);
            Controls.Add(left);
        }

        public UcScanInfo ScanInfo { get; private set; }
        public UcWellList WellList { get; private set; }
        public Button AbortButton { get; private set; }
    }
}
