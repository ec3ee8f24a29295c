/*
 * Stores a byte-array identifier in an XML configuration file named local.udi, inside a directory
 * given to the constructor, and so implements IUniqueDataIdentifierSource. On write, SVBinaryCoder
 * turns the bytes into text, which is stored under the key "udi". On read, the text is turned back
 * into bytes. Any failure, in either direction, is wrapped in UniqueIdentifierSourceException with
 * a read or write error code, so callers handle a single exception type.
 */
using System;
using System.Text;
using Valrarix.BeldaRo;
using System.IO;
using CYVELIA.SVLib;
using CYVELIA.Hal.Interfaces;

namespace CYVELIA.Hal.ArrayReader
{
    public class LocalUniqueIdentifier : IUniqueDataIdentifierSource
    {
        // ----------------------------------------------------------------
        #region members

        private string m_udiFile = "";

        #endregion

        #region constructor / destructor

        // ----------------------------------------------------------------
        /// <summary>
        /// constructor of LocalUniqueIdentifier
        /// </summary>
        /// <param name="filePath">path to the file, where the UDI should be stored</param>
        public LocalUniqueIdentifier(string filePath)
        {
            // Only the path is built here. The file is not opened until ReadUDI or WriteUDI runs,
            // so a missing directory is not detected at construction.
            m_udiFile = Path.Combine(filePath ,"local.udi");
        }

        #endregion

        #region public methods

        // ----------------------------------------------------------------
        /// <summary>
        /// Reads the unique data identifier
        /// </summary>
        /// <returns>byte[]: the unique data identifier</returns>
        public byte[] ReadUDI()
        {
            try
            {
                // A missing file is raised as an exception so that it reaches the caller as
                // ReadAccessFailed, instead of yielding the empty default passed to Read below.
                if (!File.Exists(m_udiFile))
                    throw new Exception("File not found");
                SVXMLConfigFile xmlFile = new SVXMLConfigFile(m_udiFile, "default");
                string udiStr = "";
                xmlFile.Read<string>("udi", out udiStr, "");
                byte[] udi = SVBinaryCoder.GetBytes(udiStr);

                return udi;
            }
            catch (Exception e)
            {
                // e.ToString() keeps the inner exception type and stack trace in the message of
                // the wrapped exception.
                throw new UniqueIdentifierSourceException(e.ToString(), UniqueIdentifierSourceException.ErrorCodes.ReadAccessFailed);
            }
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Writes the unique data identifier
        /// </summary>
        /// <param name="udi">unique data identifier to be written</param>
        public void WriteUDI(byte[] udi)
        {
            try
            {
                // Unlike ReadUDI, this method makes no existence check before opening the
                // configuration file.
                SVXMLConfigFile xmlFile = new SVXMLConfigFile(m_udiFile, "default");
                string udiStr = SVBinaryCoder.GetString(udi);
                xmlFile.Write<string>("udi", udiStr);
            }
            catch (Exception e)
            {
                throw new UniqueIdentifierSourceException(e.ToString(), UniqueIdentifierSourceException.ErrorCodes.WriteAccessFailed);
            }
        }

        #endregion
    }
}
