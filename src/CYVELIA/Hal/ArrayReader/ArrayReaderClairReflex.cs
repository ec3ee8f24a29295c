/*
 * Drives the reflex camera reader built on ArrayReaderFlairBase. The constructor allows a default
 * calibration file, opens the camera, and derives the serial number from the misc calibration
 * data. It then registers one channel and chooses a TMC-backed or virtual LED control from the
 * axes type before running the base initialisation steps. Acquisition itself is inherited; this
 * class only validates illuminations, crops and flips each camera image into the standard
 * orientation, and reports its serial number and focus range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CYVELIA.Hal.Interfaces;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using CYVELIA.Imaging.OpenCV;
using ImagingProxy = CYVELIA.SVReader.ImagingProxy;

namespace CYVELIA.Hal.ArrayReader
{
    /// <summary>
    /// Implementation of the clair reflex HAL
    /// </summary>
    internal sealed class ArrayReaderClairReflex : ArrayReaderFlairBase
    {
        /// <summary>
        /// Channel whose values are set once in the constructor through private setters.
        /// </summary>
        private class ClairReflexChannel : IChannel
        {
            public int LedIndex { get; private set; }
            
            public ClairReflexChannel(int ledIndex, string id, string description, double intensity, double exposureTimeMs)
            {
                LedIndex = ledIndex;
                ID = id;
                Description = description;
                Intensity = intensity;
                ExposureTimeMs = exposureTimeMs;
            }

            #region IChannel members

            public string ID { get; private set; }

            public string Description { get; private set; }

            public double Intensity { get; private set; }

            public double ExposureTimeMs { get; private set; }
            #endregion
        }

        private string _serialNumber = "n/a";

        #region Constructor 

        public ArrayReaderClairReflex(
            ArrayReaderModelInfo modelInfo, ILog logService, InitProgress initProgress)
            :base(modelInfo, logService, initProgress)
        {
            // The default calibration file lives in CalibrationDir and may be used because
            // _allowDefaultCalibration is set.
            DefaultCalibrationConfigFile = Path.Combine(CalibrationDir, "default_CLAIRReflex.svcal");

            _allowDefaultCalibration = true;

            IsVirtual = false;
            InitProgressReporter reporter = new InitProgressReporter(initProgress);
            OpenCamera();
            reporter.StepCompleted("Created Camera");

            // Calibration data is read after the camera is open. Int32.Parse throws if SerialNo or
            // ProductID is not an integer, which aborts construction.
            m_miscCalibData = ReadCalibrationFileMisc();
            int userMemoryVersion = Int32.Parse(m_miscCalibData.SerialNo);
            int userMemoryProductID = Int32.Parse(m_miscCalibData.ProductID);
            // Example: ProductID "12" and SerialNo "0345" give "SVAR07-12-345", because parsing
            // drops leading zeros.
            _serialNumber = "SVAR07-" + userMemoryProductID + "-" + userMemoryVersion;

            ClairReflexChannel chnl = new ClairReflexChannel(0, "8", "Clair Reflex", 100, 40);
            _channels.Add(chnl);
            _imageSensor = new CameraSensor(this);

            OpenMovementControl(false);

            // Real TMC axes drive the LED through the axes controller itself; any other axes
            // control gets a virtual LED.
            if (this.AxesControl is SVTMCAxesControl)
            {
                LedControl = new TmcLedControl(this.AxesControl as SVTMCAxesControl);
            }
            else
            {
                LedControl = new VirtualLedControl();
            }

            Init();
            InitLedState();
            PostInit();
            reporter.StepCompleted("Initialized axes control");

            _model = Model.ClairReflex;

            ArrayReaderCapabilities.DarkImageCorrection = false;
        }
        #endregion

        #region Public methods

        protected override void SetIllumination(
            IImageSensor sensor, List<Illumination> illuminations)
        {
            // Only validates: no LED value is written here, and a false result with a null
            // exception is ignored.
            Exception checkIlluminationsEx;
            bool checkIlluminationsResult =
                IsIlluminationsValid(sensor, illuminations, out checkIlluminationsEx);

            if (!checkIlluminationsResult && checkIlluminationsEx != null)
                throw checkIlluminationsEx;
        }


        #endregion

        
        #region Protected methods

        
        protected override CSVImage GetImageStdOrientation(CSVImage cameraImg)
        {
            // Crops the camera frame to the calibration ROI, and the flip below mirrors both axes,
            // which turns the image by 180 degrees.
            CSVImage img = CSVImageFactory.Create();
            img.Create(cameraImg.GetROI(
                CameraCalibration.ROI.StartX, CameraCalibration.ROI.StartY,
                CameraCalibration.ROI.Width, CameraCalibration.ROI.Height));

            //Hack to get the same orientation as in the init app
            CSVImage flippedStdOrientation = CSVImageFactory.Create();
            ImagingProxy.SVGeometry.Flip(img, out flippedStdOrientation, SVGeometry.eFlipMode.BOTH);

            // cameraImg is disposed here, so callers hand over ownership and must not use it
            // afterwards. The intermediate crop is freed too, and only the flipped image is
            // returned.
            cameraImg.Dispose();
            img.Dispose();
            return flippedStdOrientation;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Gets the serial number of the reader module
        /// </summary>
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

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override System.Drawing.SizeF DoGetFocusRange()
        {
            return new System.Drawing.SizeF(-1, 11f);
        }
        #endregion
    }
}
