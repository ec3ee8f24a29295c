/*
 * Start page control: it shows the mode buttons, decides which are visible and enabled, and
 * reports the user's choice to whoever listens on OnFinished. The host calls OnStartPageStarted to
 * set up the buttons. The tray button starts an open or close through Globals.AppController and
 * locks the GUI behind a splash dialog. That lock stays until OnReader_OnTrayOpened or
 * OnReader_OnTrayClosed is called. Globals provides the shared reader, configuration and main GUI
 * state.
 */
using System;
using System.Windows.Forms;

using CYVELIA.Hal.Interfaces;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;
using CYVELIA.SVReader.Controller;

namespace CYVELIA.SVReader.UserControls
{
    public partial class StartPageGUI : UserControl
    {
        /// <summary>
        /// Raised once per accepted button press with a StartPageResult naming the next run. The
        /// tray button never raises it.
        /// </summary>
        public event EventHandler<ModeFinishedEventArgs> OnFinished;

        public StartPageGUI()
        {
            InitializeComponent();

            Utils.Utils.SetCompanyLogo(m_panSVLogo);
        }

        public void OnStartPageStarted(bool scannerConnected)
        {
            // This may be called from a non-UI thread. Invoke runs it again synchronously on the
            // UI thread with the same argument.
            if (InvokeRequired)
            {
                Invoke(new StartPageStartedHandler(OnStartPageStarted), new object[] { scannerConnected });
            }
            else
            {
                if (scannerConnected)
                {
                    // Self test is enabled only when a configuration exists. It is shown only when
                    // a reader exists whose model is not REAL_COUNTER.
                    m_btnSelfTest.Enabled = (Globals.SelfTestConfig != null);
                    m_btnSelfTest.Visible = (Globals.HalArrayReader != null && Globals.HalArrayReader.Model != Model.REAL_COUNTER);
                    m_btnEnterTeachIn.Visible = true;
                    m_btnTrayOpenClose.Visible = true;
                }
                else
                {
                    m_btnEnterTeachIn.Visible = false;
                    m_btnTrayOpenClose.Visible = false;
                    m_btnSelfTest.Visible = false;
                }
                // A missing reader counts as scan not possible. For example, if the scanner is
                // connected but ScanPossible is false, Setup and Tray stay visible but disabled,
                // and SCAN is hidden.
                bool isScanPossible = Globals.HalArrayReader != null && Globals.HalArrayReader.ScanPossible;
                m_btnScanMode.Visible = isScanPossible;
                m_btnEnterTeachIn.Enabled = isScanPossible;
                m_btnTrayOpenClose.Enabled = isScanPossible;
                // Each call replaces the designer's placeholder text with the running product
                // version.
                m_lblVersionInfo.Text = "Version: " + Application.ProductVersion.ToString();
            }
        }
        protected delegate void StartPageStartedHandler(bool scannerConnected);

        public void OnReader_OnTrayOpened()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new OnReader_OnTrayOpenedHandler(this.OnReader_OnTrayOpened));
            }
            else
            {
                // Ends the wait begun in OnBtnTrayOpenClose_Click by closing the splash and
                // re-enabling the GUI and button. The button then offers the opposite action.
                Splasher.Close();

                if (Globals.GUI != null) Globals.GUI.EnableGUI(true);
                m_btnTrayOpenClose.Enabled = true;
                m_btnTrayOpenClose.Text = "Tray Close";
                m_btnTrayOpenClose.Image = global::CYVELIA.SVReader.Properties.Resources.TrayClose_32;
            }
        }
        protected delegate void OnReader_OnTrayOpenedHandler();

        public void OnReader_OnTrayClosed()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new OnReader_OnTrayClosedHandler(this.OnReader_OnTrayClosed));
            }
            else
            {
                // Mirror of the tray-opened handler; the button returns to offering Tray Open.
                Splasher.Close();

                if (Globals.GUI != null) Globals.GUI.EnableGUI(true);
                m_btnTrayOpenClose.Enabled = true;
                m_btnTrayOpenClose.Text = "Tray Open";
                m_btnTrayOpenClose.Image = global::CYVELIA.SVReader.Properties.Resources.TrayOpen_32;
            }
        }
        protected delegate void OnReader_OnTrayClosedHandler();

        /// <summary>
        /// Refuses to leave the start page only when a reader exists and its tray is open, after
        /// warning the user. With no reader, leaving is always allowed.
        /// </summary>
        private bool ConfirmExit()
        {
            if (Globals.Reader == null) return true;
            if (Globals.Reader.CurrentDeviceState == Controller.DeviceController.DeviceState.TrayOpen)
            {
                MessageBox.Show(this, "Please close the tray", "Tray is open",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            return true;
        }

        private void OnBtnEnterScanMode_Click(object sender, EventArgs e)
        {
            if (this.ConfirmExit())
            {
                // The null check skips raising the event when nothing is subscribed, so the press
                // then has no effect.
                StartPageResult startPageResult = new StartPageResult(eRuns.SCANJOB_CONFIG);
                if (this.OnFinished != null) this.OnFinished(this, new ModeFinishedEventArgs(startPageResult, eModeNextStep.FINISHED));
            }
        }

        private void OnBtnEnterViewMode_Click(object sender, EventArgs e)
        {
            if (this.ConfirmExit())
            {
                StartPageResult startPageResult = new StartPageResult(eRuns.VIEW_MODE);
                if (this.OnFinished != null) this.OnFinished(this, new ModeFinishedEventArgs(startPageResult, eModeNextStep.FINISHED));
            }
        }

        private void OnBtnEnterTeachIn_Click(object sender, EventArgs e)
        {
            if (this.ConfirmExit())
            {
                StartPageResult startPageResult = new StartPageResult(eRuns.START_PAGE_TEACHIN_SELECTION);
                if (this.OnFinished != null) this.OnFinished(this, new ModeFinishedEventArgs(startPageResult, eModeNextStep.FINISHED));
            }
        }

        private void OnbtnSelfTest_Click(object sender, EventArgs e)
        {
            if (this.ConfirmExit())
            {
                StartPageResult startPageResult = new StartPageResult(eRuns.SELFTEST_MODE);
                if (this.OnFinished != null) this.OnFinished(this, new ModeFinishedEventArgs(startPageResult, eModeNextStep.FINISHED));
            }
        }

        /// <summary>
        /// There is no ConfirmExit here, because this button is the way to close an open tray.
        /// </summary>
        private void OnBtnTrayOpenClose_Click(object sender, EventArgs e)
        {
            Splasher.Show(new DlgTrayOpeningClosing());

            if (Globals.GUI != null) Globals.GUI.EnableGUI(false);
            // The button and GUI stay disabled until a tray handler runs, which stops a second
            // press while the tray is moving.
            m_btnTrayOpenClose.Enabled = false;
            Controller.DeviceController.DeviceState deviceState = Globals.Reader.CurrentDeviceState;
            // Any state other than TrayOpen is treated as closed, so the tray is opened.
            if (deviceState == Controller.DeviceController.DeviceState.TrayOpen)
            {
                Splasher.Status = "Tray closing ...";
                Globals.AppController.CloseTray();
            }
            else 
            {
                Splasher.Status = "Tray opening ...";
                Globals.AppController.OpenTray();
            }
        }

        private void OnBtnGlobalSettings_Click(object sender, EventArgs e)
        {
            if (this.ConfirmExit())
            {
                StartPageResult startPageResult = new StartPageResult(eRuns.ADJUST_GLOBAL_SETTINGS);
                if (this.OnFinished != null) this.OnFinished(this, new ModeFinishedEventArgs(startPageResult, eModeNextStep.FINISHED));
            }
        }

        private void OnBtnCloseApp_Click(object sender, EventArgs e)
        {
            if (this.ConfirmExit())
            {
                // Exit reports START_PAGE as the run, but uses CLOSE_APP as the next step so the
                // listener can tell it apart from the FINISHED choices.
                StartPageResult startPageResult = new StartPageResult(eRuns.START_PAGE);
                if (this.OnFinished != null) this.OnFinished(this, new ModeFinishedEventArgs(startPageResult, eModeNextStep.CLOSE_APP));
            }
        }
    }
}
