/*
 * Packs a calibration folder into a password-protected zip archive and ties it to a storage
 * location through a unique data identifier (UDI). Create compresses the source, takes the MD5
 * hash of the finished archive, and writes that hash to the chosen store: a local file next to the
 * archive, or a TMC controller found by a port scan. It reads the hash back to check it, then
 * renames the archive to carry the hash. GetUDIFromStorage reads the stored identifier from the
 * same kind of store and returns it in the string form used in that file name. Any scanned
 * transport layers are disposed in both methods, whether or not they succeed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.AR.PortScanner;
using CYVELIA.Lib.SevenZipSharp;
using Valrarix.Devices.Components.TMC;
using CYVELIA.SVReader;
using CYVELIA.SVLib;

namespace CYVELIA.AR.CalibDataManager
{
    /// <summary>
    /// Selects which identifier store Create and GetUDIFromStorage use; only LOCAL_FILE and
    /// TMC_EEPROM have a branch that builds a reader.
    /// </summary>
    public enum eUDISource
    {
        undefined = 0,
        LOCAL_FILE = 1, 
        TMC_EEPROM = 2
    }

    public class DataContainerCreator
    {
        #region Methods

        /// <summary>
        /// Returns the renamed archive path, e.g. destPath "C:\calib\dev" becomes
        /// "C:\calib\dev.zip", then "dev_&lt;hash&gt;.zip" in the same folder.
        /// </summary>
        public static string Create(string srcPath, 
            string destPath, eUDISource udiLocation)
        {
            // Declared outside the try so the finally block can dispose the scanned transport
            // layers even when a later step throws.
            IEnumerable<ITransportLayer> selTL = null;
            
            try
            {
                destPath += ".zip";
                // The calibration folder may not exist yet on a fresh installation.
                Directory.CreateDirectory(Path.GetDirectoryName(destPath));
                string compressFile = SVZipFile.CompressFile(srcPath, destPath,
                    SVZipFile.EArchiveFormat.Zip, CYVELIA.AR.CalibDataLoader.CalibDataLoader.ArchivePassword, null, true);


                // generate hash code
                byte[] md5Hash;
                // The hash covers the finished archive bytes, so it identifies exactly the file
                // that is renamed and later imported.
                using (FileStream fs = new FileStream(compressFile, FileMode.Open, FileAccess.Read))
                {
                    md5Hash = HashFromObjectUtil.GetHash<MD5CryptoServiceProvider>(fs);
                }

                 
                {
                    IUniqueDataIdentifierSource udiReader = null;
                    if (udiLocation == eUDISource.LOCAL_FILE)
                    {
                        // The local identifier lives in the archive's folder, so GetUDIFromStorage
                        // must be given that same folder as srcPath.
                        DirectoryInfo dirInfo = Directory.GetParent(destPath);
                        udiReader = 
                            new LocalUniqueIdentifier(dirInfo.FullName);
                    }
                    else if (udiLocation == eUDISource.TMC_EEPROM)
                    {
                        ArrayReaderPortScanner scanner = new ArrayReaderPortScanner();
                        selTL = scanner.ScanTMC();

                        // An empty scan result means there is no controller to write to, so the
                        // method stops before any identifier is stored.
                        if (!selTL.Any())
                            throw new System.Exception("TMC-Controller not connected!");


                        // Only the first transport layer is used; the others are still disposed in
                        // the finally block.
                        udiReader = new TMCUniqueIdentifier(
                            selTL.FirstOrDefault(), 1);
                    }
                    // Writing and then reading back proves the store kept the hash before the
                    // archive is renamed to match it.
                    udiReader.WriteUDI(md5Hash);
                    byte[] readUdi = udiReader.ReadUDI();

                    // check readUdi aginst md5 hash
                    if (!md5Hash.SequenceEqual(readUdi))
                        throw new System.Exception("Stored UDI is invalid");

                    string fileExtention = Path.GetExtension(compressFile);
                    string fileName = Path.GetFileNameWithoutExtension(compressFile);

                    FileInfo fileInfo = new FileInfo(compressFile);
                    string newFileName = fileName + "_" + 
                        SVBinaryCoder.GetString(md5Hash) + fileExtention; 
                    string fullPath = Path.Combine(fileInfo.DirectoryName, newFileName);
                    // If a file already exists at fullPath, File.Move throws and the archive keeps
                    // its name without the hash.
                    File.Move(compressFile, fullPath);

                    return  fullPath;
                }
            }
            finally
            {
                if (selTL != null)
                {
                    foreach (ITransportLayer tl in selTL)
                        tl.Dispose();
                }
            }
        }

        /// <summary>
        /// For LOCAL_FILE, srcPath is the folder holding the identifier; for TMC_EEPROM it is not
        /// used.
        /// </summary>
        public static string GetUDIFromStorage(string srcPath, eUDISource udiSource)
        {
            IEnumerable<ITransportLayer> selTL = null;
            
            try
            {
                IUniqueDataIdentifierSource udiReader = null;
                if (udiSource == eUDISource.LOCAL_FILE)
                {
                    udiReader =
                        new LocalUniqueIdentifier(srcPath);
                }
                else if (udiSource == eUDISource.TMC_EEPROM)
                {
                    ArrayReaderPortScanner scanner = new ArrayReaderPortScanner();
                    selTL = scanner.ScanTMC();

                    if (!selTL.Any())
                        throw new System.Exception("TMC-Controller not connected!");


                    udiReader = new TMCUniqueIdentifier(
                        selTL.FirstOrDefault(), 1);
                }
                byte[] readUdi = udiReader.ReadUDI();

                return SVBinaryCoder.GetString(readUdi);
            }
            finally
            {
                if (selTL != null)
                {
                    foreach (ITransportLayer tl in selTL)
                        tl.Dispose();
                }
            }
        }

        #endregion
    }

}
