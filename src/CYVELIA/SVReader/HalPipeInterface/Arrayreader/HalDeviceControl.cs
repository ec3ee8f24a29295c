/*
 * Drives the instrument through an array reader HAL object that is created on init and disposed on
 * shutdown, with ReaderHal and Globals.HalArrayReader kept in step. Init and shutdown run on
 * background threads through Run. Tray moves hand their completion to the HAL's movement calls. In
 * both cases the outcome reaches the matching callback as null on success or as an exception, on
 * the thread that finishes the work. Tray moves need StartInit to have completed first.
 */
using System;
using System.Threading;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Lib.Logging;
using CYVELIA.SVReader.Controller;

namespace CYVELIA.SVReader.HalPipeInterface.Arrayreader
{
    /// <summary>
    /// The instrument through the array reader HAL: StartInit creates the reader with
    /// ArrayReaderFactory from the config folder in the configured HAL mode, StartShutdown disposes
    /// it, the tray moves through IMovementControl and the LEDs through IStateIndicator. Each Start*
    /// runs on its own thread and ends with its completion callback (null or the error).
    /// </summary>
    public class HalDeviceControl : IDeviceControl, ILog
    {
        private readonly string _configDir;
        private readonly EArrayReaderHALMode _halMode;

        public HalDeviceControl(string configDir, EArrayReaderHALMode halMode)
        {
            _configDir = configDir;
            _halMode = halMode;
        }

        public ErrorHandler OnError { get; set; }

        public Action<Exception> InitDone { get; set; }
        public Action<Exception> ShutdownDone { get; set; }
        public Action<Exception> TrayOpened { get; set; }
        public Action<Exception> TrayClosed { get; set; }

        public IArrayReader ReaderHal { get; private set; }

        /// <summary>
        /// Before init or after shutdown the answer comes from the mode: any mode other than Normal
        /// counts as virtual.
        /// </summary>
        public bool IsVirtual
        {
            get { return ReaderHal != null ? ReaderHal.IsVirtual : _halMode != EArrayReaderHALMode.Normal; }
        }

        public void StartInit()
        {
            Run("HalDeviceControl.Init", () =>
            {
                // A second init reuses the existing reader instead of creating another; this
                // object is passed as the HAL's log, and init progress goes only to the info log.
                if (ReaderHal == null)
                {
                    ReaderHal = ArrayReaderFactory.Create(_configDir, this, (step, info, done, result) => SVLogger.Info("HAL init: " + info), _halMode);
                }
                Globals.HalArrayReader = ReaderHal;
                SetReady();
            }, InitDone);
        }

        public void StartShutdown()
        {
            Run("HalDeviceControl.Shutdown", () =>
            {
                // ReaderHal and the global are cleared before Dispose, so calls made in the
                // meantime find no reader: indicator changes do nothing and tray moves throw.
                IArrayReader hal = ReaderHal;
                ReaderHal = null;
                Globals.HalArrayReader = null;
                if (hal != null)
                {
                    hal.Dispose();
                }
            }, ShutdownDone);
        }

        public void StartOpenTray()
        {
            // When no reader exists, Movement throws InvalidOperationException here on the
            // caller's thread, and TrayOpened is not called.
            Movement.StartUnload(result => Done(result, TrayOpened));
        }

        public void StartCloseTray()
        {
            Movement.StartLoad(result => Done(result, TrayClosed));
        }

        /// <summary>
        /// Turning the error LED off sets Ready, whatever state was shown before.
        /// </summary>
        public void EnableErrorLED(bool bEnable)
        {
            SetIndicator(bEnable ? StateIndicatorState.Error : StateIndicatorState.Ready);
        }

        public void SetBusy()
        {
            SetIndicator(StateIndicatorState.Busy);
        }

        public void SetReady()
        {
            SetIndicator(StateIndicatorState.Ready);
        }

        void ILog.Log(LogLevel level, string message)
        {
            // Only Error and Warning keep their level; every other HAL level is logged as
            // information.
            SVLogger.Log(level == LogLevel.Error ? eSVLogLevel.Error : level == LogLevel.Warning ? eSVLogLevel.Warning : eSVLogLevel.Information, message);
        }

        private IMovementControl Movement
        {
            get
            {
                if (ReaderHal == null)
                {
                    throw new InvalidOperationException("The reader is not initialized.");
                }
                return ReaderHal.MovementControl;
            }
        }

        private void SetIndicator(StateIndicatorState state)
        {
            // Indicator failures are only logged, so an LED problem does not abort the init or
            // other call that set it.
            try
            {
                if (ReaderHal != null && ReaderHal.StateIndicator != null)
                {
                    ReaderHal.StateIndicator.State = state;
                }
            }
            catch (Exception ex)
            {
                SVLogger.Warning("HalDeviceControl: state indicator", ex);
            }
        }

        private static void Done(OperationResult result, Action<Exception> done)
        {
            Exception error = null;
            // A null result counts as a failure with the message "no result"; a failed result
            // without an exception gets one built from its message.
            if (result == null || !result.Ok)
            {
                error = (result != null && result.Exception != null) ? result.Exception : new Exception(result != null ? result.Message : "no result");
            }
            if (done != null)
            {
                done(error);
            }
        }

        private static void Run(string name, Action work, Action<Exception> done)
        {
            // An exception from the work is logged and passed to done instead of escaping the
            // thread; done runs on this worker thread after the work, whether it failed or not.
            var thread = new Thread(() =>
            {
                Exception error = null;
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    SVLogger.Error(name, ex);
                    error = ex;
                }
                if (done != null)
                {
                    done(error);
                }
            });
            thread.Name = name;
            // As a background thread it does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// The device control when running without hardware: LED and busy calls do nothing.
        /// </summary>
        public class DummyDeviceControl : IDeviceControl
        {
            /// <summary>
            /// Every call returns at once and this class has no completion callbacks, so no device
            /// work is ever done or reported.
            /// </summary>
            public ErrorHandler OnError { get; set; }
            public void StartInit() { }
            public void StartShutdown() { }
            public void StartOpenTray() { }
            public void StartCloseTray() { }
            public void EnableErrorLED(bool bEnable) { }
            public void SetBusy() { }
            public void SetReady() { }
            public bool IsVirtual { get { return true; } }
        }
    }
}
