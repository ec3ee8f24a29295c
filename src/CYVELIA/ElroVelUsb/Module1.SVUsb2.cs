/*
 * Declares cdecl P/Invoke entry points of the native USB library: opening a board by serial number
 * with an FPGA file, closing it, and 8 bit FPGA register reads and writes through the returned
 * handle. Callers treat a negative return value as failure.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// The native camera-USB functions (SVUSB2Core) that the SPI bus of 023 calls; the same library
/// as 021 SyriZa.
/// </summary>
internal partial class Module1
{
    private const string SVUSB2CoreDll = "SVUSB2Core_x64.v2.0.dll";

    /// <summary>
    /// Fills the handle and may set the mutex and devWasOpen through the ref parameters.
    /// </summary>
    [DllImport(SVUSB2CoreDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int SVUsb2OpenBoardWithSerial(out IntPtr handle, string serialNr, string fpgaFile, ref IntPtr phMutex, ref bool devWasOpen);

    [DllImport(SVUSB2CoreDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe int SVUsb2CloseBoard(void* handle);

    [DllImport(SVUSB2CoreDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe int SVUsb2WriteFpgaReg8(void* handle, byte addr, byte data);

    [DllImport(SVUSB2CoreDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe int SVUsb2ReadFpgaReg8(void* handle, byte addr, out byte data);

    internal static void Sleep(int ms)
    {
        Thread.Sleep(ms);
    }
}
