/*
 * Finds TMC devices in two passes run one after the other, both at 57600 baud. The first pass
 * wraps each camera CCM address from the base helper in a SyriZa transport; the second wraps each
 * system serial port name in a ComPort. Within a pass the probes run in parallel and add to one
 * shared list under a lock. A transport is kept when a TmcController built on it completes
 * TryConnection without throwing. Otherwise the transport is disposed and dropped.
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
    /// Validates com connections for an available TMC device
    /// </summary>
    internal class PortScannerTMC : PortScannerBase
    {
        /// <summary>
        /// Shared by the SyriZa and ComPort probes.
        /// </summary>
        const int _baud = 57600;

        public override IEnumerable<ITransportLayer> Scan()
        {
            List<ITransportLayer> comPorts = new List<ITransportLayer>();

            //1. Check if connected ElroVel port.
            IEnumerable<String> allSerialNumbers = GetCameraSerialNr();
            // Here the lambda parameter is a CCM address, not a COM port name; it is passed to the
            // SyriZa constructor.
            System.Threading.Tasks.Parallel.ForEach(allSerialNumbers, (port) =>
            {
                ITransportLayer comTransportLayer = TryConnectElroVelComPort(port);

                if (comTransportLayer != null)
                {
                    lock (comPorts)
                    {
                        SVLogger.Debug("CYVELIA.AR.PortScanner: TMC ElroVel com port = " + port);
                        comPorts.Add(comTransportLayer);
                    }
                }
            });
            

            //2. Check if connected ComPort.
            IEnumerable<String> portNames = System.IO.Ports.SerialPort.GetPortNames();
            // This pass starts only after the camera pass has finished, so every camera-path
            // transport comes before the COM-port transports in the returned list.
            System.Threading.Tasks.Parallel.ForEach(portNames, (port) =>
            {
                ITransportLayer comTransportLayer = TryConnectComPort(port);

                if (comTransportLayer != null)
                {
                    lock (comPorts)
                    {
                        SVLogger.Debug("CYVELIA.AR.PortScanner.PortScannerTMC, TMC com port = " + port);
                        comPorts.Add(comTransportLayer);
                    }
                }
            });


            return comPorts;
        }


        private ITransportLayer TryConnectElroVelComPort(string comPort)
        {
            ITransportLayer transportLayer = new SyriZa(comPort, _baud);

            //When available, try to establish connection to a TMC control device.
            bool connected = TryConnect(transportLayer);
            {
                if (connected == false)
                {
                    // Dispose is called only when the transport implements IDisposable, since
                    // ITransportLayer alone does not guarantee it.
                    if (transportLayer is IDisposable) ((IDisposable)transportLayer).Dispose();
                    transportLayer = null;
                }
            }

            return transportLayer;
        }
        private ITransportLayer TryConnectComPort(string comPort)
        {
            ITransportLayer transportLayer = new ComPort(comPort, _baud, 
                Parity.None, 8, StopBits.One, Handshake.None);

            //When available, try to establish connection to a TMC control device.
            bool connected = TryConnect(transportLayer);
            {
                if (connected == false)
                {
                    if (transportLayer is IDisposable) ((IDisposable)transportLayer).Dispose();
                    transportLayer = null;
                }
            }

            return transportLayer;
        }


        /// <summary>
        /// Success means TryConnection returned without an exception; any exception is logged and
        /// reported as false. The controller is disposed in both cases, and the transport is left
        /// for the caller to keep or dispose.
        /// </summary>
        private bool TryConnect(ITransportLayer transport)
        {
            TmcController lc = null;
            bool retVal = false;
            try
            {
                try
                {
                    lc = new TmcController(transport, 1);
                    lc.TryConnection();
                    retVal = true;
                }
                catch (Exception ex)
                {
                    SVLogger.Debug("PortScanner TMC, TryConnect: " + ex.Message);
                }
            }
            finally
            {
                if (lc != null)
                {
                    lc.Dispose();
                }
            }

            return retVal;
        }

    }
}
