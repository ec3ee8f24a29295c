/*
 * Exposes a reader instrument (IReader) through the remote scan interface, so clients can start
 * and abort scans, query whether one is running, and then pull results and image data for the
 * current job. Each start validates its input, disposes the previous RemoteScanJob, creates and
 * cleans up a new one, and hands identifiers and the job's destination folder to the reader.
 * Reader events subscribed in the constructor are turned into ScanPositionFinished and
 * ScanFinished events, and Dispose removes those subscriptions. Failures inside the try blocks are
 * rethrown as ServerSideException carrying the original message and stack trace. Result and image
 * calls work on the job created by the most recent start.
 */
using System;
using System.Linq;
using CYVELIA.AR.Remote.Base;
using CYVELIA.AR.Remote.Base.Interfaces;
using CYVELIA.SVReader;
using CYVELIA.SVReader.Controller;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Modes.Scan;
using CYVELIA.SVReader.Utils;

namespace CYVELIA.AR.Remote.Server
{
    class ScanMode : IScanModeRemote
    {
        private bool _disposed;
        private readonly IReader _arrayReader;
        private readonly SystemConfig _systemConfig;
        /// <summary>
        /// Null until the first StartScan. It is replaced on every start and shared by the result
        /// and image methods and by OnExperimentDone.
        /// </summary>
        private RemoteScanJob _remoteJob;

        public event Action<ScanPositionResult> ScanPositionFinished;
        public event Action<ScanFinishedResult> ScanFinished;

        public ScanMode(IReader arrayReader, SystemConfig systemConfig)
        {
            _arrayReader = arrayReader;
            _systemConfig = systemConfig;
            // These handler delegates keep a reference to this instance from the reader until
            // Dispose unsubscribes them, so Dispose must be called to stop receiving reader
            // events.
            _arrayReader.OnError += OnError;
            _arrayReader.OnScanAborted += OnScanAborted;
            _arrayReader.OnScanDoneResult += OnScanDoneResult;
            _arrayReader.OnExperimentDone += OnExperimentDone;
        }

        ~ScanMode()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }

        // Implement IDisposable.
        public void Dispose()
        {
            Dispose(true);

            // Take yourself off of the finalization queue 
            // to prevent finalization code for this object from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the 
        // runtime from inside the finalizer and you should not reference 
        // other objects. Only unmanaged resources can be disposed.
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this._disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing)
                {
                    _arrayReader.OnError -= OnError;
                    _arrayReader.OnScanAborted -= OnScanAborted;
                    _arrayReader.OnScanDoneResult -= OnScanDoneResult;
                    _arrayReader.OnExperimentDone -= OnExperimentDone;

                    // Only the disposing path releases the job; when no scan was ever started the
                    // field is still null here.
                    _remoteJob.DisposeIfNotNull();
                }

                // Note disposing has been done.
                _disposed = true;
            }
        }
        
        public void StartScan(string jobId, byte[] methodAsZip)
        {
            try
            {
                // IsScanRunning asks the reader for its current state, so a second start is
                // refused only while the instrument reports Scanning. A ServerSideException from
                // that check is caught below and wrapped again.
                if (IsScanRunning)
                    throw new Exception("Scan already started.");
                if (FilePathValidator.ContainsInvalidChars(jobId))
                    throw new Exception("JobId is empty or contains invalid characters");
                // Any() rejects an empty array as well as a null one.
                if (methodAsZip == null || !methodAsZip.Any())
                    throw new Exception("Invalid method");

                _remoteJob.DisposeIfNotNull();

                var dataLayer = new DataLayer2(_systemConfig.ExperimentPath, _systemConfig.RackPath,
                    _systemConfig.PlateHolderPath, _systemConfig.ScanJobPath, _systemConfig.TeachInPath,
                    _systemConfig.ResultsDestPath);

                // The zipped method is imported into the rack and experiment paths before the job
                // is created, so the reader can find it when the scan starts.
                dataLayer.ImportRemoteMethod(_systemConfig.RackPath, _systemConfig.ExperimentPath, methodAsZip);

                _remoteJob = new RemoteScanJob(jobId, _systemConfig);
                // Cleanup runs before the reader is started, ahead of any output written to the
                // job's destination folder.
                _remoteJob.Cleanup();

                // The reader gets the job's own id, name and folder rather than the raw jobId
                // passed in.
                _arrayReader.StartScan(_remoteJob.ScanJobId, _remoteJob.ScanJobName, _remoteJob.DestFolder);
            }
            catch (Exception exc)
            {
                throw new ServerSideException(exc.Message, exc.StackTrace);
            }
        }

        public void StartScan(string jobId, string microPlate, int mountId, System.Collections.Generic.Dictionary<string, string> scanPositions)
        {
            try
            {
                if (IsScanRunning)
                    throw new Exception("Scan already started.");
                if (FilePathValidator.ContainsInvalidChars(jobId))
                    throw new Exception("JobId is empty or contains invalid characters");

                _remoteJob.DisposeIfNotNull();

                // Validation above ran on the original id; the mount suffix is added afterwards,
                // e.g. jobId "plate1" with mountId 3 becomes "plate1_3". That composed id names
                // the job and is also passed to the reader as the scan id.
                jobId = jobId + "_" + mountId;
                _remoteJob = new RemoteScanJob(jobId, _systemConfig);
                _remoteJob.Cleanup();

                // The dictionary keys become the array of position names, and the full dictionary
                // is passed as well. A null dictionary throws here and is wrapped like any other
                // failure.
                _arrayReader.StartScan(jobId, microPlate, scanPositions.Keys.ToArray(), mountId, scanPositions, _remoteJob.DestFolder);
            }
            catch (Exception exc)
            {
                throw new ServerSideException(exc.Message, exc.StackTrace);
            }
        }

        public void AbortScan()
        {
            try
            {
                _arrayReader.AbortScan();
            }
            catch (Exception exc)
            {
                throw new ServerSideException(exc.Message, exc.StackTrace);
            }
        }

        public bool IsScanRunning
        {
            get
            {
                try
                {
                    // Only the Scanning state counts as running; any other state lets a new scan
                    // start.
                    return _arrayReader.GetInstrumentState() == SVReader.Controller.SVReader.InstrumentState.Scanning;
                }
                catch (Exception exc)
                {
                    throw new ServerSideException(exc.Message, exc.StackTrace);
                }
            }
        }

        public ScanResult GetScanResult(string resultId)
        {
            // This check sits outside the try, so this exception is thrown as is rather than
            // wrapped.
            if (_remoteJob == null)
                throw new ServerSideException("No remote job");

            try
            {
                return _remoteJob.GetResult(resultId);
            }
            catch (Exception exc)
            {
                throw new ServerSideException(exc.Message, exc.StackTrace);
            }
        }

        public ImageInfo OpenImage(string imageId)
        {
            if (_remoteJob == null)
                throw new ServerSideException("No remote job");

            try
            {
                return _remoteJob.OpenImage(imageId);
            }
            catch (Exception exc)
            {
                throw new ServerSideException(exc.Message, exc.StackTrace);
            }
        }

        public void CloseImage()
        {
            if (_remoteJob == null)
                throw new ServerSideException("No remote job");

            try
            {
                _remoteJob.CloseImage();
            }
            catch (Exception exc)
            {
                throw new ServerSideException(exc.Message, exc.StackTrace);
            }
        }

        public byte[] GetImageData()
        {
            if (_remoteJob == null)
                throw new ServerSideException("No remote job");

            try
            {
                return _remoteJob.GetImageData();
            }
            catch (Exception exc)
            {
                throw new ServerSideException(exc.Message, exc.StackTrace);
            }
        }

        public byte[] GetImageData(int x, int y, int width, int height)
        {
            if (_remoteJob == null)
                throw new ServerSideException("No remote job");

            try
            {
                // The casts to uint run in the default unchecked context, so a negative argument
                // wraps around, e.g. -1 becomes 4294967295, instead of failing here.
                return _remoteJob.GetImageData((uint)x, (uint)y, (uint)width, (uint)height);
            }
            catch (Exception exc)
            {
                throw new ServerSideException(exc.Message, exc.StackTrace);
            }
        }

        /// <summary>
        /// A completed scan reports success with a default AsyncStatus and takes its ResultId from
        /// the reader's scan job id.
        /// </summary>
        private void OnScanDoneResult(SVScanJobResult scanResult)
        {
            if (ScanFinished != null)
                ScanFinished(new ScanFinishedResult()
                    {
                        Status = new AsyncStatus(),
                        WasAborted = false,
                        ResultId = scanResult.ScanJobID,
                    });
        }

        /// <summary>
        /// An abort reports no ResultId, only the WasAborted flag.
        /// </summary>
        private void OnScanAborted()
        {
            if (ScanFinished != null)
                ScanFinished(new ScanFinishedResult()
                {
                    Status = new AsyncStatus(),
                    WasAborted = true
                });
        }

        /// <summary>
        /// Builds the per-position ResultId from the current job, e.g. job id "J" and experiment
        /// "E1" give "J_E1". This reads _remoteJob, so it relies on a start having created a job
        /// first. The double progress is truncated, so 42.9 becomes 42.
        /// </summary>
        private void OnExperimentDone(string experimentID, bool succeeded, string experimentResultXML, double progress)
        {
            if (ScanPositionFinished != null)
            {
                var scanPositionResult = new ScanPositionResult()
                    {
                        ScanPosId = experimentID,
                        Status = new AsyncStatus(),
                        ResultId = _remoteJob.ScanJobId + "_" + experimentID,
                        Progress = (int)progress,
                    };

                ScanPositionFinished(scanPositionResult);
            }
        }

        /// <summary>
        /// Reader errors end the scan from the client's view: the result is marked aborted and
        /// carries a faulted status. The exception's message is used when one is given, otherwise
        /// errorText.
        /// </summary>
        private void OnError(int errorID, string errorText, Exception exc = null, string title = null)
        {
            if (ScanFinished != null)
            {
                var exception = exc != null ? new ServerSideException(exc.Message) : new ServerSideException(errorText);
                ScanFinished(new ScanFinishedResult
                    {
                        Status = new AsyncStatus(exception),
                        WasAborted = true
                    });
            }
        }

        /// <summary>
        /// No setup is needed on start, because the constructor has already subscribed to the
        /// reader.
        /// </summary>
        public void Start()
        {
        }

        /// <summary>
        /// Stopping aborts through AbortScan, so a failure there reaches the caller as a
        /// ServerSideException.
        /// </summary>
        public void Stop()
        {
            AbortScan();
        }
    }
}
