/*
 * Simulates a single-channel reader on a virtual camera device, with virtual axes or external axes
 * chosen by HalMode. A snap sets a one-shot timeout timer, freezes the camera, registers the snap
 * handlers and starts the snap. The first captured frame cancels the timer, removes the handlers,
 * freezes the camera if it is still acquiring, stores the image in _imgFromCamera and calls the
 * stored callback. A grab leaves its handlers registered, so every frame overwrites _imgFromCamera
 * and calls the callback until AbortGrab. The handler delegates are kept in fields so the same
 * instances can be removed again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using CYVELIA.SVCARHAL;
using CYVELIA.Lib.Logging;
using System.Threading;
using CYVELIA.Hal.Interfaces;
using AxesControl = CYVELIA.Hal.Interfaces.AxesControl;
using IChannel = CYVELIA.Hal.Interfaces.IChannel;

namespace CYVELIA.Hal.ArrayReader
{
    internal sealed class ArrayReaderVirtualClair : ArrayReaderBase
    {
        private const int NOF_SNAP_RETRIES = 3;
        /// <summary>
        /// Due time of the one-shot snap timer, in milliseconds.
        /// </summary>
        private const long SNAP_TIMEOUT = 3000; // 3000ms
        private Timer _snapTimeoutTimer; // SNAP timeout
        private int _nofSnapRetries;
        /// <summary>
        /// Set by StartSnap and StartGrab. Each delivered frame calls it with -1 and a new
        /// OperationResult.
        /// </summary>
        private AcquisitionDone _done; 
        /// <summary>
        /// Kept so that Unregister can detach exactly the delegate instance that was attached.
        /// </summary>
        private CSVCamera.FrameCapturedDelegate _pfFrameCaptured;
        private CSVCamera.FrameCaptureErrorDelegate _pfCaptureError;

        public ArrayReaderVirtualClair(ArrayReaderModelInfo modelInfo, ILog logService, InitProgress initProgress)
            : base(modelInfo, logService, initProgress)
        {
            var progressReporter = new InitProgressReporter(initProgress);
            _allowDefaultCalibration = true;
            IsVirtual = true;

            CameraDev = new CSVDeviceInfo[1];
            CameraDev[0] = CSVDeviceInfo.CreateVirtualDevice("VirtualCamera1");

            progressReporter.StepCompleted("Created Camera", false, new OperationResult());

            // As no product config data is used:
            // We don't need CalibDataPath for HAL initialisation!
            // Set to NULL to break up HAL init of product config data
            UserMemory = null;

            // Set before Init so that any illumination Init touches goes to a virtual control.
            LedControl = new VirtualLedControl();

            Init();

            // Runs after Init in this reader.
            InitLedState();

            Camera = new CSVCamera();

            OpenCamera();

            AxesControl axesControl;
            // Only VirtualCamAndExternalAxes selects external axes; every other mode uses virtual
            // axes.
            if (modelInfo.HalMode != EArrayReaderHALMode.VirtualCamAndExternalAxes)
            {
                axesControl = new SVVirtualAxesControl();
            }
            else
            {
                axesControl = new WelsaLix.ExternalAxesControl();
            }

            AxesControl = axesControl;

            AxesControlCalibration calibration = GetAxesCalibration();

            // Built from the calibration's stage range before the axes are opened below.
            _movementControl = new MovementControlAx(AxesControl, DoGetStageRange(calibration), DoGetFocusRange());

            // The only channel: controller index 0, ID "0", intensity 50, exposure 200 ms.
            var channel = new ClairChannel(0, "0", "Standard", 50, 200);
            _channels.Add(channel);

            _imageSensor = new CameraSensor(this);
            AxesControl.Open(null, calibration, GetAxesControlConfig(calibration));
            PostInit();

            progressReporter.StepCompleted("Initialized axes control", true, new OperationResult());

            _model = Model.Clair;
            ArrayReaderCapabilities.DarkImageCorrection = false;
        }

        /// <summary>
        /// Tries the EEPROM in UserMemory first. Any exception there is logged and the base reading
        /// is used instead. With UserMemory null, as the constructor sets it, the EEPROM branch is
        /// skipped entirely.
        /// </summary>
        protected override void ReadCameraCalibration()
        {
            bool done = false;

            if (UserMemory != null)
            {
                try
                {
                    var calibrationDataEEPROM = new CSVCalibrationDataEEPROM();
                    calibrationDataEEPROM.Open(UserMemory);
                    CameraCalibration = new CameraCalibration(
                        calibrationDataEEPROM.SysResPixPerMm,
                        calibrationDataEEPROM.LightIntensityCorr,
                        new SSVRect(calibrationDataEEPROM.RoiX, calibrationDataEEPROM.RoiY,
                            calibrationDataEEPROM.RoiW, calibrationDataEEPROM.RoiH),
                        calibrationDataEEPROM.ExposureTimeCorrFactor);
                    calibrationDataEEPROM.Close();
                    calibrationDataEEPROM.Dispose();
                    done = true;
                }
                catch (System.Exception exe)
                {
                    SVLogger.Error("Loading camera calibration data from EEProm!", exe);
                }
            }

            if (!done)
            {
                base.ReadCameraCalibration();
            }
        }

        /// <summary>
        /// Accepts at most one illumination. The intensity is reset for each channel, so only the
        /// last channel's match counts; with the single channel "0" that is the requested value,
        /// corrected. Capability 2000 is then set to ioControl, and capability 2001 receives the
        /// truncated value.
        /// </summary>
        protected override void SetIllumination(IImageSensor sensor, List<Illumination> illuminations)
        {
            if (illuminations.Count > 1)
                throw new System.Exception("CLAIR: can only set one illumination");

            System.Exception delayEx;
            if (!IsIlluminationsValid(sensor, illuminations, out delayEx) && delayEx != null)
                throw delayEx;

            double intensity = 0;
            foreach (var channel in sensor.Channels)
            {
                var id = channel.ID;
                var illumination = illuminations.Find(i => i.Id == id);
                intensity = 0;
                if (illumination != null)
                {
                    // The requested illumination intensity is corrected.
                    intensity = CorrectIntensity(illumination.Intensity);
                }
            }

            const int ioControl = 1;
            SetCameraCapCurrent(2000, ioControl);

            int value = (int)intensity;
            // A value that truncates below 1 is raised to 1, including the no-match case of 0. So
            // a corrected 0.9 becomes 0 and is sent as 1.
            if (value < 1) {
                value = 1; // [0..1000]    0==LED_OFF
            }

            SetCameraCapCurrent(2001, value);
        }

        /// <summary>
        /// Callback of the snap timer. It counts firings in _nofSnapRetries and returns once the
        /// count reaches NOF_SNAP_RETRIES.
        /// </summary>
        public void OnSnapTimeout(Object state)
        {
            if (++_nofSnapRetries == NOF_SNAP_RETRIES)
            { // taking picture failed
                // no more retries
                return;
            }

            // avoid I/O error being logged in eventlog in case other thread frees timer while we are waiting
            try
            {
                Timer t = _snapTimeoutTimer;
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Snap completion. The timer is stopped and the handlers are removed first, so only this
        /// frame is reported. The camera is frozen if it is still in ACQ. The image is fetched
        /// before _done runs, so the callback can read _imgFromCamera.
        /// </summary>
        private void OnCameraFrameCaptured(object sender, CSVEventFrameCaptured e)
        {
            if (_snapTimeoutTimer != null) // no more waiting
                _snapTimeoutTimer.Dispose();
            _snapTimeoutTimer = null;

            UnregisterCameraEventHandlers();
            
            if (Camera.GetStatus().Status == eSVCameraStatus.ACQ)
                Camera.Freeze();

            _imgFromCamera = null;
            Camera.GetImage(ref e, out _imgFromCamera);

            if (_done != null)
                _done(-1, new OperationResult());
        }

        /// <summary>
        /// Grab handler. The handlers stay attached, so each frame replaces _imgFromCamera and then
        /// calls _done.
        /// </summary>
        private void OnCameraFrameCapturedGrab(object sender, CSVEventFrameCaptured e)
        {
            _imgFromCamera = null;
            Camera.GetImage(ref e, out _imgFromCamera);

            if (_done != null)
                _done(-1, new OperationResult());
        }
        /// <summary>
        /// On a capture error the handlers are removed and _done is not called for that
        /// acquisition.
        /// </summary>
        public void OnCameraCaptureError(CSVCamera sender, CSVException e)
        {
            UnregisterCameraEventHandlers();
        }
        /// <summary>
        /// Unregistering first keeps repeated snaps from stacking handlers on the camera events.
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
        /// The null checks let this run before Camera exists or run twice; the cleared fields make
        /// a second call do nothing.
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

        /// <summary>
        /// Freezes only while acquiring, then removes the handlers and the timer so a late frame
        /// reports nothing.
        /// </summary>
        public override void AbortSnap()
        {
            if ((Camera != null) && (Camera.GetStatus().Status == eSVCameraStatus.ACQ))
                Camera.Freeze();

            UnregisterCameraEventHandlers();

            if (_snapTimeoutTimer != null) // no more waiting
                _snapTimeoutTimer.Dispose();
            _snapTimeoutTimer = null;
        }
        /// <summary>
        /// Any earlier timer is disposed before a new one is created; a period of -1 makes it fire
        /// once, after SNAP_TIMEOUT. Freezing before registering stops an acquisition that is
        /// already running, so a stale frame does not complete this snap.
        /// </summary>
        public override void StartSnap(AcquisitionDone done)
        {
            _done = done;

            if (_snapTimeoutTimer != null)
                _snapTimeoutTimer.Dispose();
            // Setup the timer and kick off the frame
            _snapTimeoutTimer = new Timer(OnSnapTimeout, null, SNAP_TIMEOUT, -1);

            Camera.Freeze();
            RegisterCameraEventHandlers();
            Camera.StartSnap();
        }

        /// <summary>
        /// No timeout applies here; frames keep arriving until AbortGrab.
        /// </summary>
        public override void StartGrab(AcquisitionDone done)
        {
            _done = done;
            RegisterCameraEventHandlersGrab();

            Camera.StartGrab(); // do not depend on this one in every case
        }

        public override void AbortGrab()
        {
            if ((Camera != null) && (Camera.GetStatus().Status == eSVCameraStatus.ACQ))
                Camera.Freeze();

            UnregisterCameraEventHandlers();
        }

        protected override CSVImage GetImageStdOrientation(CSVImage cameraImg)
        {
            // return an image using the standard orientation of the reader
            return cameraImg;
        }

        // do not move in z
        protected override SizeF DoGetFocusRange()
        {
            return new SizeF(-1, 11);
        }

        // Trivial channel implementation. 
        // ExposureTimeMs or/and intensity may be cached, but actual values may differ.
        private class ClairChannel : IChannel
        {
            public ClairChannel(int ledIndex, string id, string description, double intensity, double exposureTimeMs)
            {
                this.LedIndex = ledIndex;
                this.ID = id;
                this.Description = description;
                this.Intensity = intensity;
                this.ExposureTimeMs = exposureTimeMs;
            }
            public int LedIndex { get; private set; }
            public string ID { get; private set; }
            public string Description { get; private set; }
            public double Intensity { get; private set; }
            public double ExposureTimeMs { get; private set; }
        }
    }
}
