// Stand-in for the LED illumination controller (serial, 38400 8N1): answers 8-byte telegrams
// AA 55 CMD D0 D1 D2 D3 X (X = XOR of CMD..D3) with one telegram of the same form. It holds a
// 32-byte EEPROM given at start (version, module type, LED tolerances and drifts), the LED
// registers loaded from it, the intensities and the control mode.
using System;
using System.IO;

namespace DeviceStandIns
{
    class LedDevice : IDevice
    {
        // Command bytes, as the LED controller code of the HAL sends them.
        const byte FirmwareVersion = 0x00, Led1Led2Temperature = 0x01, Led3EnvTemperature = 0x02,
            AllReadIntensity = 0x03, EepromRead = 0x0F, ReadTolerance = 0x10, ReadDrift = 0x13,
            WriteIntensity = 0x84, ControlMode = 0x8A, EepromWrite = 0x8F, WriteTolerance = 0x90,
            WriteDrift = 0x93, EepromOpen = 0xBF;
        static readonly byte[] UnlockKey = { 0x12, 0x34, 0x56, 0x78 };

        public readonly byte[] Eeprom = new byte[32];
        readonly ushort[] m_tolerance = new ushort[3], m_drift = new ushort[3];
        readonly byte[] m_intensity = new byte[3];
        readonly byte m_firmware;
        byte m_mode;
        bool m_unlocked;

        /// <summary>
        /// eepromHex: up to 64 hex digits; the default is a FITC module, version 2, tolerances
        /// 650/651/652 and drifts 3000/1000/1000.
        /// </summary>
        public LedDevice(string eepromHex, byte firmware)
        {
            if (eepromHex == null)
                eepromHex = "0002030002 8A028B028C 0BB803E803E8".Replace(" ", "");
            for (int i = 0; i < eepromHex.Length / 2 && i < Eeprom.Length; i++)
                Eeprom[i] = Convert.ToByte(eepromHex.Substring(2 * i, 2), 16);
            for (int i = 0; i < 3; i++)
            {
                m_tolerance[i] = (ushort)(Eeprom[4 + 2 * i] << 8 | Eeprom[5 + 2 * i]);
                m_drift[i] = (ushort)(Eeprom[10 + 2 * i] << 8 | Eeprom[11 + 2 * i]);
            }
            m_firmware = firmware;
        }

        public void Serve(Stream link)
        {
            while (true)
            {
                // Find the preamble, then read the rest of the telegram.
                if (Link.ReadByte(link) != 0xAA || Link.ReadByte(link) != 0x55)
                    continue;
                byte[] t = Link.ReadExactly(link, 6);
                byte x = 0;
                for (int i = 0; i < 5; i++) x ^= t[i];
                if (x != t[5])
                    continue;   // a damaged telegram gets no answer
                byte[] d = new byte[4];
                Array.Copy(t, 1, d, 0, 4);
                byte[] r = Execute(t[0], d);
                byte[] reply = { 0xAA, 0x55, t[0], r[0], r[1], r[2], r[3], 0 };
                for (int i = 2; i < 7; i++) reply[7] ^= reply[i];
                link.Write(reply, 0, reply.Length);
            }
        }

        byte[] Execute(byte cmd, byte[] d)
        {
            byte[] r = new byte[4];
            bool unlocked = m_unlocked;
            m_unlocked = false;
            int addr = d[0] << 8 | d[1];
            if (cmd == FirmwareVersion)
                r[3] = m_firmware;
            else if (cmd == Led1Led2Temperature || cmd == Led3EnvTemperature)
            {
                // 25 degC in 10-bit ADC counts of 3.3 V: 887 mV for an LED, 762 mV for the board.
                ushort led = 275, env = 236;
                ushort second = cmd == Led1Led2Temperature ? led : env;
                r[0] = (byte)(led >> 8); r[1] = (byte)led; r[2] = (byte)(second >> 8); r[3] = (byte)second;
            }
            else if (cmd == AllReadIntensity)
                Array.Copy(m_intensity, r, 3);
            else if (cmd == EepromRead)
            {
                Array.Copy(d, r, 2);
                r[3] = addr < Eeprom.Length ? Eeprom[addr] : (byte)0xFF;
            }
            else if (cmd == EepromOpen)
                m_unlocked = d[0] == UnlockKey[0] && d[1] == UnlockKey[1] && d[2] == UnlockKey[2] && d[3] == UnlockKey[3];
            else if (cmd == EepromWrite)
            {
                // Writes are taken only straight after an unlock or another write.
                if (unlocked && addr < Eeprom.Length)
                    Eeprom[addr] = d[3];
                m_unlocked = unlocked;
                Array.Copy(d, r, 4);
            }
            else if (cmd >= ReadTolerance && cmd < ReadTolerance + 3)
                Put(r, m_tolerance[cmd - ReadTolerance]);
            else if (cmd >= ReadDrift && cmd < ReadDrift + 3)
                Put(r, m_drift[cmd - ReadDrift]);
            else if (cmd >= WriteTolerance && cmd < WriteTolerance + 3)
                m_tolerance[cmd - WriteTolerance] = (ushort)(d[0] << 8 | d[1]);
            else if (cmd >= WriteDrift && cmd < WriteDrift + 3)
                m_drift[cmd - WriteDrift] = (ushort)(d[0] << 8 | d[1]);
            else if (cmd >= WriteIntensity && cmd < WriteIntensity + 3)
                m_intensity[cmd - WriteIntensity] = d[3];
            else if (cmd == ControlMode)
                m_mode = d[3];
            return r;
        }

        static void Put(byte[] r, ushort v)
        {
            r[0] = (byte)(v >> 8);
            r[1] = (byte)v;
        }
    }
}
