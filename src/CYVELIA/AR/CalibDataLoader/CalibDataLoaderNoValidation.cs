/*
 * Does the same as CalibDataLoader.Load but skips the content check: once the validator locates an
 * archive among the directory's files, the archive is unpacked straight away.
 */
using CYVELIA.Lib.SevenZipSharp;
using CYVELIA.SVReader.CalibDataHandling.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace CYVELIA.AR.CalibDataLoader
{
    public class CalibDataLoaderNoValidation : ICalibDataLoader
    {
        /// <summary>
        /// Used only to pick the archive entry; IsValid is never called in this loader.
        /// </summary>
        private readonly ICalibDataValidator<IEnumerable<string>> m_dataValidator;

        public CalibDataLoaderNoValidation(ICalibDataValidator<IEnumerable<string>> validator)
        {
            m_dataValidator = validator;
        }

        public ICalibDataResult Load(string calibDataPath)
        {
            CalibDataLoadResult loadResult = null;
            try
            {
                if (m_dataValidator == null)
                {
                    throw new Exception("Validator not initialized.");
                }

                var calibDataFiles = System.IO.Directory.GetFiles(calibDataPath);
                var validationResult = m_dataValidator.GetCalibDataEntry(calibDataFiles);

                if (validationResult is ValidationResultSuccess)
                {
                    string zipFile = (validationResult as ValidationResultSuccess).Resource.LocalPath;

                    if (File.Exists(zipFile))
                    {
                        var extractedDir = Path.Combine(calibDataPath, "Extracted");
                        var dataDir = System.IO.Path.Combine(extractedDir, System.IO.Path.GetFileNameWithoutExtension(zipFile));

                        if (Directory.Exists(dataDir))
                        {
                            Directory.Delete(dataDir, true); //очищаем папку, оставшуюся ..
                        }
                        // The password comes from CalibDataLoader, so both loaders open the same
                        // archives.
                        SVZipFile.ExtractFile(zipFile, dataDir, CalibDataLoader.ArchivePassword, null);

                        // The result carries the entry-lookup result, because no stream validation
                        // is run.
                        loadResult = new CalibDataLoadResult(dataDir, validationResult);
                    }
                }
                else
                {
                    loadResult = new CalibDataLoadResult("", validationResult);
                }
            }
            catch (Exception ex)
            {
                // As in CalibDataLoader, any exception, including a failed extraction, becomes a
                // not-found result.
                loadResult = new CalibDataLoadResult("", new ValidationResultDataNotFound("", ex));
            }
            return loadResult;
        }
    }
}
