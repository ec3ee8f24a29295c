/*
 * A Windows Forms window that connects to a remote instrument through an IClientProxy from
 * ClientFactory.Connect, then lets the user initialize it, query it, move the tray and run one
 * mode at a time. Three flags (_connected, _initialized, _modeActive) hold the session state. Each
 * handler changes them and then calls UpdateGui, which derives every control's enabled state from
 * them. The expected order is connect, then init (its async callback sets _initialized), then
 * start a mode on the selected tab. UpdateGui and SetLog check InvokeRequired and re-post to the
 * UI thread, so client callbacks may run on other threads.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using CYVELIA.AR.Remote.Base;
using CYVELIA.AR.Remote.Client;

namespace CYVELIA.AR.Remote.ClientApplication
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Null while disconnected. It is set by a successful connect, and disposed and cleared on
        /// disconnect or when the proxy reports a lost connection.
        /// </summary>
        private IClientProxy _client;
        /// <summary>
        /// _initialized becomes true only in the init callback and is cleared by Cleanup.
        /// _modeActive is set by a started mode and cleared by Stop or Cleanup.
        /// </summary>
        private bool _modeActive, _connected, _initialized;
        /// <summary>
        /// Read once at load and passed to ClientFactory.Connect. A missing setting gives null,
        /// which Convert.ToInt32 turns into 0.
        /// </summary>
        private int _timeoutInMs;
        public FrmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A non-numeric timeout throws here and is reported. UpdateGui still runs, so the form
        /// opens in the disconnected state either way.
        /// </summary>
        private void FrmMainLoad(object sender, EventArgs e)
        {
            try
            {
                _txtServerIp.Text = ConfigurationManager.AppSettings["remote_ip"];
                _txtServerPort.Text = ConfigurationManager.AppSettings["remote_port"];
                _timeoutInMs = Convert.ToInt32(ConfigurationManager.AppSettings["remote_timeoutInMs"]);
            }
            catch (Exception ex)
            {
                SetErrorLog("in app.config file", ex);
            }

            UpdateGui();
        }

        /// <summary>
        /// The flip at the end serves both branches. A failed connect returns early, so _connected
        /// stays false and the GUI is untouched.
        /// </summary>
        private void BtnConnectClick(object sender, EventArgs e)
        {
            if (_connected)
            {
                Cleanup();
                _client.Dispose();
                _client = null;
            }
            else
            {
                try
                {
                    Action<Exception> onAsyncExceptionReceived = ex =>SetLog(string.Format("Error occured, reason: {0}", ex.Message));
                    // Runs when the proxy reports the connection lost. It does the same teardown
                    // as Disconnect, but sets _connected itself because the flip below does not
                    // run for it.
                    Action onShutdown = () =>
                    {
                        SetLog("Connection was lost.");
                        Cleanup();
                        _client.Dispose();
                        _client = null;
                        _connected = false;
                        UpdateGui();
                    };
                    // A non-numeric port makes Convert.ToInt32 throw; the catch below reports it
                    // as a connect error.
                    _client = ClientFactory.Connect(_txtServerIp.Text, Convert.ToInt32(_txtServerPort.Text), _timeoutInMs, onAsyncExceptionReceived, onShutdown);
                }
                catch (Exception ex)
                {
                    SetErrorLog("connecting", ex);
                    return;
                }
            }
            _connected = !_connected;
            UpdateGui();
            // This must follow UpdateGui, because it logs the status label text that UpdateGui has
            // just written.
            _txtLog.Text += string.Format("{0}{1}", _lblStatus.Text, Environment.NewLine);
        }

        /// <summary>
        /// Cleanup runs before the proxy is disposed, so an active mode is stopped while the proxy
        /// still exists.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                Cleanup();
                if(_client != null)
                    _client.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Worked case: connected, initialized, no mode running. Init is disabled, both groups are
        /// enabled, Start, Load and Unload are enabled and Stop is disabled.
        /// </summary>
        private void UpdateGui()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateGui));
                return;
            }
            _lblStatus.Text = _connected ? "Status: Connected" : "Status: Disconnected";
            _btnConnect.Text = _connected ? "Disconnect" : @"Connect";
            _txtServerIp.Enabled = !_connected;
            _btnInit.Enabled = _connected && !_initialized;
            _btnShutdown.Enabled = _connected && _initialized && !_modeActive;
            _grpInstrument.Enabled = _connected && _initialized;
            _grpModes.Enabled = _connected && _initialized;
            _btnStartMode.Enabled = !_modeActive;
            _btnStopMode.Enabled = _modeActive;
            _btnLoadSample.Enabled = !_modeActive;
            _btnUnloadSample.Enabled = !_modeActive;
            // Where a control is assigned twice, the later line decides; here the shutdown button
            // ends up following _initialized alone.
            _btnInit.Enabled = _connected && !_initialized;
            _btnShutdown.Enabled = _initialized;
            _tabLibraryMode.Enabled = _modeActive;
            _tabScanMode.Enabled = _modeActive;
            _tabSetupMode.Enabled = _modeActive;
        }

        /// <summary>
        /// Stops an active mode on the server and disposes its mode object. Any exception is
        /// swallowed so disconnect, shutdown, dispose and the lost-connection path still go on. If
        /// StopMode throws, _modeActive keeps its value.
        /// </summary>
        private void Cleanup()
        {
            try
            {
                _initialized = false;
                if (_modeActive)
                {
                    _client.StopMode();
                    if (CurrentModeControl != null && CurrentModeControl.Mode != null) CurrentModeControl.Mode.Dispose();
                    _modeActive = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// Takes the first child of the selected tab as the mode control. It is null for no tab, an
        /// empty tab, or a child that is not an IModeControl.
        /// </summary>
        private IModeControl CurrentModeControl
        {
            get
            {
                if (_tabCtlModes.SelectedTab == null || _tabCtlModes.SelectedTab.Controls.Count == 0)
                    return null;
                return _tabCtlModes.SelectedTab.Controls[0] as IModeControl;
            }
        }

        /// <summary>
        /// On success only the GUI is refreshed, because Cleanup cleared _initialized before the
        /// shutdown request was sent. On error UpdateGui is skipped.
        /// </summary>
        private void ClientOnStartShutdownDone(AsyncStatus asyncStatus)
        {
            if (asyncStatus.Exception != null)
            {
                SetErrorLog("on shutdown", asyncStatus.Exception);
                return;
            }
            SetLog("Shutdown done.");
            UpdateGui();
        }

        private void ClientOnStartInitDone(AsyncStatus asyncStatus)
        {
            // UpdateGui re-enables the init button that BtnInitClick disabled, since _initialized
            // is still false.
            if (asyncStatus.Exception != null)
            {
                SetErrorLog("initializing", asyncStatus.Exception);
                UpdateGui();
                return;
            }
            SetLog("Initialization done.");
            _initialized = true;
            UpdateGui();
        }

        /// <summary>
        /// Off the UI thread the append is queued with BeginInvoke, so the text appears later
        /// rather than before this returns.
        /// </summary>
        private void SetLog(string message)
        {
            if (_txtLog.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => SetLog(message)));
                return;
            }
            _txtLog.AppendText(message + Environment.NewLine);
        }

        /// <summary>
        /// The log gets the message plus the stack trace; the dialog shows only the short message.
        /// </summary>
        private void SetErrorLog(string activity, Exception ex)
        {
            var message = string.Format("Error {0}: {1}", activity, ex.Message);
            SetLog(message + Environment.NewLine + ex.StackTrace);
            MessageBox.Show(message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void BtnInitClick(object sender, EventArgs e)
        {
            try
            {
                // The wait cursor covers only the call that starts init, not the wait for its
                // callback.
                Cursor.Current = Cursors.WaitCursor;
                // Blocks a second init request while one is still pending. The button comes back
                // through UpdateGui when the init's callback reports it done or failed.
                _btnInit.Enabled = false;
                _client.StartInit(ClientOnStartInitDone);
            }
            catch (Exception ex)
            {
                SetErrorLog("while initializing", ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void BtnShutdownClick(object sender, EventArgs e)
        {
            try
            {
                // Cleanup runs first, so the local flags are cleared and an active mode is stopped
                // even if the shutdown request throws.
                Cleanup();
                _client.StartShutdown(ClientOnStartShutdownDone);
            }
            catch (Exception ex)
            {
                SetErrorLog("during shutdown", ex);
            }
        }

        private void BtnCurInstrumentStatusClick(object sender, EventArgs e)
        {
            try
            {
                // The status is read twice, once for the log line and once for the text box.
                SetLog(string.Format("Current instrument status = {0}", _client.CurInstrumentStatus));
                _txtInstrStatus.Text = _client.CurInstrumentStatus.ToString();
            }
            catch (Exception ex)
            {
                SetErrorLog("getting instrument status", ex);
            }
        }

        /// <summary>
        /// The log handler is attached before the mode starts. If StartMode throws, the handler
        /// stays attached, _modeActive stays false, and UpdateGui still runs.
        /// </summary>
        private void BtnStartModeClick(object sender, EventArgs e)
        {
            if (CurrentModeControl == null)
                return;
            try
            {
                CurrentModeControl.Init();
                CurrentModeControl.LogReceived += ModeOnLogReceived;
                // The mode type follows the control's class; for example, the scan tab's
                // UcScanMode gets StartMode<IScanMode>. Any other control throws
                // NotSupportedException, which the catch reports.
                if (CurrentModeControl is UcScanMode)
                    CurrentModeControl.Mode = _client.StartMode<IScanMode>();
                else if (CurrentModeControl is UcSetupMode)
                    CurrentModeControl.Mode = _client.StartMode<ISetupMode>();
                else if (CurrentModeControl is UcLibraryMode)
                    CurrentModeControl.Mode = _client.StartMode<ILibraryMode>();
                else
                    throw new NotSupportedException("Unknown mode");

                _modeActive = true;
            }
            catch (Exception ex)
            {
                SetErrorLog("starting mode", ex);
            }
            UpdateGui();
        }

        private void ModeOnLogReceived(object sender, LogReceivedEventArgs args)
        {
            SetLog(args.Message);
        }

        /// <summary>
        /// Unlike Cleanup, this does not dispose the mode object. If StopMode throws, the handler
        /// and flag are left as they were.
        /// </summary>
        private void BtnStopModeClick(object sender, EventArgs e)
        {
            try
            {
                _client.StopMode();
                CurrentModeControl.LogReceived -= ModeOnLogReceived;
                _modeActive = false;
                UpdateGui();
            }
            catch (Exception ex)
            {
                SetErrorLog("stopping mode", ex);
            }
        }

        /// <summary>
        /// Tab changes are cancelled while a mode runs, so CurrentModeControl keeps returning the
        /// running mode's control, which Stop and Cleanup depend on.
        /// </summary>
        private void TabCtlModesSelecting(object sender, TabControlCancelEventArgs e)
        {
            if (_modeActive)
            {
                e.Cancel = true;
                MessageBox.Show("Could not switch mode.\r\nPlease stop current mode first.",
                                "Mode switch not possible", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void BtnInstrIdClick(object sender, EventArgs e)
        {
            try
            {
                _txtInstrId.Text = _client.InstrumentId;
            }
            catch (Exception ex)
            {
                SetErrorLog("getting instrument id", ex);
            }
        }

        private void BtnVersionInfoClick(object sender, EventArgs e)
        {
            try
            {
                // The box is cleared first and each entry goes on its own line; a null collection
                // leaves it empty.
                _txtVersionInfos.Text = "";
                if (_client.VersionInfo != null)
                {
                    foreach (var vi in _client.VersionInfo)
                    {
                        _txtVersionInfos.Text += vi + Environment.NewLine;
                    }
                }
            }
            catch (Exception ex)
            {
                SetErrorLog("getting version", ex);
            }
        }

        private void BtnInstrFoldersClick(object sender, EventArgs e)
        {
            try
            {
                // Same pattern as the version list: clear, then one folder per line, with nothing
                // shown for null.
                _txtInstrFolders.Text = "";
                if (_client.SystemFolders != null)
                {
                    foreach (var vi in _client.SystemFolders)
                    {
                        _txtInstrFolders.Text += vi + Environment.NewLine;
                    }
                }
            }
            catch (Exception ex)
            {
                SetErrorLog("getting instrument folders", ex);
            }
        }

        private void BtnUnloadSampleClick(object sender, EventArgs e)
        {
            try
            {
                // The callback logs the same text whatever the AsyncStatus holds; unlike init and
                // shutdown it does not check status.Exception.
                _client.StartUnloadSample(status => SetLog("Sample unloaded."));
            }
            catch (Exception ex)
            {
                SetErrorLog("unloading sample", ex);
            }
        }

        private void BtnLoadSampleClick(object sender, EventArgs e)
        {
            try
            {
                // Same as unload: the completion callback logs success text without inspecting the
                // status.
                _client.StartLoadSample(status => SetLog("Sample loaded."));
            }
            catch (Exception ex)
            {
                SetErrorLog("loading sample", ex);
            }
        }
    }
}
