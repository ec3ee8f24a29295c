// Stand-in for the camera USB board library SVUSB2Core as 023 CYVELIA.ElroVelUsb calls it
// in-process (Module1.SVUsb2*, Module1.Sleep): boards by serial number, each with 256 8-bit FPGA
// registers and, behind the FPGA's bit-banged SPI lines, its 16-bit register bank (chip select
// FPGA) whose user area is copied to the board EEPROM when 0x2050 is written to register 0x30.
//
// SPI frame as the FPGA decodes it: LOAD (reg 132) high for the whole frame; MOSI (reg 134) is
// sampled at each rising edge of CLK (reg 167). Bit 1: 1 = read, 0 = write; then 16 address
// bits and, for a write, 16 data bits, most significant first; the write takes effect when LOAD
// falls. For a read the register's 16 bits, most significant first, are shown on MISO (reg 135)
// after the address, each until the next rising clock edge.
using System;
using System.Collections.Generic;
using System.Threading;

internal partial class Module1
{
	internal const byte USB2_REG_LOAD = 132, USB2_REG_MOSI = 134, USB2_REG_MISO = 135, USB2_REG_CLK = 167;
	private const int Usb2AddressBits = 16, Usb2DataBits = 16;
	private const ushort Usb2EepromWriteBackReg = 0x30, Usb2EepromWriteBackKey = 0x2050;

	private sealed class Usb2Board
	{
		public readonly byte[] Regs = new byte[256];
		public readonly Dictionary<int, ushort> SpiRegs = new Dictionary<int, ushort>();
		public readonly Dictionary<int, ushort> Eeprom = new Dictionary<int, ushort>();
		public readonly List<int> FrameBits = new List<int>();
		public int ReadValue = -1;
		public int ReadBit;
	}

	private static readonly Dictionary<string, Usb2Board> s_usb2BySerial = new Dictionary<string, Usb2Board>();
	private static readonly Dictionary<long, Usb2Board> s_usb2Open = new Dictionary<long, Usb2Board>();
	private static long s_usb2NextHandle = 0x5B20000;

	internal static int SVUsb2OpenBoardWithSerial(out IntPtr handle, string serialNr, string fpgaFile, ref IntPtr mutex, ref bool devWasOpen)
	{
		lock (s_usb2Open)
		{
			Usb2Board board;
			string key = serialNr ?? "";
			if (!s_usb2BySerial.TryGetValue(key, out board))
			{
				board = new Usb2Board();
				s_usb2BySerial.Add(key, board);
			}
			devWasOpen = false;
			foreach (Usb2Board b in s_usb2Open.Values)
				devWasOpen |= b == board;
			long h = s_usb2NextHandle++;
			s_usb2Open.Add(h, board);
			// On power-up the FPGA loads its register bank from the EEPROM.
			foreach (KeyValuePair<int, ushort> cell in board.Eeprom)
				board.SpiRegs[cell.Key] = cell.Value;
			handle = new IntPtr(h);
			mutex = handle;
			return 0;
		}
	}

	internal static unsafe int SVUsb2CloseBoard(void* handle)
	{
		lock (s_usb2Open)
			return s_usb2Open.Remove((long)handle) ? 0 : -1;
	}

	internal static unsafe int SVUsb2ReadFpgaReg8(void* handle, byte addr, out byte data)
	{
		data = 0;
		Usb2Board b = Usb2Lookup(handle);
		if (b == null)
			return -1;
		lock (b)
			data = b.Regs[addr];
		return 0;
	}

	internal static unsafe int SVUsb2WriteFpgaReg8(void* handle, byte addr, byte data)
	{
		Usb2Board b = Usb2Lookup(handle);
		if (b == null)
			return -1;
		lock (b)
		{
			byte old = b.Regs[addr];
			b.Regs[addr] = data;
			if (addr == USB2_REG_LOAD && old == 0 && data != 0)
			{
				b.FrameBits.Clear();
				b.ReadValue = -1;
			}
			else if (addr == USB2_REG_LOAD && old != 0 && data == 0)
				Usb2EndFrame(b);
			else if (addr == USB2_REG_CLK && old == 0 && data != 0 && b.Regs[USB2_REG_LOAD] != 0)
				Usb2Clock(b);
		}
		return 0;
	}

	internal static void Sleep(int ms)
	{
		Thread.Sleep(ms);
	}

	private static unsafe Usb2Board Usb2Lookup(void* handle)
	{
		lock (s_usb2Open)
		{
			Usb2Board b;
			return s_usb2Open.TryGetValue((long)handle, out b) ? b : null;
		}
	}

	private static void Usb2Clock(Usb2Board b)
	{
		if (b.ReadValue >= 0)
		{
			// Shift out the next bit of the register being read.
			b.ReadBit++;
			b.Regs[USB2_REG_MISO] = (byte)(b.ReadBit < Usb2DataBits ? (b.ReadValue >> (Usb2DataBits - 1 - b.ReadBit)) & 1 : 0);
			return;
		}
		b.FrameBits.Add(b.Regs[USB2_REG_MOSI] & 1);
		if (b.FrameBits[0] == 1 && b.FrameBits.Count == 1 + Usb2AddressBits)
		{
			ushort value;
			b.SpiRegs.TryGetValue(Usb2Bits(b.FrameBits, 1, Usb2AddressBits), out value);
			b.ReadValue = value;
			b.ReadBit = 0;
			b.Regs[USB2_REG_MISO] = (byte)((value >> (Usb2DataBits - 1)) & 1);
		}
	}

	private static void Usb2EndFrame(Usb2Board b)
	{
		if (b.FrameBits.Count == 1 + Usb2AddressBits + Usb2DataBits && b.FrameBits[0] == 0)
		{
			int addr = Usb2Bits(b.FrameBits, 1, Usb2AddressBits);
			ushort data = (ushort)Usb2Bits(b.FrameBits, 1 + Usb2AddressBits, Usb2DataBits);
			if (addr == Usb2EepromWriteBackReg && data == Usb2EepromWriteBackKey)
			{
				foreach (KeyValuePair<int, ushort> cell in b.SpiRegs)
					if (cell.Key != Usb2EepromWriteBackReg)
						b.Eeprom[cell.Key] = cell.Value;
			}
			else
				b.SpiRegs[addr] = data;
		}
		b.FrameBits.Clear();
		b.ReadValue = -1;
	}

	private static int Usb2Bits(List<int> bits, int start, int count)
	{
		int v = 0;
		for (int i = start; i < start + count; i++)
			v = (v << 1) | bits[i];
		return v;
	}
}
