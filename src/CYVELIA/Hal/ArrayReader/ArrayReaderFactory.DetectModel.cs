namespace CYVELIA.Hal.ArrayReader
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Valrarix.ArrayReader;
    using Valrarix.BeldaRo;
    using Valrarix.Devices.Components.TMC;
    using CYVELIA.Hal.Interfaces;
    using CYVELIA.SVLib;
    using CYVELIA.SVReader.CalibDataHandling.Interfaces;
    using CYVELIA.AR.CalibDataLoader;
    using CYVELIA.AR.CalibDataValidator;
    using CYVELIA.AR.PortScanner;

    public partial class ArrayReaderFactory
    {
        /// <summary>
        /// Finds the model, the paths and the ports of the reader to create. The calibration
        /// archive of the device (chosen by its data id, from local.udi or the TMC controller) is
        /// checked and unpacked into Calibration/Extracted; that copy is the reader's CalibDataPath,
        /// which the reader deletes when it is disposed. Errors are returned in Error.
        /// </summary>
        private static ArrayReaderModelInfo DetectModel(string configurationDirectoryPath, EArrayReaderHALMode halMode)
        {
            var modelInfo = new ArrayReaderModelInfo
            {
                HalMode = halMode,
                ConfigDataPath = Path.Combine(configurationDirectoryPath, "Config"),
                Model = ArrayReaderModelInfo.eSupportedModels.Unknown
            };

            try
            {
                string pathAppCalibData = Path.Combine(configurationDirectoryPath, "Calibration");

                // The TMC controller drives the axes in the modes with real axes, and may hold the
                // data id of the calibration.
                ITransportLayer tmcPort = null;
                if (halMode == EArrayReaderHALMode.Normal)
                {
                    var tmcPorts = new ArrayReaderPortScanner().ScanTMC().ToList();
                    modelInfo.ComPortDevice[ArrayReaderModelInfo.eComPortDevices.TMC_CONTROLLER] = tmcPorts;
                    tmcPort = tmcPorts.FirstOrDefault();
                }

                IUniqueDataIdentifierSource udiSource;
                if (File.Exists(Path.Combine(pathAppCalibData, "local.udi")) || tmcPort == null)
                    udiSource = new LocalUniqueIdentifier(pathAppCalibData);
                else
                    udiSource = new TMCUniqueIdentifier(tmcPort, 1);

                var validator = new CalibDataValidator<IEnumerable<string>>(udiSource);
                ICalibDataLoader loader = UseCalibDataValidation(pathAppCalibData)
                    ? (ICalibDataLoader)new CalibDataLoader(validator)
                    : new CalibDataLoaderNoValidation(validator);

                ICalibDataResult calibData = loader.Load(pathAppCalibData);
                if (calibData == null || !(calibData.Validation is ValidationResultSuccess))
                {
                    var failed = calibData == null ? null : calibData.Validation as ValidationResultFailedBase;
                    var errorCode = failed is ValidationResultChecksumFailed
                        ? ArrayReaderDetectionException.ErrorCodes.CalibrationDataInvalidChecksum
                        : ArrayReaderDetectionException.ErrorCodes.CalibrationDataNotFound;
                    throw new ArrayReaderDetectionException("Calibration data of the device not valid: " + errorCode, errorCode,
                        failed == null ? null : failed.Error);
                }
                modelInfo.CalibDataPath = calibData.ResourcePath;

                modelInfo.Model = ModelFromCalibration(modelInfo.CalibDataPath);

                if (!IsVirtualCamera(halMode) && modelInfo.Model != ArrayReaderModelInfo.eSupportedModels.SVAR07)
                {
                    // A ClairReflex is told only by its calibration; Clair and Flair by the camera.
                    ModelDetectionResult camera = Helpers.DetectModel();
                    if (camera.CouldNotDetect)
                        throw new ArrayReaderDetectionException("Camera not found", ArrayReaderDetectionException.ErrorCodes.CameraNotFound);
                    modelInfo.Model = camera.Name == "CLAIR"
                        ? ArrayReaderModelInfo.eSupportedModels.SVAR05
                        : ArrayReaderModelInfo.eSupportedModels.SVAR06;
                }
            }
            catch (Exception ex)
            {
                modelInfo.Error = ex;
            }

            return modelInfo;
        }

        /// <summary>
        /// The modes with a simulated camera (and virtual or external axes).
        /// </summary>
        private static bool IsVirtualCamera(EArrayReaderHALMode halMode)
        {
            return halMode == EArrayReaderHALMode.Virtual ||
                halMode == EArrayReaderHALMode.VirtualCamAndVirtualAxes || halMode == EArrayReaderHALMode.VirtualCamAndExternalAxes;
        }

        /// <summary>
        /// The product id of the calibration file (attribute ProductID of its root) gives the model.
        /// </summary>
        private static ArrayReaderModelInfo.eSupportedModels ModelFromCalibration(string calibDataPath)
        {
            // LED_<camera>.svcal beside it is the LED module's data (Flair2), not a calibration.
            string calFile = Directory.GetFiles(calibDataPath, "*.svcal")
                .Where(f => !Path.GetFileName(f).StartsWith("LED_"))
                .OrderBy(f => Path.GetFileName(f) == "default.svcal")
                .FirstOrDefault();
            if (calFile == null)
                throw new ArrayReaderCalibException("Calibration file not found", ArrayReaderCalibException.ErrorCodes.CalibFileMissing);

            var productId = (ProductInfo.eType)new SVXMLConfigFile(calFile, "Calibration").Read<int>("ProductID");
            switch (productId)
            {
                case ProductInfo.eType.SVAR05:
                    return ArrayReaderModelInfo.eSupportedModels.SVAR05;
                case ProductInfo.eType.SVAR06_MB0001:
                case ProductInfo.eType.SVAR06_MB0002:
                case ProductInfo.eType.SVAR06_MB0004:
                    return ArrayReaderModelInfo.eSupportedModels.SVAR06;
                case ProductInfo.eType.SVAR07:
                    return ArrayReaderModelInfo.eSupportedModels.SVAR07;
                default:
                    throw new ArrayReaderDetectionException("Unknown reader model", ArrayReaderDetectionException.ErrorCodes.ModelDetectionFailed);
            }
        }
    }
}
