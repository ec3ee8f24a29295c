/*
 * Re-runs the analysis of every experiment in a finished scan job's result folder with a chosen
 * assay and writes the new results back. DoReanalyze checks that the job ID stays inside the
 * results root and reads the job's XML. For each experiment it puts the selected assay into the
 * job's own parameter store, and a ReAnalysisData reloads the stored well images. RecalcResult
 * then replaces the result. Progress goes up to 90 across the experiments and reaches 100 once the
 * job XML is saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CYVELIA.AR.Remote.Base;
using CYVELIA.SVReader;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Imager;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes.Scan;
using CYVELIA.SVReader.Utils;

namespace CYVELIA.AR.Remote.Server
{
    class ExperimentReAnalyzer
    {
        private readonly SystemConfig _systemConfig;

        public ExperimentReAnalyzer(SystemConfig systemConfig)
        {
            _systemConfig = systemConfig;
        }

        /// <summary>
        /// Cancellation is checked before any file access and before each experiment. A cancel
        /// partway through keeps the experiments already saved, and the job XML is not rewritten.
        /// </summary>
        public void DoReanalyze(string scanJobId, string assayName, CancellationToken ct, Action<string, int> onProgressCb)
        {
            if (ct.IsCancellationRequested)
                ct.ThrowIfCancellationRequested();
            // A null or empty ID resolves to the results root itself, which lacks the trailing
            // separator that IsWithinFolder requires, so it is rejected just like an ID that
            // climbs out with "..".
            if (!IsWithinFolder(_systemConfig.ResultsDestPath, Path.Combine(_systemConfig.ResultsDestPath ?? "", scanJobId ?? "")))
                throw new Exception("Selected Scanjob not available");
            // dataLayer1 reads assays from the system-wide folders, while dataLayer works on the
            // parameter copy stored with this scan job.
            var dataLayer1 = new DataLayer2(_systemConfig.ExperimentPath, _systemConfig.RackPath,
                _systemConfig.PlateHolderPath, _systemConfig.ScanJobPath, _systemConfig.TeachInPath, _systemConfig.ResultsDestPath);

            var dataLayer = new DataLayer2(Path.Combine(_systemConfig.ResultsDestPath, scanJobId, "Parameters"), _systemConfig.ResultsDestPath);

            var scanJoBResultFolder = Path.Combine(dataLayer.ResultsDestPath, scanJobId);
            if (!Directory.Exists(scanJoBResultFolder))
            {
                throw new Exception("Selected Scanjob not available");
            }
            
            var xmlFile = Path.Combine(scanJoBResultFolder, scanJobId + ".xml");
            var scanJobResult = new SVScanJobResult("", "", default(DateTime));
            scanJobResult.ReadHeaderFromXML(xmlFile);
            scanJobResult.ReadExperimentsFromXML(xmlFile);

            var expResults = scanJobResult.ExperimentResults.ToArray();
            var numSteps = expResults.Length;
            var curStep = 0;

            BackupScanjob.Backup(scanJobResult.ScanJobID);


            foreach (var expResult in expResults)
            {
                if (ct.IsCancellationRequested)
                    ct.ThrowIfCancellationRequested();
                // The cast throws for an entry of another type. Null entries are skipped but still
                // advance curStep.
                var r = (SVExperimentResult)expResult;
                curStep++;
                // Integer share of the first 90 points. With 3 experiments the reports are 30, 60
                // and 90. The loop never runs when numSteps is 0, so this never divides by zero.
                var percentagePerStep = curStep*90/numSteps;
                if (r != null)
                {
                    var result = r;
                    dataLayer.AssayDelete(result.ExperimentName);
                    var assay = dataLayer1.AssayGet(assayName);
                    dataLayer.AssayCopyToDatalayer(assay);

                    // result and r are the same object, so renaming here makes ReAnalysisData load
                    // the newly selected assay instead of the one the job was scanned with.
                    result.ExperimentName = assayName;
                    var analysisData = new ReAnalysisData(dataLayer1, scanJobResult, r, _systemConfig.ResultsDestPath);
                    try
                    {
                        // After this call result refers to a new object, which is swapped into the
                        // job and saved. r still holds the old one.
                        RecalcResult(ref result, analysisData);

                        scanJobResult.ExchangeResult(result);
                        analysisData.Experiment.SaveResults(result);
                    }
                    finally
                    {
                        // Runs even when analysis throws, so images and the experiment are
                        // released before the exception leaves.
                        analysisData.DeInit();
                    }
                    if (onProgressCb != null)
                        onProgressCb(r.ExperimentID, percentagePerStep);
                }
            }
            var scanJobFolder = Path.Combine(_systemConfig.ResultsDestPath, scanJobResult.ScanJobID);
            var resultFile = Path.Combine(scanJobFolder, scanJobResult.ScanJobID + ".xml");
            scanJobResult.SaveToXmlFile(resultFile);
            if (onProgressCb != null)
                onProgressCb("", 100);

        }

        /// <summary>
        /// One separator is appended to the normalised base so that a sibling such as "Results2"
        /// does not match "Results". The comparison ignores case. Example: "C:\Results\..\Other"
        /// resolves to "C:\Other", which does not start with "C:\Results\", so the result is false.
        /// </summary>
        private static bool IsWithinFolder(string baseFolder, string path)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Takes the resolution from the first well of the old result, so that result needs at
        /// least one entry. New entries are matched to source images by index: entry i gets image
        /// i's file name, also under the "Original" key, and Dictionary.Add throws if that key
        /// already exists.
        /// </summary>
        private void RecalcResult(ref SVExperimentResult result, ReAnalysisData analysisData)
        {

            var res = result[0].SystemImageResolutionPixPerMm;
            result = analysisData.Experiment.ReAnalyzeAll(analysisData.SrcImages, res, analysisData.AssayConfig);
            for (var i = 0; i < result.Count(); i++) // overwrite field StoredImageFileName form loaded experiment result
            {
                result[i].StoredImageFileName = Path.GetFileName(analysisData.StoredImageFileNames[i]);
                result[i].StoredImageFileNames.Add(eImageType.Original.ToString(),
                    new Dictionary<string, string> { { "Image_1", Path.GetFileName(analysisData.StoredImageFileNames[i]) } });
            }
        }

        internal class ReAnalysisData
        {
            public SVExperiment2 Experiment { get; private set; }
            public List<ImagePlus> SrcImages { get; private set; }
            public SVExperimentConfig AssayConfig { get; private set; }
            public List<string> StoredImageFileNames { get; private set; }

            public ReAnalysisData(DataLayer2 dataLayer, SVScanJobResult scanJobResult, SVExperimentResult expResult, string destPath)
            {
                Experiment = new SVExperiment2();
                var srcJobFolder = Path.Combine(destPath, scanJobResult.ScanJobID);
                var assay = dataLayer.AssayGet(expResult.ExperimentName);
                // The imager's error callback rethrows, so imager errors reach the caller as
                // exceptions.
                IImagerParams imagerParams = new FromFileImagerParams("");
                IImager imager = new FromFileImager(imagerParams, OnImagerError);
                Experiment.Init(assay.GetExperimentConfig(), assay.Name, expResult.ExperimentID, scanJobResult.ScanJobID, srcJobFolder, imager);
                AssayConfig = dataLayer.AssayGet(expResult.ExperimentName).GetExperimentConfig();

                SrcImages = new List<ImagePlus>();
                StoredImageFileNames = new List<string>();
                // Every well needs its stored image in the job folder, and one missing file aborts
                // construction.
                for (int i = 0; i < expResult.Count(); i++)
                {
                    var fileName = Path.Combine(srcJobFolder, expResult[i].StoredImageFileName);
                    if(!File.Exists(fileName))
                        throw new Exception("No image for selected well available");
                    StoredImageFileNames.Add(expResult[i].StoredImageFileName);
                    var img = CSVImageFactory.Create();
                    img.Create(fileName);

                    // 8-bit images are converted to 16-bit and the 8-bit original is disposed
                    // right away. Other depths are kept as loaded.
                    if (img.GetImageHeader().NofBitsPerChannel == 8)
                    {
                        var grey16 = CYVELIA.SVReader.ImagingProxy.SVConversion.Grey8To16(img);
                        SrcImages.Add(new ImagePlus(grey16, expResult[i].ImageResolutionPixPerMm, fileName));
                        img.Dispose();
                    }
                    else
                        SrcImages.Add(new ImagePlus(img, expResult[i].ImageResolutionPixPerMm, fileName));
                }
            }

            private void OnImagerError(Exception ex)
            {
                throw ex;
            }

            public void DeInit()
            {
                if (Experiment != null)
                    Experiment.DeInit();
                if (SrcImages != null)
                    foreach (var srcImage in SrcImages)
                        srcImage.Dispose();
            }
        }

    }
}
