/*
 * Lets the user pick the rack scan area and plate-holder mount to teach, and opens and closes the
 * instrument tray. The constructor builds the rack layout view, fills the mount list, and
 * subscribes to the area control and the global app controller; Dispose removes those
 * subscriptions. A tray button click disables the controls and shows a splash, and the
 * controller's tray events close the splash and re-enable the controls. OK, Cancel and an area
 * click all go through ConfirmExit, so none of them closes the dialog while the reader reports the
 * tray open; callers read ScanAreaId and MountId afterwards.
 */
using System;
using System.Windows.Forms;
using CYVELIA.SVReader.Controller;
using CYVELIA.SVReader.PlateHolderClasses;
using CYVELIA.SVReader.RackClasses;
using CYVELIA.SVReader.UserControls;
using CYVELIA.SVReader.Utils;
using WinFormsControls.AreaSelection;
using CYVELIA.ArrayReaderImaging;

namespace CYVELIA.SVReader.Modes.TeachIn
{
    internal partial class PlateDialog : Form
    {
        #region Variables

        private readonly Rack m_rack;
        private readonly PlateHolder m_plateHolder;
        /// <summary>
        /// Set by an Alt+F4 key press and used up by the next FormClosing, which cancels that
        /// close.
        /// </summary>
        private bool m_altF4Pressed;

        #endregion

        #region Properties

        /// <summary>
        /// Starts as the passed-in area and is replaced by the area the user clicks; callers read
        /// it after the dialog returns.
        /// </summary>
        public string ScanAreaId { get; set; }
        /// <summary>
        /// One-based mount number, parsed from the selected combo item on OK or on an area click.
        /// </summary>
        public int MountId { get; set; }

        #endregion

        #region Events
        /// <summary>
        /// OnTrayOpened is raised before the open command is sent. OnTrayClosed is forwarded from
        /// the controller's close event on whatever thread raises that event.
        /// </summary>
        public event TrayActionHandler OnTrayOpened;
        public event TrayActionHandler OnTrayClosed;

        #endregion

        #region Constructors

        public PlateDialog(Rack rack, PlateHolder plateHolder, string scanAreaId, int mountId)
        {
            InitializeComponent();

            m_rack = rack;
            m_plateHolder = plateHolder;
            ScanAreaId = scanAreaId;
            MountId = mountId;
            // Turns on clicking in the area control, which the designer leaves off.
            m_rackUserControl.AllowInteraction = true;
            m_rackUserControl.SelectArea(ScanAreaId);
            m_rackUserControl.OnAreaClicked += OnViewModeAreaClicked;
            // These handlers sit on a shared controller, so Dispose must remove them or the
            // controller keeps calling into this form after it is gone.
            Globals.AppController.OnTrayOpened += OnAppControllerTrayOpened;
            Globals.AppController.OnTrayClosed += OnAppControllerTrayClosed;
            FillParams();

        }
        #endregion

        #region Methods

        /// <summary>
        /// Besides disposing components, detaches the area-click and controller tray handlers added
        /// in the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                m_rackUserControl.OnAreaClicked -= OnViewModeAreaClicked;
                Globals.AppController.OnTrayOpened -= OnAppControllerTrayOpened;
                Globals.AppController.OnTrayClosed -= OnAppControllerTrayClosed;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Chooses open or close from the reader's current state. The controls stay disabled until
        /// a controller tray event re-enables them.
        /// </summary>
        private void m_btnTrayOpen_Click(object sender, EventArgs e)
        {
            SetControlsEnabled(false);
            Splasher.Show(new DlgTrayOpeningClosing());

            // tray open
            if (Globals.Reader.CurrentDeviceState == DeviceController.DeviceState.TrayOpen)
            {
                // The tray is already open, so this click closes it; OnTrayOpened is not raised on
                // this path.
                Splasher.Status = "Tray closing ...";
                Globals.AppController.CloseTray();
            }
            else
            {
                if (OnTrayOpened != null)
                    OnTrayOpened();

                Splasher.Status = "Tray opening ...";
                Globals.AppController.OpenTray();
            }
        }


        /// <summary>
        /// Locks every input during a tray move, including OK and Cancel, so the dialog cannot be
        /// closed in the middle of the move.
        /// </summary>
        private void SetControlsEnabled(bool enabled)
        {
            m_btnTrayOpen.Enabled = enabled;
            m_cancelButton.Enabled = enabled;
            m_okButton.Enabled = enabled;
            m_rackUserControl.Enabled = enabled;
            m_plateHolderMountComboBox.Enabled = enabled;
        }


        #region plate action functions

        private void OnAppControllerTrayOpened()
        {
            // The controller event may arrive off the UI thread, so the splash and the controls
            // are updated on the form's thread.
            ViewHelper.InvokeIfRequired(this, delegate
            {
                Splasher.Close();
                m_btnTrayOpen.Text = "Tray Close";
                SetControlsEnabled(true);
            });
        }

        private void OnAppControllerTrayClosed()
        {
            // Raised before marshalling, so subscribers run on the controller's thread, which may
            // not be the UI thread.
            if (OnTrayClosed != null)
                OnTrayClosed();

            ViewHelper.InvokeIfRequired(this, delegate
            {
                Splasher.Close();
                m_btnTrayOpen.Text = "Tray Open";
                SetControlsEnabled(true);
            });
        }

        #endregion
        /// <summary>
        /// Clicking an area works like OK: it accepts that area and the selected mount, then closes
        /// the dialog.
        /// </summary>
        private void OnViewModeAreaClicked(object sender, AreaClickEventArgs args)
        {
            // This is set before the tray check, so if ConfirmExit refuses, the clicked area is
            // kept while the dialog stays open.
            ScanAreaId = args.AreaId;
            if (!ConfirmExit())
                return;

            // The items are "1" to "n", so selecting "2" gives mount 2.
            MountId = int.Parse(m_plateHolderMountComboBox.SelectedItem.ToString());
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Example: with three mounts and MountId 2, the list is "1","2","3" with "2" selected and
        /// the box enabled. With MountId 5, "1" is selected. With one mount, "1" is selected but
        /// the box stays disabled.
        /// </summary>
        private void FillParams()
        {
            RackLayoutConfig config = new RackLayoutConfig(m_rack, m_plateHolder);
            m_rackUserControl.UpdateLayoutConfig(config);
            // Selects the area again after the layout config has been replaced.
            m_rackUserControl.SelectArea(ScanAreaId);
           
            // mount id items
            m_plateHolderMountComboBox.Items.Clear();

            for (int i = 0; i < m_rack.NofMounts; i++)
            {
                m_plateHolderMountComboBox.Items.Add((i + 1).ToString());
            }
            // The box is enabled only when there is a choice, that is, two or more mounts.
            m_plateHolderMountComboBox.Enabled = false;

            if (m_plateHolderMountComboBox.Items.Count > 1)
            {
                m_plateHolderMountComboBox.Enabled = true;
            }

            if (m_plateHolderMountComboBox.Items.Count > 0)
            {
                // FindStringExact compares text, so MountId is kept only if it exactly equals one
                // of the item numbers.
                if (m_plateHolderMountComboBox.FindStringExact(MountId.ToString()) != -1)
                    m_plateHolderMountComboBox.SelectedItem = MountId.ToString();
                else
                    m_plateHolderMountComboBox.SelectedIndex = 0; // select first entry
            }
        }


        /// <summary>
        /// Returns true if exit conditions are met, false if not
        /// </summary>
        private bool ConfirmExit()
        {
            // if the tray is open this dialog should not close
            if (Globals.Reader.CurrentDeviceState == DeviceController.DeviceState.TrayOpen)
            {
                MessageBox.Show(this, "Please close the tray", "Tray is open", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same exit path as an area click, keeping the current ScanAreaId.
        /// </summary>
        private void m_okButton_Click(object sender, EventArgs e)
        {
            if(!ConfirmExit())
                return;
            
            MountId = int.Parse(m_plateHolderMountComboBox.SelectedItem.ToString());
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Cancel is also refused while the tray is open, so cancelling cannot leave the tray open.
        /// </summary>
        private void m_cancelButton_Click(object sender, EventArgs e)
        {
            if (!ConfirmExit())
                return;

            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The control box is hidden, and this also blocks the keyboard close: a user close after
        /// Alt+F4 is cancelled. The flag is cleared in every case, so later closes go through.
        /// </summary>
        private void PlateDialog_Closing(object sender, FormClosingEventArgs e)
        {
            if (m_altF4Pressed)
            {
                if (e.CloseReason == CloseReason.UserClosing)
                    e.Cancel = true;
                m_altF4Pressed = false;
            }
        }

        /// <summary>
        /// KeyPreview is on, so the form sees Alt+F4 before any of its child controls.
        /// </summary>
        private void PlateDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Alt && e.KeyCode == Keys.F4)
                m_altF4Pressed = true;
        }
        #endregion
    }
}
