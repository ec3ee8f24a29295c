/*
 * Searches serial ports COM1 through COM7 for an LED controller and saves its module type,
 * versions and three segments each of manufacturer tolerance and temperature drift to an XML
 * calibration file named after the detected camera's address. Main sets up logging, takes an
 * optional output folder from the first argument (default is the current folder) and returns
 * ReadData's result as the exit code.
 */
using System;
using System.Diagnostics;
using System.IO;

using CYVELIA.SVLib;
using Valrarix.Devices.Components;
using Valrarix.BeldaRo;


namespace LedControllerReader
{
    class Program
    {
        private string GetCameraId()
        {
            ModelDetectionResult valrarixModelResult = Helpers.DetectModel();
            // When no model is detected, an empty id is returned instead of failing, so the file
            // name still gets built.
            if (valrarixModelResult.CouldNotDetect)
            {
                return "";
            }

            return valrarixModelResult.DeviceInfo.CCMAddress;
        }

        private static int Main(string[] args)
        {
            CYVELIA.Lib.Logging.SVLogger.ConfigureFile("LedControllerReader.log");
            string outputPath = ".";
            if (args.Length >= 1)
            {
                outputPath = args[0];
            }
            Program program = new Program();
            return program.ReadData(outputPath);

        }

        private int ReadData(string outputPath)
        {
            bool portFound = true;
            int comPort = StartPort;
            // Any exception, whether from opening the port or from a later read or write, moves on
            // to the next port number.
            while (portFound && comPort <= EndPort)
            {
                try
                {
                    Trace.Write("COM" + comPort);
                    using (LedController ledComponent = new LedController("COM" + comPort))
                    {
                        // The camera id is detected again on every port attempt.
                        String fileName = Path.Combine(outputPath, String.Format("LED_{0}.svcal", GetCameraId()));
                        SVXMLConfigFile file = new SVXMLConfigFile(fileName,"LED",true);

                        file.Write<int>("ModuleType", (int)ledComponent.IllumType);
                        file.Write<int>("Version", (int)ledComponent.Version);
                        file.Write<int>("FirmwareVersion", (int)ledComponent.GetFirmwareVersion());

                        file.XmlPath = "ManufacturerTolerance";
                        // Segment indexes 0 to 2 become keys LED1 to LED3; for example, segment 0
                        // is written as "LED1".
                        for (int segment = 0; segment < 3; segment++)
                            file.Write<int>(PREFIX + (segment+1), ledComponent.GetManufacturerTolerance(segment));

                        file.XmlPath = "TemperatureDrift";
                        for (int segment = 0; segment < 3; segment++)
                            file.Write<int>(PREFIX + (segment + 1), ledComponent.GetTemperatureDrift(segment));
                        
                        // Clearing the flag both ends the loop and marks success.
                        portFound = false;
                    }
                }
                catch (Exception ex)
                {
                    Trace.Write(ex.Message);
                    comPort++;
                }
            }

            // The flag is still set only if every port from 1 to 7 threw.
            if (portFound)
            {
                
                return -1;
            }

            return 0;
        }

        private readonly string PREFIX = "LED";
        /// <summary>
        /// Both bounds are inclusive, so seven ports are tried.
        /// </summary>
        const int StartPort = 1;
        const int EndPort = 7;
    }
}
