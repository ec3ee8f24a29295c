/*
 * Frames a five-byte payload into an eight-byte telegram, writes it to the transport layer, reads
 * an eight-byte reply and returns its four data bytes. Command objects share one instance and pack
 * values with its BinaryCoder, which is created with big-endian order.
 */
using System;
using Valrarix.Devices.Core;

namespace Valrarix.Devices.Components
{
    internal class LedControllerProtocol
    {
        private CYVELIA.Hal.Interfaces.ITransportLayer m_transportLayer;
        private byte[] buffer_;
        private readonly int TELEGRAMM_TIMEOUT_MS = 500;
        private readonly int MAX_TELEGRAM_SIZE = 8;

        public BinaryCoder BinaryCoder { get; private set; }

        public LedControllerProtocol(CYVELIA.Hal.Interfaces.ITransportLayer transportLayer)
        {
            m_transportLayer = transportLayer;
            buffer_ = new byte[MAX_TELEGRAM_SIZE];
            BinaryCoder = new BinaryCoder(BinaryCoder.Endianness.Big);
        }

        public void Close()
        {
            if (null != m_transportLayer)
                m_transportLayer.Close();
        }

        /// <summary>
        /// The telegram layout matches TelegramFields: 0xAA, 0x55, command, D0..D3, checksum. msg
        /// must therefore be the command byte plus four data bytes.
        /// </summary>
        public byte[] Execute(byte[] msg)
        {
            var data = new byte[MAX_TELEGRAM_SIZE];
            Buffer.BlockCopy(msg, 0, data, 2, msg.Length);
            data[0] = 0xAA;
            data[1] = 0x55;
            // The checksum XORs only the payload, not the preamble. For example, {0x84, 0x12,
            // 0x34, 0, 0} gives 0x84^0x12^0x34 = 0xA2.
            data[MAX_TELEGRAM_SIZE - 1] = CalcCRC(msg, 0, msg.Length);

            WriteTelegram(data);
            byte[] response = ReadTelegram();

            byte[] result = new byte[4];
            // Offset 3 is D0 in the reply, so callers receive D0..D3 at indices 0..3.
            Buffer.BlockCopy(response, 3, result, 0, 4);
            return result;
        }

        private void WriteTelegram(byte[] Data)
        {
            m_transportLayer.Write(Data, TELEGRAMM_TIMEOUT_MS);
        }

        private byte[] ReadTelegram()
        {
            var data = new byte[MAX_TELEGRAM_SIZE];
            // Writing and reading use the same 500 ms timeout.
            m_transportLayer.Read(data, 0, MAX_TELEGRAM_SIZE, TELEGRAMM_TIMEOUT_MS);
            return data;
        }

        private static Byte CalcCRC(Byte[] telegram, int offset, int length)
        {
            byte crc = 0;
            for (int i = offset; i < offset + length; i++)
                crc ^= telegram[i];
            return crc;
        }

        enum TelegramFields
        {
            Preamble0 = 0,
            Preamble1 = 1,
            Command = 2,
            D0 = 3,
            D1 = 4,
            D2 = 5,
            D3 = 6,
            CHECKSUM = 7
        };
    }
}
