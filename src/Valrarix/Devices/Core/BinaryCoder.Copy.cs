using System;
using System.Runtime.InteropServices;

namespace Valrarix.Devices.Core
{
	/// <summary>
	/// This is used to convert types into a byte array according to a specified
	/// endianness.
	/// </summary>
	public class BinaryCoder
	{
		public enum Endianness { Little,Big };
		/// <summary>
		/// Fixed at construction; every instance Encode and Decode call uses it.
		/// </summary>
		private Endianness m_targetEndianness;

		#region Constructors
		/// <summary>
		/// Constructs a new coder for a specified target endianness.
		/// </summary>
		/// <param name="targetEndianness">Endianness of the encoded data.</param>
		public BinaryCoder(Endianness targetEndianness) 
		{
			m_targetEndianness = targetEndianness;
		}

		public byte[] Encode(object value)
		{
			return EncodeToBinary(value, m_targetEndianness);
		}
		/// <summary>
		/// The caller must leave room in data from offset for the encoded size, or BlockCopy
		/// throws.
		/// </summary>
		public void Encode(object value, byte[] data, int offset)
		{
			byte []tdata = EncodeToBinary(value, m_targetEndianness);
			System.Buffer.BlockCopy(tdata, 0, data, offset, tdata.Length);
		}

		public object Decode(byte[] data, int offset, Type encodedType)
		{
			return DecodeFromBinary(data, offset, encodedType, m_targetEndianness);
		}

		public T Decode<T>(byte[] Data, int Offset)
		{
			return (T)DecodeFromBinary(Data, Offset, typeof(T), m_targetEndianness);
		}
		#endregion

		#region Static helper functions for quick one-time read/write
		/// <summary>
		/// Encodes the passed in value and returns the encoded byte array.
		/// </summary>
		/// <param name="value">Value to encode. This must be an integer type of at most 32 bits.</param>
		/// <param name="targetEndianness">Endianness of the encoded byte array.</param>
		/// <returns>An array containing the encoded variable.</returns>
		public static byte[] EncodeToBinary(object value, Endianness targetEndianness)
		{
			// A null value fails here, since GetType needs an instance.
			Type PrimType = value.GetType();
			byte[] Reply;

			// Only these six integer types are accepted; any other type, including Int64, throws
			// below.
			if (PrimType == typeof(byte))
				Reply = new byte[] { (byte)value };
			else if (PrimType == typeof(sbyte))
				Reply = new byte[] { (byte)(sbyte)value };
			else if (PrimType == typeof(Int16))
				Reply = BitConverter.GetBytes((Int16)value);
			else if (PrimType == typeof(UInt16))
				Reply = BitConverter.GetBytes((UInt16)value);
			else if (PrimType == typeof(Int32))
				Reply = BitConverter.GetBytes((Int32)value);
			else if (PrimType == typeof(UInt32))
				Reply = BitConverter.GetBytes((UInt32)value);
			else
				throw new Exception("Invalid Parameter of type: " + PrimType.FullName);

			// Bytes come back in host order and are reversed only on a little-endian host when Big
			// is wanted, so (UInt16)0x1234 as Big gives { 0x12, 0x34 }.
			if (BitConverter.IsLittleEndian && targetEndianness == Endianness.Big)
				Array.Reverse(Reply);

			return Reply;
		}

		/// <summary>
		/// Encodes the passed in array of variables.
		/// </summary>
		/// <param name="Values">
		/// An array of variables to encode. The items will be encoded as they appear in the
		/// array, starting at index 0 and moving to index Array.Length-1.</param>
		/// <param name="TargetEndianness">Endianness of the encoded byte array.</param>
		/// <returns>An array containing all of the encoded variables.</returns>
		public static byte[] EncodeToBinary(object[] Values, Endianness TargetEndianness)
		{
			// Each boxed value is sized by Marshal.SizeOf, so { (byte)1, (UInt16)2 } needs 3
			// bytes; an empty array yields an empty result.
			int TotalSize=0;

			//Get total size of array:
			foreach (object O in Values)
				TotalSize+=Marshal.SizeOf(O);

			byte[] RetVal=new byte[TotalSize];
			int Offset=0;

			for(int I=0; I<Values.Length; I++)
			{
				// Values are packed back to back with no padding between them.
				byte []ptr = EncodeToBinary(Values[I], TargetEndianness);
				foreach (byte b in ptr)
					RetVal[Offset++] = b;
			}
			
			return RetVal;
		}

		/// <summary>
		/// Decodes an object from a byte array.
		/// </summary>
		/// <param name="Data">Array containing the data to decode.</param>
		/// <param name="Offset">Location to start decoding the data.</param>
		/// <param name="EncodedType">The type of the data in the array.</param>
		/// <param name="SourceEndianness">Endianness of the source data.</param>
		/// <returns>An object of type EncodedType.</returns>
		public static object DecodeFromBinary(byte[] Data, int Offset, Type EncodedType, Endianness SourceEndianness)
		{
			//intance a copy of the original array because the array is passed by reference
			//and the elements in the array are changed during the interpretation of the binary
			//data to the target word size and bite order... this results in wrong decoding
			//of the 2nd object in the array.
			byte[] TempData = (byte[])Data.Clone();

			// Offset plus TypeSize must not pass the end of Data, or the reverse below throws.
			int TypeSize = Marshal.SizeOf(EncodedType);
			// The reverse acts on TempData, so Data itself is never changed; with Big, the bytes {
			// 0x01, 0x02 } decode as Int16 258.
			if (BitConverter.IsLittleEndian && SourceEndianness == Endianness.Big)
				Array.Reverse(TempData, Offset, TypeSize);

			if (EncodedType == typeof(byte))
				return (byte)TempData[Offset];
			else if (EncodedType == typeof(sbyte))
				return (sbyte)TempData[Offset];
			else if (EncodedType == typeof(Int16))
				return BitConverter.ToInt16(TempData, Offset);
			else if (EncodedType == typeof(UInt16))
				return BitConverter.ToUInt16(TempData, Offset);
			else if (EncodedType == typeof(Int32))
				return BitConverter.ToInt32(TempData, Offset);
			else if (EncodedType == typeof(UInt32))
				return BitConverter.ToUInt32(TempData, Offset);
			else
				throw new Exception("Invalid Parameter of type: " + EncodedType.FullName);
		}


		/// <summary>
		/// Decodes an object from a byte array.
		/// </summary>
		/// <param name="Data">Array containing the data to decode.</param>
		/// <param name="Offset">Location to start decoding the data.</param>
		/// <param name="SourceEndianness">Endianness of the source data.</param>
		/// <returns>An object of type T.</returns>
		public static T DecodeFromBinary<T>(byte[] Data, int Offset, Endianness SourceEndianness)
		{
			return (T)DecodeFromBinary(Data, Offset, typeof(T), SourceEndianness);
		}

		/// <summary>
		/// Decodes an object from the start of a byte array.
		/// </summary>
		/// <param name="Data">Array containing the data to decode.</param>
		/// <param name="SourceEndianness">Endianness of the source data.</param>
		/// <returns>An object of type T.</returns>
		public static T DecodeFromBinary<T>(byte[] Data, Endianness SourceEndianness)
		{
			return (T)DecodeFromBinary(Data, 0, typeof(T), SourceEndianness);
		}

		/// <summary>
		/// Decodes an array of objects from a byte array.
		/// </summary>
		/// <param name="Data">Array containing the data to decode.</param>
		/// <param name="EncodedTypes">An array containing the expected types of the encoded data.</param>
		/// <param name="SourceEndianness">Endianness of the source data.</param>
		/// <returns>An object array with each object having the type of the object
		/// specified in the parameter EncodedTypes.</returns>
		public static object[] DecodeFromBinary(byte[]Data, Type[] EncodedTypes, Endianness SourceEndianness)
		{
			/* Create an array to hold the objects to return. */
			object[] RetVal=new object[EncodedTypes.Length];

			// Offsets start at 0 with no alignment: the types { byte, Int32 } are read at 0 and 1.
			int Offset=0;

			for(int I=0;I<EncodedTypes.Length;++I)
			{
				RetVal[I]=DecodeFromBinary(Data, Offset, EncodedTypes[I], SourceEndianness);
				// Advances by the type's marshalled size, matching the packing used by the array
				// encoder.
				Offset+=Marshal.SizeOf(EncodedTypes[I]);
			}

			return RetVal;
		}
		#endregion

	}
}
