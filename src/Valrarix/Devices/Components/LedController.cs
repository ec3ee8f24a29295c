/*
 * Drives an LED illumination module by building short command frames and sending them through one
 * shared protocol object over a serial port or another transport layer. The constructor opens the
 * transport and creates that protocol. It can push per-LED tolerances and drifts to the device,
 * then either writes a configuration block into the module's EEPROM or checks that the stored
 * layout version is 1 or 2, and finally switches the module to hardware-driven control. EEPROM
 * access goes through a nested class that loads all 32 bytes on first use, tracks which bytes
 * changed, and writes only those back on Save. Two nested layout classes map named fields onto
 * byte offsets in that cache, storing 16-bit values high byte first.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using System.IO.Ports;

using CYVELIA.Hal.Interfaces;

using Valrarix.Devices.Core;

using Valrarix.BeldaRo;

namespace Valrarix.Devices.Components
{
    /// <summary>
    /// Represents an interface to the Illumination module.
    /// </summary>
    public class LedController: IDisposable
    {
        #region Public declarations

        /// <summary>
        /// Convenience overload: wraps the address in a ComPort at 38400 baud and hands it to the
        /// transport-layer constructor, so the same connection, configuration and EEPROM checks
        /// apply.
        /// </summary>
        public LedController(String address, LedControllerConfig ledControllerConfig = null) 
            : this(new ComPort(address, 38400), ledControllerConfig) {}

        // Conversion value for the LED temperature calculation
        TemperaturConverter tempConverterLed_ = new TemperaturConverter(400, 19.5);

        // Conversion value for the Environmental temperature calculation
        TemperaturConverter tempConverterEnvironment_ = new TemperaturConverter(500, 10.5);

        /// <summary>
        /// Constructs an instance and connect to the physical LED module based on a serial port.
        /// </summary>
        /// <param name="transportLayer">a connected transport layer, such as a serial port</param>
        /// May throws <exception cref="LedControllerException">LedControllerException</exception> if connection fails.
        public LedController(ITransportLayer transportLayer, LedControllerConfig ledControllerConfig = null)
        {
            // Create Protocol object
            try
            {
                // Only a transport that is not already open gets opened, so a caller may pass one
                // it opened itself.
                if (!transportLayer.IsOpen)
                {
                    transportLayer.Open();
                }
                // Every later command and every EEPROM access goes through this one protocol
                // object.
                m_proto = new LedControllerProtocol(transportLayer);
            }
            catch (Exception e)
            {
                if (m_proto != null)
                {
                    m_proto.Close();
                }
                // Any failure while opening or creating the protocol is rethrown as error code
                // 103, with only the original message text appended.
                throw new LedControllerException("LED-Controller: Could not connect; " + e.Message, 103);
            }

            // Without a config, the device keeps whatever tolerances and drifts it already holds.
            if (ledControllerConfig != null)
            {
                
                // One command is sent per list entry, with the list index used as the LED index;
                // an empty list sends nothing.
                for (int i = 0; i < ledControllerConfig.ManufacturerTolerances.Count; i++)
                {
                    SetManufacturerTolerance(i, ledControllerConfig.ManufacturerTolerances[i]);
                }

                for (int i = 0; i < ledControllerConfig.TemperatureDrifts.Count; i++)
                {
                    SetTemperatureDrift(i, ledControllerConfig.TemperatureDrifts[i]);
                }

            }

            // create eeprom. If eeprom data is wrong, report it
            bool bStatus = true;
            // Any exception while reading or saving EEPROM closes the protocol and becomes error
            // code 102.
            try
            {
                // Each NonVolatileMemory access creates a fresh cache, so this one instance is
                // used for the EepromData writes and for the Save below; saving a different
                // instance would find no modified bytes.
                INonVolatileMemory eeprom = NonVolatileMemory;
                EepromData data = new EepromData(eeprom);

                // A config with a defined module type overwrites version, type, tolerances and
                // drifts in EEPROM. A config left at Undefined acts like no config here, and only
                // the stored version is checked.
                if (ledControllerConfig != null && ledControllerConfig.ModuleType != LedController.ModuleType.Undefined)
                {    
                    data.Version = ledControllerConfig.Version;
                    data.ModuleType = ledControllerConfig.ModuleType;
                    data.ManufacturerTolerances = ledControllerConfig.ManufacturerTolerances;
                    data.TemperatureDrifts = ledControllerConfig.TemperatureDrifts;
                    // Save unlocks the EEPROM and writes back only bytes whose value changed, so
                    // rewriting identical values costs no device writes.
                    eeprom.Save();
                }
                else if (data.Version < 1 || data.Version > 2) {
                    // Only stored versions 1 and 2 pass; a version byte of 0 or 255, for example,
                    // fails. The throw is deferred until IllumType and Version have been read.
                    bStatus = false;
                }

                // Both values come from the cache, so after a config write they hold the config
                // values that were just saved.
                IllumType = (ModuleType)data.ModuleType;
                Version = data.Version;  
            }
            catch (Exception e)
            {
                m_proto.Close();
                throw new LedControllerException("LED-Controller: EEPROM error " + e.Message, 102);
            }
            if (bStatus == false)
            {
                // Thrown outside the EEPROM try block, so it keeps code 101 and is not turned into
                // 102.
                throw new LedControllerException("LED-Controller: invalid version", 101);
            }

            // By default: Let current board provides illumination
            LedControlMode = ControlMode.External;
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~LedController()
        {
            // The finalizer passes false; Dispose(bool) closes the protocol on both paths.
            Dispose(false);
        }

        /// <summary>
        /// Disposes object.
        /// </summary>
        /// <seealso cref="Dispose(bool)"/>
        public void Dispose()
        {
            // Suppressing finalization means the finalizer will not run Dispose(bool) again after
            // this call has closed the protocol.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Clean shutdown and resource release.
        /// </summary>
        void Dispose(bool disposing)
        {
            // The null check matters because the finalizer can run on an instance whose
            // constructor threw before m_proto was assigned.
            if (m_proto != null)
            {
                m_proto.Close();
            }
        }

        /// <summary>
        /// Reflect the type of module (Alexa488,FITC or Cy3Cy5)
        /// </summary>
        public ModuleType IllumType {
            // Set once in the constructor from the EEPROM module-type byte and not refreshed
            // afterwards.
            get;
            private set;
        }

        /// <summary>
        /// The firmware version of the currently connected LED module
        /// </summary>
        public Byte Version {
            // Copied once in the constructor from the EEPROM version byte; GetFirmwareVersion
            // instead queries the device.
            get;
            private set;
        }

        /// <summary>
        /// define the control mode of illumination
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ControlMode LedControlMode {
            get {
                return ControlMode.Software;
            }
            // Each mode is sent as a five-byte frame: opcode, three zero bytes, then the mode
            // value. Any other ControlMode value sends nothing.
            set {
                if (value == ControlMode.Software) {
                    // Software driven mode
                    byte[] cmd = new byte[]{(byte)Cmd.LedControlMode,0,0,0,(byte)Mode.Software};
                    m_proto.Execute(cmd);
                }
                else if (value == ControlMode.External) {
                    // Hardware driven mode
                    byte[] cmd = new byte[]{(byte)Cmd.LedControlMode,0,0,0,(byte)Mode.Hardware};
                    // External maps to the device's hardware mode value.
                    m_proto.Execute(cmd);
                }
            }
        }

        /// <summary>
        /// returns a non-volatile memory object
        /// </summary>
        /// <returns>an INonVolatileMemory instance</returns>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public INonVolatileMemory NonVolatileMemory {
            get {
                // Returns a new, unloaded cache on every access; values written through one
                // instance are stored only by calling Save on that same instance.
                return new Eeprom(m_proto);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the firmware version of the currently connected LED module
        /// </summary>
        /// <returns>FirmwareVersion</returns>
        public int GetFirmwareVersion() 
        {
            var cmd = new LedControllerReadCommand<byte>(m_proto, Cmd.FirmwareVersion, 3);
            cmd.Execute();
            // The result byte is widened to int.
            return cmd.GetResult();
        } 

        /// <summary>
        /// Activate an illumination
        /// </summary>
        /// <param name="ledIdx">Led number 0 -> 1st Led, 1 -> Led2, 2 -> Led3</param>
        /// <param name="intensity">The intensity of the Led,between 0 and 255</param>
        public void SetIntensity(int ledIdx, int intensity) {
            // Only the first LED's write opcode is passed; the index given to Set selects which
            // LED is addressed.
            LedSetCommand<byte> cmd = new LedSetCommand<byte>(m_proto, Cmd.Led1WriteIntensity,3);
            // In the default unchecked context the cast keeps only the low 8 bits, so an intensity
            // of 300 is sent as 44 and -1 as 255.
            cmd.Set(ledIdx, (byte)intensity);
        }

        /// <summary>
        /// read back the temperature of the illumination
        /// </summary>
        /// <returns>temperature in degree Celsius.</returns>
        public double GetTemperatue_degC(int i) {
            // -1000 is only an initial value; both branches below overwrite it.
            double temperature = -1000;

            int iTemperature = GetTemperatureRaw(i);
            // Indexes below 3, including negatives, use the LED converter; 3 and above use the
            // environment converter.
            if (i < 3)
                temperature = tempConverterLed_.DegreeC(iTemperature);
            else
                temperature = tempConverterEnvironment_.DegreeC(iTemperature);

            return temperature;
        }

        /// <summary>
        /// returns raw temperature data used in GetTemperatureDegC also.
        /// </summary>
        public int GetTemperatureRaw(int i) {
            // Maps a sensor index to one of two read commands plus a temperature id on the device.
            // 0 gives Led1Led2 with id 0, 1 gives Led1Led2 with id 2, and 2 gives Led3Env with id
            // 0. Every other index, including 3 and negatives, falls through to Led3Env with id 2.
            Cmd command = Cmd.Led3EnvReadTemperature;
            int temperatureId = 2; // 0, 1 or 2
            if (i == 0 || i == 1)
            {
                temperatureId = 0; // Id for Temperature on Device
                if (i == 1)
                    temperatureId = 2; // Id for Temperature on Device

                command = Cmd.Led1Led2ReadTemperature;
            }
            else if (i == 2)
            {
                temperatureId = 0; // Id for Temperature on Device
            }

            // The device value is read as a 16-bit unsigned number, so the returned int is always
            // between 0 and 65535.
            LedControllerReadCommand<UInt16> cmd = new LedControllerReadCommand<UInt16>(m_proto, command, temperatureId);
            cmd.Execute();
            return cmd.GetResult();
        }

        /// <summary>
        /// set the LED manufacturer tolerance
        /// </summary>
        public void SetManufacturerTolerance(int ledIdx, int tolerance)
        {
            // As with intensity, the first LED's opcode is used and the index chooses the LED.
            LedPropCommand<UInt16> cmd = new LedPropCommand<UInt16>(m_proto, Cmd.Led1WriteManufacturerTolerance);
            // Truncated to 16 bits: 65536 is sent as 0 and -1 as 65535.
            cmd.Set(ledIdx, (ushort)tolerance);
        }

        /// <summary>
        /// Get the raw LED tolerance value
        /// </summary>
        public int GetManufacturerTolerance(int ledIdx) 
        {
            // Returns the value currently held by the device, not the EEPROM copy; WriteEeeprom
            // relies on this to copy device values into EEPROM.
            LedPropCommand<UInt16> cmd = new LedPropCommand<UInt16>(m_proto, Cmd.Led1ReadManufacturerTolerance);
            return cmd.Get(ledIdx);
        }

        /// <summary>
        /// Get the temperature drift
        /// </summary>
        /// <returns>LED drift</returns>
        public int GetTemperatureDrift(int ledIdx) 
        {
            LedPropCommand<UInt16> cmd = new LedPropCommand<UInt16>(m_proto, Cmd.Led1ReadTemperatureDrift);
            return cmd.Get(ledIdx);
        }

        /// <summary>
        /// Set the LED Temperature Drift
        /// </summary>
        /// <param name="ledIdx">The number of the LED (Led1, Led2, Led3)</param>
        /// <param name="drift">The Temperature drift</param>
        public void SetTemperatureDrift(int ledIdx, int drift)
        {
            LedPropCommand<UInt16> cmd = new LedPropCommand<UInt16>(m_proto, Cmd.Led1WriteTemperatureDrift);
            // Same 16-bit truncation as SetManufacturerTolerance.
            cmd.Set(ledIdx, (ushort)drift);
        }

        /// <summary>
        /// Rewrites the EEPROM in the version 2 layout. It sets the version byte to 2, prints the
        /// six stored 16-bit values to the console, replaces them with the values the device
        /// currently holds, then saves. Only bytes that differ from the loaded contents are
        /// written.
        /// </summary>
        public void WriteEeeprom()
        {
            // The same cache instance must receive the writes and the Save call.
            INonVolatileMemory eeprom = NonVolatileMemory;
            EepromData2 data = new EepromData2(eeprom);
            data.Version = 2;

            Console.WriteLine((int)data.Led1ManufacturerTolerance);
            Console.WriteLine((int)data.Led2ManufacturerTolerance);
            Console.WriteLine((int)data.Led3ManufacturerTolerance);
            Console.WriteLine((int)data.Led1TemperatureTolerance);
            Console.WriteLine((int)data.Led2TemperatureTolerance);
            Console.WriteLine((int)data.Led3TemperatureTolerance);

            // Each device query is a separate command round trip; the values were read as 16-bit,
            // so narrowing them back loses nothing.
            data.Led1ManufacturerTolerance = (UInt16)GetManufacturerTolerance(0);
            data.Led2ManufacturerTolerance = (UInt16)GetManufacturerTolerance(1);
            data.Led3ManufacturerTolerance = (UInt16)GetManufacturerTolerance(2);
            data.Led1TemperatureTolerance = (UInt16)GetTemperatureDrift(0);
            data.Led2TemperatureTolerance = (UInt16)GetTemperatureDrift(1);
            data.Led3TemperatureTolerance = (UInt16)GetTemperatureDrift(2);

            eeprom.Save();
        }

        /// <summary>
        /// Input for the constructor. Tolerances and drifts are pushed to the device for every list
        /// entry, and when ModuleType is not Undefined the whole set is also written to EEPROM.
        /// </summary>
        public class LedControllerConfig 
        {
            /// <summary>
            /// The EEPROM layout reserves space for this many LEDs, and the EepromData list getters
            /// always return this many entries.
            /// </summary>
            public const int LED_COUNT = 3;

            public ModuleType ModuleType { get; set; }

            public byte Version { get; set; }

            /// <summary>
            /// The list reference cannot be replaced, but callers fill it with Add; entry i is the
            /// value for LED i.
            /// </summary>
            public List<UInt16> ManufacturerTolerances { get; private set; }

            public List<UInt16> TemperatureDrifts { get; private set; }

            public LedControllerConfig() 
            {
                // Undefined makes the constructor skip the EEPROM write and validate the stored
                // version instead.
                this.ModuleType = ModuleType.Undefined;
                // Version 1 is written to EEPROM by default when a module type is given.
                this.Version = 1;
                this.ManufacturerTolerances = new List<UInt16>();
                this.TemperatureDrifts = new List<UInt16>();
            }

            public LedControllerConfig(ModuleType moduleType) : this()
            {
                this.ModuleType = moduleType;
            }
        }

        #endregion

        #region Private Declarations

        /// <summary>
        /// reference to the protocol that does the actual dirty work
        /// </summary>
        LedControllerProtocol m_proto;
        #endregion

        #region Eeprom

        /// <summary>
        /// Byte-level view of the module's 32-byte EEPROM. It reads every byte from the device on
        /// first use and keeps them in memory. Read and Write touch only that cache, and only Save
        /// sends changed bytes to the device.
        /// </summary>
        class Eeprom : INonVolatileMemory
        {
            #region Private declarations

            /// <summary>
            /// Valid addresses are 0 to 31; Read or Write outside that range throws from the list
            /// indexer.
            /// </summary>
            private const int MemSize = 32;

            LedControllerProtocol m_proto;
            List<MemCell> m_mem;
            /// <summary>
            /// Stays false until Init has filled m_mem; every public member calls Init before
            /// touching the cache.
            /// </summary>
            bool m_initialized;


            // Make an instance.
            public Eeprom(LedControllerProtocol proto)
            {
                m_proto = proto;
                m_mem = new List<MemCell>();
                
            }

            /// <summary>
            /// Loads the 32 bytes one command at a time, so the first call costs 32 round trips and
            /// later calls return at once.
            /// </summary>
            void Init()
            {
                if (m_initialized) {
                    return;
                }

                for (int i=0; i < MemSize; i++)
                {
                    // Cells are appended in address order, so list index equals EEPROM address.
                    m_mem.Add(new MemCell(ReadByte(i)));
                }

                m_initialized = true;
            }



            class MemCell
            {
                /// <summary>
                /// One cached byte plus whether it differs from what was loaded.
                /// </summary>
                byte m_data;
                public byte Data {
                    get {
                        return m_data;
                    }
                    set {
                        // Assigning the value the cell already holds leaves Modified unchanged, so
                        // Save skips bytes rewritten with identical data.
                        if (value != m_data)
                        {
                            m_data = value;
                            this.Modified = true;
                        }
                    }
                }

                public bool Modified { get; private set; }

                public MemCell(byte initialData)
                {
                    m_data = initialData;
                    // A cell freshly loaded from the device starts unmodified.
                    this.Modified = false;
                }

                string ToString()
                {
                    return String.Format("{0}  0x{0:X} {1} ", m_data, Modified ? "modified" : "not modified");
                }
            }
            #endregion


            #region Private methods

            /// <summary>
            /// Sends the write-enable opcode with four unlock bytes; Save sends this before any
            /// byte write.
            /// </summary>
            void Unlock()
            {
                LedControllerCommand cmd = new LedControllerCommand(m_proto,
                    Cmd.EpromEnableWrite,
                    (byte)Cmd.EepromUnlockByte0,
                    (byte)Cmd.EepromUnlockByte1,
                    (byte)Cmd.EepromUnlockByte2,
                    (byte)Cmd.EepromUnlockByte3
                    );
                cmd.Execute();
            }

            void WriteByte(int address, byte data)
            {
                // Frame layout: opcode, address high byte, address low byte, an ignored byte, then
                // the data byte. Address 10, for example, goes out as 0x00, 0x0A.
                LedControllerCommand cmd = new LedControllerCommand(m_proto,
                    Cmd.EepromWrite, // op code
                    (byte)(address >> 8 & 0xff),  // address msb
                    (byte)(address & 0xff),  // address lsb
                    (byte)0,  // don't care
                    data);  // data
                cmd.Execute();

                // Waits 50 ms after each byte, so saving n changed bytes takes at least n × 50 ms.
                Thread.Sleep(50);
            }

            byte ReadByte(int address)
            {
                LedControllerCommand cmd = new LedControllerCommand(m_proto,
                    Cmd.EepromRead, // op code
                    (byte)(address >> 8 & 0xff),  // address msb
                    (byte)(address & 0xff),  // address lsb
                    (byte)0,  // don't care
                    (byte)0);  // data
                byte [] rsp = cmd.Execute();
                // The read value is taken from index 3 of the response frame.
                return rsp[3];
            }

            #endregion

            #region INonVolatileMemory Members

            /// <seealso cref="INonVolatileMemory"/>
            public int Size {
                get { return MemSize; }
            }

            /// <seealso cref="INonVolatileMemory"/>
            public void Read(int address, byte[] data, int offset, int count)
            {
                // Copies count bytes from the cache, starting at address, into data starting at
                // offset; even a count of 0 triggers the initial load.
                Init();
                for (int i = 0; i < count; i++)
                {
                    MemCell cell = m_mem[address + i];
                    data[offset + i] = cell.Data;

                }
            }

            public void Write(int address, byte[] data, int offset, int count)
            {
                Init();
                for (int i=0; i<count; i++)
                {
                    MemCell cell = m_mem[address + i];
                    // Only the cache changes; nothing reaches the device until Save.
                    cell.Data = data[offset + i];
                }
            }

            public void Save()
            {
                Init();
                // Unlock is sent on every Save, even when no cell is modified.
                Unlock();
                for (int i=0; i<m_mem.Count; i++)
                {
                    MemCell cell = m_mem[i];
                    // Only cells whose value changed since loading are written.
                    if (cell.Modified)
                    {
                        WriteByte(i, cell.Data);
                    }
                }
            }
            #endregion


        }

        /// <summary>
        /// Named fields over the EEPROM cache in the layout the constructor reads and writes;
        /// 16-bit values are stored high byte first.
        /// </summary>
        class EepromData
        {
           
            /// <summary>
            /// Byte offsets into the 32-byte memory. Each LED takes two bytes, so tolerances occupy
            /// offsets 4 to 9 and drifts 10 to 15.
            /// </summary>
            private enum Offset
            {
                PwmInverted = 0,
                Version = 1,
                ModuleType = 2,
                Checksum = 3,
                ManufacturerTolerance = 4,
                TemperatureDrift = 10
            };

            private const int skip = 0;
           
            protected readonly INonVolatileMemory m_eeprom;
            /// <summary>
            /// Big-endian coder, used by EepromData2 to split and join 16-bit values.
            /// </summary>
            protected BinaryCoder m_binaryCoder = new BinaryCoder(BinaryCoder.Endianness.Big);

            public EepromData(INonVolatileMemory eeprom)
            {
                m_eeprom = eeprom;
            }

            public byte Version
            {
                get
                {
                    // Every property read goes through the cache, so only the first access of a
                    // fresh Eeprom triggers device reads.
                    return (byte)ReadByte((int)Offset.Version);
                }
                set
                {
                    WriteByte((int)Offset.Version, value);
                }
            }

            public ModuleType ModuleType
            {
                get
                {
                    // The stored byte is cast directly, so a value matching no ModuleType member
                    // is kept as it is.
                    return (ModuleType) ReadByte((int)Offset.ModuleType);
                }
                set
                {
                    WriteByte((int)Offset.ModuleType, (byte) value);
                }
            }

            public List<UInt16> ManufacturerTolerances
            {
                get
                {
                    List<UInt16> tolerances = new List<UInt16>();

                    for (int i = 0; i < LedControllerConfig.LED_COUNT; i++)
                    {
                        // The high byte comes from the even offset and the low byte from the next
                        // one. For LED 1, byte 6 = 0x01 and byte 7 = 0x23 give 0x0123 (291).
                        UInt16 toleranceOnTarget = (ushort) ((ReadByte((int)Offset.ManufacturerTolerance + (i*2))) << 8);
                        toleranceOnTarget += ReadByte((int) Offset.ManufacturerTolerance + (i*2) + 1);
                        tolerances.Add(toleranceOnTarget);
                    }
                    return tolerances;
                }
                set
                {
                    // Writes one byte pair per list entry at offset 4 + 2i; an empty list writes
                    // nothing, while the getter still reads three entries.
                    for (int i = 0; i < value.Count; i++)
                    {
                        WriteByte((int) Offset.ManufacturerTolerance + (i*2), (byte) (value[i] >> 8));
                        WriteByte((int) Offset.ManufacturerTolerance + (i*2) + 1, (byte) (value[i]));
                    }
                }
            }

            public List<UInt16> TemperatureDrifts
            {
                get
                {
                    List<UInt16> drifts = new List<UInt16>();

                    for (int i = 0; i < LedControllerConfig.LED_COUNT; i++)
                    {
                        // Same big-endian pairing starting at offset 10, so LED 2 uses bytes 14
                        // and 15.
                        UInt16 driftOnTarget = (ushort) ((ReadByte((int)Offset.TemperatureDrift + (i*2))) << 8);
                        driftOnTarget += ReadByte((int) Offset.TemperatureDrift + (i*2) + 1);
                        drifts.Add(driftOnTarget);
                    }
                    return drifts;
                }
                set
                {
                    for (int i = 0; i < value.Count; i++)
                    {
                        WriteByte((int) Offset.TemperatureDrift + (i*2), (byte) (value[i] >> 8));
                        WriteByte((int) Offset.TemperatureDrift + (i*2) + 1, (byte) (value[i]));
                    }
                }
            }

            /// <summary>
            /// Single-byte helpers built on the INonVolatileMemory interface, so they read and
            /// write whichever cache was passed to the constructor.
            /// </summary>
            protected byte ReadByte(int addr)
            {
                byte[] raw = new byte[1];
                m_eeprom.Read(addr, raw, 0, 1);
                return raw[0];
            }

            protected void WriteByte(int addr, byte value)
            {
                byte[] data = new byte[1];
                data[0] = value;
                m_eeprom.Write(addr, data, 0, 1);
            }
        }    

        /// <summary>
        /// Version 2 layout: the same 16-bit fields at the same offsets as the base class, exposed
        /// as separate per-LED properties and encoded with the big-endian coder.
        /// </summary>
        class EepromData2: EepromData
        {
            private enum Offset
            {
                ConfigRegister = 3,
                Led1ManufacturerToleranceHighByte = 4,
                Led1ManufacturerToleranceLowByte = 5,
                Led2ManufacturerToleranceHighByte = 6,
                Led2ManufacturerToleranceLowByte = 7,
                Led3ManufacturerToleranceHighByte = 8,
                Led3ManufacturerToleranceLowByte = 9,
                Led1TemperatureToleranceHighByte = 10,
                Led1TemperatureToleranceLowByte = 11,
                Led2TemperatureToleranceHighByte = 12,
                Led2TemperatureToleranceLowByte = 13,
                Led3TemperatureToleranceHighByte = 14,
                Led3TemperatureToleranceLowByte = 15
            }


            public EepromData2(INonVolatileMemory eeprom):base(eeprom)
            {

            }

            public UInt16 Led1ManufacturerTolerance
            {
                get
                {
                    byte[] tempArray = new byte[2];
                    tempArray[0] = (byte) ReadByte((int)Offset.Led1ManufacturerToleranceHighByte);
                    tempArray[1] = (byte) ReadByte((int)Offset.Led1ManufacturerToleranceLowByte);
                    // Decode reads the two bytes as big-endian, matching the manual shift in the
                    // base class.
                    return  m_binaryCoder.Decode<UInt16>(tempArray, 0);
                }
                set
                {
                    // Encode puts the high byte first, and it is written to the even offset.
                    byte[] tempArray2 = m_binaryCoder.Encode(value);
                    WriteByte((int) Offset.Led1ManufacturerToleranceHighByte, tempArray2[0]);
                    WriteByte((int) Offset.Led1ManufacturerToleranceLowByte, tempArray2[1]);
                }
            }

            public UInt16 Led2ManufacturerTolerance {
                get {
                    byte[] tempArray = new byte[2];
                    tempArray[0] = (byte) ReadByte((int) Offset.Led2ManufacturerToleranceHighByte);
                    tempArray[1] = (byte) ReadByte((int) Offset.Led2ManufacturerToleranceLowByte);
                    return m_binaryCoder.Decode<UInt16>(tempArray, 0);
                }
                set {
                    byte[] tempArray2 = m_binaryCoder.Encode(value);
                    WriteByte((int) Offset.Led2ManufacturerToleranceHighByte, tempArray2[0]);
                    WriteByte((int) Offset.Led2ManufacturerToleranceLowByte, tempArray2[1]);
                }
            }

            public UInt16 Led3ManufacturerTolerance {
                get {
                    byte[] tempArray = new byte[2];
                    tempArray[0] = (byte) ReadByte((int) Offset.Led3ManufacturerToleranceHighByte);
                    tempArray[1] = (byte) ReadByte((int) Offset.Led3ManufacturerToleranceLowByte);
                    return m_binaryCoder.Decode<UInt16>(tempArray, 0);
                }
                set {
                    byte[] tempArray2 = m_binaryCoder.Encode(value);
                    WriteByte((int) Offset.Led3ManufacturerToleranceHighByte, tempArray2[0]);
                    WriteByte((int) Offset.Led3ManufacturerToleranceLowByte, tempArray2[1]);
                }
            }

            /// <summary>
            /// The three temperature tolerances occupy bytes 10 to 15, the same bytes as the base
            /// class's temperature drifts.
            /// </summary>
            public UInt16 Led1TemperatureTolerance {
                get {
                    byte[] tempArray = new byte[2];
                    tempArray[0] = (byte) ReadByte((int) Offset.Led1TemperatureToleranceHighByte);
                    tempArray[1] = (byte) ReadByte((int) Offset.Led1TemperatureToleranceLowByte);
                    return m_binaryCoder.Decode<UInt16>(tempArray, 0);
                }
                set {
                    byte[] tempArray2 = m_binaryCoder.Encode(value);
                    WriteByte((int) Offset.Led1TemperatureToleranceHighByte, tempArray2[0]);
                    WriteByte((int) Offset.Led1TemperatureToleranceLowByte, tempArray2[1]);
                }
            }

            public UInt16 Led2TemperatureTolerance {
                get {
                    byte[] tempArray = new byte[2];
                    tempArray[0] = (byte) ReadByte((int) Offset.Led2TemperatureToleranceHighByte);
                    tempArray[1] = (byte) ReadByte((int) Offset.Led2TemperatureToleranceLowByte);
                    return m_binaryCoder.Decode<UInt16>(tempArray, 0);
                }
                set {
                    byte[] tempArray2 = m_binaryCoder.Encode(value);
                    WriteByte((int) Offset.Led2TemperatureToleranceHighByte, tempArray2[0]);
                    WriteByte((int) Offset.Led2TemperatureToleranceLowByte, tempArray2[1]);
                }
            }

            public UInt16 Led3TemperatureTolerance {
                get {
                    byte[] tempArray = new byte[2];
                    tempArray[0] = (byte) ReadByte((int) Offset.Led3TemperatureToleranceHighByte);
                    tempArray[1] = (byte) ReadByte((int) Offset.Led3TemperatureToleranceLowByte);
                    return m_binaryCoder.Decode<UInt16>(tempArray, 0);
                }
                set {
                    byte[] tempArray2 = m_binaryCoder.Encode(value);
                    WriteByte((int) Offset.Led3TemperatureToleranceHighByte, tempArray2[0]);
                    WriteByte((int) Offset.Led3TemperatureToleranceLowByte, tempArray2[1]);
                }
            }
        }
        #endregion

        #region Enumerations

        [Flags]
        private enum ConfigRegister : byte
        {
            StartLoop = 1,
            TemperatureCompensation = 2,
        }

        /// <summary>
        /// Source that drives the illumination
        /// </summary>
        public enum ControlMode
        {
            /// <summary>
            /// The constructor's last step sets External, which the setter sends as the hardware
            /// mode value; Software sends the software mode value.
            /// </summary>
            Software = 0,
            External = 1
        }

        /// <summary>
        /// Type of illumination module
        /// </summary>
        public enum ModuleType
        {
            /// <summary>
            /// The constructor never writes Undefined to EEPROM; it only marks a config that
            /// carries no module type.
            /// </summary>
            Undefined = -1,
            Cy3Cy5 = 1,
            Alexa = 2,
            FITC = 3
        }

        #endregion
    }
}
