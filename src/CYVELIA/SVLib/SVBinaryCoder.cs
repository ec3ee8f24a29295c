using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace CYVELIA.SVLib
{
    /// <summary>
    /// A static class wich aids with encoding values and retrieving them from a binary stream.
    /// Bytes can be written directly with *File.WriteAllBytes(...)* or *BinaryWriter.Write(...)*.
    /// </summary>
    /// 
    public class SVBinaryCoder
    {
        /// <summary>
        /// Encode any type of value to a byte array. Only *byte, sbyte, short, ushort, int and uint* are supported.
        /// </summary>
        /// <param name="Value">The value to encode</param>
        /// <param name="TargetEndianness">The endianness of the resulting byte array</param>
        /// <returns></returns>
        public static byte[] EncodeToBinary(object Value, Endianness TargetEndianness)
        {
            Type t = Value.GetType();

            byte[] unswapedResult;
            if (t == typeof(byte)) // 1 Byte
            {
                unswapedResult = new byte[] { (byte)Value };
            }
            else if (t == typeof(sbyte)) // 1 Byte
            {
                unswapedResult = new byte[] { (byte)(sbyte)Value };
            }
            else if (t == typeof(short)) // 2 Bytes
            {
                unswapedResult = BitConverter.GetBytes((short)Value);
            }
            else if (t == typeof(ushort)) // 2 Bytes
            {
                unswapedResult = BitConverter.GetBytes((ushort)Value);
            }
            else if (t == typeof(int)) // 4 Bytes
            {
                unswapedResult = BitConverter.GetBytes((int)Value);
            }
            else if (t == typeof(uint)) // 4 Bytes
            {
                unswapedResult = BitConverter.GetBytes((uint)Value);
            }
            else
            {
                throw new Exception("Invalid Parameter of type: " + t.FullName);
            }

            // BitConverter uses machine order, so bytes are reversed only when that order differs
            // from the target.
            if (BitConverter.IsLittleEndian && TargetEndianness == Endianness.Big)
            {
                Array.Reverse(unswapedResult);
            }

            return unswapedResult;
        }

        /// <summary>
        /// Values are packed back to back with no padding. Marshal.SizeOf is used for sizing, which
        /// matches the encoded sizes for all supported types.
        /// </summary>
        public static byte[] EncodeToBinary(object[] Values, Endianness TargetEndianness)
        {
            // Count total length
            int totalLength = 0;
            foreach (object v in Values)
            {
                totalLength += Marshal.SizeOf(v);
            }
            byte[] buffer = new byte[totalLength];
            int bufferPointer = 0;

            for (int i = 0; i < Values.Length; i++)
            {
                foreach (byte b in EncodeToBinary(Values[i], TargetEndianness))
                {
                    buffer[bufferPointer++] = b;
                }
            }

            return buffer;
        }

        /// <summary>
        /// Convert a byte array to its value equivalent. Only *byte, sbyte, short, ushort, int and uint* are supported.
        /// </summary>
        /// <param name="Data">The byte data to decode the value from</param>
        /// <param name="Offset">The offset in bytes</param>
        /// <param name="EncodedType">The type to try to decode. If the data does not match, the result is undefined.</param>
        /// <param name="SourceEndianness">The endianness of the data</param>
        /// <returns>The type you just decoded from the binray data</returns>
        public static object DecodeFromBinary(byte[] Data, int Offset, Type EncodedType, Endianness SourceEndianness)
        {
            // The input is cloned so the in-place reversal does not change the caller's array.
            byte[] Buffer = (byte[])Data.Clone();
            int TypeLength = Marshal.SizeOf(EncodedType);

            if (BitConverter.IsLittleEndian && SourceEndianness == Endianness.Big)
            {
                // Only the TypeLength bytes at Offset are reversed, so Offset must leave room for
                // the full type.
                Array.Reverse(Buffer, Offset, TypeLength);
            }

            if (EncodedType == typeof(byte))
            {
                return Buffer[Offset];
            }
            else if (EncodedType == typeof(sbyte))
            {
                return (sbyte)Buffer[Offset];
            }
            else if (EncodedType == typeof(short))
            {
                return BitConverter.ToInt16(Buffer, Offset);
            }
            else if (EncodedType == typeof(ushort))
            {
                return BitConverter.ToUInt16(Buffer, Offset);
            }
            else if (EncodedType == typeof(int))
            {
                return BitConverter.ToInt32(Buffer, Offset);
            }
            else if (EncodedType == typeof(uint))
            {
                return BitConverter.ToUInt32(Buffer, Offset);
            }

            throw new Exception("Invalid Parameter of type: " + EncodedType.FullName);
        }

        /// <summary>
        /// Convert a byte array to its value equivalent. Same as _DecodeFromBinary(byte[] Data, int Offset, Type EncodedType, Endianness SourceEndianness)_, but using Generics. Only *byte, sbyte, short, ushort, int and uint* are supported.
        /// </summary>
        /// <typeparam name="T">The type to try to decode. If the data does not match, the result is undefined.</typeparam>
        /// <param name="Data">The byte data to decode the value from</param>
        /// <param name="Offset">The offset in bytes</param>
        /// <param name="SourceEndianness">The endianness of the data</param>
        /// <returns>The type you just decoded from the binray data</returns>
        public static T DecodeFromBinary<T>(byte[] Data, int Offset, Endianness SourceEndianness)
        {
            return (T)DecodeFromBinary(Data, Offset, typeof(T), SourceEndianness);
        }

        public static T DecodeFromBinary<T>(byte[] Data, Endianness SourceEndianness)
        {
            return (T)DecodeFromBinary(Data, 0, typeof(T), SourceEndianness);
        }

        /// <summary>
        /// Decodes types in sequence from offset 0, each at the end of the previous one.
        /// </summary>
        public static object[] DecodeFromBinary(byte[] Data, Type[] EncodedTypes, Endianness SourceEndianness)
        {
            object[] Result = new object[EncodedTypes.Length];
            int ByteOffset = 0;

            for (int i = 0; i < EncodedTypes.Length; i++)
            {
                Result[i] = DecodeFromBinary(Data, ByteOffset, EncodedTypes[i], SourceEndianness);
                ByteOffset += Marshal.SizeOf(EncodedTypes[i]);
            }

            return Result;
        }

        /// <summary>
        /// Reads two hex digits per byte; an odd length throws on the last Substring.
        /// </summary>
        public static byte[] GetBytes(string hex)
        {
            byte[] bytes = Enumerable.Range(0, hex.Length)
                                     .Where(x => x % 2 == 0)
                                     .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                                     .ToArray();
            return bytes;
        }

        /// <summary>
        /// Reads eight hex digits per value, parsed as big-endian text; the length must be a
        /// multiple of 8.
        /// </summary>
        public static uint[] GetUint32(string hex)
        {
            uint[] bytes = Enumerable.Range(0, hex.Length)
                                     .Where(x => x % 8 == 0)
                                     .Select(x => Convert.ToUInt32(hex.Substring(x, 8), 16))
                                     .ToArray();
            return bytes;
        }

        /// <summary>
        /// Uses machine byte order, and the length should be a multiple of 4.
        /// </summary>
        public static uint[] GetUint32(byte[] hex)
        {
            uint[] bytes = new uint[hex.Length/4];
            for (int i = 0; i < hex.Length; i+= 4)
            {
                bytes[i / 4] = BitConverter.ToUInt32(hex, i);
            }
            return bytes;
        }

        /// <summary>
        /// Uppercase hex, two digits per byte; this is the inverse of GetBytes.
        /// </summary>
        public static string GetString(byte[] Data)
        {
            return string.Concat(Data.Select(b => b.ToString("X2")).ToArray());
        }

        public enum Endianness
        {
            Little = 0,
            Big = 1
        }
    }
}
