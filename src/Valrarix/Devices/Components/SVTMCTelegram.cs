using System;
using Valrarix.Devices.Core;
using Valrarix.BeldaRo;

namespace Valrarix.Devices.Components
{
    /// <summary>
    /// One TMCL binary telegram. A request is nine bytes: module address, instruction, type,
    /// motor or bank, the value as a big-endian Int32, and a checksum that is the 8-bit sum of
    /// the first eight bytes. A reply has the same length: reply address, module address, status,
    /// instruction, value and checksum.
    /// </summary>
    public class SVTMCTelegram
    {
        public const int Length = 9;

        /// <summary>Reply status of a command that was executed.</summary>
        public const byte StatusSuccess = 100;

        /// <summary>Reply status of a command that was stored in download mode.</summary>
        public const byte StatusLoaded = 101;

        private static readonly BinaryCoder s_coder = new BinaryCoder(BinaryCoder.Endianness.Big);

        public SVTMCTelegram(byte instruction, byte type, byte motorOrBank)
            : this(instruction, type, motorOrBank, null)
        {
        }

        /// <summary>
        /// A null value is sent as zero.
        /// </summary>
        public SVTMCTelegram(byte instruction, byte type, byte motorOrBank, int? value)
        {
            Instruction = instruction;
            Type = type;
            MotorOrBank = motorOrBank;
            Data = s_coder.Encode(value ?? 0);
        }

        private SVTMCTelegram()
        {
        }

        public byte Instruction { get; private set; }

        public byte Type { get; private set; }

        public byte MotorOrBank { get; private set; }

        /// <summary>Status byte of a reply; zero in a request.</summary>
        public byte Status { get; private set; }

        /// <summary>The four value bytes, most significant first.</summary>
        public byte[] Data { get; private set; }

        /// <summary>The value bytes read as a big-endian Int32.</summary>
        public int DecodedData
        {
            get { return s_coder.Decode<int>(Data, 0); }
        }

        public byte[] Encode(byte address)
        {
            byte[] telegram = new byte[Length];
            telegram[0] = address;
            telegram[1] = Instruction;
            telegram[2] = Type;
            telegram[3] = MotorOrBank;
            Buffer.BlockCopy(Data, 0, telegram, 4, 4);
            telegram[8] = Checksum(telegram);
            return telegram;
        }

        /// <summary>
        /// Reads a reply telegram. A wrong checksum throws TmcAxisControlException WrongCRC.
        /// </summary>
        public static SVTMCTelegram DecodeReply(byte[] reply)
        {
            if (Checksum(reply) != reply[8])
                throw new TmcAxisControlException("TMCL: reply checksum wrong", TmcAxisControlException.ErrorCodes.WrongCRC);
            SVTMCTelegram telegram = new SVTMCTelegram();
            telegram.Status = reply[2];
            telegram.Instruction = reply[3];
            telegram.Data = new byte[4];
            Buffer.BlockCopy(reply, 4, telegram.Data, 0, 4);
            return telegram;
        }

        public static byte Checksum(byte[] telegram)
        {
            byte sum = 0;
            for (int i = 0; i < Length - 1; i++)
                sum += telegram[i];
            return sum;
        }
    }
}
