// Stand-in for the TMC stepper motor controller board with its TMCL application: answers TMCL
// binary telegrams (9 bytes, module address 1, 8-bit sum) as the axes control of the HAL sends
// them. Three axes move at a fixed speed in microsteps; the application's routines (0 reference,
// 1 tray open, 2 tray close, 3 reference target) run in time and report through the busy bits in
// variable 0 of bank 2; user variables of bank 2 are kept in an EEPROM image (optionally a file).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DeviceStandIns
{
    class TmcDevice : IDevice
    {
        const byte Address = 1, HostAddress = 2;
        const int Busy = 0, Version = 3;
        // Cells of bank 2 the routines use (as TmcEepromMap): open, trimmer, magnet for X, Y, Z.
        const int XOpen = 10, XMagnet = 12, Stride = 3;

        readonly object m_sync = new object();
        readonly Stopwatch m_clock = Stopwatch.StartNew();
        readonly string m_eepromFile;
        readonly int[] m_eeprom = new int[256];
        readonly int[] m_vars = new int[256];
        readonly Dictionary<int, int>[] m_axisParams = { new Dictionary<int, int>(), new Dictionary<int, int>(), new Dictionary<int, int>() };
        readonly int[] m_outputs = new int[8];
        readonly double[] m_pos = new double[3];
        readonly int[] m_target = new int[3];
        int m_baudIndex = 5;
        double m_lastMs;
        bool m_referenced;
        int m_routine = -1;
        double m_routineEndMs;
        List<byte[]> m_program;

        public double SpeedUStepsPerS = 40000;
        public int CoarseReferenceMs = 1500, FineReferenceMs = 300;

        public TmcDevice(string eepromFile)
        {
            m_eepromFile = eepromFile;
            m_eeprom[Version] = 12;
            // Tray open and reference target positions in microsteps.
            int[] open = { 20500, 39000, 0 }, magnet = { 700, 16000, 400 };
            for (int a = 0; a < 3; a++)
            {
                m_eeprom[XOpen + Stride * a] = open[a];
                m_eeprom[XMagnet + Stride * a] = magnet[a];
            }
            if (m_eepromFile != null && File.Exists(m_eepromFile))
            {
                string[] cells = File.ReadAllText(m_eepromFile).Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < cells.Length && i < m_eeprom.Length; i++)
                    m_eeprom[i] = int.Parse(cells[i]);
            }
            Reset();
        }

        void Reset()
        {
            Array.Copy(m_eeprom, m_vars, m_vars.Length);
            m_vars[Busy] = 0;
            m_referenced = false;
            m_routine = -1;
            for (int a = 0; a < 3; a++) { m_pos[a] = 0; m_target[a] = 0; }
        }

        public void Serve(Stream link)
        {
            while (true)
            {
                byte[] request = Link.ReadExactly(link, 9);
                byte sum = 0;
                for (int i = 0; i < 8; i++) sum += request[i];
                if (request[0] != Address)
                    continue;   // another module's telegram: no answer
                int value = (request[4] << 24) | (request[5] << 16) | (request[6] << 8) | request[7];
                byte status = 100;
                int reply = value;
                lock (m_sync)
                {
                    Advance();
                    if (sum != request[8])
                        status = 1;
                    else if (m_program != null && request[1] < 128)
                    {
                        // A real TMCL module stores downloaded instructions in its program memory.
                        // Here they are only collected in a list and counted on exit from download
                        // mode. They are never run, and status 101 is given without checking them.
                        m_program.Add(request);
                        status = 101;
                    }
                    else
                        status = Execute(request[1], request[2], request[3], value, out reply);
                }
                byte[] answer = { HostAddress, Address, status, request[1], (byte)(reply >> 24), (byte)(reply >> 16), (byte)(reply >> 8), (byte)reply, 0 };
                for (int i = 0; i < 8; i++) answer[8] += answer[i];
                link.Write(answer, 0, answer.Length);
            }
        }

        /// <summary>Moves the axes on to the present time and ends a routine whose time is up.</summary>
        void Advance()
        {
            double now = m_clock.Elapsed.TotalMilliseconds;
            double step = SpeedUStepsPerS * (now - m_lastMs) / 1000;
            m_lastMs = now;
            for (int a = 0; a < 3; a++)
            {
                double d = m_target[a] - m_pos[a];
                m_pos[a] = Math.Abs(d) <= step ? m_target[a] : m_pos[a] + Math.Sign(d) * step;
            }
            bool reached = Enumerable.Range(0, 3).All(a => m_pos[a] == m_target[a]);
            switch (m_routine)
            {
                case 0:
                    if (now >= m_routineEndMs && reached)
                    {
                        m_referenced = true;
                        m_vars[Busy] = 0;
                        m_routine = -1;
                    }
                    break;
                case 1:
                    if (reached) { m_vars[Busy] = 8; m_routine = -1; }
                    break;
                case 2:
                    if (reached) { m_vars[Busy] = 0; m_routine = -1; }
                    break;
                case 3:
                    if (reached) { m_vars[Busy] = 0x20; m_routine = -1; }
                    break;
            }
        }

        void RunRoutine(int routine)
        {
            m_routine = routine;
            switch (routine)
            {
                case 0:
                    // The reference run drives to the home switches, which are position 0.
                    m_vars[Busy] = 1;
                    m_routineEndMs = m_lastMs + (m_referenced ? FineReferenceMs : CoarseReferenceMs);
                    for (int a = 0; a < 3; a++) m_target[a] = 0;
                    break;
                case 1:
                    m_vars[Busy] = 2;
                    for (int a = 0; a < 3; a++) m_target[a] = m_vars[XOpen + Stride * a];
                    break;
                case 2:
                    m_vars[Busy] = 4;
                    for (int a = 0; a < 3; a++) m_target[a] = 0;
                    break;
                case 3:
                    m_vars[Busy] = 0x10;
                    for (int a = 0; a < 3; a++) m_target[a] = m_vars[XMagnet + Stride * a];
                    break;
            }
        }

        byte Execute(byte instruction, byte type, byte motor, int value, out int reply)
        {
            reply = value;
            bool axis = motor < 3;
            switch (instruction)
            {
                case 3: // MST
                    if (!axis) return 4;
                    m_target[motor] = (int)Math.Round(m_pos[motor]);
                    m_pos[motor] = m_target[motor];
                    return 100;
                case 4: // MVP: 0 absolute, 1 relative
                    if (!axis || type > 1) return 3;
                    m_target[motor] = type == 0 ? value : m_target[motor] + value;
                    return 100;
                case 5: // SAP
                    if (!axis) return 4;
                    if (type == 0) m_target[motor] = value;
                    else if (type == 1) m_pos[motor] = m_target[motor] = value;
                    else m_axisParams[motor][type] = value;
                    return 100;
                case 6: // GAP
                    if (!axis) return 4;
                    switch (type)
                    {
                        case 0: reply = m_target[motor]; break;
                        case 1: reply = (int)Math.Round(m_pos[motor]); break;
                        // A real module reports its actual, ramping speed for this parameter. Here
                        // a moving axis always reports the full SpeedUStepsPerS, and a stopped one
                        // 0.
                        case 3: reply = m_pos[motor] == m_target[motor] ? 0 : (int)SpeedUStepsPerS; break;
                        case 8: reply = m_pos[motor] == m_target[motor] ? 1 : 0; break;
                        // A real module reports the state of its limit switches. Here both always
                        // read 0, which stands for free.
                        case 10: case 11: reply = 0; break;   // limit switches free
                        default: m_axisParams[motor].TryGetValue(type, out reply); break;
                    }
                    return 100;
                case 9: // SGP
                    if (motor == 0 && type == 65) m_baudIndex = value;
                    else if (motor == 2) m_vars[type] = value;
                    else return 3;
                    return 100;
                case 10: // GGP
                    if (motor == 0 && type == 65) reply = m_baudIndex;
                    else if (motor == 2) reply = m_vars[type];
                    else return 3;
                    return 100;
                case 11: // STGP
                    if (motor != 2) return 3;
                    m_eeprom[type] = m_vars[type];
                    if (m_eepromFile != null)
                        File.WriteAllText(m_eepromFile, string.Join(" ", m_eeprom));
                    return 100;
                case 12: // RSGP
                    if (motor != 2) return 3;
                    m_vars[type] = m_eeprom[type];
                    return 100;
                case 14: // SIO
                    if (motor != 2 || type > 7) return 3;
                    m_outputs[type] = value != 0 ? 1 : 0;
                    return 100;
                case 15: // GIO: bank 2 reads the outputs back
                    if (motor != 2 || type > 7) return 3;
                    reply = m_outputs[type];
                    return 100;
                case 128: // stop application
                    if (m_routine >= 0) { m_routine = -1; m_vars[Busy] = 0; }
                    return 100;
                // On a real module, type 1 starts the downloaded program at the address given in
                // value. Here value only picks one of the four built-in routines, from 0 to 3, and
                // any other value gives status 4.
                case 129: // run application from address (routine number)
                    if (type != 1 || value < 0 || value > 3) return 4;
                    RunRoutine(value);
                    return 100;
                case 132: // enter download mode
                    m_program = new List<byte[]>();
                    return 100;
                case 133: // exit download mode
                    if (m_program != null)
                        Console.WriteLine("tmc: {0} instructions downloaded", m_program.Count);
                    m_program = null;
                    return 100;
                case 136: // firmware version, binary: module 6110, version 4.49
                    // A real module answers type 0 with the version as text. Here only the binary
                    // form of type 1 is answered, and any other type gives status 3.
                    if (type != 1) return 3;
                    reply = (6110 << 16) | (4 << 8) | 49;
                    return 100;
                case 255: // reset
                    if (value != 1234) return 4;
                    Reset();
                    return 100;
                default:
                    return 2;
            }
        }
    }
}
