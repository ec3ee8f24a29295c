/*
 * Builds and drives a physical reader with a camera, motion axes and an LED controller found on a
 * serial port. The constructor runs in a fixed order: it opens the camera, then builds the LED
 * controller from the port scan and an LED calibration file, then reads the misc calibration data
 * to form the serial number and decide the Z2 light-barrier option, then opens the axes, chooses
 * the LED control and runs Init and InitLedState. After that it creates the channels that match
 * the controller's module type and calls PostInit. SetIllumination maps each requested
 * illumination to a channel's controller LED index. Dispose releases the controller before the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Valrarix.Devices.Components;
using Valrarix.BeldaRo;
using CYVELIA.SVLib;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.Hal.Interfaces;
using CYVELIA.AR.PortScanner;

namespace CYVELIA.Hal.ArrayReader
{
	internal sealed class ArrayReaderFlair2 : ArrayReaderFlairBase
	{
		/// <summary>
		/// Created once in the constructor and released in Dispose. Its IllumType decides which
		/// channels exist, and SetIllumination sends intensities through it.
		/// </summary>
		private readonly LedController _ledController;

		public ArrayReaderFlair2(ArrayReaderModelInfo modelInfo, ILog logService, InitProgress initProgress)
			: base (modelInfo, logService, initProgress)
		{
			_zModeNormal = false;
			IsVirtual = false;
			_model = Model.Flair;
			DefaultCalibrationConfigFile = Path.Combine(CalibrationDir, "default_FLAIR2.svcal");

			var progressReporter = new InitProgressReporter(initProgress);

			OpenCamera();
			progressReporter.StepCompleted("Created Camera", false, new OperationResult());

			IEnumerable<ITransportLayer> ledControllerPorts;

			// Any failure in this block is logged and rethrown as code 104 with the original as
			// inner exception. That includes the code 103 thrown when no port is found and any
			// error reading the calibration file.
			try
			{
				// connect to LED control
				var scanner = new ArrayReaderPortScanner();
				ledControllerPorts = scanner.ScanLEDCtrl();
				if (ledControllerPorts.Count() == 0) throw new LedControllerException("LED-Controller: not connected!",
					103, null);

			    // The file name comes from the first camera device's CCMAddress, so an address of
			    // 5 gives "LED_5.svcal" in CalibrationDir. If CameraDev is empty, FirstOrDefault
			    // returns null and the dereference fails inside the try, which surfaces as code
			    // 104.
			    var calibFilePath = Path.Combine(CalibrationDir, String.Format("LED_{0}.svcal", CameraDev.FirstOrDefault().CCMAddress));
				var config = ReadLedControllerConfig(calibFilePath);
				// When the scan finds several ports, only the first one is used.
				_ledController = new LedController(ledControllerPorts.FirstOrDefault(), config);
			}
			catch (Exception ex)
			{
				SVLogger.Error("Exception", ex);
				throw new LedControllerException("Creation of illumination controller failed!", 
					104, ex);
			}

			// Must come before CheckDisableZ2, which reads m_miscCalibData. It also feeds the
			// serial number built below.
			m_miscCalibData = ReadCalibrationFileMisc();

			// compute serial number
			{
				// int.Parse throws on text that is not a number, and that exception leaves the
				// constructor unwrapped. The parse also drops leading zeros: SerialNo "0042" with
				// ProductID "4" gives "SVAR06-MB-0002-42".
				int serialNbrAsInt = int.Parse(m_miscCalibData.SerialNo);
				int productIdAsInt = int.Parse(m_miscCalibData.ProductID);

				string typeCode = "MB-????";
				if (productIdAsInt == 3) { typeCode = "MB-0001"; } // Alexa
				if (productIdAsInt == 4) { typeCode = "MB-0002"; } // Cy5 / Cy3
				if (productIdAsInt == 5) { typeCode = "MB-0004"; } // Fitc / Ph

				_serialNumber = "SVAR06-" + typeCode + "-" + serialNbrAsInt;
			}

			_imageSensor = new CameraSensor(this);

			bool disableZ2 = CheckDisableZ2();
			OpenMovementControl(disableZ2);

			// A TMC axes controller also carries the LED control. Any other axes controller gets a
			// virtual LED control.
			if (AxesControl is SVTMCAxesControl) {
				LedControl = new TmcLedControl(AxesControl as SVTMCAxesControl);
			}
			else {
				LedControl = new VirtualLedControl();
			}

			progressReporter.StepCompleted("Initialized axes control", false, new OperationResult());

			// Initialize() may initialize sensor channels and illumination (e.g. full illumination when capturing first image)
			// so the LedControl must be allready set.
			Init();

			// Initialize led controller illum. state to Zero.
			InitLedState();

			// Flair2
			//    - ALEXA:   Red=1/608nm, Blue=2/475nm
			//    - CY3CY5:  Red=3/607nm, Green=4/530nm
			//    - FITC/PH: Red=5/608nm, tGrn=6/524nm, Blue=7/470
			//       Available LED indexes (it depends on packaging).
			//       Indexing starts from 0.
			//
			//  id: "LED ID"
			//  IllumType: "What is the color LED corresponding to the Led ID"
			//  Led Controller index: What is the index to select the correct LED , when sending cmd to change color intensity
			//
			if (_ledController.IllumType == LedController.ModuleType.Alexa)
			{
				//                                                   Ctrl.Index,  ID  Type
				var channel = new Flair2Channel(0, "1", "Alexa Red", 100, 500);
				// The first constructor argument is the controller LED index that SetIllumination
				// sends. The second is the ID matched against Illumination.Id.
				_channels.Add(channel);

				channel = new Flair2Channel(1, "2", "Alexa Blue", 100, 500);
				_channels.Add(channel);
			}
			else if (_ledController.IllumType == LedController.ModuleType.Cy3Cy5)
			{
				//                                                   Ctrl.Index,  ID  Type
				var channel = new Flair2Channel(0, "3", "Cy3/Cy5 Red", 100, 500);
				_channels.Add(channel);

				channel = new Flair2Channel(1, "4", "Cy3/Cy5 Green", 100, 500);
				_channels.Add(channel);
			}
			else if (_ledController.IllumType == LedController.ModuleType.FITC)
			{
				//                                                   Ctrl.Index,  ID  Type
				var channel = new Flair2Channel(0, "5", "FITC Red", 100, 500);
				_channels.Add(channel);

				channel = new Flair2Channel(1, "6", "FITC True Green", 100, 500);
				_channels.Add(channel);

				channel = new Flair2Channel(2, "7", "FITC Blue", 100, 500);
				_channels.Add(channel);
			}
			else
			{
				// The axes are closed before throwing code 100, so an unknown module type does not
				// leave them open.
				AxesControl.Close();
				throw new LedControllerException("LED-Controller: unknown module type", 100, null);
			}

			// Runs only after _channels is filled for the detected module.
			PostInit();

			ArrayReaderCapabilities.DarkImageCorrection = true;
			progressReporter.StepCompleted("Initialized LED control", true, new OperationResult());
		}

		/// <summary>
		/// Option3.Yes forces true, and No or any value other than Auto gives false. Auto gives
		/// true only when both misc calibration fields parse as integers and match the fixed pair.
		/// If either field fails to parse, the result is false.
		/// </summary>
		private bool CheckDisableZ2()
		{
			if (_disableLightbarrierZ2Option == Option3.No) return false;
			if (_disableLightbarrierZ2Option == Option3.Yes) return true;
			if (_disableLightbarrierZ2Option != Option3.Auto)
			{
				return false;
			}

			bool disableZ2 = false;

			try {
				int dataLogSerialNbr;
				int dataLogProductType;

				if (Int32.TryParse(m_miscCalibData.SerialNo, out dataLogSerialNbr) &&
					Int32.TryParse(m_miscCalibData.ProductID, out dataLogProductType))
				{
					disableZ2 = (dataLogSerialNbr == 123) &&     // fixed serial-nbr
								(dataLogProductType == 4);       // FLAIR2_Cy3_Cy5 ProductID
				}
			}
			catch (Exception) {
			}

			return disableZ2;
		}

		/// <summary>
		/// Reads the module type and the version (default 1) from the "LED" section. It then
		/// appends one ushort per attribute of ManufacturerTolerance (default 650) and of
		/// TemperatureDrift, in sorted attribute-name order. A missing section adds nothing to that
		/// list.
		/// </summary>
		private LedController.LedControllerConfig ReadLedControllerConfig(string calibFilePath)
		{
			var config = new LedController.LedControllerConfig();

			var xmlfile = new SVXMLConfigFile(calibFilePath, "LED");
			config.ModuleType = (LedController.ModuleType)xmlfile.Read<int>("ModuleType"); // Alexa/Cy3Cy5/FITC/Ph
			config.Version = xmlfile.Read<byte>("Version", 1); // e.g.:1 = Red / TGreen / Blue

			xmlfile.XmlPath = "ManufacturerTolerance";
			string[] sorted = xmlfile.GetAtributeNames();
			// This is a string sort, so names such as "Led1", "Led10", "Led2" come out in that
			// order, not in numeric order. List positions follow this order.
			Array.Sort(sorted);
			int i = 1; // start index
			foreach (var attr in sorted)
			{
				config.ManufacturerTolerances.Add(xmlfile.Read<ushort>(attr, 650));
				++i;
			}

			xmlfile.XmlPath = "TemperatureDrift";
			sorted = xmlfile.GetAtributeNames();
			Array.Sort(sorted);
			i = 1; // start index
			foreach (var attr in sorted)
			{
				var def = (ushort)1000;
				// Only the first attribute after sorting defaults to 3000; every later one
				// defaults to 1000.
				if (i==1) def = (ushort)3000;
				
				config.TemperatureDrifts.Add(xmlfile.Read<ushort>(attr, def));
				++i;
			}

			return config;
		}

		/// <summary>
		/// Stays "n/a" until the constructor builds the serial number from the misc calibration
		/// data.
		/// </summary>
		private string _serialNumber = "n/a";
		public override string SerialNo
		{
			get { return _serialNumber; }
			internal set { _serialNumber = value; }
		}

		/// <summary>
		/// The finally block runs base.Dispose even if disposing the LED controller throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (_ledController != null) _ledController.Dispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Throws only when validation fails and also supplies an exception. Every sensor channel
		/// is then written: a channel with no matching illumination gets 0. The intensity is
		/// truncated, so 99.7 is sent as 99. Each channel must be a Flair2Channel or the cast
		/// throws.
		/// </summary>
		protected override void SetIllumination(IImageSensor sensor, List<Illumination> illuminations)
		{
			Exception delayEx;
			if (!IsIlluminationsValid(sensor, illuminations, out delayEx) && delayEx!=null)
				throw delayEx;

			var msg = "ArrayReaderFlair, SetIllumination";
			foreach (var channel in sensor.Channels)
			{
				var id = channel.ID;
				var illumination = illuminations.Find(i => i.Id == id);
				double intensity = illumination != null ? illumination.Intensity : 0;

				_ledController.SetIntensity(((Flair2Channel)channel).LedIndex, (int)intensity);

				msg += String.Format(", led={0}/intensity={1}", ((Flair2Channel)channel).LedIndex, ((int)intensity));
			}
			SVLogger.Debug(msg);
		}

		/// <summary>
		/// Returns the same fixed SizeF(-1, 11) as the virtual readers.
		/// </summary>
		protected override SizeF DoGetFocusRange()
		{
			return new SizeF(-1, 11);
		}

		/// <summary>
		/// An immutable channel record. LedIndex is the controller index used by SetIllumination,
		/// and ID is the key matched against requested illuminations.
		/// </summary>
		private class Flair2Channel : IChannel
		{
			public Flair2Channel(int ledIndex, string id, string description, double intensity, double exposureTimeMs)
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
