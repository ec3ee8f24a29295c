using System;
using System.Collections.Generic;

namespace Valrarix.BeldaRo
{
    /** Result of \ref DetectModel function call
        
        Created july 2011 **/
    public class ModelDetectionResult
    {   

        /** Name of the detected model */
        public string Name { get; set; }

        /** Device information of the detected model (used for connect) */
        public CYVELIA.LORROLIO.CSVDeviceInfo DeviceInfo { get; set; }

        /** True if it was not possible to detect a model */
        public bool CouldNotDetect { get; set; }
    }

	/** Collection of helper functions
	
   Created July 2011 **/
    public class Helpers
    {
        /** Performs the model detection using \ref SV::SVAPI::CSVDeviceManager API

		    If no device was found, more than one device of a type was found or devices of
            different types were found, the result has CouldNotDetect set.

		    Created July/August 2011 **/
        public static ModelDetectionResult DetectModel()
        {
            // Starting from the "not detected" state lets every early return below report failure
            // without further setup.
            ModelDetectionResult result = new ModelDetectionResult() { CouldNotDetect = true, DeviceInfo = null, Name = "" };
            CYVELIA.LORROLIO.CSVDeviceInfo[] infoCollection = null;
            // The device manager is disposed right after the scan, so only the copied device info
            // array is used afterwards.
            using (CYVELIA.LORROLIO.CSVDeviceManager mgr = new CYVELIA.LORROLIO.CSVDeviceManager()) 
			{
                mgr.Scan();
                infoCollection = mgr.GetDeviceInfos();
            }
            if (infoCollection.Length == 0)
            {
                // Substrate not plugged in
                return result;
            }
            
            // Device type names select the model: SVLM01 maps to CLAIR and SVLM02 maps to FLAIR or
            // FLAIR2.
            CYVELIA.LORROLIO.CSVDeviceInfo[] clairInfoCollection = Array.FindAll(infoCollection, x => x.DeviceTypeByName == "SVLM01");
            CYVELIA.LORROLIO.CSVDeviceInfo[] flairInfoCollection = Array.FindAll(infoCollection, x => x.DeviceTypeByName == "SVLM02");

            // Exactly one matching device in total is required; two of one type, or one of each,
            // gives an undetected result. Devices of other type names are ignored.
            if (clairInfoCollection.Length > 1 || flairInfoCollection.Length > 1 ||(clairInfoCollection.Length==1 && flairInfoCollection.Length==1))
            {
                // Conflict: Either there are more than 1 usb devices found of the same SV type, or there are mixed types
                // Under normal circumstances, this should not happen.
                return result;
            }

            if (clairInfoCollection.Length == 1)
            {
                result.CouldNotDetect = false;
                result.Name = "CLAIR";
                result.DeviceInfo = clairInfoCollection[0];
            }

            // When no device matches either type name, neither branch runs and CouldNotDetect
            // stays true.
            if (flairInfoCollection.Length == 1)
            {
                result.CouldNotDetect = false;
                result.Name = "FLAIR2";
                result.DeviceInfo = flairInfoCollection[0];
                List<string> oldFlairId = new List<string>() { "9041231", "9180497" };
                // A substring match on DeviceID picks out the listed units, which keep the name
                // FLAIR instead of FLAIR2.
                foreach (string id in oldFlairId)
                {
                    //Special case for detecting the first prototype, which uses a FLAIR1 transimpedance.
                    if (flairInfoCollection[0].DeviceID.Contains(id))
                    {
                        result.Name = "FLAIR";
                    }
                }
            }
            return result;
        }
    }
 }
