/*
 * Simulates a multi-channel reader on a virtual camera device, with virtual or external axes
 * chosen by HalMode. It reads the product ID and serial number from the misc calibration file to
 * build SerialNo and to pick the channel set. SetIllumination only validates the request and
 * drives no LEDs. Snaps use software trigger mode: handlers are registered, the grab is started
 * and one trigger is fired. Grabs switch to free-running mode. Both frame handlers add each image
 * to CSVImageFactory and then call the stored callback, and both stay attached until an abort or
 * the next registration.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Valrarix.ArrayReader;
using Valrarix.BeldaRo;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using CYVELIA.Hal.Interfaces;
using AxesControl = CYVELIA.Hal.Interfaces.AxesControl;
using IChannel = CYVELIA.Hal.Interfaces.IChannel;

namespace CYVELIA.Hal.ArrayReader
{
    internal sealed class ArrayReaderVirtualFlair : ArrayReaderBase
    {
        // for debugging
        private const bool SnapUseSwTrigger = true;

        /// <summary>
        /// Set by StartSnap and StartGrab; each frame calls it with -1.
        /// </summary>
        private AcquisitionDone _done;
        private CSVCamera.FrameCapturedDelegate _pfFrameCaptured;
        private CSVCamera.FrameCaptureErrorDelegate _pfCaptureError;

        public ArrayReaderVirtualFlair(ArrayReaderModelInfo modelInfo, ILog logService, InitProgress initProgress)
			: base (modelInfo, logService, initProgress)
		{
		    var progressReporter = new InitProgressReporter(initProgress);

            IsVirtual = true;
            _allowDefaultCalibration = true;

            CameraDev = new CSVDeviceInfo[1];
            CameraDev[0] = CSVDeviceInfo.CreateVirtualDevice("VirtualCamera1");

		    progressReporter.StepCompleted("Created Camera", false, new OperationResult());

		    LedControl = new VirtualLedControl();

			// In this reader InitLedState runs before Init, the reverse of the Clair reader.
			InitLedState();

			Init();

			Camera = new CSVCamera();

		    OpenCamera();

            AxesControl axesControl;
            if (modelInfo.HalMode != EArrayReaderHALMode.VirtualCamAndExternalAxes)
            {
                axesControl = new SVVirtualAxesControl();
            } else
            {
                axesControl = new WelsaLix.ExternalAxesControl();
            }

            AxesControl = axesControl;

            // Read config file
            MiscCalibdata m_MiscCalibData = this.ReadCalibrationFileMisc();

            // A ProductID that is not a number throws here. A number with no named member makes
            // GetName return null, which leaves an empty type segment in SerialNo, and the
            // unknown-type branch below then throws. For SVAR06_MB0002 with SerialNo "0042",
            // SerialNo becomes "SVAR06-SVAR06_MB0002-0042", keeping the zeros.
            ProductInfo.eType p = (ProductInfo.eType)Int32.Parse(m_MiscCalibData.ProductID);
            var ProductType = Enum.GetName(typeof(ProductInfo.eType), p);
            SerialNo = "SVAR06-" + ProductType + "-" + m_MiscCalibData.SerialNo;

            AxesControlCalibration calibration = GetAxesCalibration();
            // The axes are opened here, before the movement control is built.
            AxesControl.Open(null, calibration, GetAxesControlConfig(calibration));

			progressReporter.StepCompleted("Initialized axes ", false, new OperationResult());

			_movementControl = new MovementControlAx(AxesControl, DoGetStageRange(calibration), DoGetFocusRange());

			_imageSensor = new CameraSensor(this);


            // Flair2
            //    - ALEXA:   Red=1/608nm, Blue=2/475nm
            //    - CY3CY5:  Red=3/607nm, Green=4/530nm
            //    - FITC/PH: Red=5/608nm, tGrn=6/524nm, Blue=7/470
            //         (tGreen has slight wrong wavelength tolerance,  e.g.: 594nm)
            //       Available LED indexes (it depends on packaging).
            //       Indexing starts from 0.
            //
            //  id: "LED ID"
            //  IllumType: "What is the color LED corresponding to the Led ID"
            //  Led Controller index: What is the index to select the correct LED , when sending cmd to change color intensity
            //
            if (p == ProductInfo.eType.SVAR06_MB0001)
            {
                //                                                   Ctrl.Index,  ID  Type
                var channel = new VirtualChannel(0, "1", "Alexa Red", 100, 500);
                // The channel sets match the physical Flair2 reader but are chosen by product
                // type. This reader's SetIllumination never reads LedIndex.
                _channels.Add(channel);

                channel = new VirtualChannel(1, "2", "Alexa Blue", 100, 500);
                _channels.Add(channel);
            }
            else if (p == ProductInfo.eType.SVAR06_MB0002)
            {
                //                                                   Ctrl.Index,  ID  Type
                var channel = new VirtualChannel(0, "3", "Cy3/Cy5 Red", 100, 500);
                _channels.Add(channel);

                channel = new VirtualChannel(1, "4", "Cy3/Cy5 Green", 100, 500);
                _channels.Add(channel);
            }
            else if (p == ProductInfo.eType.SVAR06_MB0004)
            {
                //                                                   Ctrl.Index,  ID  Type
                var channel = new VirtualChannel(0, "5", "FITC Red", 100, 500);
                _channels.Add(channel);

                channel = new VirtualChannel(1, "6", "FITC True Green", 100, 500);
                _channels.Add(channel);

                channel = new VirtualChannel(2, "7", "FITC Blue", 100, 500);
                _channels.Add(channel);
            }
            else
            {
                // The axes were opened above, so they are closed before throwing code 100.
                AxesControl.Close();
                throw new LedControllerException("LED-Controller: unknown module type", 100, null);
            }

            PostInit();

            progressReporter.StepCompleted("Initialized Camera", true, new OperationResult());

            _model = Model.Flair;
            ArrayReaderCapabilities.DarkImageCorrection = true;
        }

        /// <summary>
        /// Throws only when validation fails and supplies an exception; otherwise nothing is sent.
        /// </summary>
        protected override void SetIllumination(IImageSensor sensor, List<Illumination> illuminations)
        {
            System.Exception delayEx;
            if (!IsIlluminationsValid(sensor, illuminations, out delayEx) && delayEx != null)
                throw delayEx;
        }

        // Trivial channel implementation. 
        // ExposureTimeMs or/and intensity may be cached, but actual values may differ.
        private class VirtualChannel : IChannel
        {
            /// <summary>
            /// An immutable channel record; ID is the key matched against requested illuminations.
            /// </summary>
            public VirtualChannel(int ledIndex, string id, string description, double intensity, double exposureTimeMs)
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


        public override void StartSnap(AcquisitionDone done)
        {
            _done = done;
            RegisterCameraEventHandlers();

            // The trigger mode is set before StartGrab so that the grab starts in software-trigger
            // mode. Because the constant is true, both branches always run.
            if (SnapUseSwTrigger) {
                const string swTrig = "Software trigger"; 
                Camera.SetCapCurrent((int)eSVCameraCapID.TRIGGER_MODE, (Object)swTrig);
            }

            // setup for snap
            Camera.StartGrab();

            if (SnapUseSwTrigger) {
                Camera.DoTrigger(); // called AFTER StartGrab() 
            }
        }

        /// <summary>
        /// After a snap the handlers remain attached, so another frame would call _done again until
        /// AbortSnap or the next registration.
        /// </summary>
        private void OnCameraFrameCaptured(object sender, CSVEventFrameCaptured e)
        {
            _imgFromCamera = null;
            Camera.GetImage(ref e, out _imgFromCamera);
            CSVImageFactory.AddImage(_imgFromCamera);

            if (_done != null)
                _done(-1, new OperationResult());
        }

        private void OnCameraFrameCapturedGrab(object sender, CSVEventFrameCaptured e)
        {
            _imgFromCamera = null;
            Camera.GetImage(ref e, out _imgFromCamera);
            CSVImageFactory.AddImage(_imgFromCamera);

            if (_done != null)
                _done(-1, new OperationResult());
        }
        /// <summary>
        /// On a capture error the handlers are removed and _done is not called.
        /// </summary>
        public void OnCameraCaptureError(CSVCamera sender, CSVException e)
        {
            UnregisterCameraEventHandlers();
        }
        /// <summary>
        /// Unregistering first keeps repeated starts from stacking handlers.
        /// </summary>
        private void RegisterCameraEventHandlers()
        {
            UnregisterCameraEventHandlers();

            _pfFrameCaptured = OnCameraFrameCaptured;
            Camera.EvFrameCaptured += _pfFrameCaptured;

            _pfCaptureError = OnCameraCaptureError;
            Camera.EvFrameCaptureError += _pfCaptureError;
        }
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
        /// Freezes without checking Camera for null or its status, unlike the Clair reader.
        /// </summary>
        public override void AbortSnap()
        {
            Camera.Freeze();
            UnregisterCameraEventHandlers();
        }

        /// <summary>
        /// Free-running mode also replaces the software trigger mode that a previous StartSnap left
        /// set.
        /// </summary>
        public override void StartGrab(AcquisitionDone done)
        {
            _done = done;
            RegisterCameraEventHandlersGrab();

            // Use free trigger mode, to grab incoming frames from camera..
            const string freeTrigger = "Free running";
            Camera.SetCapCurrent((int)eSVCameraCapID.TRIGGER_MODE, (Object)freeTrigger);

            Camera.StartGrab();
        }

        public override void AbortGrab()
        {
            Camera.Freeze();
            UnregisterCameraEventHandlers();
        }

        /// <summary>
        /// Returns the camera image unchanged.
        /// </summary>
        protected override CSVImage GetImageStdOrientation(CSVImage cameraImg)
        {
            // Currently flexible reader have the same orientation as standard reader, so
            // nothing to trasform here

            // return an image using the standard orientation of the reader
            return cameraImg;
        }

        // do not move in z
        protected override SizeF DoGetFocusRange()
        {
            // Returns the same fixed SizeF(-1, 11) as the other readers.
            return new SizeF(-1, 11);
        }
    }
}
