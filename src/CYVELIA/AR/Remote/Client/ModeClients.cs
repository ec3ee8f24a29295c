/*
 * Client-side wrappers for the three server modes, each owned by ClientProxy while that mode runs.
 * ModeClient records every callback sink a subclass creates: Sink both subscribes a sink to a
 * server event and records how to unsubscribe it, while Track only records a sink passed per call.
 * Dispose undoes the subscriptions and disconnects every recorded sink from Remoting. Each
 * subclass stores the caller's callbacks in fields that its sinks read through getters, so a
 * Start* call only swaps a field before forwarding to the server. Every other member passes
 * straight through to the remote mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using CYVELIA.AR.Remote.Base;
using CYVELIA.AR.Remote.Base.Interfaces;
using CYVELIA.AR.Remote.Base.Remoting;

namespace CYVELIA.AR.Remote.Client
{
    /// <summary>
    /// Base of the client side of a mode: keeps the callback sinks it subscribed to the server's
    /// mode, so that Dispose detaches them again.
    /// </summary>
    internal abstract class ModeClient : IMode
    {
        protected readonly Action<Exception> OnAsyncException;
        /// <summary>
        /// Undo actions for event subscriptions, run by Dispose; they are kept apart from _sinks
        /// because tracked sinks have none.
        /// </summary>
        private readonly List<Action> _detach = new List<Action>();
        /// <summary>
        /// Every sink this mode published, both subscribed and tracked, so Dispose can disconnect
        /// them all.
        /// </summary>
        private readonly List<MarshalByRefObject> _sinks = new List<MarshalByRefObject>();
        private bool _disposed;

        protected ModeClient(Action<Exception> onAsyncException)
        {
            OnAsyncException = onAsyncException;
        }

        protected CallbackSink<T> Sink<T>(Func<Action<T>> target, Action<Action<T>> subscribe, Action<Action<T>> unsubscribe)
        {
            var sink = new CallbackSink<T>(target, OnAsyncException);
            // The unsubscribe lambda builds a new delegate for sink.Invoke; it still removes the
            // subscription because delegates with the same target and method compare equal.
            subscribe(sink.Invoke);
            _detach.Add(() => unsubscribe(sink.Invoke));
            _sinks.Add(sink);
            return sink;
        }

        protected void Sink<T1, T2>(Func<Action<T1, T2>> target, Action<Action<T1, T2>> subscribe,
            Action<Action<T1, T2>> unsubscribe)
        {
            var sink = new CallbackSink<T1, T2>(target, OnAsyncException);
            subscribe(sink.Invoke);
            _detach.Add(() => unsubscribe(sink.Invoke));
            _sinks.Add(sink);
        }

        /// <summary>
        /// For sinks that are handed to the server as a call argument rather than subscribed to an
        /// event; they only need disconnecting.
        /// </summary>
        protected void Track(MarshalByRefObject sink)
        {
            _sinks.Add(sink);
        }

        /// <summary>
        /// Copies from the stream's current position to its end and leaves the stream open; the
        /// caller keeps ownership.
        /// </summary>
        protected static byte[] ReadAll(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public void Dispose()
        {
            // A second Dispose returns here, so detach actions and Disconnect calls each run once.
            if (_disposed)
                return;
            _disposed = true;
            foreach (var detach in _detach)
            {
                try
                {
                    // A failing detach is swallowed so the remaining detaches and the disconnects
                    // below still run.
                    detach();
                }
                catch (Exception)
                {
                    // mode already stopped or connection lost
                }
            }
            foreach (var sink in _sinks)
                RemotingServices.Disconnect(sink);
        }
    }

    internal sealed class ScanModeClient : ModeClient, IScanMode
    {
        private readonly IScanModeRemote _mode;
        private Action<ScanPositionResult> _positionFinished;
        private Action<ScanFinishedResult> _scanFinished;

        public ScanModeClient(IScanModeRemote mode, Action<Exception> onAsyncException)
            : base(onAsyncException)
        {
            _mode = mode;
            // The getters read the callback fields at event time, so a later StartScan only has to
            // replace the fields.
            Sink(() => _positionFinished, h => _mode.ScanPositionFinished += h, h => _mode.ScanPositionFinished -= h);
            Sink(() => _scanFinished, h => _mode.ScanFinished += h, h => _mode.ScanFinished -= h);
        }

        public void StartScan(string jobId, Stream methodZip, Action<ScanPositionResult> positionFinished,
            Action<ScanFinishedResult> scanFinished)
        {
            // The stream is read first, so a failing read changes neither callback field and never
            // reaches the server.
            var zip = ReadAll(methodZip);
            _positionFinished = positionFinished;
            _scanFinished = scanFinished;
            _mode.StartScan(jobId, zip);
        }

        public void StartScan(string jobId, string microplate, int mountId, Dictionary<string, string> scanPositions,
            Action<ScanPositionResult> positionFinished, Action<ScanFinishedResult> scanFinished)
        {
            // The callbacks are stored before the server call so that early position events
            // already find them.
            _positionFinished = positionFinished;
            _scanFinished = scanFinished;
            _mode.StartScan(jobId, microplate, mountId, scanPositions);
        }

        public void AbortScan()
        {
            _mode.AbortScan();
        }

        public ScanResult GetScanResult(string resultId)
        {
            return _mode.GetScanResult(resultId);
        }

        public ImageInfo OpenImage(string imageId)
        {
            return _mode.OpenImage(imageId);
        }

        public byte[] GetImageData()
        {
            return _mode.GetImageData();
        }

        public byte[] GetImageData(int x, int y, int width, int height)
        {
            return _mode.GetImageData(x, y, width, height);
        }

        public void CloseImage()
        {
            _mode.CloseImage();
        }
    }

    /// <summary>
    /// Maps the client's setup calls onto the server's: Init keeps the mode parameters the server
    /// returns, the live camera is StartCamera/FreezeCamera with a frame callback, a single image
    /// is CameraSnapImage, and the server's Error event goes to onAsyncException.
    /// </summary>
    internal sealed class SetupModeClient : ModeClient, ISetupMode
    {
        private readonly ISetupModeRemote _mode;
        /// <summary>
        /// Starts as a fresh SetupModeParameter so the range and list properties can be read before
        /// Init; each Init replaces it with what the server returns.
        /// </summary>
        private SetupModeParameter _parameter = new SetupModeParameter();
        private Action<AsyncStatus> _moveZDone, _moveWithinDone, _moveToAreaDone;
        private Action<AsyncStatus, long> _imageAcquired;

        public SetupModeClient(ISetupModeRemote mode, Action<Exception> onAsyncException)
            : base(onAsyncException)
        {
            _mode = mode;
            Sink(() => _moveZDone, h => _mode.StartMoveZDone += h, h => _mode.StartMoveZDone -= h);
            Sink(() => _moveWithinDone, h => _mode.StartMoveWithinScanAreaDone += h, h => _mode.StartMoveWithinScanAreaDone -= h);
            Sink(() => _moveToAreaDone, h => _mode.StartMoveToScanAreaDone += h, h => _mode.StartMoveToScanAreaDone -= h);
            Sink(() => _imageAcquired, h => _mode.CameraImageAquiredDone += h, h => _mode.CameraImageAquiredDone -= h);
            // The server's Error event is routed to OnError rather than to a caller callback;
            // unlike the other sinks, its target never changes.
            Sink<AsyncStatus>(() => OnError, h => _mode.Error += h, h => _mode.Error -= h);
        }

        private void OnError(AsyncStatus status)
        {
            // Error statuses without an exception, or with no onAsyncException handler, are
            // dropped.
            if (status.Exception != null && OnAsyncException != null)
                OnAsyncException(status.Exception);
        }

        public void Init(string microplate)
        {
            _parameter = _mode.Init(microplate);
        }

        public void Init(Stream microplate)
        {
            _parameter = _mode.Init(ReadAll(microplate));
        }

        public List<string> AvailableScanAreas
        {
            get { return _parameter.AvailableScanAreas; }
        }

        public List<string> AvailableIlluminations
        {
            get { return _parameter.AvailableIlluminations; }
        }

        public List<int> AvailableMounts
        {
            // A new list is built on each read, so callers cannot change the cached parameter;
            // null stays null.
            get { return _parameter.AvailableMountIds == null ? null : _parameter.AvailableMountIds.ToList(); }
        }

        public float ExposureTimeRangeMinMs
        {
            get { return _parameter.ExposureTimeRangeMinMs; }
        }

        public float ExposureTimeRangeMaxMs
        {
            get { return _parameter.ExposureTimeRangeMaxMs; }
        }

        public float CurExposureTimeMs
        {
            // Unlike the ranges, which are cached from Init, the current exposure time, Z position
            // and scan area are asked of the server on each read.
            get { return _mode.CurExposureTimeMs; }
        }

        public float GetZRangeMinMm
        {
            get { return _parameter.ZRangeMinMm; }
        }

        public float GetZRangeMaxMm
        {
            get { return _parameter.ZRangeMaxMm; }
        }

        public float CurZPosMm
        {
            get { return _mode.CurZPosMm; }
        }

        public RectangleF ScanAreaMm
        {
            get { return _mode.ScanAreaMm; }
        }

        public void StartMoveZ(float zPosMm, Action<AsyncStatus> done)
        {
            _moveZDone = done;
            _mode.StartMoveZ(zPosMm);
        }

        public void StartMoveWithinScanArea(PointF posMm, Action<AsyncStatus> done)
        {
            _moveWithinDone = done;
            _mode.StartMoveWithinScanArea(posMm);
        }

        public void StartMoveToScanArea(int mountId, string scanArea, Action<AsyncStatus> done)
        {
            _moveToAreaDone = done;
            _mode.StartMoveToScanArea(mountId, scanArea);
        }

        public void SelectIlluminiation(string illumination)
        {
            _mode.SelectIlluminiation(illumination);
        }

        public void SetExposureTime(float exposureTimeMs)
        {
            _mode.SetExposureTime(exposureTimeMs);
        }

        public void StartContinuousAcquisition(Action<AsyncStatus, long> imageAcquired)
        {
            // The frame callback is set before the camera starts; each frame id it receives can be
            // passed to GetImageData.
            _imageAcquired = imageAcquired;
            _mode.StartCamera();
        }

        public void StopAcquisition()
        {
            // The frame callback stays stored; a later StartContinuousAcquisition replaces it.
            _mode.FreezeCamera();
        }

        public ImageResult GetImageData(long imageId)
        {
            return _mode.GetImageData(imageId);
        }

        public ImageResult SingleImageAcquisiton(TimeSpan timeout)
        {
            return _mode.CameraSnapImage(timeout);
        }
    }

    internal sealed class LibraryModeClient : ModeClient, ILibraryMode
    {
        private readonly ILibraryModeRemote _mode;
        private Action<ReanalyzeResult> _progress;
        private readonly CallbackSink<ReanalyzeResult> _progressSink;

        public LibraryModeClient(ILibraryModeRemote mode, Action<Exception> onAsyncException)
            : base(onAsyncException)
        {
            _mode = mode;
            // One sink serves every re-analysis: it is not subscribed to an event but passed with
            // each StartReAnalyzeResult call, so Track only registers it for disconnection in
            // Dispose.
            _progressSink = new CallbackSink<ReanalyzeResult>(() => _progress, onAsyncException);
            Track(_progressSink);
        }

        public IEnumerable<string> QueryScanjobResultIds
        {
            get { return _mode.QueryScanjobResultIds; }
        }

        public void DeleteScanjobResult(string resultId)
        {
            _mode.DeleteScanjobResult(resultId);
        }

        public ScanResult GetScanjobResult(string resultId)
        {
            return _mode.GetScanjobResult(resultId);
        }

        public ImageInfo OpenImage(string resultId, string imageId)
        {
            return _mode.OpenImage(resultId, imageId);
        }

        public void CloseImage()
        {
            _mode.CloseImage();
        }

        public byte[] GetImageData()
        {
            return _mode.GetImageData();
        }

        public byte[] GetImageData(int x, int y, int width, int height)
        {
            return _mode.GetImageData(x, y, width, height);
        }

        public void StartReAnalyzeResult(string resultId, string assayName, Action<ReanalyzeResult> progress)
        {
            _progress = progress;
            // The progress callback is swapped before the call, so progress from an earlier, still
            // running re-analysis also reaches the new callback.
            _mode.StartReAnalyzeResult(resultId, assayName, _progressSink.Invoke);
        }

        public void AbortReAnalysis()
        {
            _mode.AbortReAnalysis();
        }
    }
}
