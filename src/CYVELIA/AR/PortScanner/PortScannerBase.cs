/*
 * Collects the CCM address of each camera that a device manager finds, for subclasses to use as
 * probe targets. Subclasses supply the actual Scan.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.AR.PortScanner
{
    internal abstract class PortScannerBase : IPortScanner
    {
        public abstract IEnumerable<ITransportLayer> Scan();

        /// <summary>
        /// Scans for connected cameras and collects their CCM addresses.
        /// </summary>
        /// <returns>The CCM addresses of all connected cameras</returns>
        protected IEnumerable<string> GetCameraSerialNr()
        {
            CSVDeviceInfo[] allCams = null;
            // Scan must run before GetDeviceInfos. The manager is disposed at the end of this
            // block, and only the returned array is used afterwards.
            using (CSVDeviceManager scanner = new CSVDeviceManager())
            {
                scanner.Scan();
                allCams = scanner.GetDeviceInfos();
            }

            {
                List<String> allCamSerialNrs = new List<String>();
                // A null or empty result gives an empty list, so callers can enumerate without a
                // null check.
                if (allCams == null || allCams.Length == 0)
                {
                    return allCamSerialNrs;
                }

                foreach (CSVDeviceInfo cam in allCams)
                {
                    allCamSerialNrs.Add(cam.CCMAddress);
                }

                return allCamSerialNrs;
            }
        }
    }
}
