using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Valrarix.ArrayReader;
using Valrarix.BeldaRo;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.Hal.Interfaces;
using CYVELIA.HAL.Imaging;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using WelsaLix;
using CYVELIA.SVLib;
using CYVELIA.SVReader;
using CYVELIA.SVReader.ImagingProxy;
using AxesControl = CYVELIA.Hal.Interfaces.AxesControl;

namespace CYVELIA.Hal.ArrayReader
{
	// ReSharper disable once UnusedMember.Global
	internal abstract class ArrayReaderBase : IArrayReader
	{
		#region override init/dispose
		~ArrayReaderBase()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void OnClosingCamera()
		{ }
		
		protected virtual void Dispose(bool disposing)
		{
			if (Camera != null)
			{
				if (Camera.IsOpen())
				{
					OnClosingCamera();
					
					Camera.SetCapCurrent((int) eSVCameraCapID.TRIGGER_MODE, "Free running");

					Camera.Close();
				}

				Camera.Dispose();
			}

			if (AxesControl != null)
			{
                AxesControl.Close();
			}

            if (Directory.Exists(ArrayReaderModelInfo.CalibDataPath))
                Directory.Delete(ArrayReaderModelInfo.CalibDataPath, true);
        }
        #endregion

        public enum Option3
		{
			Yes,
			No,
			Auto,
		}
      
		protected void Init()
		{
            StateIndicator = new LedStateIndicator(LedControl);
		}

        protected void InitLedState()
        {
            LedControl.EnableLed(LedControl.eLed.LED_GREEN, true);
            LedControl.EnableLed(LedControl.eLed.LED_YELLOW, false);
            LedControl.EnableLed(LedControl.eLed.LED_RED, false);
        }

        protected void PostInit()
		{
			_miscCalibData = ReadCalibrationFileMisc();
			_movementControl.MoveIntoRange();
		}

		protected class InitProgressReporter
		{
			private readonly InitProgress _initProgress;
			private int _step = 1;

			public InitProgressReporter(InitProgress initProgress)
			{
				_initProgress = initProgress ?? new InitProgress(DefaultInitProgress);
			}

			private void DefaultInitProgress(int step, string info, bool done, OperationResult result)
			{
				var msg = string.Format("ArrayReader HAL: step: {0} : {1}", step, info);
				SVLogger.Debug(msg);
			}

			public void StepCompleted(string info, bool done = false, OperationResult result = null)
			{
				result = result ?? new OperationResult();
				_initProgress(_step, info, done, result);
				_step++;
				Thread.Sleep(500);
			}
		}

		#region device
		private class LedStateIndicator : IStateIndicator
		{
			private readonly LedControl _ledControl;

			private StateIndicatorState _state;

			public LedStateIndicator(LedControl ledControl)
			{
				_ledControl = ledControl;
			}

			public StateIndicatorState State
			{
				get { return _state; }
				set
				{
					switch (value)
					{
						case StateIndicatorState.Ready:
							_ledControl.EnableLed(LedControl.eLed.LED_YELLOW, false);
							_ledControl.EnableLed(LedControl.eLed.LED_RED, false);
							_state = value;
							break;
						case StateIndicatorState.Initialization:
							_ledControl.EnableLed(LedControl.eLed.LED_YELLOW, true);
							_state = value;
							break;
						case StateIndicatorState.Error:
							_ledControl.EnableLed(LedControl.eLed.LED_RED, true);
							_ledControl.EnableLed(LedControl.eLed.LED_YELLOW, false);
							_state = value;
							break;
						case StateIndicatorState.DataProcessing:
							_ledControl.EnableLed(LedControl.eLed.LED_RED, false);
							_ledControl.EnableLed(LedControl.eLed.LED_YELLOW, true);
							_state = value;
							break;
					}
				}
			}
		}

		protected class CameraSensor : IImageSensor
		{
			private readonly ArrayReaderBase _arrayReaderBase;
			private bool _isGrab;

			public CameraSensor(ArrayReaderBase arrayReaderBase)
			{
				_arrayReaderBase = arrayReaderBase;
			}

			#region IImageSensor implementation

			public string ID
			{
				get
				{
					var deviceInfo = _arrayReaderBase.Camera.GetDeviceInfo();
					return deviceInfo.DeviceTypeByName + "_" + deviceInfo.CCMAddress;
				}
				set { }
			}

			public ImageSensorType Type
			{
				get { return ImageSensorType.Primary; }
			}

			public PointF TransformPosToStage_mm(PointF pos2D_mm)
			{
				return pos2D_mm;
			}

			public void GetExposureTimeMsRange(out double doubleMin, out double doubleMax, out double step)
			{
				_arrayReaderBase.Camera.GetExposureTimeRange(out doubleMin, out doubleMax, out step);
			}

			public SizeF Size_mm
			{
				get
				{
					var width = (1.0 / _arrayReaderBase.CameraCalibration.SysResPixPerMm) *
								_arrayReaderBase.CameraCalibration.ROI.Width;
					var height = (1.0 / _arrayReaderBase.CameraCalibration.SysResPixPerMm) *
								 _arrayReaderBase.CameraCalibration.ROI.Height;
					return new SizeF((float) width, (float) height);
				}
			}

			public Dictionary<int, double> AvailableResolutions
			{
				get
				{
					return new Dictionary<int, double>
						{
							{0, 1.0 / _arrayReaderBase.CameraCalibration.SysResPixPerMm}
						};
				}
			}

			public List<IChannel> Channels
			{
				get { return _arrayReaderBase._channels; }
			}

			public void StartSnap(double time_ms, List<Illumination> illuminations, ImageQuality imageQuality,
				AcquisitionExposureDone acquisitionExposureDone, AcquisitionDone acquisitionDone)
			{
				SVLogger.Debug("ArrayReaderBase, StartSnap");
				_isGrab = false;
				if (illuminations == null)
				{
					illuminations = new List<Illumination>();
				}
				SetIllumination(time_ms, illuminations);
				Thread.Sleep(10);
				_arrayReaderBase.StartSnap(acquisitionDone);
			}

			public void AbortAcquisition()
			{
				if (_isGrab)
				{
					SVLogger.Debug("ArrayReaderBase, AbortAcquisition/AbortGrab");
					_arrayReaderBase.AbortGrab();
				}
				else
				{
					SVLogger.Debug("ArrayReaderBase, AbortAcquisition/AbortSnap");
					_arrayReaderBase.AbortSnap();
				}
			}

			public void StartGrab(double time_ms, List<Illumination> illuminations, ImageQuality imageQuality,
				AcquisitionExposureDone acquisitionExposureDone, AcquisitionDone acquisitionDone)
			{
				SVLogger.Debug("ArrayReaderBase, StartGrab");
				_isGrab = true;
				SetIllumination(time_ms, illuminations);
				Thread.Sleep(10);
				_arrayReaderBase.StartGrab(acquisitionDone);
			}

			public void SetIllumination(double timeMs, List<Illumination> illuminations)
			{
				_arrayReaderBase.SetExposureTime(timeMs);
				_arrayReaderBase.SetIllumination(this, illuminations);
			}
			#endregion

			public CSVImage GetImage(long imageId)
			{
				var image = _arrayReaderBase.GetImage(imageId);
				CSVImageFactory.AddImage(image);

				return image;
			}
		}
		#endregion

		#region class MiscCalibdata

	    protected class MiscCalibdata
		{
		    #region properties

		    public string SerialNo { get; set; }
			public string ProductID { get; set; }
			public string ProductVersion { get; set; }
			public string ProductionDate { get; set; }

			#endregion
		}

        #endregion

        #region fields

        protected readonly string _halConfigFilePath;

		protected bool _allowDefaultCalibration;

		protected MovementControlAx _movementControl;

		protected List<IChannel> _channels = new List<IChannel>();
		protected CameraSensor _imageSensor;

		protected bool _zModeNormal = true;

		protected CSVImage _imgFromCamera;

		private MiscCalibdata _miscCalibData;

		protected Option3 _disableLightbarrierZ2Option;

        #endregion

        #region properties
        public bool IsVirtual { get; protected set; }
		public CSVDeviceInfo[] CameraDev { get; protected set; }
		public ArrayReaderModelInfo ArrayReaderModelInfo { get; private set; }
		public CSVCamera Camera { get; set; }
		public LedControl LedControl { get; set; }
		public AxesControl AxesControl { get; set; }
		public CameraCalibration CameraCalibration { get; set; }

		public bool ScanPossible { get; set; }

		public string ConfigDir { get; private set; }
		public string CalibrationDir { get; private set; }

        public string DefaultCalibrationConfigFile { get; set; }

        public string CalibrationConfigFile
		{
			get
			{
				var cameraInfo = Camera.GetDeviceInfo();
				var calFile = cameraInfo.DeviceTypeByName + "_" + cameraInfo.CCMAddress;

				return Path.Combine(CalibrationDir, calFile + ".svcal");
			}
		}

		public ArrayReaderCapabilities ArrayReaderCapabilities { get; private set; }
		#endregion

		protected ArrayReaderBase(ArrayReaderModelInfo modelInfo, ILog logService, InitProgress initProgress)
		{
			ArrayReaderModelInfo = modelInfo;

			if (ArrayReaderModelInfo == null)
			{
				throw new ArgumentNullException("ModelInfo");
			}
			if (ArrayReaderModelInfo.ConfigDataPath == null)
			{
				throw new ArgumentNullException("modelInfo.ConfigDataPath");
			}
			if (ArrayReaderModelInfo.CalibDataPath == null)
			{
				throw new ArgumentNullException("modelInfo.CalibDataPath");
			}
			if (!Directory.Exists(ArrayReaderModelInfo.ConfigDataPath))
			{
				throw new ArgumentOutOfRangeException(modelInfo.ConfigDataPath, "Directory does not exist");
			}
			if (!Directory.Exists(ArrayReaderModelInfo.CalibDataPath))
			{
				throw new ArgumentOutOfRangeException(modelInfo.CalibDataPath, "Directory does not exist");
			}

			ScanPossible = true;
			Vendor = "Valrarix";
			SerialNo = "N/A";
			ConfigDir = modelInfo.ConfigDataPath;
			CalibrationDir = modelInfo.CalibDataPath;

			DefaultCalibrationConfigFile = Path.Combine(CalibrationDir, "default.svcal");

			_halConfigFilePath = Path.Combine(ConfigDir, "ArrayReaderHal.svcfg");

            var hcfg = new SVLib.SVXMLConfigFile(_halConfigFilePath, "SystemConfig");
            
            _disableLightbarrierZ2Option = Option3.Auto;
			
            if (hcfg.ContainsAttrib("AxesZDisableLightbarrier2"))
			{
				string res;
                hcfg.Read("AxesZDisableLightbarrier2", out res, "");

				if (res.ToLower() == "true")
				{
					_disableLightbarrierZ2Option = Option3.Yes;
				}
				if (res.ToLower() == "false")
				{
					_disableLightbarrierZ2Option = Option3.No;
				}
			}

			ArrayReaderCapabilities = new ArrayReaderCapabilities
			{
				DarkImageCorrection = true
			}; 
		}

		protected MiscCalibdata ReadCalibrationFileMisc()
		{
#if (DEBUG)
			SVLogger.Debug("ArrayReaderBase CalibrationConfigFile: " + CalibrationConfigFile);
#endif
			SVLib.SVXMLConfigFile xml = null;
			if (File.Exists(CalibrationConfigFile))
			{
				xml = new SVLib.SVXMLConfigFile(CalibrationConfigFile, "Calibration");
			}
			else if (_allowDefaultCalibration)
			{
				xml = new SVLib.SVXMLConfigFile(DefaultCalibrationConfigFile, "Calibration");
			}

			if (xml == null)
				throw new Exception("missing misc calibration");

			return new MiscCalibdata
				{
					SerialNo = xml.Read<string>("SerialNo"),
					ProductID = xml.Read<string>("ProductID"),
					ProductVersion = xml.Read<string>("ProductVersion"),
					ProductionDate = xml.Read<string>("ProductionDate"),
				};
		}

		protected virtual void OpenCamera()
		{
            string deviceTypeId = CameraDev.FirstOrDefault().DeviceTypeByName;

            var feCfg = new SVLib.SVXMLConfigFile(Path.Combine(ConfigDir, "ArrayReaderHal.svcfg"), "SystemConfig");
            feCfg.XmlPath = "Camera/" + deviceTypeId;

            ArrayReaderCapabilities.DarkImageOffset = new DarkImageOffset(feCfg);

            string darkImage;
            feCfg.Read("VirtualDarkImageFilename", out darkImage, "");
            ArrayReaderCapabilities.VirtualDarkImageFilename = darkImage;
			
            string cameraParameterFile = Path.Combine(ConfigDir, deviceTypeId + ".svcpf");
			if (!File.Exists(cameraParameterFile))
				cameraParameterFile = "";

            Camera.Open(CameraDev.FirstOrDefault(), cameraParameterFile);

			ReadCameraCalibration();
			
            // We start the grabbing AFTER a new calibration file is loaded to see preview image 
			// also if the TMC connection fails! 
			var expoCur = Camera.GetCapCurrent((int) eSVCameraCapID.BASE_EXPOSURE);
			var triggerModeCur = Camera.TriggerMode;
			try
			{
				Camera.SetCapCurrent((int) eSVCameraCapID.BASE_EXPOSURE, 1.0);
				Camera.TriggerMode = eSVTriggerMode.TRIGGER_FREE_RUNNING;
				Camera.StartGrab();
				Thread.Sleep(500);
				Camera.Freeze();
			}
			finally
			{
				Camera.SetCapCurrent((int) eSVCameraCapID.BASE_EXPOSURE, expoCur);
				Camera.TriggerMode = triggerModeCur;
			}
		}

		protected virtual void OpenMovementControl(bool disableZ2 = false)
		{
			ITransportLayer comPort = null;

			if (ArrayReaderModelInfo.HalMode == EArrayReaderHALMode.VirtualAxes)
			{
				AxesControl = new SVVirtualAxesControl();
			}
			else if (ArrayReaderModelInfo.HalMode == EArrayReaderHALMode.ExternalAxes)
			{
				AxesControl = new ExternalAxesControl();
			}
			else
			{
				AxesControl = new SVTMCAxesControl(disableZ2);

				comPort = ArrayReaderModelInfo.ComPortDevice[ArrayReaderModelInfo.eComPortDevices.TMC_CONTROLLER].FirstOrDefault();
			}	

			var axesCal = GetAxesCalibration();
			var axesConfig = GetAxesControlConfig(axesCal);

			AxesControl.Open(comPort, axesCal, axesConfig);
				
			_movementControl = new MovementControlAx(AxesControl, DoGetStageRange(axesCal), DoGetFocusRange());
		}

		protected virtual CameraCalibration ReadCameraCalibrationFromFile(string fileNameCalibrationFile)
		{
			var fileCameraCal = new SVLib.SVXMLConfigFile(fileNameCalibrationFile, "Calibration");
			fileCameraCal.XmlPath = "Camera";

            fileCameraCal.Read("SysResPixPerMm", out double sysResPixPerMm);
            fileCameraCal.Read("LightIntensityCorr", out double lightIntensityCorr);
            fileCameraCal.Read("ExposureTimeCorr", out double exposureTimeCorr);
		    fileCameraCal.XmlPath += "/ROI";
            fileCameraCal.Read("StartX", out uint roiStartX); 
            fileCameraCal.Read("StartY", out uint roiStartY);
            fileCameraCal.Read("Width", out uint roiWidth);
            fileCameraCal.Read("Height", out uint roiHeight);

            SVLogger.Debug($"ArrayReaderBase, ReadCameraCalibrationFromFile, fileNameCalibrationFile={fileNameCalibrationFile}, Width={roiWidth}, Height={roiHeight}");

			return new CameraCalibration(sysResPixPerMm, lightIntensityCorr, new SSVRect(roiStartX, roiStartY, roiWidth, roiHeight), exposureTimeCorr);
		}

		protected virtual AxesControlCalibration GetAxesCalibration()
		{
			string configFileName;

			if (File.Exists(CalibrationConfigFile))
			{
				configFileName = CalibrationConfigFile;
			}
			else if (_allowDefaultCalibration)
			{
				configFileName = DefaultCalibrationConfigFile;
			}
			else
			{
				throw new ArrayReaderCalibException("Calibration file not found", ArrayReaderCalibException.ErrorCodes.CalibFileMissing);
			}

			try
			{
				return AxesControlCalibrationReadFromXML(configFileName);
			}
			catch (Exception e)
			{
				throw new ArrayReaderCalibException("Missing axes calibration", ArrayReaderCalibException.ErrorCodes.CalibParameterMissing, e);
			}
		}

		protected virtual void ReadCameraCalibration()
		{
			SVLogger.Debug("ArrayReaderBase, CalibrationConfigFile: " + CalibrationConfigFile);

			string configFileName;
			if (File.Exists(CalibrationConfigFile))
			{
				configFileName = CalibrationConfigFile;
			}
			else if (_allowDefaultCalibration)
			{		
				configFileName = DefaultCalibrationConfigFile;
			}
			else
			{
				throw new ArrayReaderCalibException("Calibration file not found", ArrayReaderCalibException.ErrorCodes.CalibFileMissing);
			}

			try
			{
				CameraCalibration = ReadCameraCalibrationFromFile(configFileName);
			}
			catch (Exception e)
			{
				throw new ArrayReaderCalibException("Missing camera calibration", ArrayReaderCalibException.ErrorCodes.CalibParameterMissing, e);
			}
		}

		#region Versioning Support: IVersion implementation
		public List<VersionInfo> VersionInfo
		{
			internal set
			{
				//no implementation
			}

			get
			{
				var prodCode = _miscCalibData.ProductID;
				if (ArrayReaderModelInfo.Model == ArrayReaderModelInfo.eSupportedModels.SVAR07)
				{
					//fix only in this place as the logic uses the code in other places
					prodCode = ((int)ProductInfo.eType.SVAR07).ToString();
				}

				var prod = ProductInfo.TypeNames[(ProductInfo.eType)Int32.Parse(prodCode)];
				var serialNumberText = _miscCalibData.SerialNo;

				return new List<VersionInfo>
					{
						new VersionInfo("ProductId", prodCode),
						new VersionInfo("ProductName", prod),
						new VersionInfo("ProductVersion", _miscCalibData.ProductVersion),
						new VersionInfo("ProductionDate", _miscCalibData.ProductionDate),
						new VersionInfo("SerialNo", serialNumberText),
						new VersionInfo("CameraFWVersion", Camera.GetDeviceInfo().FirmwareVersion)
					};
			}
		}

		public string HalVersion { get; internal set; }
		#endregion

		#region IArrayReader Members
        public IStateIndicator StateIndicator { get; internal set; }
        public INonVolatileMemory UserMemory { get; internal set; }

		
		public IMovementControl MovementControl
		{
			get { return _movementControl; }
			internal set
			{
				//no implementation
			}
		}

		public List<IImageSensor> ImageSensors
		{
			get { return new List<IImageSensor> { _imageSensor }; }
			internal set
			{
				//no implementation
			}
		}

		public void StartShutdown()
		{
			try
			{
				if (AxesControl != null)
				{
					AxesControl.Close();
				}
			}
			catch (Exception)
			{
			}

			try
			{
				if (LedControl != null)
				{
					LedControl.EnableLed(LedControl.eLed.LED_GREEN, false);
					LedControl.EnableLed(LedControl.eLed.LED_YELLOW, false);
					LedControl.EnableLed(LedControl.eLed.LED_RED, false);
					LedControl.Close();
				}
			}
			catch
			{
			}
		}

		public string Vendor { get; internal set; }
		protected Model _model;
		public Model Model { 
			get
			{
				return _model;
			}
			internal set {
				_model = value;
			}
		}

		public virtual string SerialNo { get; internal set; }
		#endregion

		protected AxesControlCalibration AxesControlCalibrationReadFromXML(string configFileName)
		{
			var fileAxesCal = new SVLib.SVXMLConfigFile(configFileName, "Calibration");
			fileAxesCal.XmlPath = "AxesControl";

            int version = fileAxesCal.Read("EepromVersion", 1);
            fileAxesCal.Read("XYAxesRotationDeg", out double xyAxesRotationDeg, 0.0);
			
            var axisCnt = 3;
			var indexToAxis = new double[axisCnt];
			var indexToBuildTray = new double[axisCnt];

            indexToAxis[0] = fileAxesCal.Read("TrayOpenPosXMm", 102.5);
            indexToAxis[1] = fileAxesCal.Read("TrayOpenPosYMm", 195.0);
            indexToAxis[2] = fileAxesCal.Read("TrayOpenPosZMm", 0.0);

            indexToBuildTray[0] = fileAxesCal.Read("RefTargetPosXMm", 3.5);
            indexToBuildTray[1] = fileAxesCal.Read("RefTargetPosYMm", 80.0);
            indexToBuildTray[2] = fileAxesCal.Read("RefTargetPosZMm", 6.0);
			
            bool enableBacklashCorrection = fileAxesCal.Read("BackLashCompensationActive", false);
			bool useAdvXyAxisCorrection = fileAxesCal.Read("UseAdvancedXyPosCorrection", false);

			SVMatrix2D xyPosCorrMatrix = null;
			if (useAdvXyAxisCorrection)
			{
				xyPosCorrMatrix = ReadMatrixFromXML(fileAxesCal, "XYPosCorrMatrix");
			}
			
            RectangleF stageTravelAreaMm;
            fileAxesCal.Read("XYAxesTravelAreaMm", out stageTravelAreaMm, new RectangleF(-3.2f, -0.2f, 106.0f, 66.0f));

			var focusPlaneCorrection = ReadFocusPlaneCorr(fileAxesCal);
			
            var refOffset = new double[axisCnt];
			var initFactorMmToFullStep = new double[axisCnt];
			var initBackLashMm = new double[axisCnt];
			
            fileAxesCal.XmlPath = "AxesControl/" + AxesControl.eAxis.X.ToString() + "Axis";
            fileAxesCal.Read("RefCorrectionMm", out refOffset[0], 2.0);
            fileAxesCal.Read("Mm2FullStepFactor", out initFactorMmToFullStep[0], 0.0031);
            fileAxesCal.Read("BacklashMm", out initBackLashMm[0], 0.5);

            fileAxesCal.XmlPath = "AxesControl/" + AxesControl.eAxis.Y.ToString() + "Axis";
			fileAxesCal.Read("RefCorrectionMm", out refOffset[1], 2.0);
			fileAxesCal.Read("Mm2FullStepFactor", out initFactorMmToFullStep[1], 0.0031);
			fileAxesCal.Read("BacklashMm", out initBackLashMm[1], 0.5);

			fileAxesCal.XmlPath = "AxesControl/" + AxesControl.eAxis.Z.ToString() + "Axis";
			fileAxesCal.Read("RefCorrectionMm", out refOffset[2], 2.0);
			fileAxesCal.Read("Mm2FullStepFactor", out initFactorMmToFullStep[2], 0.000056);
			fileAxesCal.Read("BacklashMm", out initBackLashMm[2], 0.0);

			var axesCal = new AxesControlCalibration(refOffset, initFactorMmToFullStep, xyAxesRotationDeg, indexToAxis, indexToBuildTray, 
				stageTravelAreaMm, version, 
				enableBacklashCorrection ? initBackLashMm : null, xyPosCorrMatrix, focusPlaneCorrection);
				
			return axesCal;
		}

		private SVMatrix2D ReadMatrixFromXML(SVLib.SVXMLConfigFile xmlFile, string key)
		{
			//Default: Identity-Matrix 
			string matrixStr = xmlFile.Read(key, "1.0; 0.0\r\n0.0; 1.0");
			var lines = matrixStr.Split('\n');
			if (lines.Length != 2)
				throw new ApplicationException("Matrix size have to be 2x2");
			string trimedRow0 = lines[0].TrimEnd('\r');
			var splitedRow0 = trimedRow0.Split(';');
			string trimedRow1 = lines[1].TrimEnd('\r');
			var splitedRow1 = trimedRow1.Split(';');

			if (splitedRow0.Length != 2 || splitedRow1.Length != 2)
				throw new ApplicationException("Matrix size have to be 2x2");

			var m00 = Double.Parse(splitedRow0[0], new CultureInfo("en-US", false));
			var m01 = Double.Parse(splitedRow0[1], new CultureInfo("en-US", false));
			var m10 = Double.Parse(splitedRow1[0], new CultureInfo("en-US", false));
			var m11 = Double.Parse(splitedRow1[1], new CultureInfo("en-US", false));
			var m02 = 0.0;
			var m12 = 0.0;
			return new SVMatrix2D(m00, m01, m10, m11, m02, m12);
		}

		private FocusPlaneLinearFit ReadFocusPlaneCorr(SVLib.SVXMLConfigFile xmlFile)
		{
			// Default = no focus correction
			string coeffsStr = xmlFile.Read("FocusPlaneCorrCoeffs", "0.0; 0.0; 0.0");					
			var trimmed = coeffsStr.TrimEnd('\r');
			var splited = trimmed.Split(';');
			if (splited.Length != 3)
				throw new ApplicationException("FocusPlaneCorrCoeffs missing coefficient ");
			var cx = Double.Parse(splited[0], new CultureInfo("en-US", false));
			var cy = Double.Parse(splited[1], new CultureInfo("en-US", false));
			var c = Double.Parse(splited[2], new CultureInfo("en-US", false));

			return new FocusPlaneLinearFit(cx, cy, c);
		}

		protected virtual AxesControlConfig GetAxesControlConfig(AxesControlCalibration axesCal)
		{
			var axesCfg = new AxesControlConfig.AxisConfig[]
			{
				new AxesControlConfig.AxisConfig(axesCal.MmToFullStepFactor[0], axesCal.RefOffsetMm[0], 111),
				new AxesControlConfig.AxisConfig(axesCal.MmToFullStepFactor[1], axesCal.RefOffsetMm[1], 70),
				new AxesControlConfig.AxisConfig(axesCal.MmToFullStepFactor[2], axesCal.RefOffsetMm[2], 14),
			};

			var useTmcAxesControl = (ArrayReaderModelInfo.HalMode != EArrayReaderHALMode.ExternalAxes &&
				ArrayReaderModelInfo.HalMode != EArrayReaderHALMode.VirtualCamAndExternalAxes);

			if (useTmcAxesControl)
				return new SVTMCAxesControlConfig(axesCfg, _halConfigFilePath);
			
			return new ExternalAxesControlConfig(_halConfigFilePath);
		}

		#region SetIllumination

		// ReSharper disable once InconsistentNaming
		protected bool IsIlluminationsValid(IImageSensor sensor, List<Illumination> illuminations, out Exception exc)
		{
			bool valid = true;
			exc = null;
			foreach (Illumination illum in illuminations)
			{
				IChannel foundChan = sensor.Channels.Find(i => i.ID == illum.Id);
				if (foundChan == null)
				{
					valid = false;
					exc = new SVException(string.Format("Channel: \"{0}\" not supported!", illum.Id));
					break;
				}
			}
			return valid;
		}

		protected abstract void SetIllumination(IImageSensor sensor, List<Illumination> illuminations);
		#endregion

		#region StartSnap/AbortSnap
		public abstract void StartSnap(AcquisitionDone done);
		public abstract void AbortSnap();
		#endregion

		#region StartGrab/AbortGrab
		public abstract void StartGrab(AcquisitionDone done);
		public abstract void AbortGrab();
		#endregion

		#region CorrectIntensity / SetExposureTime
		protected double CorrectIntensity(double intensity)
		{
			return intensity * CameraCalibration.LightIntensityCorr;
		}

		private void SetExposureTime(double exposureTime_ms)
		{
			var correctedTime = exposureTime_ms * CameraCalibration.ExposureTimeCorr;
			SVLogger.Debug(string.Format("{0}.SetExposureTime(): exposureTime_ms= {1}ms ", GetType().FullName, correctedTime));

			SetCameraCapCurrent((int)eSVCameraCapID.BASE_EXPOSURE, correctedTime);
		}
		#endregion

		protected void SetCameraCapCurrent(int capID, object value)
		{
			if (Camera.IsCapSupported(capID))
			{
				Camera.SetCapCurrent(capID, value);
			}
		}

		protected CSVImage GetImage(long imageId)
		{
			return GetImageStdOrientation(_imgFromCamera);
		}

		protected virtual CSVImage GetImageStdOrientation(CSVImage cameraImg)
		{
			CSVImage imgLeftAligned;
			if (Model == Model.ClairReflex)
			{
				SVConversion.Grey16AlignToLeft(cameraImg, out imgLeftAligned, false);
				CSVImageFactory.AddImage(imgLeftAligned);
			}
			else
			{
				imgLeftAligned = CSVImageFactory.Create();
				imgLeftAligned.Create(cameraImg.GetROI(CameraCalibration.ROI.StartX, CameraCalibration.ROI.StartY, CameraCalibration.ROI.Width, CameraCalibration.ROI.Height));
			}
			
            CSVImage img;
			SVNewRotated90.Process(imgLeftAligned, out img, true);
			cameraImg.Dispose();
			imgLeftAligned.Dispose();

			CSVImageFactory.AddImage(img);
			
			return img;
		}

		protected RectangleF DoGetStageRange(AxesControlCalibration axesCal)
		{
			RectangleF stageTravelArea = axesCal.StageTravelArea;
			RectangleF range = new RectangleF(
				stageTravelArea.X,
				axesCal.StageTravelArea.Y,
				axesCal.StageTravelArea.Width,
				axesCal.StageTravelArea.Height);
			
			return range;
		}

		protected abstract SizeF DoGetFocusRange();
	}
}
