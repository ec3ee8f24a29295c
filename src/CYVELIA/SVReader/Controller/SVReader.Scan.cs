using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CYVELIA.Imaging;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes.Scan;

namespace CYVELIA.SVReader.Controller
{
    /// <summary>
    /// The reader's scans: a scan job (SVScanJob2) over the data layer of the system folders. At
    /// its end the job's result folder holds the results of each experiment (images, CSV, XML as
    /// the assay asks), the job's result &lt;job&gt;.xml with ScanJob.xsl as &lt;job&gt;.xsl, the
    /// Parameters folder with the assays, rack and plate holder it used, and the workbooks of the
    /// assays whose workbook analysis is active.
    /// </summary>
    public partial class SVReader
    {
        private SVScanJob2 _scanJob;

        /// <summary>The scan job's progress in percent.</summary>
        public event ScanJobProgress OnScanProgress;

        /// <summary>An experiment (well) of the scan job is done.</summary>
        public event ScanJobIntermediateResultHandler OnScanIntermediateResult;

        /// <summary>
        /// Scans a stored scan job (ScanJobPath/&lt;scanJobName&gt;.svsjd).
        /// </summary>
        public void StartScan(string jobId, string scanJobName, string destFolder)
        {
            StartScan(jobId, (job, dataLayer) => job.Init(dataLayer, jobId, scanJobName, destFolder));
        }

        public void StartScan(string jobId, string rack, string[] positions, int mountId, Dictionary<string, string> experiments, string destFolder)
        {
            StartScan(jobId, (job, dataLayer) => job.Init(dataLayer, jobId, rack, positions, mountId, experiments, destFolder));
        }

        /// <summary>
        /// Stops the running scan job; OnScanAborted tells when it stopped.
        /// </summary>
        public void AbortScan()
        {
            SVScanJob2 job = _scanJob;
            if (job == null)
            {
                SVLogger.Info("SVReader.AbortScan: no scan running");
                return;
            }
            job.Abort();
        }

        private void StartScan(string jobId, Action<SVScanJob2, DataLayer2> init)
        {
            try
            {
                if (_scanJob != null)
                {
                    throw new Exception("A scan job is running already.");
                }
                if (Globals.HalArrayReader == null)
                {
                    throw new Exception("The reader is not initialized.");
                }
                // without calibration coefficients: no shading correction and no remap
                if (Globals.ShadingCorrectionCoeffs == null) Globals.ShadingCorrectionCoeffs = new Dictionary<string, CSVImage>();
                if (Globals.RemapProperties == null) Globals.RemapProperties = new Dictionary<string, SVRemap.Properties>();

                var dataLayer = new DataLayer2(_systemConfig.ExperimentPath, _systemConfig.RackPath, _systemConfig.PlateHolderPath,
                                               _systemConfig.ScanJobPath, _systemConfig.TeachInPath, _systemConfig.ResultsDestPath);
                var job = new SVScanJob2();
                init(job, dataLayer);
                CopyParameters(job, dataLayer);

                job.OnScanJobProgress += ScanJobProgress;
                job.OnScanJobIntermediateResult += ScanJobIntermediateResult;
                job.OnScanJobFinished += ScanJobFinished;
                job.OnScanJobAborted += ScanJobAborted;
                job.OnScanJobError += ScanJobError;
                _scanJob = job;
                SetState(CurrentDeviceState, InstrumentState.Scanning);
                job.Start();
            }
            catch (Exception ex)
            {
                SVLogger.Error("SVReader.StartScan " + jobId, ex);
                EndScan(InstrumentState.Idle);
                EventError(-1, "Scan job " + jobId + " could not be started: " + ex.Message, ex);
                ScanDoneHandlerEx handler = OnScanDoneEx;
                if (handler != null) handler(ex, "");
            }
        }

        /// <summary>
        /// The job's parameters (the assays it uses, its rack and plate holder) go with its
        /// results into &lt;job folder&gt;/Parameters, where the view and the re-analysis read them.
        /// </summary>
        private void CopyParameters(SVScanJob2 job, DataLayer2 dataLayer)
        {
            var parameters = new DataLayer2(Path.Combine(job.DestFolder, "Parameters"), _systemConfig.ResultsDestPath);
            dataLayer.CopyMethodTo(parameters, job.RackName, job.PlateHolderName, job.Assays);
        }

        private void ScanJobProgress(double progress)
        {
            ScanJobProgress handler = OnScanProgress;
            if (handler != null) handler(progress);
        }

        /// <summary>
        /// The experiment's images are freed once the listeners have seen them.
        /// </summary>
        private void ScanJobIntermediateResult(string jobId, double progress, ExperimentResult result, List<SVImageBuffer> imageBuffers)
        {
            try
            {
                ScanJobIntermediateResultHandler handler = OnScanIntermediateResult;
                if (handler != null) handler(jobId, progress, result, imageBuffers);
                ExperimentDoneHandler done = OnExperimentDone;
                if (done != null) done(result.ExperimentID, result.Succeeded(), result.ToXml(), progress);
            }
            finally
            {
                if (imageBuffers != null) Experiment.SVExperiment2.DisposeImages(imageBuffers);
            }
        }

        private void ScanJobFinished(string jobId, SVScanJobResult result)
        {
            SVScanJob2 job = _scanJob;
            string xml = "";
            try
            {
                result.SaveToXmlFile(Path.Combine(job.DestFolder, jobId + ".xml"));
                string xsl = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScanJob.xsl");
                if (File.Exists(xsl))
                {
                    File.Copy(xsl, Path.Combine(job.DestFolder, jobId + ".xsl"), true);
                }
                xml = result.ToXml();
                ScanJobWorkbookContext.CreateWorkbooks(jobId, job.DestFolder, result.ExperimentResults,
                    new DataLayer2(Path.Combine(job.DestFolder, "Parameters"), _systemConfig.ResultsDestPath));
            }
            catch (Exception ex)
            {
                SVLogger.Error("SVReader: scan job " + jobId + " results", ex);
            }
            EndScan(InstrumentState.Idle);
            ScanDoneResultHandler handler = OnScanDoneResult;
            if (handler != null) handler(result);
            ScanDoneHandlerEx handlerEx = OnScanDoneEx;
            if (handlerEx != null) handlerEx(null, xml);
        }

        private void ScanJobAborted(string jobId)
        {
            EndScan(InstrumentState.Idle);
            ScanAbortedHandler handler = OnScanAborted;
            if (handler != null) handler();
        }

        /// <summary>
        /// An error ends the job: it is stopped and the error reported.
        /// </summary>
        private void ScanJobError(string jobId, Exception ex)
        {
            SVScanJob2 job = _scanJob;
            if (job == null)
            {
                return;
            }
            EndScan(InstrumentState.Idle);
            try
            {
                job.DeInit();
            }
            catch (Exception deInitError)
            {
                SVLogger.Warn("SVReader: scan job " + jobId + " DeInit", deInitError);
            }
            EventError(-1, "Scan job " + jobId + " failed: " + ex.Message, ex);
            ScanDoneHandlerEx handler = OnScanDoneEx;
            if (handler != null) handler(ex, "");
        }

        private void EndScan(InstrumentState state)
        {
            SVScanJob2 job = _scanJob;
            _scanJob = null;
            if (job != null)
            {
                job.OnScanJobProgress -= ScanJobProgress;
                job.OnScanJobIntermediateResult -= ScanJobIntermediateResult;
                job.OnScanJobFinished -= ScanJobFinished;
                job.OnScanJobAborted -= ScanJobAborted;
                job.OnScanJobError -= ScanJobError;
            }
            if (_instrumentState == InstrumentState.Scanning)
            {
                SetState(CurrentDeviceState, state);
            }
        }
    }
}
