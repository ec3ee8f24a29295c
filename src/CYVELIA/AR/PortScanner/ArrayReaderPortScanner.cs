using System.Collections.Generic;
using System.IO.Ports;
using Valrarix.Devices.Components;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.Interfaces;
using Valrarix.Devices;


namespace CYVELIA.AR.PortScanner
{
    /// <summary>
    /// Scans for connected controller devices.
    /// </summary>
    public class ArrayReaderPortScanner
    {

        /// <summary>
        /// Scans the camera serial ports and all serial ports of the system 
        /// in parallel to find devices that answer as a TMC device.
        /// </summary>
        /// <returns>The transport layers of the ports that were found to be
        /// connected to a TMC device.</returns>
        public IEnumerable<ITransportLayer> ScanTMC()
        {
            // Each call builds a new scanner, so no state is shared between scans; the returned
            // transports are owned by the caller.
            IPortScanner scanner = new PortScannerTMC();

            return scanner.Scan();
        }

        /// <summary>
        /// Scans all serial ports of the system in parallel 
        /// to find devices that answer as the controller of 
        /// the external LED lights - AR-LED-Ctrl.
        /// </summary>
        /// <returns>The transport layers of the ports that were found to be
        /// connected to an LED control device.</returns>
        public IEnumerable<ITransportLayer> ScanLEDCtrl()
        {
            // The LED scan checks only the system serial ports at 38400 baud, not the camera
            // serial links.
            IPortScanner scanner = new PortScannerLEDCtrl();

            return scanner.Scan();
        }
    }
}
