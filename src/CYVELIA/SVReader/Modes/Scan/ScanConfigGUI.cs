/*
 * Lets a user configure and start a multi-position scan job: choose a job name, rack layout, assay
 * layout, up to four plate holder mounts and a semicolon-separated list of scan positions. A host
 * calls OnScanConfigStarted with a data layer and the previous selections; Init then fills the
 * combo boxes from that data layer. Selecting a rack fires boxPlateLayout_SelectedIndexChanged,
 * which enables the mount checkboxes for that rack's mount count and resets mounts and positions.
 * Start validates mounts and positions, raises OnSave with the current choices, and triggers
 * ActionUserStartScanMultiScans on the application controller. Cancel, or an assay or rack list
 * that is empty or fails to load, raises OnAborted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WinFormsControls.AreaSelection;
using System.IO;
using CYVELIA.Lib.Logging;
using CYVELIA.SVCARCommon;
using CYVELIA.SVReader.Utils.Mode;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.PlateHolderClasses;
using CYVELIA.SVReader.RackClasses;
using CYVELIA.SVReader.Utils.Actions;

namespace CYVELIA.SVReader.Modes.Scan
{
    public partial class ScanConfigGUI : UserControl
    {
        #region Constructors

        /// <summary>
        /// The order in which the checkboxes are added matters: list index i stands for mount
        /// number i + 1. PlateHolderMounts, Init and both selection dialogs convert between the two
        /// with this offset.
        /// </summary>
        public ScanConfigGUI()
        {
            this.InitializeComponent();

            // set up the plateholder checkboxes
            _plateHolderCheckboxes.Add(_chkPlateholdermounts1);
            _plateHolderCheckboxes.Add(_chkPlateholdermounts2);
            _plateHolderCheckboxes.Add(_chkPlateholdermounts3);
            _plateHolderCheckboxes.Add(_chkPlateholdermounts4);
        }

        #endregion

        #region Delegates

        /// <summary>
        /// selectedMountsText has the PlateHolderMountsText format, e.g. "1;3;", and
        /// scanPositionText has its trailing semicolons removed.
        /// </summary>
        public delegate void SavedHandler(string rackName, string assayName, string scanPositionText, string selectedMountsText);

        /// <summary>
        /// Lets OnScanConfigStarted marshal itself onto the UI thread through Control.Invoke.
        /// </summary>
        protected delegate void ScanConfigStartedStartedHandler(DataLayer2 dataLayer, string rackName, string assayName, string scanPositionText, int[] plateHolderMountList);

        public delegate void SaveFileHandler(string fileName);

        #endregion

        #region Events

        public event SavedHandler OnSave;

        public event SaveFileHandler OnSaveFile;

        #endregion

        /// <summary>
        /// Entry point for showing the control. It stores the data layer and the last rack and
        /// assay names, then restores the previous scan positions and mounts through Init. Admin
        /// users also get the Repeat Scan checkbox.
        /// </summary>
        public void OnScanConfigStarted(DataLayer2 dataLayer, string rackName, string assayName, string scanPositionText, int[] plateHolderMountList)
        {
            // Called from a non-UI thread, the method re-enters itself on the control's thread
            // through Invoke and returns there, so the field writes and control updates below run
            // only on the UI thread.
            if (this.InvokeRequired)
            {
                ScanConfigStartedStartedHandler delg = (DataLayer2 dataLayer1, string rackName1, string assayName1, string scanPositionText1, int[] plateHolderMountList1) =>
                { 
                    this.OnScanConfigStarted(dataLayer1, rackName1, assayName1, scanPositionText1, plateHolderMountList);
                };

                this.Invoke(delg, new object[] { dataLayer, rackName, assayName, scanPositionText, plateHolderMountList });

                return;
            }

            this._dataLayer = dataLayer;
            this._rackName = rackName;
            this._assayName = assayName;

            if (Globals.SysConfig.UserRights == eUserRights.ADMIN)
            {
                this._chkBoxRepeatScan.Visible = true;
            }

            Init(scanPositionText, plateHolderMountList);
        }

        /// <summary>
        /// Splits the scan position text into trimmed entries. The text is first normalised to end
        /// in exactly one ';' and written back to the box; e.g. "A1; B2;;" becomes "A1; B2;" and
        /// yields ["A1", "B2"]. Empty text gives an empty array, and "A1;;B2" yields an empty
        /// middle entry.
        /// </summary>
        public string[] ScanPositions
        {
            get
            {
                List<string> arr = new List<string>();

                if (_boxScanPos.Text.Length > 0)
                {
                    _boxScanPos.Text = _boxScanPos.Text.TrimEnd(';') + ";";
                    int startPos = 0;

                    while (true)
                    {
                        int endPos = _boxScanPos.Text.IndexOf(";", startPos);
                        if (endPos == -1)
                            break;
                        string str = _boxScanPos.Text.Substring(startPos, endPos - startPos);
                        arr.Add(str.Trim());
                        startPos = endPos + 1;
                    }
                }
                return arr.ToArray();
            }
        }

        /// <summary>
        /// Needs _dataLayer to be set first. If either list is empty it shows a warning, raises
        /// OnAborted and returns before the scan positions are set.
        /// </summary>
        private void Init(string scanPositionText, int[] plateHolderMountList)
        {
            Cursor.Current = Cursors.WaitCursor;

            if (Globals.SysConfig.ScanjobNameIncrement == eActive.Yes)
            {
                _boxScanJobName.Text = Globals.SysConfig.GenerateScanJobId(Globals.SysConfig.ScanjobDefaultName);
            }
            else
            {
                _boxScanJobName.Text = Globals.SysConfig.ScanjobDefaultName;
            }

            // init of microarray assays combobox
            _boxPlateLayout.Items.Clear();
            _boxMicroarrayAssay.Items.Clear();

            List<DataLayer2.AssayInfo> assayInfoList = _dataLayer.AssayGetAll();
            foreach (var assayInfo in assayInfoList)
            {
                _boxMicroarrayAssay.Items.Add(assayInfo.Name);
            }
            if (_boxMicroarrayAssay.Items.Count > 0)
            {
                // Reselects the previously used assay if it still exists, otherwise falls back to
                // the first one.
                if (_boxMicroarrayAssay.FindStringExact(this._assayName) != -1)
                    _boxMicroarrayAssay.SelectedItem = this._assayName;
                else
                    _boxMicroarrayAssay.SelectedIndex = 0;
            }
            else
            {
                MessageBox.Show("No assay setup found. In order to proceed please define first the assay layout in the setup menu.", "Configuration error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                OnBtnCancel_Click();
                return;
            }

            List<DataLayer2.RackInfo> pllist = _dataLayer.RackGetAll();
            foreach (var pl in pllist)
            {
                _boxPlateLayout.Items.Add(pl.Name);
            }
            if (_boxPlateLayout.Items.Count > 0)
            {
                if (_boxPlateLayout.FindStringExact(this._rackName) != -1)
                {
                    // Setting SelectedItem here, after the Items.Clear above, fires
                    // boxPlateLayout_SelectedIndexChanged. That handler sets the enabled
                    // checkboxes, checks only mount 1 and sets the positions to "A1", so the saved
                    // mounts must be applied after it.
                    this._boxPlateLayout.SelectedItem = this._rackName;

                    // An empty mount list keeps the handler's default of mount 1 checked.
                    if (plateHolderMountList.Length > 0)
                        _plateHolderCheckboxes.ForEach(x => x.Checked = false);

                    foreach (var link in plateHolderMountList)
                    {
                        // Mount ids are 1-based, so id 3 checks the third box. An id outside 1 to
                        // 4 makes the list indexer throw ArgumentOutOfRangeException.
                        _plateHolderCheckboxes[link - 1].Checked = true;
                    }
                    
                    // The test is on Enabled: when the rack disables every checkbox, mount 1 is
                    // checked.
                    if (!_plateHolderCheckboxes.Any(x => x.Enabled)) 
                        _plateHolderCheckboxes[0].Checked = true;
                }
                else
                    this._boxPlateLayout.SelectedIndex = 0;
            }
            else
            {
                MessageBox.Show("No rack setup found. In order to proceed please define first the rack layout in the setup menu.", "Configuration error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.OnBtnCancel_Click();
                return;
            }

            // Runs last so it overrides the "A1" written by the rack selection handler.
            this._boxScanPos.Text = scanPositionText;
        }

        #region Event Handling

        public event EventHandler<ModeAbortedEventArgs> OnAborted;

        /// <summary>
        /// The optional parameters let Init and the rack handler call this directly without sender
        /// or event arguments.
        /// </summary>
        private void OnBtnCancel_Click(object sender = null, EventArgs e = null)
        {
            if (OnAborted != null)
            {
                OnAborted(this, new ModeAbortedEventArgs());
            }
        }

        /// <summary>
        /// The order is validate, confirm overwriting, raise OnSave, then trigger the scan action.
        /// Any step that returns early also skips saving the settings.
        /// </summary>
        private void OnBtnStartScan_Click(object sender, EventArgs e)
        {
            if (!IsValidMountIds() || !IsValidScanPos())
                return;

            // The trailing backslash is trimmed from the results path before it is joined with the
            // job name, e.g. "D:\Results\" and "Job1" give "D:\Results\Job1".
            string destDir = Path.Combine(Globals.SysConfig.ResultsDestPath.TrimEnd('\\'), this._boxScanJobName.Text);

            if (Directory.Exists(destDir))
            {
                string msg = "This scan result directory already exists. Would you like to overwrite it?";
                string title = "Scan result exists";

                if (MessageBox.Show(this, msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    return;
                }
            }

            this._rackName = this._boxPlateLayout.SelectedItem.ToString();
            this._assayName = this._boxMicroarrayAssay.SelectedItem.ToString();

            if (OnSave != null)
            {
                Cursor.Current = Cursors.WaitCursor;
                OnSave(this._rackName, this._assayName, this._boxScanPos.Text.TrimEnd(';'), this.PlateHolderMountsText);
            }

            var assayActionParam = new Dictionary<string, string>();
            string assayName = this._boxMicroarrayAssay.SelectedItem.ToString();
            // The assay name is passed as the only entry, under the key "*".
            assayActionParam.Add("*", assayName);
            Globals.AppController.Trigger(new ActionUserStartScanMultiScans(this._boxScanJobName.Text,
                                                                            this._boxPlateLayout.SelectedItem.ToString(),
                                                                            this.ScanPositions,
                                                                            this.PlateHolderMounts,
                                                                            assayActionParam,
                                                                            destDir,
                                                                            this._chkBoxRepeatScan.Checked));
        }

        /// <summary>
        /// At least one mount checkbox must be checked; otherwise a warning is shown and false is
        /// returned.
        /// </summary>
        private bool IsValidMountIds()
        {
            bool valid = _plateHolderCheckboxes.Any(x => x.Checked);

            if (!valid) 
                MessageBox.Show(this, "Please select at least one plate holder.", "No plate holder selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            return valid;
        }

        /// <summary>
        /// Each position is checked by asking the selected rack for its area ids; any exception,
        /// including a missing rack selection, shows a warning and returns false. An empty position
        /// list passes.
        /// </summary>
        private bool IsValidScanPos()
        {
            try
            {
                string rackName = this._boxPlateLayout.SelectedItem.ToString();
                Rack rack = _dataLayer.RackGet(rackName);
                ScanPositions.ToList().ForEach(s => rack.GetAreaIds(s, 1));

                return true;
            }
            catch
            {
                MessageBox.Show(this, "Please enter valid scan position", "Invalid scan position", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Opens an area selection dialog on the selected rack and its plate holder, preselecting
        /// the current positions. On OK the chosen areas are joined with ';' (e.g. "A1;B2;"),
        /// stored as the combo's only item and selected.
        /// </summary>
        private void OnBtnOpenPosSelection_Click(object sender, EventArgs e)
        {
            string rackName = this._boxPlateLayout.SelectedItem.ToString();
            Rack rack = _dataLayer.RackGet(rackName);
            PlateHolder ph = _dataLayer.PlateHolderGet(rack.PlateHolderName);
            RackLayoutConfig plCong = new RackLayoutConfig(rack, ph);
            DlgAreaSelection dlgAreaSel = new DlgAreaSelection(plCong, ScanPositions);
            dlgAreaSel.AllowInteraction = true;
            dlgAreaSel.SingleSelection = false;
            dlgAreaSel.Size = new System.Drawing.Size(551, 404);
            dlgAreaSel.Text = "Choose scan positions";

            // BeginUpdate and EndUpdate bracket the dialog so the combo box is redrawn once after
            // its item list is replaced.
            this._boxScanPos.BeginUpdate();

            if (dlgAreaSel.ShowDialog(this) == DialogResult.OK)
            {
                this._boxScanPos.Items.Clear();

                string str = "";
                foreach (string s in dlgAreaSel.SelectedAreas)
                {
                    str += s + ";";
                }

                this._boxScanPos.Items.Add(str);
                this._boxScanPos.SelectedIndex = 0;
            }

            _boxScanPos.EndUpdate();
        }

        /// <summary>
        /// Moves focus to the Start button after a position string is chosen, including the one
        /// selected after the area dialog closes.
        /// </summary>
        private void boxScanPos_SelectedValueChanged(object sender, EventArgs e)
        {
            this._btnStartScan.Focus();
        }

        /// <summary>
        /// Picks a zip file name and reports it without writing the file itself. OnSave runs first
        /// with the current selections, then OnSaveFile with the chosen path. Cancelling the dialog
        /// raises neither event.
        /// </summary>
        private void OnBtnSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();

            dlg.InitialDirectory = "c:\\";
            dlg.Filter = "zip files (*.zip)|*.zip|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;


            if (dlg.ShowDialog() == DialogResult.OK)
            {
                _rackName = this._boxPlateLayout.SelectedItem.ToString();
                _assayName = this._boxMicroarrayAssay.SelectedItem.ToString();

                if (OnSave != null)
                {
                    OnSave(_rackName, _assayName, this._boxScanPos.Text.TrimEnd(';'), this.PlateHolderMountsText);
                }

                if (OnSaveFile != null)
                {
                    OnSaveFile(dlg.FileName);
                }
            }
        }

        #endregion

        #region members

        private DataLayer2 _dataLayer;
        private string _rackName;
        private string _assayName;

        /// <summary>
        /// Joins the mount numbers with a trailing ';' after each one, e.g. [1, 3] gives "1;3;".
        /// </summary>
        private string PlateHolderMountsText
        {
            get
            {
                StringBuilder result = new StringBuilder();

                foreach (int id in PlateHolderMounts)
                {
                    result.Append(id + ";");
                }

                return result.ToString();
            }
        }

        /// <summary>
        /// Returns the 1-based numbers of the checked mount boxes in ascending order, e.g. boxes 1
        /// and 3 checked give [1, 3].
        /// </summary>
        private int[] PlateHolderMounts
        {
            get
            {
                List<int> result = new List<int>();

                for (int i = 0; i < _plateHolderCheckboxes.Count; i++)
                {
                    if (_plateHolderCheckboxes[i].Checked)
                    {
                        result.Add(i + 1);
                    }
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// A rack that cannot be loaded is logged, reported and ends configuration through
        /// OnAborted.
        /// </summary>
        private void boxPlateLayout_SelectedIndexChanged(object sender, EventArgs e)
        {
            Rack rack;

            try
            {
                rack = _dataLayer.RackGet((string)_boxPlateLayout.SelectedItem);
            }
            catch (RackAreaException ex)
            {
                SVLogger.Info("ScanConfigGUI: Rack not valid", ex);
                MessageBox.Show(ex.Message, "Rack not valid.");
                OnBtnCancel_Click();
                return;
            }
            catch (Exception ex)
            {
                SVLogger.Info("ScanConfigGUI: Configuration error", ex);
                MessageBox.Show(this, ex.Message, "Configuration error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.OnBtnCancel_Click();
                return;
            }

            // Enables checkboxes by the rack's mount count: 1 mount enables none, 3 mounts enable
            // boxes 1 to 3. Mount 1 is checked even when its checkbox is disabled.
            this._btnPlateholderSelection.Enabled = (rack.NofMounts > 1);
            this._chkPlateholdermounts1.Enabled = (rack.NofMounts > 1);
            this._chkPlateholdermounts2.Enabled = (rack.NofMounts > 1);
            this._chkPlateholdermounts3.Enabled = (rack.NofMounts > 2);
            this._chkPlateholdermounts4.Enabled = (rack.NofMounts > 3);
            _plateHolderCheckboxes.ForEach(x => x.Checked = false);
            _chkPlateholdermounts1.Checked = true;

            this._boxScanPos.Text = "A1";
        }

        /// <summary>
        /// Shows the mounts as areas "A1" to "A4" of the plate holder layout, preselecting the
        /// checked ones. On OK each selected area id is mapped back to a checkbox by dropping its
        /// first character and subtracting one, e.g. "A3" checks the third box.
        /// </summary>
        private void btnPlateholderSelection_Click(object sender, EventArgs e)
        {
            Rack rack = _dataLayer.RackGet(_boxPlateLayout.SelectedItem.ToString());
            PlateHolder ph = _dataLayer.PlateHolderGet(rack.PlateHolderName);
            PlateholderLayoutConfig phlCong = new PlateholderLayoutConfig(ph);

            List<string> mountsList = new List<string>();
            
            for(int i =  0; i < _plateHolderCheckboxes.Count; i++)
            {
                if (_plateHolderCheckboxes[i].Checked)
                {
                    mountsList.Add("A" + (i + 1));
                }
            }

            DlgAreaSelection dlgAreaSel = new DlgAreaSelection(phlCong, mountsList.ToArray());

            dlgAreaSel.AllowInteraction = true;
            dlgAreaSel.SingleSelection = false;
            dlgAreaSel.IsHeaderVisibleY = false;
            dlgAreaSel.Text = "Choose rack holder mounts";

            if (dlgAreaSel.ShowDialog(this) == DialogResult.OK)
            {
                _plateHolderCheckboxes.ForEach(x => x.Checked = false  );

                foreach (string s in dlgAreaSel.SelectedAreas)
                {
                    int id = Convert.ToInt32(s.Substring(1)) - 1;
                    _plateHolderCheckboxes[id].Checked = true;
                }
            }
        }

        #endregion
    }
}
