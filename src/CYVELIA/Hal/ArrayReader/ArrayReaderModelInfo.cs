/*
 * Carries what a reader constructor needs to start: configuration and calibration paths, the
 * model, the HAL mode, the transport layers found per serial device kind and any startup error.
 * The constructor only creates the empty port dictionary; every other member starts at its
 * default.
 */
using System;
using System.Collections.Generic;
using CYVELIA.Hal.Interfaces;

namespace CYVELIA.Hal.ArrayReader
{
    public class ArrayReaderModelInfo : IArrayReaderModelInfo
    {
        public enum eSupportedModels
        {
            Unknown = 0,
            SVAR05 = 1,
            SVAR06 = 2,
            SVAR07 = 3
        }

        public enum eComPortDevices
        {
            TMC_CONTROLLER = 1,
            /// <summary>
            /// Implicitly numbered 2, following TMC_CONTROLLER.
            /// </summary>
            LED_CONTROLLER
        }


        public string ConfigDataPath { get; set; }
        
        public string CalibDataPath { get; set; }

        public eSupportedModels Model { get; set; }

        public EArrayReaderHALMode HalMode { get; set; }

        public Dictionary<eComPortDevices, IEnumerable<ITransportLayer>> ComPortDevice;
        
        
        public Exception Error { get; set; }


        public ArrayReaderModelInfo()
        {
            ComPortDevice = new Dictionary<eComPortDevices, IEnumerable<ITransportLayer>>();
        }
    }
}
