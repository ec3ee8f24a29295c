/*
 * Switches indicator LEDs by reading and writing one FPGA register over an SPI link opened through
 * CSVSPIElroVelUSB. The constructor opens the link at the given address with a bit file, and Close
 * closes it. Setting an LED reads the register, changes one bit and writes the whole register
 * back, which keeps the other bits unchanged. Red and yellow map to register bits. Green has no
 * bit: enabling it does nothing and querying it returns false.
 */
#region usings ****************************************************************

using Valrarix;
using Valrarix.BeldaRo;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using CYVELIA.ElroVelUsb;

#endregion usings

namespace CYVELIA.Hal.ArrayReader
{
    public class ElroVelUsbLedControl : LedControl
    {
        #region enums ****************************************************************
        /** SPI chip select for FPGA */
        enum eChipSelection
        {
            /// <summary>
            /// Chip-select value passed as the first argument of every SPI read and write in this
            /// class.
            /// </summary>
            CHIP_SEL_FPGA = 0x04
        };
        #endregion enums

        #region enums ****************************************************************
        enum eFPGARegister
        {
            /// <summary>
            /// Address of the register that holds the LED bits.
            /// </summary>
            FPGA_REG_LED = 0x0026
        };

        enum eFPGARegisterLEDBits
        {
            /// <summary>
            /// Bit positions within FPGA_REG_LED: yellow is bit 0 and red is bit 1.
            /// </summary>
            LED_COLOR_YELLOW = 0,
            LED_COLOR_RED = 1
        };
        #endregion enums


        #region constructor/destructor
        public ElroVelUsbLedControl(string addr)
        {
            m_SPI.Open(addr, SVSDK2Files.GetSVLM01BitFileName());
            
                
        }

        public override void Close()
        {
            m_SPI.Close();
        }

        #endregion constructor/destructor


        #region methods
        private void SetLedBit(eFPGARegisterLEDBits Led, bool bEnable)
        {
            // Read-modify-write. Example: the register reads 0b01 and red is enabled, so 0b01 |
            // (1<<1) gives 0b11. Disabling yellow then gives 0b11 & ~1 = 0b10.
            uint nLedBitMask = m_SPI.Read((byte)eChipSelection.CHIP_SEL_FPGA, (uint)eFPGARegister.FPGA_REG_LED);

            if (bEnable == true)
                nLedBitMask |= (uint)(1 << (int)Led);
            else
                nLedBitMask &= (uint)~(1 << (int)Led);

            m_SPI.Write((byte)eChipSelection.CHIP_SEL_FPGA, (uint)eFPGARegister.FPGA_REG_LED, nLedBitMask);
        }

        private bool GetLedBit(eFPGARegisterLEDBits Led)
        {
            uint nLedBitMask = m_SPI.Read((byte)eChipSelection.CHIP_SEL_FPGA, (uint)eFPGARegister.FPGA_REG_LED);
            // Any set bit means enabled. For red, a register value of 0b10 masked with 0b10 is
            // non-zero, so the result is true.
            return (0 == (nLedBitMask & (uint)(1 << (int)Led))) ? false : true;
        }

        public override void EnableLed(eLed LedId, bool bEnable)
        {
            switch (LedId)
            {
                // Green has no register bit, so the request is ignored without an SPI access.
                case eLed.LED_GREEN:
                    break;
                case eLed.LED_RED:
                    SetLedBit(eFPGARegisterLEDBits.LED_COLOR_RED, bEnable);
                    break;
                case eLed.LED_YELLOW:
                    SetLedBit(eFPGARegisterLEDBits.LED_COLOR_YELLOW, bEnable);
                    break;
            }
        }

        public override bool IsLedEnabled(eLed LedId)
        {
            switch (LedId)
            {
                case eLed.LED_GREEN:
                    return false;
                case eLed.LED_RED:
                    return GetLedBit(eFPGARegisterLEDBits.LED_COLOR_RED);
                case eLed.LED_YELLOW:
                    return GetLedBit(eFPGARegisterLEDBits.LED_COLOR_YELLOW);
                // INVALID_COLOR and any other value also report false without reading the
                // register.
                default:
                    return false;
            }
        }
        #endregion methods


        #region private members

        /// <summary>
        /// Created with the instance. The constructor opens it, so every other member assumes an
        /// open link.
        /// </summary>
        private CSVSPIElroVelUSB m_SPI = new CSVSPIElroVelUSB();
        #endregion private members
    }

}
