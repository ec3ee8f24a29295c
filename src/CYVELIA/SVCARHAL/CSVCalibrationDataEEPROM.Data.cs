/*
 * Maps the calibration record at offset 0 of the reader's EEPROM onto a packed struct, and reads
 * and writes it with a checksum. ReadFromEEPROM first reads the version word to learn the record
 * size, then checks the sum of the record bytes against the uint stored after them. It fills
 * m_pConfig with REV_5 defaults and then overlays the bytes read, so fields a shorter revision
 * lacks keep their defaults. WriteToEEPROM stamps the version, copies that revision's prefix of
 * the struct, appends the checksum and saves. The properties read m_pConfig and widen the floats
 * through ConvFloatToDouble.
 */
using System;
using System.Runtime.InteropServices;

namespace CYVELIA.SVCARHAL
{
    /// <summary>
    /// The calibration record in the reader's EEPROM: STRUCT_SIZE_REV_x bytes (REV_3 holds no
    /// exposure time correction), followed by a 4-byte checksum, the sum of the record's bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal unsafe struct SEEPROMData
    {
        public uint Version;
        public float SysResPixPerMm;
        public float LightIntensityCorr;
        public uint RoiX;
        public uint RoiY;
        public uint RoiW;
        public uint RoiH;
        public fixed byte Reserved1[68];
        public float ExposureTimeCorrFactor;   // from REV_4 on
        public fixed byte Reserved2[20];
    }

    public partial class CSVCalibrationDataEEPROM
    {
        public unsafe double SysResPixPerMm { get { return ConvFloatToDouble(m_pConfig->SysResPixPerMm); } }

        public unsafe double LightIntensityCorr { get { return ConvFloatToDouble(m_pConfig->LightIntensityCorr); } }

        public unsafe double ExposureTimeCorrFactor { get { return ConvFloatToDouble(m_pConfig->ExposureTimeCorrFactor); } }

        public unsafe uint RoiX { get { return m_pConfig->RoiX; } }

        public unsafe uint RoiY { get { return m_pConfig->RoiY; } }

        public unsafe uint RoiW { get { return m_pConfig->RoiW; } }

        public unsafe uint RoiH { get { return m_pConfig->RoiH; } }

        /// <summary>
        /// An unknown version word throws here, before any record buffer is sized from it.
        /// </summary>
        private static int StructSize(uint version)
        {
            switch ((eVersions)version)
            {
                case eVersions.REV_5: return (int)eEEPROMLayout.STRUCT_SIZE_REV_5;
                case eVersions.REV_4: return (int)eEEPROMLayout.STRUCT_SIZE_REV_4;
                case eVersions.REV_3: return (int)eEEPROMLayout.STRUCT_SIZE_REV_3;
                default: throw new CSVUnsupportedDataFormatException("Unsupported calibration data version " + version);
            }
        }

        private static unsafe void SetDefaults(SEEPROMData* data, eVersions version)
        {
            *data = new SEEPROMData();
            data->Version = (uint)version;
            data->SysResPixPerMm = 1.0f;
            data->LightIntensityCorr = 1.0f;
            data->ExposureTimeCorrFactor = 1.0f;
        }

        /// <summary>
        /// Sums only the first count bytes, so the checksum stored after the record is left out of
        /// its own sum.
        /// </summary>
        private static uint Checksum(byte[] data, int count)
        {
            uint sum = 0;
            for (int i = 0; i < count; i++)
                sum += data[i];
            return sum;
        }

        private unsafe void ReadFromEEPROM()
        {
            var version = new byte[(int)eEEPROMLayout.STRUCT_VERS_LEN];
            m_memory.Read(0, version, 0, version.Length);
            int size = StructSize(BitConverter.ToUInt32(version, 0));

            var record = new byte[size + (int)eEEPROMLayout.DATA_CHECKSUM_LEN];
            m_memory.Read(0, record, 0, record.Length);
            if (Checksum(record, size) != BitConverter.ToUInt32(record, size))
                throw new CSVInvalidChecksumException("Invalid checksum of the calibration data");

            // The defaults come first so that fields beyond size keep their values; for REV_3 this
            // is the exposure time correction factor, which stays 1.0. The copied bytes then
            // overwrite Version.
            SetDefaults(m_pConfig, eVersions.REV_5);
            Marshal.Copy(record, 0, (IntPtr)m_pConfig, size);
        }

        private unsafe void WriteToEEPROM(eVersions version)
        {
            // The struct is written as the requested revision and cut to its size, so fields
            // beyond that size are not stored.
            m_pConfig->Version = (uint)version;
            int size = StructSize((uint)version);
            var record = new byte[size + (int)eEEPROMLayout.DATA_CHECKSUM_LEN];
            Marshal.Copy((IntPtr)m_pConfig, record, 0, size);
            BitConverter.GetBytes(Checksum(record, size)).CopyTo(record, size);
            m_memory.Write(0, record, 0, record.Length);
            m_memory.Save();
        }
    }
}
