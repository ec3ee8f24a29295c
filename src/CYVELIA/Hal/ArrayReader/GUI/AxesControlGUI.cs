/*
 * A user control for operating an axes controller: the operator picks a controller type, connects
 * it to an address, jogs X, Y and Z by step widths, moves to absolute positions, references the
 * axes, opens or closes a tray and switches axis power. The Connect button runs ConnectDevice,
 * which builds a controller by name through AxesControlFactory and hands it to AssignAxesControl
 * to subscribe its events, open a transport and enable the controls of each available axis. Each
 * move handler disables the controls with ToggleControls(false) before starting, and the
 * controller's events re-enable them; these events and the one-second status timer may arrive on
 * other threads, so each handler re-posts itself to the UI thread with BeginInvoke. The field
 * m_Ctrl is the state shared by all members: null means disconnected.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Globalization;
using System.Windows.Forms;
using CYVELIA.Hal.Interfaces;
using Valrarix.Devices;

namespace CYVELIA.Hal.ArrayReader.GUI
{
    public partial class AxesControlGUI : UserControl
    {
        /// <summary>
        /// Decides whether the tray button opens or closes the tray. It starts true to match the
        /// "Open Tray" button text; tray-closed and reference-done events set it true, and
        /// tray-opened sets it false.
        /// </summary>
        private bool              m_bTrayClosed = true;
        /// <summary>
        /// Null while disconnected; OnBtnConnect_Click tests it to choose between connecting and
        /// disconnecting.
        /// </summary>
        private AxesControl       m_Ctrl        = null;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why OnEventTimer
        /// has to marshal to the UI thread.
        /// </summary>
        private System.Timers.Timer m_InfoUpdateTimer;

        public AxesControlGUI()
        {
            m_Ctrl = null;
            InitializeComponent();

            // Polls position and status once per second, but only runs between ConnectDevice and
            // DisconnectDevice.
            m_InfoUpdateTimer = new System.Timers.Timer(1000); // ms
            m_InfoUpdateTimer.Stop();
            m_InfoUpdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnEventTimer);

            m_TBoxStatus.Text         = "<Disconnected>";
            m_BtnTray.Enabled         = false;
            m_BtnInitXYZ.Enabled      = false;
            m_BtnConnect.Enabled      = false;
            m_TBoxDeviceAddr.Enabled  = false;
            // Default step widths 9 for X/Y and 1 for Z, and 0 for each absolute target, are
            // formatted with en-US so the decimal separator is a point.
            m_TBoxStepWidthXY.Text    = (1.0*9.0).ToString(new CultureInfo("en-US"));
            m_TBoxStepWidthZ.Text     = (1.0*1.0).ToString(new CultureInfo("en-US"));
            m_TBoxAbsMoveX.Text       = m_TBoxAbsMoveY.Text = m_TBoxAbsMoveZ.Text = (0.0).ToString(new CultureInfo("en-US"));

            // There is no controller yet, so every jog, step-width and absolute-move control
            // starts disabled.
            EnableXCtrls(false);
            EnableYCtrls(false);
            EnableZCtrls(false);
            // Selects the first device entry and, through DisconnectDevice, enables Connect and
            // the address box and shows "<Disconnected>".
            FillDeviceList();
        }

        /// <summary>
        /// Runs Dispose(false), which skips the designer components but still closes any controller
        /// left in m_Ctrl.
        /// </summary>
        ~AxesControlGUI()
        {
            Dispose(false);
            return;
        }

        /// <summary>
        /// Replaces the current controller with ctrl, opens it over a transport chosen by device
        /// and enables the controls its axes support. On any failure the new controller is closed,
        /// cleared and the axis controls are disabled before the exception is rethrown, so
        /// ConnectDevice stops before starting the timer.
        /// </summary>
        public void AssignAxesControl(AxesControl ctrl, string device, string DeviceAddr)
        {
            try
            {
                // An existing controller is detached and closed first, so two controllers never
                // feed events into this panel.
                if (m_Ctrl != null)
                {
                    CloseCtrl();
                    m_Ctrl = null;
                }
                m_Ctrl = ctrl;
                // These seven subscriptions must match the seven removals in CloseCtrl, or a
                // closed controller keeps calling into this control.
                m_Ctrl.OnError               += new AxesControl.ErrorHandler(OnEventError);
                m_Ctrl.OnMoveDone            += new System.EventHandler(OnEventMoveDone);
                m_Ctrl.OnRefDone             += new System.EventHandler(OnEventRefDone);
                m_Ctrl.OnTrayClosed          += new System.EventHandler(OnEventTrayClosed);
                m_Ctrl.OnTrayOpened          += new System.EventHandler(OnEventTrayOpened);
                m_Ctrl.OnExternalTrayClosing += new System.EventHandler(OnEventExternalTrayClosing);
                m_Ctrl.OnExternalTrayOpening += new System.EventHandler(OnEventExternalTrayOpening);

                // The device "PC" uses ComPort. Any other value uses SyriZa. Both run at 57600
                // baud, and ComPort is set to 8 data bits, no parity, one stop bit and no
                // handshake.
                ITransportLayer transport = null;
                if (device == "PC")
                {
                    transport = new ComPort(DeviceAddr, 57600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One, System.IO.Ports.Handshake.None);
                }
                else
                {
                    transport = new SyriZa(DeviceAddr, 57600);
                }
                // The casts only give the two null arguments their parameter types.
                m_Ctrl.Open(transport, (AxesControlCalibration)null, (AxesControlConfig)null);
                // Must come after Open, because ToggleControls(true) asks the controller which
                // axes are available.
                ToggleControls(true);
            }
            catch (Exception)
            {
                // Failures while closing are swallowed so that the exception rethrown below is the
                // one from opening.
                try
                {
                    m_Ctrl.Close();
                }
                catch (Exception)
                {
                }
                m_Ctrl = null;
                m_TBoxStatus.Text = "<Failed to initialize axes>";
                EnableXCtrls(false);
                EnableYCtrls(false);
                EnableZCtrls(false);
                // A bare throw keeps the original stack trace for the caller's message box.
                throw;
            }
            return;
        }

        // AxesControlGUI settings --------------------------------------
        [Category("AxesControlGUI settings")]
        [Description("Visibility of controls for device connection")]
        public bool ShowDeviceConnectionControls
        {
            // The five Show properties hide or show one table row's panel each; the rows use
            // auto-size styles, so a hidden panel lets its row collapse. The getter reads
            // Control.Visible, which also reports false while the control itself is not shown.
            get { return m_PanelDeviceConnect.Visible; }
            set { m_PanelDeviceConnect.Visible = value; }
        }

        [Category("AxesControlGUI settings")]
        [Description("Visibility of advanced controls")]
        public bool ShowAdvancedControls
        {
            get { return m_PanelAdvancedControls.Visible; }
            set { m_PanelAdvancedControls.Visible = value; }
        }

        [Category("AxesControlGUI settings")]
        [Description("Visibility of controls for absolute movement")]
        public bool ShowAbsoluteMovementControls
        {
            get { return m_PanelAbsoluteMove.Visible; }
            set { m_PanelAbsoluteMove.Visible = value; }
        }

        [Category("AxesControlGUI settings")]
        [Description("Visibility of controls for fine adjustment")]
        public bool ShowFineAdjustmentControls
        {
            get { return m_PanelFineAdjustment.Visible; }
            set { m_PanelFineAdjustment.Visible = value; }
        }

        [Category("AxesControlGUI settings")]
        [Description("Visibility of controls displaying status information")]
        public bool ShowStatusInfo
        {
            get { return m_PanelStatusInfo.Visible; }
            set { m_PanelStatusInfo.Visible = value; }
        }
        //----------------------------------------------------------------
        private void FillDeviceList()
        {
            // The two names must match the case labels in AxesControlFactory; any other entry
            // would make the factory throw.
            m_CBoxDevice.Items.Clear();
            m_CBoxDevice.Items.Add("SVTMCAxesControl");
            m_CBoxDevice.Items.Add("SVVirtualAxesControl");
            // DisconnectDevice here also closes a controller that may already be connected, so
            // refilling the list always leaves the panel disconnected.
            if(m_CBoxDevice.Items.Count > 0)
            {
                m_CBoxDevice.SelectedIndex = 0;
                DisconnectDevice();
            }
                        return;
        }

        /// <summary>
        /// Maps a device-list name to a new controller instance, for example "SVVirtualAxesControl"
        /// to a new SVVirtualAxesControl. An unknown name leaves Ctrl null and throws
        /// NullReferenceException, which reaches the message box in OnBtnConnect_Click.
        /// </summary>
        private AxesControl AxesControlFactory(string DeviceName)
        {
            AxesControl Ctrl = null;
             switch (DeviceName)
            {
                case "SVTMCAxesControl":  Ctrl = new SVTMCAxesControl(); break;
                case "SVVirtualAxesControl": Ctrl = new SVVirtualAxesControl(); break;
                default: break;
            }
            if(Ctrl == null)
            {
                throw(new System.NullReferenceException());                    
            }
            return(Ctrl);
        }
        
        /// <summary>
        /// Writes the position as "( x | y | z )/mm" with three decimals and "~" for an unavailable
        /// axis, then the controller status. With X at 12.5, Y unavailable and Z at 0.25 the text
        /// is "( 12.500 | ~ | 0.250 )/mm".
        /// </summary>
        private void OnEventTimer(Object source, ElapsedEventArgs e)
        {
            if (!m_TBoxPosition.InvokeRequired)
            {
                try
                {
                    string strPos = "( ";
                    strPos += m_Ctrl.IsAxisAvailable(AxesControl.eAxis.X) ? m_Ctrl.GetCurPos(AxesControl.eAxis.X).ToString("0.000") : "~";
                    strPos += " | ";
                    strPos += m_Ctrl.IsAxisAvailable(AxesControl.eAxis.Y) ? m_Ctrl.GetCurPos(AxesControl.eAxis.Y).ToString("0.000") : "~";
                    strPos += " | ";
                    strPos += m_Ctrl.IsAxisAvailable(AxesControl.eAxis.Z) ? m_Ctrl.GetCurPos(AxesControl.eAxis.Z).ToString("0.000") : "~";
                    strPos += " )/mm";
                    m_TBoxPosition.Text = strPos;

                    m_TBoxStatus.Text = m_Ctrl.GetStatus().ToString();
                }
                catch (Exception)
                {
                    m_TBoxStatus.Text = "error fetching status";
                }
            }
            else
            {
                // BeginInvoke queues the same handler on the UI thread and returns at once, so the
                // timer thread does not wait; on the UI thread the first branch runs.
                this.BeginInvoke(new System.Timers.ElapsedEventHandler(OnEventTimer), new Object[] { source, e });
            }
                    return;
        }

        /// <summary>
        /// With bEnable false m_Ctrl is never read, thanks to the conditional and the short-circuit
        /// &amp;&amp;, so DisconnectDevice and error handling can call this even with no
        /// controller. The Connect button and address box are never touched here.
        /// </summary>
        private void ToggleControls(bool bEnable)
        {
            m_BtnTray.Enabled		= bEnable;
            m_BtnInitXYZ.Enabled	= bEnable;
			m_btnRefTargetMove.Enabled = bEnable;
            m_BtnPowerOn.Enabled = bEnable;
            m_BtnPowerOff.Enabled = bEnable;
            // X, Y and Z are applied in this order. The step width X/Y box and the GO button are
            // shared by EnableXCtrls and EnableYCtrls, so they are set afterwards from X or Y.
            // The Z call does not touch GO.
            EnableXCtrls(bEnable ? m_Ctrl.IsAxisAvailable(AxesControl.eAxis.X) : false);
            EnableYCtrls(bEnable ? m_Ctrl.IsAxisAvailable(AxesControl.eAxis.Y) : false);
            EnableZCtrls(bEnable ? m_Ctrl.IsAxisAvailable(AxesControl.eAxis.Z) : false);
            // Example: X available, Y not. EnableXCtrls(true) enables the X/Y step box and GO,
            // EnableYCtrls(false) disables them again, and this line turns them back on. GO is
            // enabled only when X or Y is available.
            bool bXY = bEnable && (m_Ctrl.IsAxisAvailable(AxesControl.eAxis.X) || m_Ctrl.IsAxisAvailable(AxesControl.eAxis.Y));
            m_TBoxStepWidthXY.Enabled = bXY;
            m_BtnAbsMoveGo.Enabled = bXY;
            // Control.Update repaints the invalidated areas at once, so the disabled state shows
            // before a long controller call.
            this.Update();
            return;
        }

        /// <summary>
        /// The X/Y step box and GO are shared with EnableYCtrls, so whichever of the two runs last
        /// wins unless ToggleControls corrects it.
        /// </summary>
        private void EnableXCtrls(bool bEnable)
        {
            m_BtnLeft.Enabled		 = bEnable;
            m_BtnRight.Enabled		 = bEnable;
            m_TBoxStepWidthXY.Enabled = bEnable;
            m_TBoxAbsMoveX.Enabled	 = bEnable;
            m_BtnAbsMoveGo.Enabled	 = bEnable;
            return;
        }
        private void EnableYCtrls(bool bEnable)
        {
            m_BtnUp.Enabled                    = bEnable;
            m_BtnDown.Enabled                  = bEnable;
            m_TBoxStepWidthXY.Enabled          = bEnable;
            m_TBoxAbsMoveY.Enabled             = bEnable;
            m_BtnAbsMoveGo.Enabled             = bEnable;
            return;
        }
        /// <summary>
        /// Z has its own step box and never changes GO.
        /// </summary>
        private void EnableZCtrls(bool bEnable)
        {
            m_BtnNear.Enabled                  = bEnable;
            m_BtnFar.Enabled                   = bEnable;
            m_TBoxStepWidthZ.Enabled           = bEnable;
            m_TBoxAbsMoveZ.Enabled             = bEnable;
            return;
        }

        private void OnBtnRight_Click(object sender, EventArgs e)
        {
            try
            {
                ToggleControls(false);
                m_Ctrl.StartMovePosRel(AxesControl.eAxis.X, Convert.ToDouble(m_TBoxStepWidthXY.Text));
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
                ToggleControls(true);
            }
            return;
        }

        /// <summary>
        /// Same as Right with the step negated: a step of 9 moves X by -9.
        /// </summary>
        private void OnBtnLeft_Click(object sender, EventArgs e)
        {
            try
            {
                ToggleControls(false);
				m_Ctrl.StartMovePosRel(AxesControl.eAxis.X, -Convert.ToDouble(m_TBoxStepWidthXY.Text));
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
                ToggleControls(true);
            }
            return;
        }

        /// <summary>
        /// Positive Y by the X/Y step width.
        /// </summary>
        private void OnBtnUp_Click(object sender, EventArgs e)
        {
            try
            {
                ToggleControls(false);
                m_Ctrl.StartMovePosRel(AxesControl.eAxis.Y, Convert.ToDouble(m_TBoxStepWidthXY.Text));
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
                ToggleControls(true);
            }
            return;
        }

        /// <summary>
        /// Negative Y by the X/Y step width.
        /// </summary>
        private void OnBtnDown_Click(object sender, EventArgs e)
        {
            try
            {
                ToggleControls(false);
                m_Ctrl.StartMovePosRel(AxesControl.eAxis.Y, -Convert.ToDouble(m_TBoxStepWidthXY.Text));
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
                ToggleControls(true);
            }
            return;
        }

        /// <summary>
        /// Positive Z using the separate Z step width.
        /// </summary>
        private void OnBtnNear_Click(object sender, EventArgs e)
        {
            try
            {
                ToggleControls(false);
                m_Ctrl.StartMovePosRel(AxesControl.eAxis.Z, Convert.ToDouble(m_TBoxStepWidthZ.Text));
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
                ToggleControls(true);
            }
            return;
        }

        /// <summary>
        /// Negative Z: a step of 1 moves Z by -1.
        /// </summary>
        private void OnBtnFar_Click(object sender, EventArgs e)
        {
            try
            {
                ToggleControls(false);
                m_Ctrl.StartMovePosRel(AxesControl.eAxis.Z, -Convert.ToDouble(m_TBoxStepWidthZ.Text));
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
                ToggleControls(true);
            }
            return;
        }

        /// <summary>
        /// Starts referencing all axes; OnEventRefDone re-enables the controls and marks the tray
        /// closed.
        /// </summary>
        private void OnBtnInitXYZ_Click(object sender, EventArgs e)
        {
            try
            {
                ToggleControls(false);
                m_Ctrl.StartMoveRef();
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
                ToggleControls(true);
            }
            return;
        }

        /// <summary>
        /// The tray flag picks the action. Closing passes the "Reference on close" check box to the
        /// controller. After opening, OnEventTrayOpened only re-enables the tray button, so the
        /// axes stay blocked until the tray is closed again.
        /// </summary>
        private void OnBtnTray_Click(object sender, EventArgs e)
        {
            try
            {
                ToggleControls(false);
                if (m_bTrayClosed)
                {
                    m_Ctrl.OpenTray();
                }
                else
                {
                    m_Ctrl.CloseTray(m_CBoxRefOnClose.Checked);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
                ToggleControls(true);
            }
            return;
        }

        /// <summary>
        /// Choosing another device always disconnects the current one; connecting again needs the
        /// Connect button.
        /// </summary>
        private void OnCBoxDevice_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                DisconnectDevice();
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
            }
            return;
        }

        /// <summary>
        /// The timer is stopped first so no tick reads a controller that is being replaced. If
        /// AssignAxesControl throws, the rest is skipped, so the button keeps "Connect" and the
        /// timer stays stopped.
        /// </summary>
        public void ConnectDevice(string DeviceName, string device, string DeviceAddr)
        {
            m_InfoUpdateTimer.Stop();

            AssignAxesControl(AxesControlFactory(DeviceName), device, DeviceAddr);;

            m_BtnConnect.Text			= "Disconnect";
            m_BtnTray.Enabled			= true;
            m_BtnInitXYZ.Enabled		= true;

            m_InfoUpdateTimer.Start();
            m_TBoxStatus.Text			= "<Connected> " + DeviceAddr;
        }
        /// <summary>
        /// Handlers are detached from the controller before it is closed, so its late events
        /// cannot reach this panel.
        /// </summary>
        private void CloseCtrl()
        {
            // A new delegate for the same target and method removes the earlier subscription,
            // because delegates compare equal by target and method.
            m_Ctrl.OnError               -= new AxesControl.ErrorHandler(OnEventError);
            m_Ctrl.OnMoveDone            -= new System.EventHandler(OnEventMoveDone);
            m_Ctrl.OnRefDone             -= new System.EventHandler(OnEventRefDone);
            m_Ctrl.OnTrayClosed          -= new System.EventHandler(OnEventTrayClosed);
            m_Ctrl.OnTrayOpened          -= new System.EventHandler(OnEventTrayOpened);
            m_Ctrl.OnExternalTrayClosing -= new System.EventHandler(OnEventExternalTrayClosing);
            m_Ctrl.OnExternalTrayOpening -= new System.EventHandler(OnEventExternalTrayOpening);
            m_Ctrl.Close();
        }

        /// <summary>
        /// Order matters: the timer stops before the controller goes away, and
        /// ToggleControls(false) runs while m_Ctrl is still set, which it does not need. With no
        /// controller, it only resets the buttons and status text.
        /// </summary>
        public void DisconnectDevice()
        {
			m_InfoUpdateTimer.Stop();
            m_BtnTray.Enabled			= false;
            m_BtnInitXYZ.Enabled		= false;

            ToggleControls(false);

            m_BtnConnect.Enabled		= true;
            m_TBoxDeviceAddr.Enabled	= true;

            if(m_Ctrl != null)
            {
                CloseCtrl();
            }
            m_Ctrl						= null;

            m_BtnConnect.Text			= "Connect";
            m_TBoxStatus.Text			= "<Disconnected>";
            return;
        }
        
        /// <summary>
        /// Acts as a toggle keyed on m_Ctrl. With no device selected nothing happens. The transport
        /// argument is always "PC", so this button always connects over a ComPort at the typed
        /// address.
        /// </summary>
        private void OnBtnConnect_Click(object sender, EventArgs e)
        {
            try
            {
                if(m_Ctrl == null)
                {
                    if (m_CBoxDevice.SelectedIndex != -1)
                    {
                        ConnectDevice(m_CBoxDevice.SelectedItem.ToString(), "PC", m_TBoxDeviceAddr.Text);
                    }
                }
                else
                {
                    DisconnectDevice();
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
            }
            return;
        }

        // Events -------------------------------------------------------
        private void OnEventTrayOpened(object sender, EventArgs e)
        {
            // Only the tray button is re-enabled after the tray opens; the other controls keep the
            // state the tray click left them in.
            if (!m_BtnTray.InvokeRequired)
            {
                m_bTrayClosed = false;
                m_BtnTray.Text = "Close Tray";
                m_BtnTray.Enabled = true;
            }
            else
            {
                this.BeginInvoke(new System.EventHandler(OnEventTrayOpened), new Object[] { sender, e });
            }
                    return;
        }
        private void OnEventTrayClosed(object sender, EventArgs e)
        {
            if (!m_BtnTray.InvokeRequired)
            {
                // A closed tray returns full control, with each axis enabled by its availability.
                m_bTrayClosed = true;
                m_BtnTray.Text = "Open Tray";
                ToggleControls(true);
            }
            else
            {
                this.BeginInvoke(new System.EventHandler(OnEventTrayClosed), new Object[] { sender, e });
            }
            return;
        }
        private void OnEventRefDone(object sender, EventArgs e)
        {
            if (!m_BtnTray.InvokeRequired)
            {
                // A finished reference counts as a closed tray, so the next tray click opens it.
                m_bTrayClosed = true;
                ToggleControls(true);
            }
            else
            {
                this.BeginInvoke(new System.EventHandler(OnEventRefDone), new Object[] { sender, e });
            }
            return;
        }
        private void OnEventMoveDone(object sender, EventArgs e)
        {
            // Re-enables the controls disabled by the jog and absolute-move handlers.
            if (!m_BtnTray.InvokeRequired)
            {
                ToggleControls(true);
            }
            else
            {
                this.BeginInvoke(new System.EventHandler(OnEventMoveDone), new Object[] { sender, e });
            }
            return;
        }
        private void OnEventExternalTrayOpening(object sender, EventArgs e)
        {
            // A tray movement started outside this panel disables every control; the later
            // tray-opened or tray-closed event restores them.
            if (!m_TBoxStatus.InvokeRequired)
            {
                ToggleControls(false);
            }
            else
            {
                this.BeginInvoke(new System.EventHandler(OnEventExternalTrayOpening), new Object[] { sender, e });
            }
            return;
        }
        private void OnEventExternalTrayClosing(object sender, EventArgs e)
        {
            if (!m_TBoxStatus.InvokeRequired)
            {
                ToggleControls(false);
            }
            else
            {
                this.BeginInvoke(new System.EventHandler(OnEventExternalTrayClosing), new Object[] { sender, e });
            }
            return;
        }
        /// <summary>
        /// After an axis error every control is disabled and only "Move to Reference" is
        /// re-enabled, so referencing is the way back; OnEventRefDone then restores the rest.
        /// MessageBox.Show blocks the UI thread until each box is closed.
        /// </summary>
        private void OnEventError(Exception err)
        {
            if (!m_BtnTray.InvokeRequired)
            {
                ToggleControls(false);
                MessageBox.Show(err.ToString());
                MessageBox.Show("Axes Error\nPlease re-reference axes.");
                m_BtnInitXYZ.Enabled = true;
            }
            else
            {
                this.BeginInvoke(new AxesControl.ErrorHandler(OnEventError), new Object[] { err });
            }
            return;
        }
        // --------------------------------------------------------------
        private void OnBtnAbsMoveGo_Click(object sender, EventArgs e)
        {
            try
            {
                // Builds a compact array with one target per available axis, in X, Y, Z order.
                // With X and Z available and boxes X=5, Y=7, Z=2 the array is {5, 2}; the Y box is
                // not read.
                ToggleControls(false);
                int nNumAvailable = 0;
                if (m_Ctrl.IsAxisAvailable(AxesControl.eAxis.X))
                {
                    nNumAvailable++;
                }
                if (m_Ctrl.IsAxisAvailable(AxesControl.eAxis.Y))
                {
                    nNumAvailable++;
                }
                if (m_Ctrl.IsAxisAvailable(AxesControl.eAxis.Z))
                {
                    nNumAvailable++;
                }
                double[] dAbsPos = new double[nNumAvailable];
                {
                    int i = 0;
                    if(m_Ctrl.IsAxisAvailable(AxesControl.eAxis.X))
                    {
                        dAbsPos[i++] = Convert.ToDouble(m_TBoxAbsMoveX.Text);
                    }
                    if (m_Ctrl.IsAxisAvailable(AxesControl.eAxis.Y))
                    {
                        dAbsPos[i++] = Convert.ToDouble(m_TBoxAbsMoveY.Text);
                    }
                    if (m_Ctrl.IsAxisAvailable(AxesControl.eAxis.Z))
                    {
                        dAbsPos[i++] = Convert.ToDouble(m_TBoxAbsMoveZ.Text);
                    }                     
                }
                // Controls stay disabled after a successful start; a parsing or controller failure
                // shows the error and re-enables them.
                m_Ctrl.StartMovePosAbs(dAbsPos);
            }
            catch(Exception err)
            {
                MessageBox.Show(err.ToString());
                ToggleControls(true);
            }
                    return;
        }

        private void OnBtnPowerOff_Click(object sender, EventArgs e)
        {
            try
            {
                // Power is switched before the UI changes, so a failed call leaves the controls as
                // they were. On success everything is disabled except Power On.
                m_Ctrl.EnableAxesPower(false);
                ToggleControls(false);
                m_BtnPowerOn.Enabled = true;
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
            }
            return;
        }

        private void OnBtnPowerOn_Click(object sender, EventArgs e)
        {
            try
            {
                // Power On restores the controls each available axis supports.
                m_Ctrl.EnableAxesPower(true);
                ToggleControls(true);
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
            }
            return;
        }
		
        private void OnBtnMoveRefTarget_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike the other move buttons, this does not disable the controls while the move
                // runs.
                m_Ctrl.MoveRefTarget();
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
            }
            return;
        }

        /// <summary>
        /// Handles releasing of unmanaged resources when the AxesControlGUI is released
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose; the controller is
            // closed on both this path and the finalizer path. Clearing m_Ctrl keeps a second call
            // from closing it again.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            if (m_Ctrl != null)
            {
                m_Ctrl.Close();
            }
            m_Ctrl = null;

            base.Dispose(disposing);
            return;
        }
    }
}
