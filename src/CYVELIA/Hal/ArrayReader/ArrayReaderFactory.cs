/*
 * Builds an IArrayReader for the detected model. Create asks DetectModel for the model and throws
 * any detection error it carries. It maps SVAR05, SVAR06 and SVAR07 to the virtual readers when
 * IsVirtualCamera accepts the HAL mode, and to the hardware readers otherwise. Any other model
 * raises ArrayReaderDetectionException with ModelDetectionFailed. Hal.Version reports a fixed
 * version string, and UseCalibDataValidation depends on whether a marker file exists.
 */
namespace CYVELIA.Hal.ArrayReader
{
    using System;
    using System.IO;
    using Microsoft.Win32;
    using Valrarix.BeldaRo;
    using CYVELIA.Hal.Interfaces;

    public static class Hal
    {
		public static string Version
		{
			get 
			{
				// Fixed string, not read from any assembly or file.
				return "0.5";
			}
		}
    }

    /// <summary>
    /// This is the factory class.
    /// </summary>
    public partial class ArrayReaderFactory
    {
        public static IArrayReader Create(string ConfigurationDirectoryPath, ILog logService, 
            InitProgress initProgress, EArrayReaderHALMode halMode)
        {
            String pathConfigFile   = Path.Combine(ConfigurationDirectoryPath, "Config");
            String pathCalibData    = Path.Combine(ConfigurationDirectoryPath, "Calibration");

            // A detection error stored in modelInfo is rethrown here before any reader is
            // constructed.
            ArrayReaderModelInfo modelInfo = DetectModel(ConfigurationDirectoryPath, halMode);
            if (modelInfo.Error != null)
                throw modelInfo.Error;

            IArrayReader reader = null;

            // The virtual modes (with virtual or external axes) give simulated readers and return
            // early; every other mode builds the hardware reader.
            if (IsVirtualCamera(halMode))
            {
                switch (modelInfo.Model)
                {
                    case ArrayReaderModelInfo.eSupportedModels.SVAR05:
                        reader = new ArrayReaderVirtualClair(modelInfo, logService, initProgress);
                        break;
                    case ArrayReaderModelInfo.eSupportedModels.SVAR06:
                        reader = new ArrayReaderVirtualFlair(modelInfo, logService, initProgress);
                        break;
                    case ArrayReaderModelInfo.eSupportedModels.SVAR07:
                        reader = new ArrayReaderVirtualClairReflex(modelInfo, logService, initProgress);
                        break;
                    default:
                        throw new ArrayReaderDetectionException("Unknown reader model",
                            ArrayReaderDetectionException.ErrorCodes.ModelDetectionFailed);
                }
                return reader;
            }

                // The Clair and Clair reflex constructors open the camera, so a missing device
                // surfaces as an exception from this call.
                switch (modelInfo.Model)
                {
                    case ArrayReaderModelInfo.eSupportedModels.SVAR06:
                        reader = new ArrayReaderFlair2(modelInfo, logService, initProgress);
                        break;

                    case ArrayReaderModelInfo.eSupportedModels.SVAR05:
                        reader = new ArrayReaderClair(modelInfo, logService, initProgress);
                        break;
                    case ArrayReaderModelInfo.eSupportedModels.SVAR07:
                        reader = new ArrayReaderClairReflex(modelInfo, logService, initProgress);
                        break;
                    default:
                        throw new ArrayReaderDetectionException("Unknown reader model",
                            ArrayReaderDetectionException.ErrorCodes.ModelDetectionFailed);
                }

            return reader;
        }

        /// <summary>
        /// Cal Data Validation can be skipped if the following file is present:
        /// <AppData> / ... The 4SightReader / xxx / NO_DATA_VALIDATION
        /// </summary>
        /// <param name="pathAppCalibData"></param>
        /// <returns></returns>
        private static bool UseCalibDataValidation(string pathAppCalibData)
        {
            string filePath = Path.Combine(pathAppCalibData, "NO_DATA_VALIDATION");
            // Only the file's existence counts and its content is ignored; when the file is
            // absent, validation is used.
            return !File.Exists(filePath);
        }
    }
}
