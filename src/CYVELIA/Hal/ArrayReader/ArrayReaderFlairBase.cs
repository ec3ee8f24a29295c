/*
 * Drives image acquisition for a camera-based array reader and reports each captured frame to a
 * completion handler supplied by the caller. It also installs a coordinate transform on the
 * movement control. Snap and Grab both go through StartAcq, which stops any running acquisition,
 * starts the camera and fires one trigger guarded by a one-shot watchdog timer. A captured frame
 * stops the watchdog and, in Grab mode, triggers again. A watchdog expiry first re-triggers, then
 * reopens the camera, and finally reports failure. Frame events, capture errors and the timer
 * callback all share the mode, the handler and the two retry counters.
 */
using System;
using System.Threading;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using Valrarix.BeldaRo;
using CYVELIA.Hal.Interfaces;
using Microsoft.Win32;

namespace CYVELIA.Hal.ArrayReader
{
    // ====================================================================================================
    internal abstract class ArrayReaderFlairBase : ArrayReaderBase
    {
        /// <summary>
        /// Added to the camera exposure time to give the watchdog delay; with a 100 ms exposure the
        /// timer fires after 2100 ms.
        /// </summary>
        private const int TimeOffsetMs = 2000; // [ms]
        private const int MaxNofReTriggers = 3;
        private const int MaxNofReOpens = 3;
        protected MiscCalibdata m_miscCalibData;
        private AcquisitionDone m_acqDoneHandler;
        private eAcqMode m_curAcqMode;
        private Timer m_timer;
        /// <summary>
        /// Counts consecutive re-triggers after a timeout; it is cleared by TriggerCamera and by
        /// each reopen.
        /// </summary>
        private int m_nofReTriggers;
        /// <summary>
        /// Counts reopens in the current acquisition; it is reset in OpenCamera and StartAcq, and
        /// reaching MaxNofReOpens ends retrying.
        /// </summary>
        private int m_nofReOpens;

        private enum eAcqMode
        {
            /// <summary>
            /// In Standby, captured frames and timeouts are not reported to the done handler.
            /// </summary>
            Standby = 0,
            Grab = 1,
            Snap = 2
        }

        // ================================================================================================
        protected ArrayReaderFlairBase(ArrayReaderModelInfo modelInfo, ILog logService, InitProgress initProgress) :
            base(modelInfo, logService, initProgress)
        {
        }

        // ================================================================================================
        protected override void OpenMovementControl(bool disableZ2 = false)
        {
            base.OpenMovementControl(disableZ2);

            // Coordinate transformation: user <-> controller
            var c = new ReaderCoordTransformationConfig
            {
                AxisX = new AxisTransformationConfig(103.5, true),

                AxisY = new AxisTransformationConfig(67.5, true),

                AxisZ = new AxisTransformationConfig(3.8, true),
            };
            // Each axis gets its own transformation config before the transformer is installed on
            // the movement control.
            _movementControl.SetupAxesCoordTransformer(c);
        }

        // ================================================================================================
        protected override void OpenCamera()
        {
            // The device manager is used only to check that a camera is present; it is disposed
            // before the camera object is created.
            using (var m = new CSVDeviceManager())
            {
                m.Scan();
                CameraDev = m.GetDeviceInfos();
                if (CameraDev.Length == 0)
                {
                    throw new ArrayReaderDetectionException("Camera not found", ArrayReaderDetectionException.ErrorCodes.CameraNotFound);
                }
            }

            m_curAcqMode = eAcqMode.Standby;

            // Create and init camera object
            Camera = new CSVCamera();
            base.OpenCamera();
            Camera.SetCapCurrent(2002, 50.0);   // ADC conversion (FXD conversion time cap), 50 us
            Camera.TriggerMode = eSVTriggerMode.TRIGGER_EXTERN;                     // Use our trigger only

            // Handlers are attached only after the camera is configured for external triggering,
            // so every reported frame comes from DoTrigger.
            Camera.EvFrameCaptured += OnCameraFrameCaptured;
            Camera.EvFrameCaptureError += OnCameraCaptureError;

            // The watchdog is created disarmed and is armed only by TriggerCamera or OnTimeout.
            m_timer = new Timer(OnTimeout, null, Timeout.Infinite, Timeout.Infinite);
            m_nofReOpens = 0;
        }

        // ================================================================================================
        protected override void OnClosingCamera()
        {
            // Handlers are detached before Freeze so that frames or errors raised while stopping
            // do not reach the handlers.
            Camera.EvFrameCaptured -= OnCameraFrameCaptured;
            Camera.EvFrameCaptureError -= OnCameraCaptureError;

            Camera.Freeze();

            if (m_timer != null)
            {
                m_timer.Dispose();
                m_timer = null;
            }
        }

        // ================================================================================================
        private void OnCameraFrameCaptured(object sender, CSVEventFrameCaptured e)
        {
            // Disarm the watchdog first so a late timeout cannot re-trigger after a frame has
            // already arrived.
            m_timer.Change(Timeout.Infinite, Timeout.Infinite);
            _imgFromCamera = null;
            Camera.GetImage(ref e, out _imgFromCamera);

            // The done handler is called on every frame, including each frame of a grab.
            if ((m_curAcqMode != eAcqMode.Standby) && (m_acqDoneHandler != null))
            {
                m_acqDoneHandler(-1, new OperationResult());
            }

            if (m_curAcqMode == eAcqMode.Grab)
            {
                // Grab keeps acquiring by triggering again, which also re-arms the watchdog.
                TriggerCamera();
            }
        }


        // ================================================================================================
        private void OnCameraCaptureError(CSVCamera sender, CSVException ex)
        {
            SVLogger.Warning("!! Camera capture error: ", ex);

            // Abort if too many reopen fails...
            if (m_nofReOpens == MaxNofReOpens)
            {
                m_timer.Change(Timeout.Infinite, Timeout.Infinite);
                m_acqDoneHandler(-1, new OperationResult(
                        false,
                        "Image acquisition error\n",
                        new CameraException("USB Transfer Error. Please reduce Camera USB Speed!\n", CameraException.ErrorCodes.ImageTransmissionError, ex)));
            }
        }

        // ================================================================================================
        private void StartAcq(AcquisitionDone done, bool doGrab)
        {
            // StopAcq sets Standby and disarms the watchdog, so events left over from a previous
            // acquisition are not reported to the new handler.
            StopAcq();
            m_acqDoneHandler = done;
            if (doGrab)
            {
                Camera.StartGrab();
            }
            else
            {
                Camera.StartSnap();
            }
            m_nofReOpens = 0;
            // The mode changes only after this pause, so a frame that arrives during the 200 ms is
            // still treated as Standby and is not reported.
            Thread.Sleep(200);
            m_curAcqMode = doGrab ? eAcqMode.Grab : eAcqMode.Snap;
            TriggerCamera();
        }

        // ================================================================================================
        private void StopAcq()
        {
            m_curAcqMode = eAcqMode.Standby;
            m_timer.Change(Timeout.Infinite, Timeout.Infinite);
            if (Camera.GetStatus().Status != eSVCameraStatus.READY)
            {
                Camera.Freeze();
            }
        }

        // ================================================================================================
        // ================================================================================================
        public override void StartSnap(AcquisitionDone done)
        {
            StartAcq(done, false);
        }

        // ================================================================================================
        public override void StartGrab(AcquisitionDone done)
        {
            StartAcq(done, true);
        }

        // ================================================================================================
        public override void AbortSnap()
        {
            StopAcq();
        }

        // ================================================================================================
        public override void AbortGrab()
        {
            StopAcq();
        }


        // ================================================================================================
        private void TriggerCamera()
        {
            // The watchdog delay is exposure plus offset, in milliseconds, and the timer fires
            // once.
            var expTime = (int)Camera.ExposureTime + TimeOffsetMs;
            // A fresh trigger starts a new re-trigger sequence.
            m_nofReTriggers = 0;
            m_timer.Change(expTime, Timeout.Infinite);
            Camera.DoTrigger();
        }

        // ================================================================================================
        // Timeout may occur e.g. due to camera reseting (dark image should not occur)
        private void OnTimeout(object state)
        {
            // With both limits at 3, a frame that never arrives gets three re-triggers, then a
            // reopen, and this repeats until the third reopen. The timeout after that lands here
            // and stops the timer. An active acquisition is then reported as failed to the done handler.
            if ((m_curAcqMode == eAcqMode.Standby) || (m_nofReOpens == MaxNofReOpens))
            {
                m_timer.Change(Timeout.Infinite, Timeout.Infinite);
                if (m_nofReOpens == MaxNofReOpens)
                {
                    SVLogger.Error(">> AcquisitionTimeout: Max number of reopens reached");
                    if ((m_curAcqMode != eAcqMode.Standby) && (m_acqDoneHandler != null))
                    {
                        m_acqDoneHandler(-1, new OperationResult(
                                false,
                                "Image acquisition error\n",
                                new CameraException("Camera acquisition timeout\n", CameraException.ErrorCodes.ImageTransmissionError, new TimeoutException("Max number of reopens reached"))));
                    }
                }
                return;
            }

            // After three re-triggers in a row, the camera is reopened instead of frozen, and the
            // re-trigger count starts over.
            if (m_nofReTriggers == MaxNofReTriggers)
            {
                SVLogger.Warning(">> AcquisitionTimeout: re-opening camera...");
                try
                {
                    Camera.ReOpen();
                }
                catch (Exception e)
                {
                    SVLogger.Warning(">> Exception while re-opening camera: " + e, e);
                }
                m_nofReTriggers = 0;
                m_nofReOpens++;
            }
            else
            {
                SVLogger.Warning(">> AcquisitionTimeout: re-triggering...");
                try
                {
                    Camera.Freeze();
                }
                catch (Exception e)
                {
                    SVLogger.Warning(">> Exception during camera freeze: " + e, e);
                }
                // This gives the camera time to settle after Freeze before acquisition restarts
                // below.
                Thread.Sleep(300);
                m_nofReTriggers++;
            }

            if (m_curAcqMode != eAcqMode.Standby)
            {
                if (m_curAcqMode == eAcqMode.Grab)
                {
                    Camera.StartGrab();
                }
                else if (m_curAcqMode == eAcqMode.Snap)
                {
                    Camera.StartSnap();
                }
                Thread.Sleep(300);
                // The timer is copied into a local because OnClosingCamera can dispose it and set
                // the field to null while this callback is running.
                var timer = m_timer;
                if (timer == null)
                {
                    return;
                }
                // The trigger is repeated inline rather than through TriggerCamera, because
                // TriggerCamera would reset m_nofReTriggers to zero and the reopen branch would
                // never be reached.
                var expTime = (int)Camera.ExposureTime + TimeOffsetMs;
                timer.Change(expTime, Timeout.Infinite);
                Camera.DoTrigger();
            }
        }
    }
}
