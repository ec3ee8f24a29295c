using CYVELIA.SVReader.Controller;
using CYVELIA.SVReader.RackClasses;
using CYVELIA.SVReader.PlateHolderClasses;
using CYVELIA.SVReader.Utils;

using System;
using System.Windows.Forms;
using CYVELIA.SVReader.UserControls;
using WinFormsControls.AreaSelection;
using WinFormsControls;

namespace CYVELIA.SVReader.Modes.TeachIn.DialogForms
{
    internal delegate void TrayActionHandler();

    partial class PlateDialog : Form
    {
        readonly Rack _rack;

        readonly PlateHolder _plateHolder;

        /// <summary>
        /// Event to notify that the tray has opened
        /// </summary>
        public event TrayActionHandler OnTrayOpened;

        /// <summary>
        /// Event to notify that the tray has closed
        /// </summary>
        public event TrayActionHandler OnTrayClosed;

        /// <summary>
        /// Gets or sets string where the microarray selected by the user is stored
        /// </summary>
        public string ScanAreaId { get; set; }

        public int MountId { get; set; }

        /// <summary>
        /// Initializes an instance of the PlateDialog class
        /// </summary>
        /// <param name="rack"><see cref="Rack"/></param>
        /// <param name="plateHolder"><see cref="PlateHolder"/></param>
        /// <param name="scanAreaId">The microarray selected by the user</param>
        public PlateDialog(Rack rack, PlateHolder plateHolder, string scanAreaId, int mountId)
        {
            InitializeComponent();
            _rack = rack;
            _plateHolder = plateHolder;
            this.ScanAreaId = scanAreaId;
            this.MountId = mountId;

            // The designer turns interaction off; it is turned on here so areas can be clicked.
            _rackUserControl.AllowInteraction = true;
            _rackUserControl.SelectArea(ScanAreaId);
            _rackUserControl.OnAreaClicked += OnViewModeAreaClicked;

            Globals.AppController.OnTrayOpened += OnAppControllerTrayOpened;
            Globals.AppController.OnTrayClosed += OnAppControllerTrayClosed;

            FillParams();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                // The controller outlives the dialog, so its handlers are detached here to stop
                // them from reaching a disposed form.
                _rackUserControl.OnAreaClicked -= OnViewModeAreaClicked;

                Globals.AppController.OnTrayOpened -= OnAppControllerTrayOpened;
                Globals.AppController.OnTrayClosed -= OnAppControllerTrayClosed;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// "Tray open / close" button event
        /// </summary>
        private void m_btnTrayOpen_Click(object sender, EventArgs e)
        {
            // Every control stays disabled until the controller reports the tray opened or closed.
            // If neither event arrives, the dialog stays locked and the splash stays up.
            SetControlsEnabled(false);
            Splasher.Show(new DlgTrayOpeningClosing());

            // The device state picks the direction, not the button text, so the toggle follows the
            // reader even if the text is stale.
            if (Globals.Reader.CurrentDeviceState == DeviceController.DeviceState.TrayOpen)
            {
                // Close tray
                Splasher.Status = "Tray closing ...";
                Globals.AppController.CloseTray();
            }
            else
            {
                // Subscribers are notified before the open command is issued, not after the tray
                // has actually opened.
                OnTrayOpened?.Invoke();

                // Open tray
                Splasher.Status = "Tray opening ...";
                Globals.AppController.OpenTray();
            }
        }

        private void SetControlsEnabled(bool enabled)
        {
            _btnTrayOpen.Enabled = enabled;
            _cancelButton.Enabled = enabled;
            _okButton.Enabled = enabled;
            _rackUserControl.Enabled = enabled;
            _plateHolderMountComboBox.Enabled = enabled;
        }

        /// <summary>
        /// Event due to the opening of the reader tray
        /// </summary>
        private void OnAppControllerTrayOpened()
        {
            // The controller may raise its tray events on a worker thread, so UI updates are
            // marshalled to the form's thread.
            this.InvokeIfRequired(() =>
            {
                Splasher.Close();
                _btnTrayOpen.Text = "Tray Close";
                SetControlsEnabled(true);
            });
        }

        /// <summary>
        /// Event due to the closing of the reader tray
        /// </summary>
        private void OnAppControllerTrayClosed()
        {
            // Raised before the marshal to the UI thread, so subscribers may run on the
            // controller's thread.
            OnTrayClosed?.Invoke();

            this.InvokeIfRequired(() =>
            {
                Splasher.Close();
                _btnTrayOpen.Text = "Tray Open";
                SetControlsEnabled(true);
            });
        }

        void OnViewModeAreaClicked(object sender, AreaClickEventArgs args)
        {
            // The clicked area is stored before the tray check, so a refused exit still leaves
            // ScanAreaId holding the new area.
            ScanAreaId = args.AreaId;
            if (ConfirmExit())
            {
                // Assumes the combo box has a selection, which FillParams only makes when the rack
                // has at least one mount. Items are always "1".."n", so the parse succeeds when a
                // selection exists.
                this.MountId = int.Parse(_plateHolderMountComboBox.SelectedItem.ToString());
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Initializes the <see cref="PlateDialog"/> by passing the representation of the <see cref="Rack"/> to the control
        /// </summary>
        void FillParams()
        {
            // Layout has to be applied before SelectArea, so the constructor's earlier SelectArea
            // is repeated here.
            RackLayoutConfig layoutConfig = new RackLayoutConfig(_rack, _plateHolder);
            _rackUserControl.UpdateLayoutConfig(layoutConfig);

            // Show the microarray selected by the user
            _rackUserControl.SelectArea(ScanAreaId);

            _plateHolderMountComboBox.Items.Clear();
            // Mounts are shown 1-based: NofMounts = 3 gives "1", "2", "3".
            for (int i = 0; i < _rack.NofMounts; i++)
            {
                _plateHolderMountComboBox.Items.Add((i + 1).ToString());
            }

            // With a single mount there is nothing to choose, so the box stays disabled but still
            // shows "1".
            _plateHolderMountComboBox.Enabled = false;
            if (_plateHolderMountComboBox.Items.Count > 1)
            {
                _plateHolderMountComboBox.Enabled = true;
            }

            if (_plateHolderMountComboBox.Items.Count > 0)
            {
                // An incoming MountId outside 1..NofMounts falls back to the first mount.
                if (_plateHolderMountComboBox.FindStringExact(MountId.ToString()) != -1)
                {
                    _plateHolderMountComboBox.SelectedItem = MountId.ToString();
                }
                else
                {
                    _plateHolderMountComboBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Performs a check before closing the dialog
        /// </summary>
        /// <returns>Returns a boolean true if the dialog can be closed</returns>
        bool ConfirmExit()
        {
            // Ok, Cancel and clicking an area all refuse to close while the tray is open. The
            // dialog can only be left with the tray closed.
            if (Globals.Reader.CurrentDeviceState == DeviceController.DeviceState.TrayOpen)
            {
                MessageBox.Show(this, "Please close the tray", "Tray is open",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Event that closes the dialog when the ok button is clicked
        /// </summary>
        private void m_okButton_Click(object sender, EventArgs e)
        {
            if (ConfirmExit())
            {
                this.MountId = int.Parse(_plateHolderMountComboBox.SelectedItem.ToString());
                this.DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Event that closes the dialog when the cancel button is clicked
        /// </summary>
        private void m_cancelButton_Click(object sender, EventArgs e)
        {
            if (ConfirmExit())
            {
                this.DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        private bool m_altF4Pressed = false;

        /// <summary>
        /// Prevents the user from closing the dialog using Alt+F4, as well as triggering the check before closing
        /// </summary>
        private void PlateDialog_Closing(object sender, FormClosingEventArgs e)
        {
            // Alt+F4 arrives as a UserClosing close right after the KeyDown that set the flag, so
            // only that close is cancelled. The flag is cleared either way so later closes are not
            // blocked.
            if (m_altF4Pressed)
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                }
                m_altF4Pressed = false;
            }
        }

        /// <summary>
        /// Detects whether Alt+F4 is pressed
        /// </summary>
        private void PlateDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Alt && e.KeyCode == Keys.F4)
            {
                // KeyPreview is set on the form, so this fires even when a child control has
                // focus.
                m_altF4Pressed = true;
            }
        }
    }
}
