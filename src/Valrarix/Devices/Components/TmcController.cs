using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using CYVELIA.Hal.Interfaces;
using Valrarix.BeldaRo;

namespace Valrarix.Devices.Components
{
    /// <summary>
    /// Talks TMCL (binary command set of the stepper motor controller) over a transport layer.
    /// One request is answered by one reply; the transport is opened here if it is not open yet,
    /// and closed by Dispose.
    /// </summary>
    public class TmcController : IDisposable
    {
        #region Public declarations

        /// <summary>
        /// TMCL instruction numbers. The mnemonics are the ones a .tml script uses.
        /// </summary>
        public enum eInstruction : byte
        {
            ROR = 1, ROL, MST, MVP, SAP, GAP, STAP, RSAP, SGP, GGP, STGP, RSGP, RFS, SIO, GIO,
            CALC = 19, COMP, JC, JA, CSUB, RSUB, EI, DI, WAIT, STOP,
            SCO = 30, GCO, CCO, CALCX, AAP, AGP, CLE, VECT, RETI,

            /// <summary>stop the TMCL application</summary>
            InstructionTerminate = 128,
            /// <summary>run the TMCL application (type 1: from the address in the value)</summary>
            RunRoutine = 129,
            EnterDownloadMode = 132,
            ExitDownloadMode = 133,
            /// <summary>firmware version (type 1: binary)</summary>
            VR = 136,
            /// <summary>reset the module (value 1234)</summary>
            Reset = 255,
        }

        /// <summary>
        /// Index values of the serial baud rate (global parameter 65 of bank 0).
        /// </summary>
        public enum ParaBaudrate
        {
            _9600 = 0,
            _14400,
            _19200,
            _28800,
            _38400,
            _57600,
        }

        public TmcController(ITransportLayer transportLayer, int address)
        {
            m_transportLayer = transportLayer;
            m_address = (byte)address;
            if (!m_transportLayer.IsOpen)
                m_transportLayer.Open();
        }

        ~TmcController()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        void Dispose(bool disposing)
        {
            if (m_transportLayer != null && m_transportLayer.IsOpen)
                m_transportLayer.Close();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Sends one telegram and returns the reply. No reply within the timeout gives the
        /// transport's TimeoutException; a bad checksum or an error status gives a
        /// TmcAxisControlException.
        /// </summary>
        public SVTMCTelegram Execute(SVTMCTelegram telegram)
        {
            byte[] reply = new byte[SVTMCTelegram.Length];
            lock (m_sync)
            {
                m_transportLayer.Write(telegram.Encode(m_address), TELEGRAM_TIMEOUT_MS);
                m_transportLayer.Read(reply, 0, reply.Length, TELEGRAM_TIMEOUT_MS);
            }
            SVTMCTelegram result = SVTMCTelegram.DecodeReply(reply);
            if (result.Status != SVTMCTelegram.StatusSuccess && result.Status != SVTMCTelegram.StatusLoaded)
                throw new TmcAxisControlException(
                    String.Format("TMCL: instruction {0} type {1} failed with status {2}", telegram.Instruction, telegram.Type, result.Status),
                    TmcAxisControlException.ErrorCodes.OtherError);
            return result;
        }

        public SVTMCTelegram ExecuteInstruction(eInstruction instruction)
        {
            return Execute(new SVTMCTelegram((byte)instruction, 0, 0));
        }

        /// <summary>
        /// Throws if the controller does not answer a firmware version request.
        /// </summary>
        public void TryConnection()
        {
            Execute(new SVTMCTelegram((byte)eInstruction.VR, 1, 0));
        }

        /// <summary>
        /// Restores a user variable of bank 2 from the EEPROM and returns it.
        /// </summary>
        public int ReadDataFromEEProm(byte addr)
        {
            Execute(new SVTMCTelegram((byte)eInstruction.RSGP, addr, USER_BANK));
            return Execute(new SVTMCTelegram((byte)eInstruction.GGP, addr, USER_BANK)).DecodedData;
        }

        /// <summary>
        /// Sets a user variable of bank 2 and stores it to the EEPROM.
        /// </summary>
        public void WriteDataToEEProm(byte addr, int value)
        {
            Execute(new SVTMCTelegram((byte)eInstruction.SGP, addr, USER_BANK, value));
            Execute(new SVTMCTelegram((byte)eInstruction.STGP, addr, USER_BANK));
        }

        /// <summary>
        /// Sets the serial baud rate; the controller uses it from its next reset.
        /// </summary>
        public void SetBaudrate(ParaBaudrate baudrate)
        {
            Execute(new SVTMCTelegram((byte)eInstruction.SGP, GP_BAUDRATE, 0, (int)baudrate));
        }

        /// <summary>
        /// The version of the TMCL application, which it keeps in variable 3 of bank 2.
        /// </summary>
        public int GetTMCScriptVersion()
        {
            return Execute(new SVTMCTelegram((byte)eInstruction.GGP, GP_SCRIPT_VERSION, USER_BANK)).DecodedData;
        }

        public void ResetDevice()
        {
            Execute(new SVTMCTelegram((byte)eInstruction.Reset, 0, 0, 1234));
        }

        /// <summary>
        /// Assembles a TMCL script (.tml) and downloads it into the controller at address 0.
        /// A line holds a label ("name:"), an instruction ("MVP ABS, 0, 1000") or both; "//" and
        /// "#" start comments. Operands are numbers, labels or the keywords of the instruction.
        /// </summary>
        public void UploadTml(string path)
        {
            List<string[]> lines = new List<string[]>();
            Dictionary<string, int> labels = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = Regex.Replace(raw, "(//|#|;).*$", "").Trim();
                Match label = Regex.Match(line, @"^(\w+)\s*:");
                if (label.Success)
                {
                    labels[label.Groups[1].Value] = lines.Count;
                    line = line.Substring(label.Length).Trim();
                }
                if (line.Length > 0)
                    lines.Add(line.Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries));
            }

            List<SVTMCTelegram> program = new List<SVTMCTelegram>();
            foreach (string[] words in lines)
            {
                eInstruction instruction;
                if (!Enum.TryParse(words[0], true, out instruction) || (byte)instruction >= 128)
                    throw new FormatException("TMCL: unknown instruction " + words[0]);
                int[] operands = new int[3];
                // Jumps and subroutine calls have only a value; a conditional jump has a
                // condition and a value.
                int first = (instruction == eInstruction.JA || instruction == eInstruction.CSUB) ? 2 : 0;
                if (instruction == eInstruction.JC)
                    first = -1;
                for (int i = 1; i < words.Length; i++)
                {
                    int slot = first == -1 ? (i == 1 ? 0 : 2) : first + i - 1;
                    if (slot > 2)
                        throw new FormatException("TMCL: too many operands in " + String.Join(" ", words));
                    operands[slot] = Operand(words[i], labels);
                }
                program.Add(new SVTMCTelegram((byte)instruction, (byte)operands[0], (byte)operands[1], operands[2]));
            }

            Execute(new SVTMCTelegram((byte)eInstruction.EnterDownloadMode, 0, 0, 0));
            try
            {
                foreach (SVTMCTelegram telegram in program)
                    Execute(telegram);
            }
            finally
            {
                Execute(new SVTMCTelegram((byte)eInstruction.ExitDownloadMode, 0, 0));
            }
        }

        #endregion

        #region Private

        static int Operand(string word, Dictionary<string, int> labels)
        {
            int value;
            if (word.StartsWith("$") && int.TryParse(word.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out value))
                return value;
            if (int.TryParse(word, out value))
                return value;
            if (labels.TryGetValue(word, out value))
                return value;
            if (s_keywords.TryGetValue(word, out value))
                return value;
            throw new FormatException("TMCL: unknown operand " + word);
        }

        private static readonly Dictionary<string, int> s_keywords = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            // MVP
            { "ABS", 0 }, { "REL", 1 }, { "COORD", 2 },
            // JC
            { "ZE", 0 }, { "NZ", 1 }, { "EQ", 2 }, { "NE", 3 }, { "GT", 4 }, { "GE", 5 }, { "LT", 6 }, { "LE", 7 },
            { "ETO", 8 }, { "EAL", 9 },
            // CALC
            { "ADD", 0 }, { "SUB", 1 }, { "MUL", 2 }, { "DIV", 3 }, { "MOD", 4 }, { "AND", 5 }, { "OR", 6 },
            { "XOR", 7 }, { "NOT", 8 }, { "LOAD", 9 },
            // WAIT
            { "TICKS", 0 }, { "POS", 1 }, { "REFSW", 2 }, { "LIMSW", 3 },
        };

        private readonly ITransportLayer m_transportLayer;
        private readonly byte m_address;
        private readonly object m_sync = new object();
        private const int TELEGRAM_TIMEOUT_MS = 500;
        private const byte USER_BANK = 2;
        private const byte GP_BAUDRATE = 65;
        private const byte GP_SCRIPT_VERSION = 3;

        #endregion
    }
}
