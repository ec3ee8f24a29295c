/*
 * Serves stored scan results from the configured results folder to remote clients. Each subfolder
 * there counts as one result id. Result loading and deletion each build a RemoteScanJob for that
 * call alone and dispose it afterwards. Image viewing keeps a single job open between OpenImage
 * and the following GetImageData or CloseImage calls. Reanalysis runs on a background task whose
 * cancellation source sits in a field so that AbortReAnalysis can stop it; progress and failures
 * go back through the caller's callback. Failures in the synchronous calls are rewrapped as
 * ServerSideException with message and stack trace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using CYVELIA.AR.Remote.Base.Interfaces;
using CYVELIA.AR.Remote.Base;

using CYVELIA.SVReader.Utils;

namespace CYVELIA.AR.Remote.Server
{
    class LibraryMode : ILibraryModeRemote
    {
        private bool _disposed;
        private readonly SystemConfig _systemConfig;
        /// <summary>
        /// Holds the job opened by the last OpenImage; the image calls act on it, and it stays open
        /// until the next OpenImage disposes and replaces it.
        /// </summary>
        private RemoteScanJob CurrScanjob { get; set; }

        public LibraryMode(SystemConfig systemConfig)
        {
            _systemConfig = systemConfig;
        }

        ~LibraryMode()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;
        }


        public void Start()
        {
        }

        public void Stop()
        {
        }

        public IEnumerable<string> QueryScanjobResultIds
        {
            get
            {
                var resultsDir = new DirectoryInfo(_systemConfig.ResultsDestPath);
                // ToList builds the list right away, so callers get a snapshot of the subfolder
                // names at the time of the call.
                return resultsDir.GetDirectories().Select(p => p.Name).ToList();
            }
        }

        public void DeleteScanjobResult(string resultId)
        {
            try
            {
                // This job is separate from CurrScanjob and is disposed as soon as the deletion
                // finishes.
                using (var result = new RemoteScanJob(resultId, _systemConfig))
                {
                    result.Cleanup();
                    // Cleanup leaves the job folder, which would still be listed as a result.
                    CYVELIA.SVReader.DataLayer.DataLayer2.RemoveDirectoryRecursive(result.DestFolder);
                }
            }
            catch (Exception e)
            {
                throw new ServerSideException(e.Message, e.StackTrace);
            }
        }

        public ScanResult GetScanjobResult(string resultId)
        {
            try
            {
                using (var result = new RemoteScanJob(resultId, _systemConfig))
                {
                   // The job is disposed as soon as GetResult returns, before the caller uses the
                   // result.
                   return result.GetResult(resultId);
                }
            }
            catch (Exception e)
            {
                throw new ServerSideException(e.Message, e.StackTrace);
            }
        }

        public ImageInfo OpenImage(string resultId, string imageId)
        {
            try
            {
                // Only one image is open at a time, so the previous job is disposed before a new
                // one is built.
                CYVELIA.SVReader.DisposeUtils.DisposeIfNotNull(CurrScanjob);
                CurrScanjob = new RemoteScanJob(resultId, _systemConfig);

                return CurrScanjob.OpenImage(imageId);
            }
            catch (Exception e)
            {
                throw new ServerSideException(e.Message, e.StackTrace);
            }
        }

        public void CloseImage()
        {
            try
            {
                // Without a prior OpenImage this does nothing.
                if (CurrScanjob != null)
                    CurrScanjob.CloseImage();
            }
            catch (Exception e)
            {
                throw new ServerSideException(e.Message, e.StackTrace);
            }
        }

        public byte[] GetImageData()
        {
            try
            {
                // Returns null when no image has been opened, instead of throwing.
                if (CurrScanjob != null)
                    return CurrScanjob.GetImageData();
            }
            catch (Exception e)
            {
                throw new ServerSideException(e.Message, e.StackTrace);
            }

            return null;
        }

        public byte[] GetImageData(int x, int y, int width, int height)
        {
            try
            {
                if (CurrScanjob != null)
                    return CurrScanjob.GetImageData((uint) x, (uint) y, (uint) width, (uint) height);
            }
            catch (Exception e)
            {
                throw new ServerSideException(e.Message, e.StackTrace);
            }

            return null;
        }

        /// <summary>
        /// Replaced on every StartReAnalyzeResult call; AbortReAnalysis cancels it, disposes it and
        /// clears the field.
        /// </summary>
        private CancellationTokenSource _asyncCancellation;

        public void StartReAnalyzeResult(string resultId, string assayName, Action<ReanalyzeResult> progressAction)
        {
            try
            {
                _asyncCancellation = new CancellationTokenSource();
                // The task keeps its token, the source may be disposed by an abort meanwhile.
                var token = _asyncCancellation.Token;
                // The method returns at once; because the token is passed to StartNew, a cancel
                // that happens before the task starts keeps the delegate from running, and then no
                // callback is made.
                Task.Factory.StartNew(() =>
                                          {
                                              try
                                              {
                                                  // Reanalyze
                                                  var reanalyzer = new ExperimentReAnalyzer(_systemConfig);
                                                  // The token is also given to DoReanalyze so it can
                                                  // stop a run that is already going; each per-well
                                                  // progress report is forwarded with a default
                                                  // status.
                                                  reanalyzer.DoReanalyze(
                                                      resultId,
                                                      assayName,
                                                      token,
                                                      (wellId, progress) =>
                                                          {
                                                              if (progressAction != null)
                                                                  progressAction(
                                                                      new ReanalyzeResult
                                                                          {
                                                                              WellId = wellId,
                                                                              Progress = progress,
                                                                              Status = new AsyncStatus()
                                                                          });
                                                          });
                                              }
                                              catch (Exception e)
                                              {
                                                  // A failure inside the task is reported as one
                                                  // result with an empty well id, progress 0 and the
                                                  // error message.
                                                  if (progressAction != null)
                                                      progressAction(
                                                          new ReanalyzeResult
                                                              {WellId = "", Progress = 0, Status = new AsyncStatus(e.Message)});
                                              }
                                          }, token);
            }
            catch (AggregateException ae)
            {
                // Only an AggregateException raised while starting the task ends up here; failures
                // inside the running task are reported by the inner handler.
                if (progressAction != null)
                    progressAction(
                        new ReanalyzeResult
                        {
                            WellId = "",
                            Progress = 0,
                            Status = new AsyncStatus(ae.InnerException)
                        });
            }
        }

        public void AbortReAnalysis()
        {
            // If a reanalysis is running we need to cancel it
            if (_asyncCancellation != null)
                _asyncCancellation.Cancel();
            // Because the field is cleared after disposal, a second abort, or one made when no
            // reanalysis was ever started, does nothing.
            if (_asyncCancellation != null)
                _asyncCancellation.Dispose();
            _asyncCancellation = null;
        }
    }
}
