/*
 * Drives the single-LED camera reader. At construction it finds and opens the camera, registers
 * one illumination channel, opens the axes control, and picks a USB LED and EEPROM backend or a
 * virtual LED from the axes type, then runs the base initialisation steps. Acquisition is event
 * driven: StartSnap and StartGrab store one AcquisitionDone callback in _done, attach camera event
 * handlers and start the camera. The frame or error handler then stores the image in
 * _imgFromCamera and reports through _done. A snap takes one frame and detaches its handlers,
 * while a grab keeps them until AbortGrab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Valrarix.Devices;
using Valrarix.BeldaRo;
using CYVELIA.Hal.Interfaces;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;

namespace CYVELIA.Hal.ArrayReader
{
    /// <summary>
    /// Implementation of the clair HAL
    /// </summary>
    internal sealed class ArrayReaderClair : ArrayReaderBase
    {
        #region Private members

        /// <summary>
        /// Channel whose values are set once in the constructor; the private setters keep them
        /// read-only to callers.
        /// </summary>
        private class ClairChannel : IChannel
        {
            public ClairChannel(int ledIndex, string id, string description, double intensity, double exposureTimeMs)
            {
                LedIndex = ledIndex;
                ID = id;
                Description = description;
                Intensity = intensity;
                ExposureTimeMs = exposureTimeMs;
            }

            public int LedIndex { get; private set; }

            #region IChannel Members

            public string ID { get; private set; }

            public string Description { get; private set; }

            public double Intensity { get; private set; }

            public double ExposureTimeMs { get; private set; }
            #endregion
        }

        /// <summary>
        /// Limit that OnSnapTimeout compares its expiry count against.
        /// </summary>
        private const int NOF_SNAP_RETRIES = 3;
        /// <summary>
        /// Snap timeout in milliseconds, used as the due time of the one-shot timer started by
        /// StartSnap.
        /// </summary>
        private const long SNAP_TIMEOUT = 3000;
        /// <summary>
        /// Created for each snap and disposed when a frame arrives, on AbortSnap, or when the next
        /// StartSnap replaces it.
        /// </summary>
        private Timer _snapTimeoutTimer;
        private int _nofSnapRetries;
        /// <summary>
        /// Callback shared by snap and grab; each start overwrites it, so only the most recent
        /// caller is notified.
        /// </summary>
        private AcquisitionDone _done;
        /// <summary>
        /// Not read from the device here; it stays "n/a" until the SerialNo setter assigns a value.
        /// </summary>
        private string _serialNumber = "n/a";

        #endregion

        #region Constructor
        public ArrayReaderClair(ArrayReaderModelInfo modelInfo, ILog logService, InitProgress initProgress)
         : base(modelInfo, logService, initProgress)
        {
            InitProgressReporter reporter = new InitProgressReporter(initProgress);
            IsVirtual = false;

            // The camera is opened first because OpenCamera fills CameraDev, which the serial
            // lookup below reads.
            OpenCamera();
            reporter.StepCompleted("Created Camera");
            // LED-info
            // need intensity in percent and exposuretime in ms
            ClairChannel chnl = new ClairChannel(0, "0", "Standard", 50, 200);
            // The channel is added before CameraSensor is built on this reader.
            _channels.Add(chnl);
            _imageSensor = new CameraSensor(this);

            OpenMovementControl(false);

            // Real TMC axes select the SPI EEPROM user memory and the USB LED control, both
            // addressed by the CCMAddress of the first detected camera. CameraDev cannot be empty
            // here because OpenCamera throws in that case. Any other axes control gets a virtual
            // LED, and UserMemory is not set here.
            if (this.AxesControl is SVTMCAxesControl)
            {
                String serial = CameraDev.FirstOrDefault().CCMAddress;
                this.UserMemory = new ElroVelSpiEeprom(serial);
                LedControl = new ElroVelUsbLedControl(serial);
            }
            else
            {
                LedControl = new VirtualLedControl();
            }

            // LedControl is assigned before Init, InitLedState and PostInit run, in that order.
            Init();
            InitLedState();
            PostInit();
            reporter.StepCompleted("Initialized axes control", true, new OperationResult());

            _model = Model.Clair;
            ArrayReaderCapabilities.DarkImageCorrection = false;
        }
        #endregion

        #region IDevice Members

        public override string SerialNo
        {
            get
            {
                return _serialNumber;
            }
            internal set
            {
                _serialNumber = value;
            }
        }

        #endregion

        protected override void SetIllumination(IImageSensor sensor, List<Illumination> illuminations)
        {
            // Only one illumination is accepted; an empty list passes this check.
            if (illuminations.Count > 1)
                throw new Exception("CLAIR: can only set one illumination");

            Exception checkIlluminationsEx;
            bool checkIlluminationsResult
                = IsIlluminationsValid(sensor, illuminations, out checkIlluminationsEx);

            // A failed check throws only when it supplied an exception; a false result with a null
            // exception lets the call continue.
            if (!checkIlluminationsResult && checkIlluminationsEx != null)
                throw checkIlluminationsEx;
            double intens = 0d;
            // intens is reset for each channel, so the value sent is the one computed for the last
            // channel in sensor.Channels; a channel with no matching illumination leaves it at 0.
            foreach (IChannel ch in sensor.Channels)
            {
                Illumination ill = illuminations.Find((i) => { return i.Id == ch.ID; });
                intens = 0;
                if (ill != null)
                    intens = CorrectIntensity(ill.Intensity);
            }

            int parm1 = 1; //clair has only one LED
            // Cap 2000 is written before cap 2001, and the first receives the LED number 1.
            SetCameraCapCurrent(2000, parm1);
            
            // The corrected intensity is truncated and then clamped to at least 1: 37.8 becomes
            // 37, while 0.4 or an unmatched channel (0) becomes 1.
            int parm2 = (int)intens;
            if (parm2 < 1) parm2 = 1;
            SetCameraCapCurrent(2001, parm2);

        }

        protected override void OpenCamera()
        {
            // The device manager lives only for the scan; its device list stays in CameraDev after
            // disposal.
            using (CSVDeviceManager mgr = new CSVDeviceManager())
            {
                mgr.Scan();
                CameraDev = mgr.GetDeviceInfos();
                // Finding no camera aborts construction with a detection exception.
                if (CameraDev.Length == 0)
                    throw new ArrayReaderDetectionException("Camera not found", ArrayReaderDetectionException.ErrorCodes.CameraNotFound);
            }
            // Camera must exist before base.OpenCamera runs, and the ROI from CameraCalibration is
            // written only after it.
            Camera = new CSVCamera();
            base.OpenCamera();
            Camera.SetCapCurrent((int)eSVCameraCapID.BASE_ROI, CameraCalibration.ROI);
        }

        #region snap & grab

        /// <summary>
        /// Method called when timer expired because no frame is captured.
        /// </summary>
        /// <param name="state"></param>
        public void OnSnapTimeout(Object state)
        {
            // Each expiry increments _nofSnapRetries.
            if (++_nofSnapRetries == NOF_SNAP_RETRIES)
                return;
        }

        public override void StartSnap(AcquisitionDone done)
        {
            _done = done;

            // A timer left over from an earlier snap is disposed so it cannot fire into the new
            // one.
            if (_snapTimeoutTimer != null)
                _snapTimeoutTimer.Dispose();
            _snapTimeoutTimer = null;
            // Setup the timer and kick off the frames
            _snapTimeoutTimer = new System.Threading.Timer(
                new System.Threading.TimerCallback(this.OnSnapTimeout), null, SNAP_TIMEOUT, -1);

            // Register when a frame is captured
            Camera.Freeze();
            // Handlers are attached after Freeze and before StartSnap so the frame event cannot be
            // missed. The timer created above fires only once after SNAP_TIMEOUT because its
            // period is -1.
            RegisterCameraEventHandlers();
            Camera.StartSnap();
        }

        #region camera event handlers

        /// <summary>
        /// The delegate instances are kept so that exactly these instances can later be removed
        /// from the camera events.
        /// </summary>
        private CSVCamera.FrameCapturedDelegate _pfFrameCaptured;
        private CSVCamera.FrameCaptureErrorDelegate _pfCaptureError;

        private void OnCameraFrameCaptured(object sender, CSVEventFrameCaptured e)
        {
            // Disposing the timer first keeps OnSnapTimeout from firing after a frame has arrived.
            if (_snapTimeoutTimer != null)
                _snapTimeoutTimer.Dispose();
            _snapTimeoutTimer = null;

            // Detaching here makes a snap deliver only this one frame; acquisition is frozen if
            // the camera is still acquiring.
            UnregisterCameraEventHandlers();
            if (Camera.GetStatus().Status == eSVCameraStatus.ACQ)
                Camera.Freeze();
            // The frame lands in _imgFromCamera before _done is called with -1 and a parameterless
            // OperationResult, unlike the error path's OperationResult(false, ...).
            _imgFromCamera = null;
            Camera.GetImage(ref e, out _imgFromCamera);
            
            if (_done != null)
                _done(-1, new OperationResult());
        }

        private void OnCameraFrameCapturedGrab(object sender, CSVEventFrameCaptured e)
        {
            // Handlers stay attached, so every grabbed frame replaces _imgFromCamera and calls
            // _done again.
            _imgFromCamera = null;
            Camera.GetImage(ref e, out _imgFromCamera);
            if (_done != null)
                _done(-1, new OperationResult());
        }

        /// <summary>
        /// On a capture error the handlers are detached and _done reports the failure; the snap
        /// timer keeps running.
        /// </summary>
        public void OnCameraCaptureError(CSVCamera sender, CSVException e)
        {
            UnregisterCameraEventHandlers();
            if (_done != null)
                _done(-1, new OperationResult(false, "Image acquisition error\n", e));
        }

        private void RegisterCameraEventHandlers()
        {
            // Detaching first keeps a repeated start from attaching the handlers twice.
            UnregisterCameraEventHandlers();
            _pfFrameCaptured = new CSVCamera.FrameCapturedDelegate(this.OnCameraFrameCaptured);
            Camera.EvFrameCaptured += _pfFrameCaptured;

            _pfCaptureError = new CSVCamera.FrameCaptureErrorDelegate(this.OnCameraCaptureError);
            Camera.EvFrameCaptureError += _pfCaptureError;
        }

        private void UnregisterCameraEventHandlers()
        {
            // The null checks allow calls before any registration or without a camera, and
            // clearing the fields turns repeat calls into no-ops.
            if (Camera != null && _pfFrameCaptured != null)
                Camera.EvFrameCaptured -= _pfFrameCaptured;
            _pfFrameCaptured = null;
            if (Camera != null && _pfCaptureError != null)
                Camera.EvFrameCaptureError -= _pfCaptureError;
            _pfCaptureError = null;
        }

        private void RegisterCameraEventHandlersGrab()
        {
            // Same wiring as RegisterCameraEventHandlers, but the frame handler leaves the
            // handlers attached, and no timeout timer is involved.
            UnregisterCameraEventHandlers();
            _pfFrameCaptured = new CSVCamera.FrameCapturedDelegate(this.OnCameraFrameCapturedGrab);
            Camera.EvFrameCaptured += _pfFrameCaptured;
            _pfCaptureError = new CSVCamera.FrameCaptureErrorDelegate(this.OnCameraCaptureError);
            Camera.EvFrameCaptureError += _pfCaptureError;
        }


        #endregion

        public override void AbortSnap()
        {
            // Freezes only while the camera is acquiring and stops the timeout; the event handlers
            // are not detached here.
            if (Camera != null && Camera.GetStatus().Status == eSVCameraStatus.ACQ)
                Camera.Freeze();
            if (_snapTimeoutTimer != null)
                _snapTimeoutTimer.Dispose();
            _snapTimeoutTimer = null;
        }


        public override void StartGrab(AcquisitionDone done)
        {
            _done = done;
            RegisterCameraEventHandlersGrab();
            Camera.StartGrab();
        }

        public override void AbortGrab()
        {
            // Unlike AbortSnap, this also detaches the handlers, so later frames no longer reach
            // _done.
            if (Camera != null && Camera.GetStatus().Status == eSVCameraStatus.ACQ)
                Camera.Freeze();
            UnregisterCameraEventHandlers();
        }

        #endregion

        protected override System.Drawing.SizeF DoGetFocusRange()
        {
			return new System.Drawing.SizeF(-1, 11f);
		}
    }
}
