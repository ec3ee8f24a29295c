/*
 * Keeps one calibration record in a natively allocated block and links it to an INonVolatileMemory
 * store. The constructor fills the block with revision-4 defaults. Open attaches a store and
 * starts a read, and the parameterless WriteToEEPROM writes with REV_5. Dispose frees the block
 * once and then clears the pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using CYVELIA.Hal.Interfaces;

namespace CYVELIA.SVCARHAL
{
    public partial class CSVCalibrationDataEEPROM : IDisposable
    {
        /// <summary>
        /// The 120-byte block equals STRUCT_SIZE_REV_5, the largest size in eEEPROMLayout, so every
        /// layout listed there fits.
        /// </summary>
        private unsafe SEEPROMData* m_pConfig = (SEEPROMData*)Module1.@new(120);
        private INonVolatileMemory m_memory;
        private static uint DATA_STRUCT_VERSION = 5;
        public enum eVersions
        {
            REV_5 = 5,
            REV_4 = 4,
            REV_3 = 2
        }

        private enum eEEPROMLayout
        {
            DATA_CHECKSUM_LEN = 4,
            STRUCT_SIZE_REV_5 = 120,
            STRUCT_SIZE_REV_4 = 116,
            STRUCT_SIZE_REV_3 = 96,
            STRUCT_VERS_LEN = 4,
        }

        public enum eProductID
        {
            SVAR05 = 2,
            SVAR03 = 1,
            SVAR01 = 0,
        }

        public unsafe CSVCalibrationDataEEPROM()
        {
            SetDefaults(m_pConfig, eVersions.REV_4);
        }
        private unsafe void ReleaseConfig()
        {
            SEEPROMData* t = m_pConfig;
            if (t != null)
            {
                Module1.delete((void*)t);
            }

            m_pConfig = null;
        }
        private unsafe void FinalizeConfig()
        {
            SEEPROMData* t = m_pConfig;
            if (t != null)
            {
                Module1.delete((void*)t);
            }

            m_pConfig = null;
        }
        public void Open(INonVolatileMemory memory)
        {
            // The store is replaced before the read starts, so the read uses whichever memory was
            // passed most recently.
            m_memory = memory;
            ReadFromEEPROM();
        }
        public void Close()
        {
        }
        public void WriteToEEPROM()
        {
            WriteToEEPROM(eVersions.REV_5);
        }
        public unsafe void SetDefaults()
        {
            SetDefaults(m_pConfig, eVersions.REV_4);
        }
        public unsafe uint DataStructVersion
        {
            get
            {
                uint result = 0;
                // Reads the block's first four bytes as a signed int and reinterprets them as
                // unsigned.
                result = (uint)(*(int*)m_pConfig);
                return result;
            }
        }
        float ConvDoubleToFloat(double value)
        {
            // Converts by formatting to text and parsing it back, with the current culture used
            // for both steps.
            return float.Parse(value.ToString());
        }
        double ConvFloatToDouble(float value)
        {
            return double.Parse(value.ToString());
        }
        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches free the block and set the pointer to null, so a second call finds
            // null and deletes nothing.
            if (disposing)
            {
                SEEPROMData* v = m_pConfig;
                if (v != null)
                {
                    Module1.delete((void*)v);
                }
                m_pConfig = null;
            }
            else
            {
                FinalizeConfig();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }

}
