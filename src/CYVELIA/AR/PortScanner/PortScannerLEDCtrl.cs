/*
 * Finds LED controllers by probing, in parallel, every serial port name the system reports, and
 * keeps each port whose device reports a nonzero firmware version. Each probe opens its own
 * ComPort at 38400 baud, 8 data bits, no parity, one stop bit and no handshake. An exception or a
 * zero version disposes that transport, and the probe yields null. The LedController built for a
 * probe is disposed afterwards, and surviving transports are returned to the caller undisposed.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Valrarix.Devices;
using Valrarix.Devices.Components;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.AR.PortScanner
{
    /// <summary>
    /// Validates com connections for an available LED control device
    /// </summary>
    internal class PortScannerLEDCtrl : PortScannerBase
    {
        public override IEnumerable<ITransportLayer> Scan()
        {
            List<ITransportLayer> comPorts = new List<ITransportLayer>();
            IEnumerable<String> portNames = System.IO.Ports.SerialPort.GetPortNames();

            // Probes run concurrently, so the lock serializes additions to the shared list; the
            // order of results depends on which probe finishes first.
            System.Threading.Tasks.Parallel.ForEach(portNames, (port) =>
            {
                ITransportLayer comTransportLayer = TryConnectComPort(port);

                if (comTransportLayer != null)
                {
                    lock (comPorts)
                    {
                        SVLogger.Debug("CYVELIA.AR.PortScanner: LED-Ctrl com port = " + port);
                        comPorts.Add(comTransportLayer);
                    }
                }
            });

            return comPorts;
        }

        private ITransportLayer TryConnectComPort(string comPort)
        {
            ITransportLayer transportLayer = null;
            LedController lc = null;

            try
            {
                try
                {
                    transportLayer = new ComPort(comPort, 38400,
                        Parity.None, 8, StopBits.One, Handshake.None);
                    lc = new LedController(transportLayer, null);
                    int firmwareVersion = lc.GetFirmwareVersion();

                    // A version of 0 counts as no device: a port that connects but reports 0 is
                    // disposed and dropped.
                    if (firmwareVersion == 0)
                    {
                        transportLayer.Dispose();
                        transportLayer = null;
                    }
                }
                catch (Exception ex)
                {
                    // The null-conditional covers a ComPort constructor that throws before
                    // transportLayer is assigned.
                    transportLayer?.Dispose();
                    transportLayer = null;
                    SVLogger.Debug(string.Format("PortScannerLEDCtrl, TryConnectComPort, Com Port={0}: {1}", comPort, ex.Message));
                }
            }
            finally
            {
                // Only the controller is disposed here; on success the transport survives and goes
                // to the caller.
                if (lc != null)
                {
                    lc.Dispose();
                }
            }

            return transportLayer;
        }
    }
}
