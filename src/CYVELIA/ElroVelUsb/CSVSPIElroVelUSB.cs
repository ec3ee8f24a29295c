/*
 * Drives a serial bus in software over a USB-attached FPGA, one single-byte register write at a
 * time. Register 134 carries each outgoing data bit, register 132 is the load line that frames a
 * transfer, and register 167 is pulsed 1 then 0 as the clock. SWWrite and SWRead raise the load
 * line, clock out one leading bit, and shift address bits (and, for writes, data bits) through
 * SWWriteData, then drop load and data back to 0. SWRead fetches its result through SWRecvData
 * after a pause. Each register write that returns a negative status throws.
 */
using System;
using CYVELIA.ElroVelUsb;
using HANDLE = System.IntPtr;
using System.Runtime.ExceptionServices;

namespace CYVELIA.ElroVelUsb
{
    public unsafe partial class CSVSPIElroVelUSB : IDisposable
    {
        /// <summary>
        /// Holds the same value that Usb2Write8 adds as a literal, so changing this field does not
        /// change Usb2Write8.
        /// </summary>
        protected static uint FPGA_ADDR_OFFSET = 0x80;

        /// <summary>
        /// Chooses the order in which SWWriteData sends bits, and is passed to SWRecvData for
        /// received bits.
        /// </summary>
        protected enum eBitOrientation
        {
            MSB_FIRST,
            LSB_FIRST
        }

        protected bool m_bUseSoftMode;

        protected HANDLE m_hMutex;
        /// <summary>
        /// Every register call passes this handle as a raw pointer, so it must stay open for the
        /// whole transfer.
        /// </summary>
        protected HANDLE m_hUsb;

        private void DisposeManaged()
        {
            this.Close();
        }
        private void DisposeUnmanaged()
        {
            this.Close();
        }

        /// <summary>
        /// Sends the lowest byNofBits bits of dwData, writing each bit to register 134 and then
        /// pulsing the clock. For example, dwData 0b110 with 3 bits is sent as 1,1,0 when MSB_FIRST
        /// and as 0,1,1 when LSB_FIRST. A count of 0 sends nothing and produces no clock.
        /// </summary>
        protected void SWWriteData(uint dwData, byte byNofBits, eBitOrientation DataBitOrientation)
        {
            byte i = 0;
            byte byCnt;
            byte Temp;

            if (DataBitOrientation == eBitOrientation.MSB_FIRST)
            {
                byCnt = byNofBits;
                while (byCnt > 0)
                {
                    Temp = 0;
                    // byCnt - 1 counts the bit index down from byNofBits - 1 to 0.
                    if ((((1 << (byCnt - 1)) & dwData) != 0))
                    {
                        Temp = 1;
                    }
                    if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 134, Temp) < 0)
                    {
                        throw new Exception("SVUsb2WriteFpgaReg8 failed");
                    }
                    SWClock();
                    byCnt--;
                }
            }
            else
            {
                for (i = 0; i < byNofBits; i++)
                {
                    Temp = 0;
                    if ((((1 << i) & dwData) != 0))
                    {
                        Temp = 1;
                    }
                    if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 134, Temp) < 0)
                    {
                        throw new Exception("SVUsb2WriteFpgaReg8 failed");
                    }
                    SWClock();
                }
            }
        }

        protected void SetSWMOSI(bool bOn)
        {
            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 134, bOn ? (byte)1 : (byte)0) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }
        }

        protected void SetSWLOAD(bool bOn)
        {
            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 132, bOn ? (byte)1 : (byte)0) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }
        }

        /// <summary>
        /// The bit already on register 134 stays put through both clock edges, so the data must be
        /// set before this call.
        /// </summary>
        protected void SWClock()
        {

            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 167, 1) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }
            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 167, 0) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }
        }

        /// <summary>
        /// Returns whether bit byBitNr of dwData is set; for example, dwData 0x5 with bit 2 returns
        /// true.
        /// </summary>
        protected bool GetBit(uint dwData, byte byBitNr)
        {
            return (((1 << byBitNr) & dwData) != 0) ? true : false;
        }

        /// <summary>
        /// The sum is cast to byte, so Addr 0x10 becomes register 0x90, while Addr 0x90 wraps
        /// around to 0x10.
        /// </summary>
        protected void Usb2Write8(byte Addr, byte Data)
        {
            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), (byte)(Addr + 0x80), Data) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }
        }

        /// <summary>
        /// Returns the value built by SWRecvData from byNofDataBits bits after the address is sent.
        /// The whole transfer is framed by the load line on register 132.
        /// </summary>
        protected uint SWRead(uint dwAddress, byte byNofAddressBits, byte byNofDataBits, eBitOrientation DataBitOrientation, eBitOrientation AddressBitOrientation)
        {
            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 134, 0) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }
            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 132, 1) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }

            // The leading bit clocked out before the address is 1 here, while SWWrite sends 0 in
            // the same place.
            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 134, 1) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }

            SWClock();
            SWWriteData(dwAddress, byNofAddressBits, AddressBitOrientation);
            // Pauses between sending the address and receiving data.
            Module1.Sleep(1);
            uint ret = SWRecvData(byNofDataBits, DataBitOrientation);

            // Load drops first and then data, so both lines end at 0, as SWWrite also leaves them.
            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 132, 0) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }
            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 134, 0) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }

            return ret;
        }

        /// <summary>
        /// Sends the address and then the data in one load-framed transfer, each with its own bit
        /// order.
        /// </summary>
        protected void SWWrite(uint dwAddress, byte byNofAddressBits, uint dwData, byte byNofDataBits,
                            eBitOrientation DataBitOrientation, eBitOrientation AddressBitOrientation)
        {
            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 134, 0) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }
            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 132, 1) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }
            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 134, 0) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }
            SWClock();

            SWWriteData(dwAddress, byNofAddressBits, AddressBitOrientation);
            SWWriteData(dwData, byNofDataBits, DataBitOrientation);

            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 132, 0) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }
            if (Module1.SVUsb2WriteFpgaReg8(m_hUsb.ToPointer(), 134, 0) < 0)
            {
                throw new Exception("SVUsb2WriteFpgaReg8 failed");
            }
        }
        /// <summary>
        /// Both branches end in Close, because DisposeUnmanaged calls it too.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool t)
        {
            if (t)
            {
                this.Close();
            }
            else
            {
                this.DisposeUnmanaged();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            // Skips finalization, since Close has already run.
            GC.SuppressFinalize(this);
        }
    }
}
