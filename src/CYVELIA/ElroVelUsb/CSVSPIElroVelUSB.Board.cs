using System;
using System.Threading;

namespace CYVELIA.ElroVelUsb
{
    /// <summary>
    /// Board access and the register frames of the SPI bus on the camera's USB FPGA: the chip
    /// select goes to register 133, each frame carries 15 address bits and 16 data bits, MSB first,
    /// and the slave's data line is read from register 135.
    /// </summary>
    public unsafe partial class CSVSPIElroVelUSB
    {
        private const byte NOF_ADDRESS_BITS = 15;
        private const byte NOF_DATA_BITS = 16;

        public void Open(string devAddr, string bitFile)
        {
            Close();
            IntPtr hUsb;
            IntPtr hMutex = IntPtr.Zero;
            bool devWasOpen = false;
            if (Module1.SVUsb2OpenBoardWithSerial(out hUsb, devAddr, bitFile, ref hMutex, ref devWasOpen) < 0)
                throw new Exception("SVUsb2OpenBoardWithSerial failed");
            m_hUsb = hUsb;
            m_hMutex = hMutex;
            m_bUseSoftMode = true;
        }

        public void Close()
        {
            if (m_hUsb == IntPtr.Zero)
                return;
            Module1.SVUsb2CloseBoard(m_hUsb.ToPointer());
            m_hUsb = IntPtr.Zero;
        }

        public uint Read(byte chipSel, uint addr)
        {
            Usb2Write8(0x05, chipSel);
            return SWRead(addr, NOF_ADDRESS_BITS, NOF_DATA_BITS, eBitOrientation.MSB_FIRST, eBitOrientation.MSB_FIRST);
        }

        public void Write(byte chipSel, uint addr, uint data)
        {
            Usb2Write8(0x05, chipSel);
            SWWrite(addr, NOF_ADDRESS_BITS, data, NOF_DATA_BITS, eBitOrientation.MSB_FIRST, eBitOrientation.MSB_FIRST);
        }

        /// <summary>
        /// Reads one bit from the data line (register 135) per clock pulse.
        /// </summary>
        protected uint SWRecvData(byte byNofBits, eBitOrientation dataBitOrientation)
        {
            uint data = 0;
            for (byte i = 0; i < byNofBits; i++)
            {
                byte bit;
                if (Module1.SVUsb2ReadFpgaReg8(m_hUsb.ToPointer(), 135, out bit) < 0)
                    throw new Exception("SVUsb2ReadFpgaReg8 failed");
                if ((bit & 1) != 0)
                    data |= dataBitOrientation == eBitOrientation.MSB_FIRST ? 1u << (byNofBits - 1 - i) : 1u << i;
                SWClock();
            }
            return data;
        }
    }
}
