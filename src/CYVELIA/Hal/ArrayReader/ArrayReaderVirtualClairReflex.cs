/*
 * Builds a virtual reader that has one virtual camera, a virtual LED control and a single
 * illumination channel, and drives either virtual axes or external axes depending on the HAL mode.
 * The constructor fills in camera, LED and axes state around the base class's Init and PostInit
 * calls. A snap arms a one-shot timeout timer, attaches single-frame handlers and starts the
 * camera. The first captured frame detaches those handlers, disposes the timer, stores the image
 * in _imgFromCamera and invokes the stored done_ callback. A grab attaches handlers that stay
 * attached and deliver every frame the same way until AbortGrab.
 */
#region usings ****************************************************************

using System;
using Valrarix;
using System.Drawing;
using CYVELIA.LORROLIO;
using System.Threading;
using CYVELIA.SVReader;
using System.Collections.Generic;
using CYVELIA.Hal.Interfaces;
using AxesControl = CYVELIA.Hal.Interfaces.AxesControl;

#endregion usings


namespace CYVELIA.Hal.ArrayReader
{
    internal sealed class ArrayReaderVirtualClairReflex : ArrayReaderBase
    {
        #region constructor/destructor

        /// <summary>
        /// create arrayreader
        /// </summary>
        public ArrayReaderVirtualClairReflex(ArrayReaderModelInfo modelInfo, ILog logService, InitProgress initProgress) :
            base(modelInfo, logService, initProgress)
        {
            InitProgressReporter progress = new InitProgressReporter(initProgress);
            IsVirtual = true;
            _allowDefaultCalibration = true;

            // CameraDev, UserMemory and LedControl are assigned before base.Init(), and
            // InitLedState() runs only after that with the virtual LED control in place.
            CameraDev = new CSVDeviceInfo[1];
            CameraDev[0] = CSVDeviceInfo.CreateVirtualDevice("VirtualCamera1");
            progress.StepCompleted("Created Camera", false, new OperationResult());
            UserMemory = null;
            LedControl = new VirtualLedControl();
            base.Init();
            InitLedState();
            
            Camera = new CSVCamera();
            OpenCamera();
            // Only VirtualCamAndExternalAxes selects the external axes; every other HAL mode gets
            // SVVirtualAxesControl. The cast gives both branches of the conditional a common type.
            AxesControl = (modelInfo.HalMode != EArrayReaderHALMode.VirtualCamAndExternalAxes)
                            ? (AxesControl)new SVVirtualAxesControl()
                            : new WelsaLix.ExternalAxesControl();
            // The calibration is read once and used both for the stage range here and for
            // AxesControl.Open below. Building MovementControlAx creates an XYZStage, which
            // attaches its event handlers to AxesControl before Open is called.
            AxesControlCalibration axesCalibration = this.GetAxesCalibration();
            _movementControl = new MovementControlAx(AxesControl, this.DoGetStageRange( axesCalibration), this.DoGetFocusRange());

            // LED index 0, ID "8", intensity 100 and an exposure of 40 ms; this is the only
            // channel added.
            ClairReflexChannel ch1 = new ClairReflexChannel(0, "8", "Clair Reflex", 100, 40);
            _channels.Add(ch1);

            _imageSensor = new CameraSensor(this);
            AxesControl.Open(null, axesCalibration, this.GetAxesControlConfig(axesCalibration));
            PostInit();
            progress.StepCompleted("Initialized axes control", true, new OperationResult());
            _model = Model.ClairReflex;
            ArrayReaderCapabilities.DarkImageCorrection = false;
            
        }
        #endregion constructor/destructor

        #region methods
        /// <summary>
        /// Validation only, with no hardware call. An invalid set throws only when
        /// IsIlluminationsValid supplies an exception; invalid with a null exception returns
        /// silently.
        /// </summary>
        protected override void SetIllumination(IImageSensor sensor, List<Illumination> illuminations)
        {
            Exception exception;

            if (IsIlluminationsValid(sensor, illuminations, out exception) == false && exception != null)
                throw exception;
        }
        #endregion methods

        #region event handler/methods
        public void OnSnapTimeout(Object state)
        {
            // Runs on a thread-pool thread when the one-shot snap timer fires. The pre-increment
            // counts each timeout and returns early once the count reaches NOF_SNAP_RETRIES (3).
            if (++_nofSnapRetries == NOF_SNAP_RETRIES)
                return; // no image will be available

            try
            {
                if (_snapTimeoutTimer == null)
                    return; //  image lost on camera
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Single-frame path: the timeout timer is disposed and the handlers are detached first, so
        /// a later frame from the same camera does not reach this snap's callback.
        /// </summary>
        private void OnCameraFrameCaptured(object sender, CSVEventFrameCaptured e)
        {
            if (_snapTimeoutTimer != null)
                _snapTimeoutTimer.Dispose();
            _snapTimeoutTimer = null;

            UnregisterCameraEventHandlers();

            // Freeze is issued only while the camera still reports ACQ.
            if (Camera.GetStatus().Status == eSVCameraStatus.ACQ)
                Camera.Freeze();

            _imgFromCamera = null;
            // The previous image reference is cleared before the fetch. The callback then receives
            // -1 as its first argument.
            Camera.GetImage(ref e, out _imgFromCamera);
            if (done_ != null)
                done_(-1, new OperationResult());
        }

        /// <summary>
        /// Grab path: the handlers stay attached, so each frame overwrites _imgFromCamera and calls
        /// done_ again.
        /// </summary>
        private void OnCameraFrameCapturedGrab(object sender, CSVEventFrameCaptured e)
        {
            _imgFromCamera = null;
            Camera.GetImage(ref e, out _imgFromCamera);
            if (done_ != null)
                done_(-1, new OperationResult());
        }

        public void OnCameraCaptureError(CSVCamera sender, CSVException e)
        {
            UnregisterCameraEventHandlers();
        }

        /// <summary>
        /// Detaching first keeps a repeated Start call from attaching the handler twice. The
        /// delegates are kept in fields so the same instances can be removed later.
        /// </summary>
        private void RegisterCameraEventHandlers()
        {
            UnregisterCameraEventHandlers();
            _pfFrameCaptured = OnCameraFrameCaptured;
            Camera.EvFrameCaptured += _pfFrameCaptured;

            _pfCaptureError = OnCameraCaptureError;
            Camera.EvFrameCaptureError += _pfCaptureError;
        }
        /// <summary>
        /// The null checks make this callable before the camera exists or more than once in a row.
        /// </summary>
        private void UnregisterCameraEventHandlers()
        {
            if ((Camera != null) && (_pfFrameCaptured != null))
                Camera.EvFrameCaptured -= _pfFrameCaptured;
            _pfFrameCaptured = null;

            if ((Camera != null) && (_pfCaptureError != null))
                Camera.EvFrameCaptureError -= _pfCaptureError;
            _pfCaptureError = null;
        }

        private void RegisterCameraEventHandlersGrab()
        {
            UnregisterCameraEventHandlers();
            _pfFrameCaptured = OnCameraFrameCapturedGrab;
            Camera.EvFrameCaptured += _pfFrameCaptured;

            _pfCaptureError = OnCameraCaptureError;
            Camera.EvFrameCaptureError += _pfCaptureError;
        }

        public override void AbortSnap()
        {
            if (Camera != null)
            {
                if (Camera.GetStatus().Status == eSVCameraStatus.ACQ)
                    Camera.Freeze();
            }
            if (_snapTimeoutTimer != null)
                _snapTimeoutTimer.Dispose();
            _snapTimeoutTimer = null;
        }

        /// <summary>
        /// Any previous timer is disposed before a new one is created. A period of -1 makes the
        /// timer fire once, SNAP_TIMEOUT (3000 ms) after this call.
        /// </summary>
        public override void StartSnap(AcquisitionDone done)
        {
            done_ = done;

            if (_snapTimeoutTimer != null)
                _snapTimeoutTimer.Dispose();
            // Setup the timer and kick off the frame
            _snapTimeoutTimer = new Timer(OnSnapTimeout, null, SNAP_TIMEOUT, -1);

            // Freeze stops any running acquisition before the single-frame handlers are attached
            // and the snap starts.
            Camera.Freeze();
            RegisterCameraEventHandlers();
            Camera.StartSnap();
        }

        /// <summary>
        /// No timeout timer is armed for a grab; frames arrive through OnCameraFrameCapturedGrab.
        /// </summary>
        public override void StartGrab(AcquisitionDone done)
        {
            this.done_ = done;
            RegisterCameraEventHandlersGrab();
            Camera.StartGrab();
        }
        public override void AbortGrab()
        {

            if (Camera != null)
            {
                if (Camera.GetStatus().Status == eSVCameraStatus.ACQ)
                    Camera.Freeze();
            }

            UnregisterCameraEventHandlers();
        }

        /// <summary>
        /// The camera image is returned as the same instance, with no flip or rotation.
        /// </summary>
        protected override CSVImage GetImageStdOrientation(CSVImage cameraImg)
        {
            return cameraImg;
        }
        #endregion event handler/methods



        #region AxesControl definition for Reflex
      
        /// <summary>
        /// Width is the minimum and Height is the maximum, the same convention
        /// MovementControlAx.IsValidPosZ reads, so Z targets from -1 to 11 inclusive are accepted.
        /// </summary>
        protected override SizeF DoGetFocusRange()
        {
            return new SizeF(-1f, 11f);
        }
        #endregion AxesControl definition for Reflex

        #region private members

        private const int NOF_SNAP_RETRIES = 3;
        private const long SNAP_TIMEOUT = 3000; // in ms
        private Timer _snapTimeoutTimer;
        private int _nofSnapRetries;

        private AcquisitionDone done_;

        private CSVCamera.FrameCapturedDelegate _pfFrameCaptured;
        private CSVCamera.FrameCaptureErrorDelegate _pfCaptureError;

        /// <summary>
        /// Immutable IChannel. All values are fixed in the constructor because the setters are
        /// private.
        /// </summary>
        private class ClairReflexChannel : CYVELIA.Hal.Interfaces.IChannel
        {
            public int LedIndex { get; private set;  }
            public ClairReflexChannel(int ledIndex, string id, string description, double intensity, double exposureTimeMs)
            {
                LedIndex = ledIndex;
                ID = id;
                Description = description;
                Intensity = intensity;
                ExposureTimeMs = exposureTimeMs;
            }
            public string ID { get; private set; }
            public string Description { get; private set; }
            public double Intensity { get; private set; }
            public double ExposureTimeMs { get; private set; }
        }

        #endregion
    }

}
