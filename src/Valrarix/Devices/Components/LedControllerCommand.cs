/*
 * Wraps the controller's five-byte payloads (a command byte plus D0..D3) in small command objects
 * that send them through LedControllerProtocol.Execute and use its BinaryCoder to pack or unpack
 * values. LedPropCommand and LedSetCommand build a per-LED command byte by adding a 0-based LED
 * index to the LED1 code. LedControllerCommand fixes its whole payload at construction, so Execute
 * can be repeated. LedControllerReadCommand keeps sending and decoding as separate steps. Argument
 * offsets count from D0, and result offsets count into the four reply bytes that Execute returns.
 */
using System;

namespace Valrarix.Devices.Components
{
    internal class LedControllerCommandBase
    {
        /// <summary>
        /// Every Get, Set and Execute in the derived classes sends through this protocol instance.
        /// </summary>
        protected readonly LedControllerProtocol m_proto;

        protected LedControllerCommandBase(LedControllerProtocol proto)
        {
            m_proto = proto;
        }
    }

    // T should be float or uint16
    internal class LedPropCommand<T> : LedControllerCommandBase
    {
        /// <summary>
        /// This is the read code for LED1. Other LEDs are reached by adding their index, so the
        /// per-LED codes must be consecutive.
        /// </summary>
        private readonly byte m_led1ReadCommand;
        private readonly int m_argOffset;
        private readonly int m_resultOffset;
        private const byte WriteCommandFlag = 0x80;

        /// <summary>
        /// A 16-bit value in D0..D1, for the argument and the result alike.
        /// </summary>
        public LedPropCommand(LedControllerProtocol proto, Cmd led1ReadCommand)
            : this(proto, led1ReadCommand, 0, 0)
        {
        }

        public LedPropCommand(LedControllerProtocol proto, Cmd led1ReadCommand, int argOffset, int resultOffset)
            : base(proto)
        {
            m_led1ReadCommand = (byte)led1ReadCommand;
            m_argOffset = argOffset;
            m_resultOffset = resultOffset;
        }

        private byte GetReadCommand(int ledIdx)
        {
            return (byte) (m_led1ReadCommand + ledIdx);
        }

        private byte GetWriteCommand(int ledIdx)
        {
            // For example, with Cmd.Led1ReadManufacturerTolerance (0x10) and ledIdx 2, the read
            // code is 0x12 and the write code is 0x92, which is
            // Cmd.Led3WriteManufacturerTolerance.
            return (byte) ((m_led1ReadCommand + ledIdx) | WriteCommandFlag);
        }
	
        public T Get(int ledIdx)
        {
            // Only the command byte is set, so D0..D3 go out as zero.
            byte[] msg = new byte[5];
            msg[0] = GetReadCommand(ledIdx);
            byte[] resp = m_proto.Execute(msg);
            // resp holds the reply's D0..D3, so m_resultOffset 0 starts decoding at D0.
            return m_proto.BinaryCoder.Decode<T>(resp, m_resultOffset);
        }

        public void Set(int ledIdx, T val)
        {
            byte[] msg = new byte[5];
            msg[0] = GetWriteCommand(ledIdx);
            // The +1 skips the command byte, so argOffset 0 writes from D0. An offset that pushes
            // the value past D3 runs off the 5-byte array.
            m_proto.BinaryCoder.Encode(val, msg, 1 + m_argOffset);
            m_proto.Execute(msg);
        }
    }

    internal class LedSetCommand<T> : LedControllerCommandBase
    {
        private readonly byte m_led1WriteCommand;
        private readonly int m_argOffset;

        public LedSetCommand(LedControllerProtocol proto, Cmd led1WriteCommand, int argOffset)
            : base(proto)
        {
	        m_led1WriteCommand = (byte) led1WriteCommand;
	        m_argOffset = argOffset;
        }

        private byte GetWriteCommand(int ledIdx)
        {
	        // No write flag is added here, because the caller passes the LED1 write code itself.
	        // For example, Cmd.Led1WriteIntensity (0x84) with ledIdx 1 gives 0x85, which is
	        // Cmd.Led2WriteIntensity.
	        return (byte) (m_led1WriteCommand + ledIdx);
        }

        public void Set(int ledIdx, T val)
        {
            byte[] msg = new byte[5];
            msg[0] = GetWriteCommand(ledIdx);
            m_proto.BinaryCoder.Encode(val, msg, 1 + m_argOffset);
            m_proto.Execute(msg);
        }
    }

    internal class LedControllerCommand
    {
        private readonly LedControllerProtocol m_proto;
        /// <summary>
        /// Filled once by the constructor and resent unchanged by each Execute. Any bytes not given
        /// stay zero.
        /// </summary>
        private byte[] m_data = new byte[5];

        public LedControllerCommand(LedControllerProtocol proto, Cmd command, byte d0)
            :this(proto, command, d0, 0)
        {
        }

        public LedControllerCommand(LedControllerProtocol proto, Cmd command, byte d0, int argOffset)
        {
            m_proto = proto;
	        m_data[0] = (byte) command;
            // d0 lands at D0+argOffset, so only argOffset 0..3 fits in the array.
            m_data[1 + argOffset] = d0;
        }

        public LedControllerCommand(LedControllerProtocol proto, Cmd command, byte d0, byte d1, byte d2, byte d3)
        {
            m_proto = proto;
            m_data[0] = (byte)command;
            m_data[1] = d0;
            m_data[2] = d1;
            m_data[3] = d2;
            m_data[4] = d3;
        }

        public LedControllerCommand(LedControllerProtocol proto, Cmd command, UInt16 d, int argOffset)
        {
	        m_proto = proto;
	        m_data[0] = (byte) command;
	        m_proto.BinaryCoder.Encode(d, m_data, 1 + argOffset);
        }
	
        public LedControllerCommand(LedControllerProtocol proto, Cmd command, UInt16 d0d1)
            :this(proto, command, d0d1, (UInt16)0)
        {
        }

        public LedControllerCommand(LedControllerProtocol proto, Cmd command, UInt16 d0d1, UInt16 d2d3)
        {
	        m_proto = proto;
	        m_data[0] = (byte) command;
	        // Each word fills two bytes: d0d1 goes into D0..D1 and d2d3 into D2..D3.
	        m_proto.BinaryCoder.Encode(d0d1, m_data, 1);
	        m_proto.BinaryCoder.Encode(d2d3, m_data, 3);
        }

        public byte[] Execute()
        {
            return m_proto.Execute(m_data);
        }
    }

    internal class LedControllerReadCommand<T> : LedControllerCommandBase
    {
        private readonly byte m_command;
        private readonly int m_resultOffset;
        /// <summary>
        /// Only byte 0 is ever set, so every request carries zero D0..D3.
        /// </summary>
        private byte[] m_data = new byte[5];
        private byte[] m_resp;

        public LedControllerReadCommand(LedControllerProtocol proto, Cmd command, int resultOffset)
            : base(proto)
        {
            m_command = (byte) command;
            m_resultOffset = resultOffset;
        }

        public void Execute()
        {
            m_data[0] = m_command;
            // Each call replaces the stored reply, and GetResult decodes whichever reply came
            // last. Execute must therefore run before GetResult.
            m_resp = m_proto.Execute(m_data);
        }

        public T GetResult()
        {
            return m_proto.BinaryCoder.Decode<T>(m_resp, m_resultOffset);
        }
    }
}
