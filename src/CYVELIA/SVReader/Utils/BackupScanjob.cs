/*
 * Packs a scan job's result files into one timestamped zip inside the job's .BACKUP folder. Backup
 * calls Compress per file pattern and then for the Parameters subfolder, passing a success flag
 * along so the first successful call creates the archive and later calls append.
 */
using System;
using System.IO;
using CYVELIA.Lib.SevenZipSharp;

namespace CYVELIA.SVReader.Utils
{
    public static class BackupScanjob
    {
        public static void Backup(string scanJobId)
        {
            string sourcePath = Path.Combine(Globals.SysConfig.ResultsDestPath, scanJobId);

            string backupResultPath = Path.Combine(sourcePath, ".BACKUP");
            if (!Directory.Exists(backupResultPath))
            {
                Directory.CreateDirectory(backupResultPath);
            }
            // The name uses local time to the second, so it is unique only across backups started
            // in different seconds.
            backupResultPath = Path.Combine(backupResultPath, string.Format("{0}.#{1:yyyyMMddHHmmss}#.zip", scanJobId, DateTime.Now));

            // Passing false makes the csv call create the archive; if it returns false, the xml
            // call creates it instead.
            bool collectFileStatus = Compress(false, sourcePath, backupResultPath, "*.csv");
            collectFileStatus = Compress(collectFileStatus, sourcePath, backupResultPath, "*.xml");
            collectFileStatus = Compress(collectFileStatus, sourcePath, backupResultPath, "*.xsl");
            collectFileStatus = Compress(collectFileStatus, sourcePath, backupResultPath, "*.xls");
            Compress(collectFileStatus, Path.Combine(sourcePath, "Parameters"), backupResultPath, "*", true, true);
        }

        private static bool Compress(bool lastResult, string source, string dest, string searchpattern, bool recursive = false, bool preserveDirectoryRoot = false)
        {
            var compressionMode = lastResult ? SevenZip.CompressionMode.Append : SevenZip.CompressionMode.Create;
            // Because results are OR-ed, once any call succeeds every later call appends.
            return lastResult = lastResult | SVZipFile.CompressFile(source, dest,
                                        SVZipFile.EArchiveFormat.Zip, "", searchpattern, recursive,
                                        compressionMode, preserveDirectoryRoot, null);
        }

    }
}
