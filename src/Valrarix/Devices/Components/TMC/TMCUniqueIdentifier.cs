using System;
using CYVELIA.Hal.Interfaces;
using Valrarix.BeldaRo;
using Valrarix.Devices.Core;

namespace Valrarix.Devices.Components.TMC
{
    /// <summary>
    /// Keeps the 16-byte unique data identifier in four EEPROM cells of the TMC controller,
    /// starting at TmcEepromMap.EepromReg.UDI0, each cell holding four bytes most significant
    /// first.
    /// </summary>
    public class TMCUniqueIdentifier : IUniqueDataIdentifierSource
    {
        private const int UdiLength = 16;
        private static readonly BinaryCoder s_coder = new BinaryCoder(BinaryCoder.Endianness.Big);
        private readonly ITransportLayer m_transportLayer;
        private readonly int m_address;

        public TMCUniqueIdentifier(ITransportLayer transportLayer, int address)
        {
            m_transportLayer = transportLayer;
            m_address = address;
        }

        public byte[] ReadUDI()
        {
            try
            {
                byte[] udi = new byte[UdiLength];
                using (TmcController tmc = new TmcController(m_transportLayer, m_address))
                {
                    for (int i = 0; i < UdiLength / 4; i++)
                    {
                        int cell = tmc.ReadDataFromEEProm((byte)((int)TmcEepromMap.EepromReg.UDI0 + i));
                        s_coder.Encode(cell, udi, i * 4);
                    }
                }
                return udi;
            }
            catch (Exception e)
            {
                throw new UniqueIdentifierSourceException("TMC UDI read failed: " + e.Message, UniqueIdentifierSourceException.ErrorCodes.ReadAccessFailed);
            }
        }

        public void WriteUDI(byte[] UDI)
        {
            if (UDI == null || UDI.Length != UdiLength)
                throw new UniqueIdentifierSourceException("TMC UDI must have 16 bytes", UniqueIdentifierSourceException.ErrorCodes.WriteAccessFailed);
            try
            {
                using (TmcController tmc = new TmcController(m_transportLayer, m_address))
                {
                    for (int i = 0; i < UdiLength / 4; i++)
                    {
                        int cell = s_coder.Decode<int>(UDI, i * 4);
                        tmc.WriteDataToEEProm((byte)((int)TmcEepromMap.EepromReg.UDI0 + i), cell);
                    }
                }
            }
            catch (Exception e)
            {
                throw new UniqueIdentifierSourceException("TMC UDI write failed: " + e.Message, UniqueIdentifierSourceException.ErrorCodes.WriteAccessFailed);
            }
        }
    }
}
