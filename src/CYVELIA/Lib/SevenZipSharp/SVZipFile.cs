/*
 * Compresses folders into 7-Zip or Zip archives and extracts archives through the SevenZipSharp
 * library, optionally with a password. Each public method first points the library at a native 7z
 * DLL in the folder of this class's assembly. Each then subscribes the caller's progress handler
 * for the duration of the operation. A finally block unsubscribes the handler whether the
 * operation succeeds or throws.
 */
using System;
using SevenZip;
using System.Reflection;
using System.IO;
using CYVELIA.Lib.Logging;

namespace CYVELIA.Lib.SevenZipSharp
{
    public class SVZipFile
    {
        /// <summary>
        /// 7-Zip archive format
        /// </summary>
        public enum EArchiveFormat
        {
            SevenZip,
            Zip
        }

        /// <summary>
        /// Extracts every entry of the archive into destPath; any exception from opening or
        /// extracting reaches the caller after the stream is closed.
        /// </summary>
        public static void ExtractFile(string zippedFilePath, string destPath, string password,
            EventHandler<ProgressEventArgs> statusHandler)
        {
            // A 64-bit process loads 7z64.dll, a 32-bit one 7z.dll, both looked for beside this
            // assembly.
            SevenZipCompressor.SetLibraryPath(Path.Combine(CurrentPath(),
                "7z" + (Environment.Is64BitProcess ? "64" : "") + ".dll"));

            using (FileStream ConfFileStream = new FileStream(zippedFilePath, FileMode.Open, FileAccess.Read))
            using (SevenZipExtractor ConfZipEx = new SevenZipExtractor(ConfFileStream, password))
            {
                // A null handler is allowed: adding or removing null leaves the event unchanged.
                ConfZipEx.Extracting += statusHandler;
                try
                {
                    ConfZipEx.ExtractArchive(destPath);
                }
                finally
                {
                    ConfZipEx.Extracting -= statusHandler;
                }
            }
        }

        /// <summary>
        /// Archives the whole folder, including subfolders unless recursion is false. It returns
        /// outFilePath unchanged and lets failures throw.
        /// </summary>
        public static string CompressFile(string compressFilePath, string outFilePath,
            EArchiveFormat fmt, string password, EventHandler<ProgressEventArgs> statusHandler = null,
            bool recursion = true)
        {
            SevenZipCompressor.SetLibraryPath(Path.Combine(CurrentPath(),
                "7z" + (Environment.Is64BitProcess ? "64" : "") + ".dll"));

            DirectoryInfo parent = Directory.GetParent(compressFilePath);
            SVLogger.Info(
                String.Format("Compressing {0} to {1}", compressFilePath, outFilePath));

            SevenZipCompressor compressor = new SevenZipCompressor
            {
                ArchiveFormat = (OutArchiveFormat)fmt
            };

            compressor.Compressing += statusHandler;
            try
            {
                compressor.CompressDirectory(compressFilePath, outFilePath, recursion, password);
            }
            finally
            {
                compressor.Compressing -= statusHandler;
            }

            return outFilePath;
        }

        /// <summary>
        /// Unlike the overload above, failures do not throw: the result is true on success and
        /// false otherwise. Only files matching searchPattern are included.
        /// </summary>
        public static bool CompressFile(string compressFilePath, string outFilePath, EArchiveFormat fmt, string password,
            string searchPattern,
            bool recursive, CompressionMode mode, bool preserveDirectoryRoot = false,
            EventHandler<ProgressEventArgs> statusHandler = null)
        {
            bool success = true;

            SevenZipCompressor.SetLibraryPath(Path.Combine(CurrentPath(),
                "7z" + (Environment.Is64BitProcess ? "64" : "") + ".dll"));

            DirectoryInfo parent = Directory.GetParent(compressFilePath);
            SVLogger.Info(
                String.Format("Compressing {0} to {1}", compressFilePath, outFilePath));

            SevenZipCompressor compressor = new SevenZipCompressor { ArchiveFormat = (OutArchiveFormat)fmt,CompressionMode=mode,PreserveDirectoryRoot = preserveDirectoryRoot};
            compressor.Compressing += statusHandler;
            try
            {
                compressor.CompressDirectory(compressFilePath, outFilePath, password, searchPattern, recursive);
            }
            catch
            {
                // Any exception is swallowed here without logging; the caller sees only false.
                success = false;
            }
            finally
            {
                compressor.Compressing -= statusHandler;
            }

            return success;
        }

        /// <summary>
        /// Only methods of this class call this private helper, so the calling assembly is the one
        /// that holds this class.
        /// </summary>
        private static string CurrentPath()
        {
            Assembly assembly = Assembly.GetCallingAssembly();
            FileInfo fileInfo = new FileInfo(assembly.Location);
            return fileInfo.DirectoryName;
        }
    }
}
