using System;
using System.Linq;
using System.Runtime.InteropServices;
using CYVELIA.Hal.Interfaces;
using System.Diagnostics;
using Valrarix.BeldaRo;

namespace Valrarix.Devices
{
    /// <summary>
    /// Transport layer that sends and receives RS-232 data through a USB board, using the native
    /// SVUsb2 library. Every I/O method needs a successful Open() first.
    /// </summary>
    public class SyriZa : ITransportLayer, IDisposable
    {
        bool m_disposed = false;

        private string m_DeviceSerial = null;   //!< SV device serial number or name
        private ushort m_Baudrate;              //!< transfer speed [baud]
        /// <summary>
        /// Set by Abort() and polled by Read() between receive calls.
        /// </summary>
        private bool m_bAbortRecv = false;      //!< Flag to signal Abort() of Recv()

        #region DLLDeclaration
        private const string SVSDKElrovelDllFileName = "SVUSB2Core_x64.v2.0.dll";

        /// <summary>Open SVU connection with given serial number and FPGA file </summary>
		/// <param name="Handle">  is the resulting device Handle</param>
        /// <param name="SerialNr">is a null terminated string with the given device serial number. If this string is empty ("") then just the first device connected to the PC is opened.</param>
        /// <param name="FPGAFile">Name of the FPGA loadfile to program RBCP interfaces with</param>
        /// <param name="phMutex">In and output: Mutex handle that belongs to the USB connection. When called with Handle not pointing to 0, then it checks the presence of Handle in the list of open devices. When Handle unknown in list, this library creates a global system mutex with a predefined name. In this case, Handle is modified to be a global mutex handle.</param>
        /// <param name="DevWasOpen">Output: Flag to show wether the Device was alredy opened (by a different Software)</param>
        /// <returns>0: all OK, negative: Error</returns>
		[DllImport(SVSDKElrovelDllFileName, EntryPoint = "SVUsb2OpenBoardWithSerial", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int SVUsb2OpenBoardWithSerial(out IntPtr Handle, string SerialNr, string FPGAFile, ref IntPtr phMutex, ref bool DevWasOpen);

        /// <summary>Close a SVU device and free SVU system resources from this device.</summary>
        /// <param name="Handle">is the HANDLE to the device as returned from SVUsb2OpenBoardWithSerial.</param>
        /// <returns>0: all OK, negative: Error</returns>
        [DllImport(SVSDKElrovelDllFileName, EntryPoint = "SVUsb2CloseBoard", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int SVUsb2CloseBoard(IntPtr Handle);

        /// <summary>Write 8 bit to the register space using the SVU interface.</summary>
		/// <param name="Handle">is the HANDLE to the device as returned from SVUsb2OpenBoardWithSerial</param>
        /// <param name="Addr">is an 8 bit address of an 8 Bit wide register in the SVB control FPGA register space</param>
	    /// <param name="Data">is 8 bit of data to be written to the register</param>
        /// <returns>0: all OK, negative: Error</returns>
        [DllImport(SVSDKElrovelDllFileName, EntryPoint = "SVUsb2WriteFpgaReg8", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int SVUsb2WriteFpgaReg8(IntPtr Handle, Byte Addr, Byte Data);

        /// <summary>Read 8 bit from the register space using the SVU interface.</summary>
		/// <param name="Handle">is the HANDLE to the device as returned from SVUsb2OpenBoardWithSerial</param>
        /// <param name="Addr">is an 8 bit address of an 8 Bit wide register in the SVB control FPGA register space</param>
	    /// <param name="Data">is returning the 8 bit read back out of the register</param>
        /// <returns>0: all OK, negative: Error</returns>
        [DllImport(SVSDKElrovelDllFileName, EntryPoint = "SVUsb2ReadFpgaReg8", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int SVUsb2ReadFpgaReg8(IntPtr Handle, Byte Addr, out Byte Data);

        /// <summary>Initialise serial link</summary>
		/// <param name="Handle">is the HANDLE to the device as returned from SVUsb2OpenBoardWithSerial</param>
        /// <param name="Baudrate">is the baud rate that must be chosen for the required transfer speed</param>
	    /// <param name="ParOn">Switching the parity bit on</param>
        /// <param name="InvSender">Inverting the transmitting signal</param>
        /// <param name="InvReceiver">Inverting the receiving signal</param>
        /// <returns>0: all OK, negative: Error</returns>
        [DllImport(SVSDKElrovelDllFileName, EntryPoint = "SVUsb2RS232Init", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int SVUsb2RS232Init(IntPtr Handle, UInt32 Baudrate, Boolean ParOn, Boolean InvSender, Boolean InvReceiver);

        /// <summary>Send serial data out of the serial interface</summary>
        /// <param name="Handle">is the HANDLE to the device as returned from SVUsb2OpenBoardWithSerial</param>
        /// <param name="data">is pointer to the array of bytes to be transmitted</param>
        /// <param name="DataSize">is the number of bytes in data</param>
        /// <returns>0: all OK, negative: Error</returns>
        [DllImport(SVSDKElrovelDllFileName, EntryPoint = "SVUsb2RS232Send", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int SVUsb2RS232Send(IntPtr Handle, byte[] data, UInt32 DataSize);

        /// <summary>Get received serial data out of buffer if any</summary>
        /// <param name="Handle">is the HANDLE to the device as returned from SVUsb2OpenBoardWithSerial</param>
        /// <param name="data">is buffer where the data is stored in</param>
        /// <param name="DataSize">is the size of "data" buffer</param>
        /// <param name="DataRead">will be the number of valid DataBytes on return</param>
        /// <returns>0: all OK, negative: Error</returns>
        [DllImport(SVSDKElrovelDllFileName, EntryPoint = "SVUsb2RS232Recv", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int SVUsb2RS232Recv(IntPtr Handle, byte[] data, UInt32 DataSize, ref UInt32 DataRead);
        #endregion DLLDeclaration

        #region Attributes

        /// <summary>
        /// IsOpen relies on this value, so it must be reset to IntPtr.Zero whenever the board is
        /// closed.
        /// </summary>
        private IntPtr m_hUSBDevice = IntPtr.Zero; //!< Handle of the open device (IntPtr.Zero == invalid)

        #endregion

        #region Tors
        /// <summary>
        /// Constructor for SyriZa
        /// </summary>
        /// <param name="deviceSerial">Serial number string of device</param>
        /// <param name="baudrate">Serial transfer baudrate</param>
        public SyriZa(string deviceSerial, ushort baudrate)
        {
            m_DeviceSerial = deviceSerial;
            m_Baudrate = baudrate;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~SyriZa()
        {
            Dispose(false);
        }

        /// <summary>Class Dispose function</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Class Dispose function</summary>
        private void Dispose(bool disposing)
        {
            // Guards against a second Dispose() or the finalizer running Close() again.
            if (m_disposed)
                return;

            // Close() runs on both the Dispose() and finalizer paths because the board handle is
            // unmanaged and must be released either way.
            Close();

            m_disposed = true;
        }

        #endregion Tors
        #region Methods
        /// <summary> SyriZa implementation of ITransportLayer.Open(): 
        /// Open USB ElroVel communication
        /// </summary>
        /// <exception cref="System.Exception">Exception is thrown if opening the USB communication fails</exception>        
        public void Open()
        {
            // Make sure USB device is closed
            Close();

            bool DevWasOpen = false;
            IntPtr phMutex = IntPtr.Zero;

            // Get SDKs SUV2 BIT file name
            string BitfileName = SVSDK2Files.GetSVLM01BitFileName();

            // The native call writes the device handle straight into m_hUSBDevice, which IsOpen
            // reads.
            int Status = SVUsb2OpenBoardWithSerial(out m_hUSBDevice, m_DeviceSerial, BitfileName, ref phMutex, ref DevWasOpen);
            if (Status < 0)
                throw new Exception(string.Format("ElroVel RS232: Error opening USB connection error={0}", Status));

            // The LED register is written before the serial link is initialised, on the freshly
            // opened handle.
            SVUsb2WriteFpgaReg8(m_hUSBDevice, 0xAD, 0x03); // Switch off LEDs 

            // The baud rate is held as a ushort and widened here, so rates above 65535 cannot be
            // configured through the constructor.
            SVUsb2RS232Init(m_hUSBDevice, m_Baudrate, false, false, false); // initialize the serial link
            
            // Discards any bytes already waiting, so the first Read() sees only data received
            // after Open().
            Flush();
        }

        /// <summary> SyriZa implementation of ITransportLayer.Close(): 
        /// Close USB ElroVel communication
        /// </summary>
        public void Close()
        {
            if (!this.IsOpen)
                return;

            SVUsb2CloseBoard(m_hUSBDevice);
            // Resetting the handle makes IsOpen false, so later Close() calls, Dispose() and the
            // finalizer become no-ops.
            m_hUSBDevice = IntPtr.Zero;
        }

        /// <summary> SyriZa implementation of ITransportLayer.Flush(): Clear input data buffer</summary>
        public void Flush()
        {
            if (!this.IsOpen)
                throw new Exception("ElroVel RS232: Device not connected");

            UInt32 BytesRead = 0;
            // A one-byte buffer suffices because the drained data is thrown away.
            byte[] Buffer = new byte[1];

            // Read all data until RX buffer is emptied
            do
            {
                // Bytes are drained one at a time and discarded. The loop ends only on a call that
                // returns no byte, so steady incoming data keeps it running.
                int Status = SVUsb2RS232Recv(m_hUSBDevice, Buffer, 1, ref BytesRead);
                if (Status < 0)
                    throw new Exception(string.Format("ElroVel RS232: Error flushing data from USB errorcode={0}", Status));
            } while (BytesRead > 0);
        }	


        /// <summary>SyriZa implementation of ITransportLayer.Write(): 
        /// Write data 
        /// </summary>
        /// <param name="data">Data buffer to be sent</param>
        /// <exception cref="System.Exception">Exception is thrown if data buffer is null</exception>        
        public void Write(byte[] data)
        {
            // -1 means no timeout.
            this.Write(data, -1);
        }


        /// <summary>SyriZa implementation of ITransportLayer.Write(): 
        /// Write data with timeout
        /// </summary>
        /// <param name="data">Data buffer to be sent</param>
        /// <param name="TimeoutMs">Timeout in milliseconds, -1 for none</param>
        /// <exception cref="System.Exception">Exception is thrown if data buffer is null</exception>
        public void Write(byte[] data, int TimeoutMs)
        {
            if (!this.IsOpen)
                throw new Exception("ElroVel RS232: Device not connected");

            if (data == null)
                throw new Exception("ElroVel RS232: Source data pointer null");

            // An empty buffer returns without calling the native send, but only after the open and
            // null checks have passed.
            if (data.Length == 0)
                return;

            int Status = SVUsb2RS232Send(m_hUSBDevice, data, (ushort)data.Length);
            if (Status < 0)
                throw new Exception(string.Format("ElroVel RS232: Error writing data over USB errorcode={0}", Status));
        }


        /// <summary>SyriZa implementation of ITransportLayer.Read(): 
        /// Read data
        /// </summary>
        /// <param name="Data">Data buffer to write received data to</param>
        /// <param name="Offset">start position in data buffer</param>		
        /// <param name="BytesToRead">number of data bytes to be read</param>      
        public void Read(byte[] Data, int Offset, int BytesToRead)
        {
            // -1 means no timeout, so this read waits until all bytes arrive or Abort() is called.
            this.Read(Data, Offset, BytesToRead, -1);
        }

        /// <summary>SyriZa implementation of ITransportLayer.Read(): 
        /// Read data with timeout
        /// </summary>
        /// <param name="Data">Data buffer to write received data to</param>
        /// <param name="Offset">start position in data buffer</param>		
        /// <param name="BytesToRead">number of data bytes to be read</param>
        /// <param name="TimeoutMs">timeout in milliseconds, -1 for none</param>
        public void Read(byte[] Data, int Offset, int BytesToRead, int TimeoutMs)
        {			            
            if (!this.IsOpen)
                throw new Exception("ElroVel RS232: Device not connected");

            // A zero-length read returns before the null and bounds checks, so a null Data is
            // accepted when nothing is requested.
            if (BytesToRead == 0)
                return; // Nothing to do

            if (Data == null)
                throw new Exception("ElroVel RS232: Destination data pointer is null");
            
            // Offset plus BytesToRead must fit within Data.
            if (Data.Length - Offset < BytesToRead)
                throw new Exception("ElroVel RS232: Out of buffer");

            UInt32 DataRead = 0;
            // Each call asks for at most the bytes still missing, so a scratch buffer of
            // BytesToRead always holds one call's result.
            byte[] Buffer = new byte[BytesToRead];

            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            // This loop polls without sleeping. With TimeoutMs at -1 and no Abort(), it spins
            // until every requested byte has arrived.
            while (DataRead != BytesToRead)
            {
                UInt32 Read = 0;

                // Read data until desired amount is in buffer
                int Status = SVUsb2RS232Recv(m_hUSBDevice, Buffer, (ushort)(BytesToRead - DataRead), ref Read);
                if (Status < 0)
                    throw new Exception(string.Format("ElroVel RS232: Error reading data from USB errorcode={0}", Status));

                if (Read > 0)
                {
                    for (int i = 0; i < Read; i++)
                    {
                        // Each Recv fills Buffer from index 0, so the bytes are placed after those
                        // already gathered. For example, with BytesToRead 10 and Offset 2, a first
                        // call returning 4 fills Data[2..5], and the next call asks for 6 and
                        // writes from Data[6].
                        Data[Offset + DataRead + i] = Buffer[i];
                    }
                }

                DataRead += Read;

                // The timeout is checked only after a Recv call returns, so elapsed time can
                // exceed TimeoutMs by one call. Any value other than -1 counts as a limit.
                if ((TimeoutMs != -1) && (stopWatch.ElapsedMilliseconds > TimeoutMs))
                    throw new TimeoutException("ElroVel RS232: Timeout during reading data from USB");

                // The abort flag is checked only between polls, so Abort() takes effect after the
                // current Recv returns.
                if (m_bAbortRecv)
                {
                    m_bAbortRecv = false;
                    throw new Exception("ElroVel RS232: Reading aborted");
                }
            }		
        }



        /// <summary>
        /// Abort an ongoing reading process
        /// </summary>
        public void Abort()
        {
            m_bAbortRecv = true;
        }
        #endregion

        #region Properties
        /// <summary>Flag stating if device is open</summary>
        public bool IsOpen
        {
            // True from a successful Open() until Close().
            get { return (m_hUSBDevice != IntPtr.Zero); }
        }

        #endregion Properties
    }
}
