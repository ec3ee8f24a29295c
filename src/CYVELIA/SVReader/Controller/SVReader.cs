/*
 * Drives the reader through asynchronous HAL operations whose outcome comes back in callbacks set
 * on HalDeviceControl. Each request first sets a transitional state, starts the HAL operation, and
 * the callback sets the final state and raises the events. Two states move together through
 * SetState: a detailed device state and a coarse instrument state, which tray moves leave
 * unchanged. Start and DeInit can block the caller on a ManualResetEvent until their callback has
 * run. All errors pass through EventError, which logs them and raises OnError.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Lib.Logging;
using CYVELIA.SVReader.HalPipeInterface.Arrayreader;
using CYVELIA.SVReader.Modes.SelfTest;
using CYVELIA.SVReader.Utils;

namespace CYVELIA.SVReader.Controller
{
    /// <summary>
    /// The reader core over the array reader HAL (HalDeviceControl). Start and DeInit initialise and
    /// release the instrument, OpenTray and CloseTray move the tray; each ends with its event. The
    /// remote control takes the reader with RequestControl and gives it back with ReleaseControl.
    /// </summary>
    public partial class SVReader : IReader
    {
        /// <summary>
        /// Coarse state returned by GetInstrumentState; the scan code switches it to and from
        /// Scanning.
        /// </summary>
        public enum InstrumentState
        {
            NotInitialized,
            Initializing,
            Idle,
            Scanning,
            ShuttingDown,
            Error
        }

        private readonly SystemConfig _systemConfig;
        private readonly HalDeviceControl _deviceControl;
        /// <summary>
        /// Guards only _controlled, so the check and set in RequestControl happen as one step
        /// between threads.
        /// </summary>
        private readonly object _lock = new object();
        private bool _controlled;
        private InstrumentState _instrumentState = InstrumentState.NotInitialized;

        public event StartupFinishedHandlerEx OnInitDoneEx;
        public event ShutdownCompletedHandler OnShutdownCompleted;
        public event ShutdownCompletedHandlerEx OnShutdownCompletedEx;
        public event TrayActionHandler OnTrayOpened;
        public event TrayActionHandler OnTrayClosed;
        public event TrayActionHandlerEx OnTrayOpenedEx;
        public event TrayActionHandlerEx OnTrayClosedEx;
        public event ScanDoneHandlerEx OnScanDoneEx;
        public event ScanDoneResultHandler OnScanDoneResult;
        public event ExperimentDoneHandler OnExperimentDone;
        public event ScanAbortedHandler OnScanAborted;
        public event ErrorHandler OnError;

        /// <summary>
        /// The HAL callbacks are wired before any operation can start; the error callback drops the
        /// HAL's title argument.
        /// </summary>
        public SVReader(SystemConfig systemConfig)
        {
            _systemConfig = systemConfig;
            _deviceControl = new HalDeviceControl(systemConfig.HalConfigPath, systemConfig.HalMode);
            _deviceControl.OnError = (id, text, error, title) => EventError(id, text, error);
            _deviceControl.TrayOpened = DeviceTrayOpened;
            _deviceControl.TrayClosed = DeviceTrayClosed;
            CurrentDeviceState = DeviceController.DeviceState.Uninitialized;
            // The self-test configuration is read from the HAL configuration path into Globals at
            // construction.
            Globals.SelfTestConfig = SelfTestConfig.Load(systemConfig.HalConfigPath);
        }

        public HalDeviceControl HalDeviceControl
        {
            get { return _deviceControl; }
        }

        public DeviceController.DeviceState CurrentDeviceState { get; private set; }

        public void Start(bool wait)
        {
            var done = new ManualResetEvent(false);
            SetState(DeviceController.DeviceState.Initializing, InstrumentState.Initializing);
            // The callback is set before StartInit so that a completion cannot arrive with no
            // handler in place.
            _deviceControl.InitDone = err =>
            {
                // A null error means success and gives Ready/Idle; otherwise both states go to
                // Error and the message goes out through OnError.
                if (err == null)
                {
                    SetState(DeviceController.DeviceState.Ready, InstrumentState.Idle);
                }
                else
                {
                    SetState(DeviceController.DeviceState.Error, InstrumentState.Error);
                    EventError(-1, "Initialization of the reader failed: " + err.Message, err);
                }
                // The waiter is released before OnInitDoneEx runs, so it may continue while
                // listeners are still handling the event.
                done.Set();
                StartupFinishedHandlerEx handler = OnInitDoneEx;
                if (handler != null) handler(err);
            };
            _deviceControl.StartInit();
            // WaitOne has no timeout: the caller waits until the HAL reports.
            if (wait) done.WaitOne();
        }

        public void DeInit(bool wait)
        {
            var done = new ManualResetEvent(false);
            SetState(DeviceController.DeviceState.ShuttingDown, InstrumentState.ShuttingDown);
            _deviceControl.ShutdownDone = err =>
            {
                // The state returns to Uninitialized/NotInitialized whether or not the HAL reports
                // an error.
                SetState(DeviceController.DeviceState.Uninitialized, InstrumentState.NotInitialized);
                done.Set();
                // A waiting caller (Close, the AR remote's init and shutdown) sees the end itself;
                // the completion events end the program (MainForm closes on OnShutdownCompleted).
                if (wait) return;
                ShutdownCompletedHandlerEx handlerEx = OnShutdownCompletedEx;
                if (handlerEx != null) handlerEx(err);
                ShutdownCompletedHandler handler = OnShutdownCompleted;
                if (handler != null) handler();
            };
            _deviceControl.StartShutdown();
            if (wait) done.WaitOne();
        }

        /// <summary>
        /// Ends the use of the reader: a HAL still open (no DeInit before) is released here.
        /// </summary>
        public void Close()
        {
            // A non-null ReaderHal means the HAL is still open; Close then blocks in DeInit, and
            // because wait is true no shutdown events are raised.
            if (_deviceControl.ReaderHal != null)
            {
                DeInit(true);
            }
        }

        public void OpenTray()
        {
            // Only the device state changes here. A throw from StartOpenTray takes the same
            // completion path as a failure reported later, so OnTrayOpenedEx is still raised.
            SetState(DeviceController.DeviceState.TrayOpening, _instrumentState);
            try
            {
                _deviceControl.StartOpenTray();
            }
            catch (Exception ex)
            {
                DeviceTrayOpened(ex);
            }
        }

        public void CloseTray()
        {
            // Same pattern as OpenTray; a successful close returns the device state to Ready.
            SetState(DeviceController.DeviceState.TrayClosing, _instrumentState);
            try
            {
                _deviceControl.StartCloseTray();
            }
            catch (Exception ex)
            {
                DeviceTrayClosed(ex);
            }
        }

        public List<VersionInfo> GetVersionInfo()
        {
            // The reader's own version comes first; HAL entries are added only when a HAL exists
            // and reports them, so before Start the list holds one entry.
            var list = new List<VersionInfo> { new VersionInfo("SVReader", Application.ProductVersion) };
            IArrayReader hal = _deviceControl.ReaderHal;
            if (hal != null && hal.VersionInfo != null)
            {
                list.AddRange(hal.VersionInfo);
            }
            return list;
        }

        public string GetSerialNo()
        {
            IArrayReader hal = _deviceControl.ReaderHal;
            if (hal == null)
            {
                throw new Exception("The reader is not initialized.");
            }
            return hal.SerialNo;
        }

        public InstrumentState GetInstrumentState()
        {
            return _instrumentState;
        }

        public bool RequestControl()
        {
            lock (_lock)
            {
                // Only the first caller after a release gets true; ReleaseControl does not check
                // who holds control.
                if (_controlled) return false;
                _controlled = true;
                return true;
            }
        }

        public void ReleaseControl()
        {
            lock (_lock)
            {
                _controlled = false;
            }
        }

        public void EventError(int errorId, string errorText, Exception error)
        {
            // The error is logged even when OnError has no subscriber.
            SVLogger.Error(errorText, error);
            ErrorHandler handler = OnError;
            if (handler != null) handler(errorId, errorText, error);
        }

        private void DeviceTrayOpened(Exception err)
        {
            TrayDone(err, DeviceController.DeviceState.TrayOpen, OnTrayOpened, OnTrayOpenedEx, "Opening the tray failed: ");
        }

        private void DeviceTrayClosed(Exception err)
        {
            TrayDone(err, DeviceController.DeviceState.Ready, OnTrayClosed, OnTrayClosedEx, "Closing the tray failed: ");
        }

        /// <summary>
        /// Success sets the reached state and raises the plain event; failure sets Error and
        /// reports through OnError without the plain event. The Ex event fires in both cases, with
        /// null on success.
        /// </summary>
        private void TrayDone(Exception err, DeviceController.DeviceState reached, TrayActionHandler handler, TrayActionHandlerEx handlerEx, string errorText)
        {
            if (err == null)
            {
                SetState(reached, _instrumentState);
                if (handler != null) handler();
            }
            else
            {
                SetState(DeviceController.DeviceState.Error, _instrumentState);
                EventError(-1, errorText + err.Message, err);
            }
            if (handlerEx != null) handlerEx(err);
        }

        /// <summary>
        /// Device and instrument state are written as a pair; after construction, every state
        /// change of the reader goes through here.
        /// </summary>
        private void SetState(DeviceController.DeviceState deviceState, InstrumentState instrumentState)
        {
            CurrentDeviceState = deviceState;
            _instrumentState = instrumentState;
        }
    }
}
