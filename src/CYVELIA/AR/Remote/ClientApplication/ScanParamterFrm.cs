using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CYVELIA.AR.Remote.ClientApplication
{
    /// <summary>
    /// Asks for the parameters of a scan without a method file: job id, microplate, mount and the
    /// positions to scan, each with the experiment (assay) to run there.
    /// </summary>
    internal partial class ScanParamterFrm : Form
    {
        public ScanParamterFrm()
        {
            InitializeComponent();
        }

        public string ScanJobId
        {
            get { return _txtScanJobId.Text; }
            set { _txtScanJobId.Text = value; }
        }

        public string Microplate
        {
            get { return _txtMicroplate.Text; }
        }

        public int MountId
        {
            get { return (int) _numMountId.Value; }
        }

        /// <summary>
        /// Position id -> experiment, from the rows with a position; a position given twice keeps
        /// its last experiment.
        /// </summary>
        public Dictionary<string, string> ScanPositions
        {
            get
            {
                var positions = new Dictionary<string, string>();
                foreach (DataGridViewRow row in _gridPositions.Rows)
                {
                    var position = Convert.ToString(row.Cells[0].Value);
                    if (row.IsNewRow || string.IsNullOrWhiteSpace(position))
                        continue;
                    positions[position.Trim()] = Convert.ToString(row.Cells[1].Value);
                }
                return positions;
            }
        }
    }
}
