/*
 * Converts byte, sbyte, short, ushort, int and uint values to and from byte arrays in a chosen
 * byte order. Instance methods hold a fixed endianness and forward to the static methods, which do
 * the work. Encoding takes BitConverter's host-order bytes and reverses them when the host is
 * little-endian and Big is requested. Decoding does the same reversal on a copy before reading.
 * Array overloads pack or unpack values back to back, advancing by each type's marshaled size.
 * Other types raise an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace Valrarix.Devices.Core
{
	public class BinaryCoder
	{
		public enum Endianness : int
		{
			Little = 0,
			Big = 1
		}

		private Endianness m_targetEndianness	= Endianness.Little;

		public BinaryCoder(Endianness targetEndianness)
		{
			this.m_targetEndianness = targetEndianness;
		}

    public byte[] Encode(object value)
    {
      return EncodeToBinary(value, m_targetEndianness);
    }
    public void Encode(object value, byte[] data, int offset)
    {
      byte[] encodedValue = EncodeToBinary(value, m_targetEndianness);
      // The target array must have room for the whole encoded value from offset on, otherwise
      // BlockCopy throws; an int written at offset 4 fills bytes 4 to 7.
      System.Buffer.BlockCopy(encodedValue, 0, data, offset, encodedValue.Length);
    }
    public object Decode(byte[] data, int offset, Type encodedType)
    {
      return DecodeFromBinary(data, offset, encodedType, m_targetEndianness);
    }
    public T Decode<T>(byte[] Data, int Offset)
    {
      return (T)DecodeFromBinary(Data, Offset, typeof(T), m_targetEndianness);
    }

		public static byte[] EncodeToBinary(object value, Endianness targetEndianness)
		{
			Type EncodedType = value.GetType();

			byte[] outBytes;

			if (EncodedType == typeof(byte))
			{
				outBytes = new byte[] { (byte)value };
			}
			else if (EncodedType == typeof(sbyte))
			{
				// The unchecked cast keeps the two's complement bit pattern, so -1 is stored as
				// 0xFF.
				outBytes = new byte[] { unchecked((byte)(sbyte)value) };
			}
			else if (EncodedType == typeof(short))
			{
				outBytes = BitConverter.GetBytes((short)value);
			}
			else if (EncodedType == typeof(ushort))
			{
				outBytes = BitConverter.GetBytes((ushort)value);
			}
			else if (EncodedType == typeof(int))
			{
				outBytes = BitConverter.GetBytes((int)value);
			}
			else if (EncodedType == typeof(uint))
			{
				outBytes = BitConverter.GetBytes((uint)value);
			}
			else
			{
				throw new Exception("Invalid Parameter of type: " + EncodedType.FullName);
			}

			// On a little-endian host, int 1 encodes as 01 00 00 00 and becomes 00 00 00 01 for
			// Big.
			if (BitConverter.IsLittleEndian && (targetEndianness == Endianness.Big))
			{
				Array.Reverse(outBytes);
			}

			return outBytes;
		}

		public static byte[] EncodeToBinary(object[] Values, Endianness TargetEndianness)
		{
			int TotalSize = 0;

			foreach(object value in Values)
			{
				// For these primitive types Marshal.SizeOf gives 1, 2 or 4, so the buffer matches
				// the summed encoded lengths exactly.
				TotalSize += Marshal.SizeOf(value);
			}

			byte[] outBytes = new byte[TotalSize];

			int pos = 0;

			for(int i = 0; i < Values.Length; i++)
			{
				foreach(byte b in EncodeToBinary(Values[i], TargetEndianness))
				{
					outBytes[pos++] = b;
				}
			}

			return outBytes;
		}

		public static object DecodeFromBinary(byte[] Data, int Offset, Type EncodedType, Endianness SourceEndianness)
		{
			// Reversal happens in place, so working on a clone leaves the caller's buffer
			// untouched.
			byte[] data = (byte[])Data.Clone();

			int TypeSize = Marshal.SizeOf(EncodedType);

			if (BitConverter.IsLittleEndian && (SourceEndianness == Endianness.Big))
			{
				// Only the value's own bytes are reversed; big-endian 00 01 becomes 01 00, which
				// ToInt16 reads as 1.
				Array.Reverse(data, Offset, TypeSize);
			}

			if (EncodedType == typeof(byte))
			{
				return data[Offset];
			}
			else if (EncodedType == typeof(sbyte))
			{
				return (sbyte)data[Offset];
			}
			else if (EncodedType == typeof(short))
			{
				return BitConverter.ToInt16(data, Offset);
			}
			else if (EncodedType == typeof(ushort))
			{
				return BitConverter.ToUInt16(data, Offset);
			}
			else if (EncodedType == typeof(int))
			{
				return BitConverter.ToInt32(data, Offset);
			}
			else if (EncodedType == typeof(uint))
			{
				return BitConverter.ToUInt32(data, Offset);
			}
			else
			{
				throw new Exception("Invalid Parameter of type: " + EncodedType.FullName);
			}
		}

		public static T DecodeFromBinary<T>(byte[] Data, int Offset, Endianness SourceEndianness)
		{
			return (T)DecodeFromBinary(Data, Offset, typeof(T), SourceEndianness);
		}

    public static T DecodeFromBinary<T>(byte[] Data, Endianness SourceEndianness)
    {
      return (T)DecodeFromBinary(Data, 0, typeof(T), SourceEndianness);
    }

		public static object[] DecodeFromBinary(byte[] Data, Type[] EncodedTypes, Endianness SourceEndianness)
		{
			object[] outValues = new object[EncodedTypes.Length];

			int offset = 0;

			for(int i = 0; i < EncodedTypes.Length; i++)
			{
				outValues[i] = DecodeFromBinary(Data, offset, EncodedTypes[i], SourceEndianness);

				// Offsets accumulate, so types short then int are read at offsets 0 and 2.
				offset += Marshal.SizeOf(EncodedTypes[i]);
			}

			return outValues;
		}
	}
}
