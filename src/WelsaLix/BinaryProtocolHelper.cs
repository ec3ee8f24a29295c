/*
 * Packs axis-to-position maps into a flat byte array of five-byte records (an axis byte followed
 * by its position), unpacks them again, and sums bytes into a one-byte check value. ToBinary and
 * FromBinary need the same endianness for a round trip.
 */
using System.Collections.Generic;
using System.Linq;
using CYVELIA.SVLib;

namespace WelsaLix
{
    /// <summary>
    /// Helper for coding and decoding axes move to position commands in the Binary protocol
    /// </summary>
    internal static class BinaryProtocolHelper
    {
        public static byte[] ToBinary(Dictionary<byte, int> axisAndPoses, SVBinaryCoder.Endianness targetEndianness)
        {
            var list = new List<byte>();
            foreach (var axisAndPos in axisAndPoses)
            {
                list.Add(axisAndPos.Key);
                list.AddRange(SVBinaryCoder.EncodeToBinary(axisAndPos.Value, targetEndianness));
            }

            return list.ToArray();
        }

        public static Dictionary<byte, int> FromBinary(byte[] binaryData, SVBinaryCoder.Endianness sourceEndianness)
        {
            var res = new Dictionary<byte, int>();

            // Reads five-byte records and ignores a trailing remainder shorter than five bytes, so
            // 12 bytes yield two entries.
            for (int i = 0; i <= binaryData.Length - 5; i += 5)
            {
                byte axis = binaryData[i];
                int pos = SVBinaryCoder.DecodeFromBinary<int>(binaryData, i + 1, sourceEndianness);

                // Dictionary.Add throws if the same axis byte appears twice.
                res.Add(axis, pos);
            }

            return res;
        }

        public static byte CalcCRC8(byte[] data)
        {
            return CalcCRC8(data, 0, data.Length);
        }

        public static byte CalcCRC8(byte[] data, int offset, int length)
        {
            byte sum = 0;
            for (int i = offset; i < offset + length; i++)
            {
                // Byte addition wraps modulo 256, so 200 + 100 gives 44.
                sum += data[i];
            }

            return sum;
        }
    }
}
