using System;
using System.Collections.Generic;
using System.Linq;
using SVLogger = CYVELIA.Lib.Logging.SVLogger;
using System.ComponentModel.Composition;
using System.IO;
using CYVELIA.ArrayReaderImaging;
using CYVELIA.SVReader;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.Imaging;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Modes.Scan;
using CYVELIA.SVReader.RackClasses;
using SelviRel.Imager;

#region JobEx

namespace CYVELIA.SVReader.Modes.Scan
{
    public class SVScanJob2 : IScanJob
    {
        #region Inner Types

        // The eStatus enum is used to indicate the status of the scan job it self
        private enum eStatus
        {
            UNINITIALIZED = 0,
            READY,
            EXPERIMENT_RUN
        }

        private class ScanJobParams
        {
            private readonly string _id;
            private readonly RackScanArea _scanArea;
            private readonly string _experiment;

            public ScanJobParams(string id, RackScanArea scanArea, string experiment)
            {
                _id = id;
                _scanArea = scanArea;
                _experiment = experiment;
            }

            public String Id
            {
                get { return _id; }
            }

            public RackScanArea ScanArea
            {
                get { return _scanArea; }
            }

            public string Experiment
            {
                get { return _experiment; }
            }
        }

        #endregion

        #region Private Members

        private DataLayer2 _dataLayer;
        private bool _disposed;

        // Set to true to stop the scanning and experiment processing prematurely
        private volatile bool _stopScanning;

        // Set to true to prevent any actions resulting from Experiment.OnFinished event
        private volatile bool _isAborted;

        // Is set by CreatePendingExperiment(...) and reset when the pending experiment is
        // started by StartPendingExperiment()
        private SVExperiment2 _pendingExperiment;

        // Is added to when a pending experiment is started via StartPendingExperiment(...)
        // and removed from when a running experiment has finished via RemoveFinishedExperiment(...)
        private List<SVExperiment2> _runningExperiments;

        // defined in the Init method
        private string _jobId;
        private string _destFolder;

        private int _curScanAreaIdx;

        // Increased each time an experiment is completely processed independent of any error
        // or success
        private int _nofProcessedExperiments;

        // Is increased each time a pending experiment is started via StartPendingExperiment()
        // and is passed to the experiment when it is started
        private int _experimentCounter;

        // The rack containing all the scan areas
        private Rack _plate;

        private List<ScanJobParams> _scanJobParams;

        private SVScanJobResult _result;

        // The current status of the scan job
        private eStatus _curStatus;

        public event ScanJobAbortedHandler OnScanJobAborted;

        /// <summary>
        /// Event fired when the scan process has progressed in total.
        /// The progress is passed in percent.
        /// </summary>
        public event ScanJobProgress OnScanJobProgress;
        public event ScanJobIntermediateResultHandler OnScanJobIntermediateResult;
        public event ScanJobErrorHandler OnScanJobError;

        /// <summary>
        /// Event fired when the scan process has finished all experiments.
        /// </summary>
        public event ScanJobFinishedHandler OnScanJobFinished;

        #endregion

        #region Constructors / Destructors

        public SVScanJob2()
        {
            // Make it aware that the scan process hasn't been inited
            _curScanAreaIdx = -1;
            _plate = null;

            _nofProcessedExperiments = 0;
            _runningExperiments = null;
            _pendingExperiment = null;
        }

        ~SVScanJob2()
        {
            DeInit();
            Dispose(false);
        }

        #endregion

        #region Methods

        #region IDisposable implementation

        public void Dispose()
        {
            // Dispose of the managed and unmanaged resources.
            Dispose(true);

            // Tell the GC that the Finalize process no longer needs to be run for
            // this object.
            GC.SuppressFinalize(this);
        }

        // Actual disposal method that does the work.
        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;
        }
        #endregion

        #endregion

        #region Properties

        public String DestFolder
        {
            get
            {
                return _destFolder;
            }
        }

        /// <summary>The rack of the initialized job.</summary>
        public string RackName
        {
            get { return _plate.Name; }
        }

        /// <summary>The plate holder of the job's rack.</summary>
        public string PlateHolderName
        {
            get { return _plate.PlateHolderName; }
        }

        /// <summary>The assays the job's areas use, each once.</summary>
        public IEnumerable<string> Assays
        {
            get { return _scanJobParams.Select(p => p.Experiment).Distinct(); }
        }

        #endregion
        
        #region ExperimentEx Functions

        public void Init(DataLayer2 datalayer, string jobId, string scanJobName, string destFolder)
        {
            var scanJob = datalayer.ScanJobConfigGet(name: scanJobName);
            // This overload always uses the first plate-holder mount listed in the configuration.
            this.Init(datalayer, jobId, scanJob.RackName, scanJob.ScanPositionList, scanJob.PlateHolderMountList[0], scanJob.Experiments, destFolder);
        }

        public void Init(DataLayer2 datalayer, string jobId, string scanJobName, string[] scanPositions, int plateHolderMountId, string destFolder)
        {
            var scanJob = datalayer.ScanJobConfigGet(name: scanJobName);
            if (scanPositions == null)
            {
                scanPositions = scanJob.ScanPositionList;
            }
            else if (scanPositions.Length > 0)
            {
                // The marker "<from file>" is checked only in the first entry. When present, the
                // whole list is replaced by the positions stored in the scan job configuration.
                if (string.Compare(scanPositions[0], "<from file>") == 0)
                {
                    if (scanJob.ScanPositions == null)
                    {
                        throw new Exception("No scan positions defined in the scan job xml file");
                    }
                    else
                    {
                        scanPositions = scanJob.ScanPositionList;
                    }
                }
            }
            this.Init(datalayer, jobId, scanJob.RackName, scanPositions, plateHolderMountId, scanJob.Experiments, destFolder);
        }


        /// <summary>
        /// Inits the scan job with the given experiments and scan regions. This function needs to
        /// be executed before calling Start().
        /// </summary>
        /// 
        /// <param name="datalayer">Data layer providing the assays and racks.</param>
        /// <param name="jobId">Identifier of the scan job.</param>
        /// <param name="rack">Name of the rack containing the scan areas.</param>
        /// 
        /// <param name="scanPositions">An array of scan positions/regions. The scan positions are
        /// given as &lt;plate_type&gt;_&lt;position&gt; e.g. "SBS96_A01". Please note that the scan areas
        /// are acquired in the given order.</param>
        /// 
        /// <param name="plateHolderMountId">Describes the mount of the plate.</param>
        /// <param name="experiments">Mapping of well identifiers to assay names.</param>
        /// <param name="destFolder">Folder receiving the results; it is created and emptied.</param>
        public void Init(DataLayer2 datalayer, string jobId, string rack, string[] scanPositions, int plateHolderMountId, Dictionary<string, string> experiments, string destFolder)
        {
            SVLogger.Info(string.Format("SVScanJob2 Init: jobId={0}, rack={1}, plateHolderMountId={2}, destFolder={3}", jobId, rack, plateHolderMountId, destFolder));

            // Any previous run is torn down before reinitializing. Running experiments from an
            // earlier Init are aborted rather than left to deliver events into the new state.
            DeInit();

            _dataLayer = datalayer;

            // Every referenced assay is validated up front. A missing assay then fails Init
            // instead of failing in the middle of a scan.
            foreach (String assay in experiments.Values)
            {
                if (!datalayer.AssayExists(assayName: assay))
                {
                    var a = datalayer.AssayGet(assay);
                    throw new Exception("referenced assay '" + assay + " (" + a.Folder + ")' could not be found.");
                }
            }

            SVLogger.Info(string.Format("SVScanJob2 Init: assay={0}", string.Join(", ", experiments.Values)));

            _curScanAreaIdx = -1;
            _nofProcessedExperiments = 0;
            _jobId = jobId;
            _destFolder = destFolder;

            _runningExperiments = new List<SVExperiment2>(1);
            _scanJobParams = new List<ScanJobParams>();

            _plate = datalayer.RackGet(name: rack, calculateCategorySubstrate: true);

            // A null position list means every area, requested with the "*" wildcard.
            if (scanPositions == null)
            {
                scanPositions = new string[] { "*" };
            }

            List<string> areaIds = new List<string>();
            foreach (var scanPossiton in scanPositions)
            {
                areaIds.AddRange(_plate.GetAreaIds(scanPossiton, plateHolderMountId));
            }

            // Positions may overlap, for example a wildcard together with an explicit well.
            // Duplicates are removed while the first-seen order is kept, so each area is scanned
            // only once and in the given order.
            areaIds = areaIds.Distinct().ToList();

            foreach (string areaId in areaIds)
            {
                var areaScanJob = _plate.GetScanArea(areaId, plateHolderMountId);


                // The assay for each area is resolved here. An area without a matching assay makes
                // Init throw before anything is scanned.
                _scanJobParams.Add(new ScanJobParams(areaScanJob.AreaId, areaScanJob, FindWellExperiment(areaScanJob.AreaId, experiments)));
            }

            // Make sure the destination folder is created and empty!
            DataLayer2.SetupEmptyDirectory(_destFolder);

            _isAborted = false;
            _curStatus = eStatus.READY;
        }

        /// <summary>
        /// Must be called before exiting the application to make sure everything
        /// is deallocated.
        /// </summary>
        public void DeInit()
        {
            // This is set first, even when the job is not initialized, so that late finish events
            // from experiments are tolerated. Init calls DeInit and clears the flag again once
            // initialization has completed.
            _isAborted = true;

            SVLogger.Info("SVScanJob2 DeInit");

            // On the first Init the running list is still null. This early return avoids
            // enumerating it.
            if (_curStatus == eStatus.UNINITIALIZED)
                return;

            // Make it aware that the scan process hasn't been inited
            _curStatus = eStatus.UNINITIALIZED;
            _plate = null;

            // Experiments are de-initialized and their handlers detached. No later event from them
            // reaches this job.
            foreach (SVExperiment2 exp in _runningExperiments)
            {
                AbortExperiment(exp);
            }

            _runningExperiments = null;
        }

        /// <summary>
        /// Starts the scan for all given and inited scan regions. This function is
        /// asynchronous and results are delivered in the events OnScanJobProgress,
        /// OnScanJobIntermediateResult and OnScanJobFinished respectivly.
        /// 
        /// Prior calling this function the given scan job must be initialized by calling
        /// the Init() function.
        /// </summary>
        public void Start()
        {
            if (_curStatus == eStatus.UNINITIALIZED)
                throw new Exception("Uninitialized");

            // The index starts at 0, while Init leaves it at -1. Start() is therefore required
            // before MoveToNextScanRegion can index the list.
            _curScanAreaIdx = 0;
            _pendingExperiment = null;
            _stopScanning = false;
            // A fresh result is created for each Start(), so results from a previous run are not
            // carried over.
            _result = new SVScanJobResult(_jobId, _plate.Name, DateTime.Now);

            _curStatus = eStatus.EXPERIMENT_RUN;
            MoveToNextScanRegion();
        }

        public void Abort()
        {
            if (_curStatus == eStatus.UNINITIALIZED)
                throw new Exception("Uninitialized");

            SVLogger.Info("Abort, Status=" + _curStatus);

            // When an experiment is pending, abort it
            if ( _pendingExperiment != null )
            {
                AbortExperiment(_pendingExperiment);
            }

            // Remove all running experiments and abort them as well
            foreach( SVExperiment2 exp in _runningExperiments)
            {
                AbortExperiment(exp);
            }

            _runningExperiments.Clear();

            // After an abort the job returns to READY and can be started again without calling
            // Init.
            _curStatus = eStatus.READY;

            SVLogger.Info("Abort, Status=" + _curStatus);

            RaiseOnScanJobAborted(_jobId);
        }

        private void AbortExperiment(SVExperiment2 exp)
        {
            exp.DeInit();
            exp.OnProgress -= new ExperimentTileScannedHandler(this.OnExperimentProgress);
            exp.OnImageAcqFinished -= new ExperimentImageAcqFinishedHandler(this.OnExperimentImageAcqFinished);
            exp.OnFinished -= new ExperimentFinishedHandler(this.OnExperimentFinished);
            exp.OnError -= new ExperimentError(this.OnExperimentError);
        }

        public void Stop()
        {
            // Only prevents new areas from being started. Experiments that are already running
            // continue and finish normally.
            _stopScanning = true;
        }

        #endregion

        #region Methods

        #region Events

        #region Event Dispatch

        private void RaiseOnScanJobAborted(string jobId)
        {
            SVLogger.Debug(string.Format("SVScanJob2, RaiseOnScanJobAborted {0}", jobId));

            if (this.OnScanJobAborted != null)
            {
                this.OnScanJobAborted( jobId );
            }
        }

        private void RaiseOnScanJobIntermediateResult(string jobId, double progress, ExperimentResult experimentResult, List<SVImageBuffer> imageBuffers)
        {
            SVLogger.Debug(string.Format("SVScanJob2, RaiseOnScanJobIntermediateResult {0}; progress: {1}", jobId, progress));

            if (this.OnScanJobIntermediateResult != null)
            {
                this.OnScanJobIntermediateResult(_jobId, progress, experimentResult, imageBuffers);
            }
        }

        private void RaiseOnScanJobError(string jobId, Exception ex)
        {
            SVLogger.Warning(string.Format("SVScanJob2, RaiseOnScanJobError {0}", jobId), ex);

            if (this.OnScanJobError != null)
            {
                this.OnScanJobError(jobId, ex);
            }
        }

        private void RaiseOnScanJobFinished(string jobId, SVScanJobResult scanJobResult)
        {
            SVLogger.Debug(string.Format("SVScanJob2, RaiseOnScanJobFinished {0}", jobId));

            if (this.OnScanJobFinished != null)
            {
                this.OnScanJobFinished(jobId, scanJobResult);
            }
        }

        #endregion

        #region Handler

        /// <summary>
        /// Called by an experiment when it has progressed. The experiment counter and the
        /// experiment's own progress are used to calculate the total scan progress in percent,
        /// which is forwarded via OnScanJobProgress.
        /// </summary>
        /// <param name="experimentCounter"></param>
        /// <param name="progress"></param>
        private void OnExperimentProgress(Int32 experimentCounter, double progress)
        {
            int count = _scanJobParams.Count;
            // Acquisition progress is scaled to at most 95 percent. The full 100 percent is
            // reported only through OnExperimentFinished. Example: with 4 areas, experiment
            // counter 2 and an experiment progress of 0.5, this gives (2 + 0.5) / 4 * 95 = 59.375.
            double progressInPercentage = (count == 0) ? 0 : (((double)experimentCounter + progress)/((double)count))*95.0;

            // Fire the event with the new progress
            if (this.OnScanJobProgress != null)
            {
                this.OnScanJobProgress(progressInPercentage);
            }
        }

        private void OnExperimentImageAcqFinished(String experimentId)
        {
            SVLogger.Debug(string.Format("SVScanJob2, OnExperimentImageAcqFinished {0}", experimentId));
            MoveToNextScanRegion();
        }

        private void OnExperimentFinished(String experimentId, ExperimentResult result, List<ImagePlus> preprocessedImages, List<SVImageBuffer> imageBuffers)
        {
            SVLogger.Info(string.Format("SVScanJob2, OnExperimentFinished {0}", experimentId));

            try
            {
                _result.ExperimentResults.Add(result);

                int count = _scanJobParams.Count;

                _nofProcessedExperiments++;
                // This counts finished experiments rather than started ones. Example: 3 of 4
                // processed gives 75 percent. The clamp below keeps the value at 100 if more
                // finish events arrive than there are areas.
                double progressInPercentage = (count == 0) ? 0 : ((double)_nofProcessedExperiments / (double)count) * 100.0;

                if (progressInPercentage > 100)
                {
                    progressInPercentage = 100;
                }

                RaiseOnScanJobIntermediateResult(_jobId, progressInPercentage, result, imageBuffers);

                // Make sure the experiment previously holding the SVScanJobEx
                // reference has finished and can be killed. Don't forget that the
                // experiment can be finished WHILE the next experiment is still running.
                RemoveFinishedExperiment(result.ExperimentID);

                // A pending experiment is started here, before Finish(). The running list is then
                // not empty while work is still queued, so the job does not signal completion too
                // early.
                if (_pendingExperiment != null)
                {
                    StartPendingExperiment();
                }
                                        
                Finish();
            }
            catch (Exception ex)
            {
                // In case the scan job has been aborted we don't mind in case an error
                // happens during any of the operations
                if (_isAborted == false)
                {
                    SVLogger.Warning("SVScanJob2, Handler_Experiment_Finished", ex);
                    throw;
                }
            }   
        }

        private void OnExperimentError(string experimentId, Exception ex)
        {
            SVLogger.Warning(string.Format("SVScanJob2, OnExperimentError {0}", experimentId), ex);
            RaiseOnScanJobError(_jobId, ex);
        }

        private void OnImagerError(Exception ex)
        {
            SVLogger.Warning("SVScanJob2, OnImagerError", ex);
            RaiseOnScanJobError(_jobId, ex);
        }

        #endregion

        #endregion

        /// <summary>
        /// Creates a pending experiment using the given scan area and assay.
        /// The experiment is kept pending until StartPendingExperiment() is called which
        /// starts it and adds it to the running experiments list.
        /// The experiment events are forwarded to the OnExperimentProgress,
        /// OnExperimentImageAcqFinished, OnExperimentFinished and OnExperimentError handlers.
        /// </summary>
        /// <param name="scanJobParams"></param>
        private void CreatePendingExperiment(ScanJobParams scanJobParams)
        {
            SVLogger.Debug("SVScanJob2, CreatePendingExperiment");

            try
            {
                // Only one experiment may wait to be started at a time. A second creation before
                // the start is treated as an error.
                if (_pendingExperiment != null)
                {
                    throw new Exception("Pending experiment already exists");
                }

                SVExperiment2 tmpExperiment = new SVExperiment2();
                // Handlers are attached before Init and Start, so no event raised by the
                // experiment is missed. Each handler is removed again on abort or removal.
                tmpExperiment.OnProgress += new ExperimentTileScannedHandler(this.OnExperimentProgress);
                tmpExperiment.OnImageAcqFinished += new ExperimentImageAcqFinishedHandler(this.OnExperimentImageAcqFinished);
                tmpExperiment.OnFinished += new ExperimentFinishedHandler(this.OnExperimentFinished);
                tmpExperiment.OnError += new ExperimentError(this.OnExperimentError);

                var assay = _dataLayer.AssayGet(scanJobParams.Experiment);

                var algoConfigAssay = assay.GetAlgoRegistrationConfig();
                var experimentCfg = assay.GetExperimentConfig();

                var imgPars = new SelviRelImagerParams(
                    experimentCfg.Channels,
                    Globals.ShadingCorrectionCoeffs,
                    Globals.RemapProperties,
                    scanJobParams.ScanArea,
                    Globals.HalArrayReader,
                    algorithmCfg: algoConfigAssay
                )
                {
                    RestoreSaturation = experimentCfg.RestoreSaturation,
                    DoFullRangeAdaption = experimentCfg.DoFullRangeAdaption,
                    DoShadingCorrection = experimentCfg.DoShadingCorrection,
                    DoRemap = experimentCfg.DoRemap
                };

                var imager = ImagerFactory.Create(
                    imagerParams: imgPars,
                    onError: OnImagerError
                );

                tmpExperiment.Init(assay.GetExperimentConfig(), assay.Name, scanJobParams.Id, _jobId, _destFolder, imager);


                _pendingExperiment = tmpExperiment;
            }
            catch (Exception ex)
            {
                SVLogger.Warning("SVScanJob2, CreatePendingExperiment", ex);
                throw;
            }
        }

        private void RemoveFinishedExperiment(string experimentId)
        {
            SVLogger.Debug(string.Format("SVScanJob2, RemoveFinishedExperiment {0}", experimentId));

            // The loop breaks after the first match, so an unknown ID leaves the list unchanged.
            for (int i = 0; i < _runningExperiments.Count; i++)
            {
                SVExperiment2 loopExperiment = _runningExperiments[i];

                if (loopExperiment.ID == experimentId)
                {
                    loopExperiment.OnProgress -= new ExperimentTileScannedHandler(this.OnExperimentProgress);
                    loopExperiment.OnImageAcqFinished -= new ExperimentImageAcqFinishedHandler(this.OnExperimentImageAcqFinished);
                    loopExperiment.OnFinished -= new ExperimentFinishedHandler(this.OnExperimentFinished);
                    loopExperiment.OnError -= new ExperimentError(this.OnExperimentError);

                    loopExperiment.DeInit();
                    _runningExperiments.RemoveAt(i);
                    break;
                }
            }

            SVLogger.Debug(string.Format("SVScanJob2, RemoveFinishedExperiment end {0}", experimentId));
        }

        private void StartPendingExperiment()
        {
            SVLogger.Debug("SVScanJob2, StartPendingExperiment");

            try
            {
                SVLogger.Debug(string.Format("experiment.ID: {0}", _pendingExperiment.ID));

                // The post-increment hands out 0, 1, 2 and so on. This counter is what
                // OnExperimentProgress receives as the number of experiments before the current
                // one.
                _pendingExperiment.Start(_experimentCounter++);

                // The experiment is added to the running list only after Start succeeds. A failing
                // start leaves it pending instead.
                _runningExperiments.Add(_pendingExperiment);
                _pendingExperiment = null;
            }
            catch (Exception ex)
            {
                SVLogger.Warning("SVScanJob2, StartPendingExperiment", ex);
                throw;
            }

            SVLogger.Debug(string.Format("SVScanJob2, StartPendingExperiment end; RunningExperiments {0}", string.Join<SVExperiment2>(",", _runningExperiments)));
        }

        /// <summary>
        /// Chains acquisitions: Start() calls this once, and each experiment's
        /// image-acquisition-finished event calls it again. The next area's imaging can therefore
        /// begin while earlier experiments are still being processed. Once the index reaches the
        /// end or Stop() is requested, no new experiment is created, and the job ends through
        /// Finish() when the running list empties.
        /// </summary>
        private void MoveToNextScanRegion()
        {
            SVLogger.Debug("SVScanJob2, MoveToNextScanRegion");

            if ((_curScanAreaIdx < _scanJobParams.Count) && (_stopScanning == false))
            {
                var scanArea = _scanJobParams[_curScanAreaIdx];

                // The index is advanced before the experiment is created. An exception in
                // CreatePendingExperiment therefore still consumes this area, and a later call
                // moves on to the next one.
                _curScanAreaIdx++;

                CreatePendingExperiment(scanArea);
                StartPendingExperiment();
            }
        }

        /// <summary>
        /// Is called by finished experiments that have been started during
        /// a running scan process. Once all running experiments are finished
        /// we signal that the scan process has been finished as well.
        /// </summary>
        private void Finish()
        {
            SVLogger.Debug(string.Format("SVScanJob2, Finish: RunningExperiments {0}", string.Join<SVExperiment2>(",", _runningExperiments)));

            // In case our experiment list is empty the scan process has finished
            // and we can signal "Done!"
            if (_runningExperiments.Count == 0)
            {
                _curStatus = eStatus.READY;

                _result.FinishTime = DateTime.Now;
                RaiseOnScanJobFinished(_jobId, _result);
            }
        }

        #endregion

        /// <summary>
        /// Find the experiment definition given by the given well identifyer and the mapping of well identifyers
        /// to experiment definitions as options. The following order is used to find the matching experiment:
        /// 1. Absolute well identifyer
        /// 2. row wildcard, e.g. *01
        /// 3. col wildcard, e.g. A*
        /// 4. wildcard, e.g. *
        /// </summary>
        /// <param name="wellId"></param>
        /// <param name="experiments"></param>
        /// <returns></returns>
        private string FindWellExperiment(string wellId, Dictionary<string, string> experiments)
        {
            string experiment = "";

            // Lookup order runs from the exact well ID, to the same column in any row ("*01"), to
            // the same row in any column ("A*"), to "*". Example: for "B03", a key "*03" is
            // preferred over "B*". This assumes a one-character row prefix.
            if (experiments.ContainsKey(wellId))
            {
                experiment = experiments[wellId];
            }
            else if (experiments.ContainsKey("*" + wellId.Substring(1)))
            {
                experiment = experiments["*" + wellId.Substring(1)];
            }
            else if (experiments.ContainsKey(wellId[0] + "*"))
            {
                experiment = experiments[wellId[0] + "*"];
            }
            else if (experiments.ContainsKey("*"))
            {
                experiment = experiments["*"];
            }

            // An empty assay name mapped to a well is treated the same as having no mapping.
            if (experiment.Length == 0)
            {
                throw new Exception("No experiment definition for well " + wellId + " found");
            }

            return experiment;
        }
    }

    #endregion
}
