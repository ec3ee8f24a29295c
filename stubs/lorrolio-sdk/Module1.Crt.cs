// Stand-in for the C runtime's operator new/delete that 040 CSVCalibrationDataEEPROM calls through
// Module1 (unmanaged memory via Marshal). 048's Module1.cs declares the same two names as broken
// DllImport("") externs: if that file is built, leave this one out.
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
	internal static unsafe void* @new(uint size)
	{
		return Marshal.AllocHGlobal((int)Math.Max(size, 1u)).ToPointer();
	}

	internal static unsafe void delete(void* p)
	{
		if (p != null)
			Marshal.FreeHGlobal(new IntPtr(p));
	}
}
