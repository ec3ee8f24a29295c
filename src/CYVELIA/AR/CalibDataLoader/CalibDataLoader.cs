/*
 * Loads calibration data from a directory: the injected validator picks the archive among the
 * directory's files and checks its contents through a read-only stream. On success the archive is
 * unpacked with the shared password into an "Extracted" subfolder named after the archive. Each
 * outcome is wrapped in a CalibDataLoadResult that pairs the extracted path, empty on failure,
 * with the validation result. Any exception, including a missing validator or directory, becomes a
 * ValidationResultDataNotFound result instead of propagating.
 */
using CYVELIA.Lib.SevenZipSharp;
using CYVELIA.SVReader.CalibDataHandling.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace CYVELIA.AR.CalibDataLoader
{
    public class CalibDataLoader : ICalibDataLoader
    {
        /// <summary>
        /// The password of calibration archives, shared by DataContainerCreator (which packs them)
        /// and both loaders (which unpack them).
        /// </summary>
        public const string ArchivePassword = "<ARCHIVE_PASSWORD>";

        /// <summary>
        /// Null is checked on each Load call rather than in the constructor, so a missing validator
        /// yields a failure result instead of an exception.
        /// </summary>
        private readonly ICalibDataValidator<IEnumerable<string>> m_dataValidator;

        public CalibDataLoader(ICalibDataValidator<IEnumerable<string>> validator)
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

                // GetFiles lists only top-level files, so folders left under Extracted by earlier
                // loads are never offered to the validator.
                var calibDataFiles = System.IO.Directory.GetFiles(calibDataPath);
                var validationResult = m_dataValidator.GetCalibDataEntry(calibDataFiles);

                if (validationResult is ValidationResultSuccess)
                {
                    string zipFile = (validationResult as ValidationResultSuccess).Resource.LocalPath;

                    if (File.Exists(zipFile))
                    {
                        // The using block closes the stream before extraction starts, so the
                        // archive is not held open while it is unpacked.
                        using (var fs = new FileStream(zipFile, FileMode.Open, FileAccess.Read))
                        {
                            validationResult = m_dataValidator.IsValid(fs);
                        }

                        if (validationResult is ValidationResultSuccess)
                        {
                            var extractedDir = Path.Combine(calibDataPath, "Extracted");
                            // For example, with calibDataPath C:\calib and archive
                            // C:\calib\set1.7z, data lands in C:\calib\Extracted\set1.
                            var dataDir = System.IO.Path.Combine(extractedDir, System.IO.Path.GetFileNameWithoutExtension(zipFile));

                            if (Directory.Exists(dataDir))
                            {
                                Directory.Delete(dataDir, true); //очищаем папку, оставшуюся ..
                            }
                            SVZipFile.ExtractFile(zipFile, dataDir, ArchivePassword, null);

                            loadResult = new CalibDataLoadResult(dataDir, validationResult);
                        }
                        else
                        {
                            loadResult = new CalibDataLoadResult("", validationResult);
                        }
                    }
                }
                else
                {
                    loadResult = new CalibDataLoadResult("", validationResult);
                }
            }
            catch (Exception ex)
            {
                // Every exception, from a bad path to a failed extraction, is reported as the same
                // not-found result type with the exception passed along.
                loadResult = new CalibDataLoadResult("", new ValidationResultDataNotFound("", ex));
            }
            return loadResult;
        }
    }

    /// <summary>
    /// ResourcePath is the extracted folder on success and empty otherwise, while Validation
    /// carries the result that decided it.
    /// </summary>
    public class CalibDataLoadResult : ICalibDataResult
    {
        public string ResourcePath { get; private set; }
        public IValidationResult Validation { get; private set; }

        public CalibDataLoadResult(string resourcePath, IValidationResult validationResult)
        {
            ResourcePath = resourcePath;
            Validation = validationResult;
        }
    }
}
