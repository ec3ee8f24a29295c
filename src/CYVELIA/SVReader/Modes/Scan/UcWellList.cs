/*
 * Hosts a non-interactive, single-selection area grid in a group box and passes its layout config,
 * the areas to scan and each area's scan status straight through to it.
 */
using System.Windows.Forms;
using WinFormsControls.AreaSelection;

namespace CYVELIA.SVReader.Modes.Scan
{
    public partial class UcWellList : UserControl
    {
        public UcWellList()
        {
            // This creates _rackUserControl, which every forwarding method below uses.
            InitializeComponent();
        }

        public void UpdateLayoutConfig(BaseLayoutConfig config)
        {
            _rackUserControl.UpdateLayoutConfig(config);
        }

        public void SetAreasToScan(string[] areasToScan)
        {
            _rackUserControl.SetAreasToScan(areasToScan);
        }

        public void SetAreaScanStatus(string areaId, UcAreaSelection.eAreaScanStatus newStatus)
        {
            _rackUserControl.SetAreaScanStatus(areaId, newStatus);
        }
    }
}
