/*
 * Presents a block of registers behind an SPI bridge as non-volatile memory, one register per byte
 * at a fixed base offset. The constructor opens the device with a bit file before any read, write
 * or save.
 */
using System;
using CYVELIA.Hal.Interfaces;
using CYVELIA.ElroVelUsb;
using Valrarix.BeldaRo;

namespace Valrarix.Devices
{
    public class ElroVelSpiEeprom : INonVolatileMemory
    {
        const  UInt16 EEPROM_WRITE_BACK_REG = 0x30;
        const  byte CHIP_SEL_FPGA = 0x04;
        const int BASE_ADDR = 0x10A;
        string devAddr_;
        CSVSPIElroVelUSB spi_ = new CSVSPIElroVelUSB();
        /// <summary>
        /// Size reports this value, but Read and Write never check addresses against it.
        /// </summary>
        int size_ = 128;

        public ElroVelSpiEeprom(string devAddr)
        {
            devAddr_ = devAddr;
            spi_.Open(devAddr_, SVSDK2Files.GetSVLM01BitFileName());
        }

        public int Size
        {
            get { return size_; }
        }

        public void Read(int address, byte[] data, int offset, int count)
        {
            // Each byte is a separate SPI read masked to its low 8 bits; address 5 maps to
            // register 0x10A + 5 = 0x10F.
            for (int i = 0; i < count; i++)
                data[offset + i] = (byte)(spi_.Read(CHIP_SEL_FPGA,
                    (uint)(BASE_ADDR + address + i)) & 0xFF);
        }

        public void Write(int address, byte[] data, int offset, int count)
        {
            for (int i = 0; i < count; i++)

                spi_.Write(CHIP_SEL_FPGA, (uint)(BASE_ADDR + address + i),
                    (uint)(data[offset + i]));
        }

        public void Save()
        {
            // Save is a single fixed-value write to the write-back register, separate from the
            // per-byte writes.
            spi_.Write(CHIP_SEL_FPGA, EEPROM_WRITE_BACK_REG, 0x2050);
        }
    }
}
