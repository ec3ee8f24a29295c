// Stand-in for the external axes host (the BinaryVarLen protocol of the external axes control):
// frames 53 56 CMD LEN SUM [DATA SUM], SUM = 8-bit byte sum. Three axes in device units move at a
// fixed speed; the host reports Ready, Moving, ReadyTrayOpen or ReadyRefTarget.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DeviceStandIns
{
    class AxesHostDevice : IDevice
    {
        const byte GetStatus = 1, MoveToPos = 2, MoveToSpecialPos = 3, GetCurPos = 4, Abort = 5;
        const byte CmdReply = 0x65, CurStatus = 0x66, CurPosition = 0x67;
        const byte Ready = 1, Moving = 2, ReadyTrayOpen = 3, ReadyRefTarget = 4;

        readonly Stopwatch m_clock = Stopwatch.StartNew();
        readonly double[] m_pos = new double[3];
        readonly int[] m_target = new int[3];
        readonly int[] m_trayOpen = { 20000, 39000, 0 }, m_refTarget = { 700, 16000, 400 };
        byte m_doneStatus = Ready;
        double m_lastMs;

        public double SpeedUnitsPerS = 40000;

        public void Serve(Stream link)
        {
            while (true)
            {
                if (Link.ReadByte(link) != 0x53 || Link.ReadByte(link) != 0x56)
                    continue;
                byte[] h = Link.ReadExactly(link, 3);
                byte[] data = new byte[0];
                bool crcOk = (byte)(0x53 + 0x56 + h[0] + h[1]) == h[2];
                if (crcOk && h[1] > 0)
                {
                    byte[] body = Link.ReadExactly(link, h[1] + 1);
                    data = body.Take(h[1]).ToArray();
                    crcOk = (byte)data.Sum(b => b) == body[h[1]];
                }
                byte replyId;
                byte[] reply = crcOk ? Execute(h[0], data, out replyId) : Ack(3, out replyId);
                Send(link, replyId, reply);
            }
        }

        byte[] Ack(byte status, out byte replyId)
        {
            replyId = CmdReply;
            return new[] { status };
        }

        byte[] Execute(byte cmd, byte[] data, out byte replyId)
        {
            Advance();
            switch (cmd)
            {
                case GetStatus:
                    replyId = CurStatus;
                    return new[] { Enumerable.Range(0, 3).All(a => m_pos[a] == m_target[a]) ? m_doneStatus : Moving };
                case MoveToPos:
                    if (data.Length % 5 != 0 || Enumerable.Range(0, data.Length / 5).Any(i => data[5 * i] > 2))
                        return Ack(5, out replyId);
                    for (int i = 0; i < data.Length; i += 5)
                        m_target[data[i]] = (data[i + 1] << 24) | (data[i + 2] << 16) | (data[i + 3] << 8) | data[i + 4];
                    m_doneStatus = Ready;
                    return Ack(0, out replyId);
                case MoveToSpecialPos:
                    if (data.Length != 1 || (data[0] != 0 && data[0] != 1 && data[0] != 0xFF))
                        return Ack(5, out replyId);
                    int[] to = data[0] == 0 ? m_trayOpen : data[0] == 1 ? m_refTarget : new int[3];
                    Array.Copy(to, m_target, 3);
                    m_doneStatus = data[0] == 0 ? ReadyTrayOpen : data[0] == 1 ? ReadyRefTarget : Ready;
                    return Ack(0, out replyId);
                case GetCurPos:
                    replyId = CurPosition;
                    List<byte> pos = new List<byte>();
                    for (int a = 0; a < 3; a++)
                    {
                        int p = (int)Math.Round(m_pos[a]);
                        pos.AddRange(new[] { (byte)a, (byte)(p >> 24), (byte)(p >> 16), (byte)(p >> 8), (byte)p });
                    }
                    return pos.ToArray();
                case Abort:
                    for (int a = 0; a < 3; a++) m_target[a] = (int)Math.Round(m_pos[a]);
                    for (int a = 0; a < 3; a++) m_pos[a] = m_target[a];
                    m_doneStatus = Ready;
                    return Ack(0, out replyId);
                default:
                    return Ack(4, out replyId);
            }
        }

        void Advance()
        {
            double now = m_clock.Elapsed.TotalMilliseconds;
            double step = SpeedUnitsPerS * (now - m_lastMs) / 1000;
            m_lastMs = now;
            for (int a = 0; a < 3; a++)
            {
                double d = m_target[a] - m_pos[a];
                m_pos[a] = Math.Abs(d) <= step ? m_target[a] : m_pos[a] + Math.Sign(d) * step;
            }
        }

        static void Send(Stream link, byte id, byte[] data)
        {
            List<byte> frame = new List<byte> { 0x53, 0x56, id, (byte)data.Length };
            frame.Add((byte)frame.Sum(b => b));
            if (data.Length > 0)
            {
                frame.AddRange(data);
                frame.Add((byte)data.Sum(b => b));
            }
            link.Write(frame.ToArray(), 0, frame.Count);
        }
    }
}
