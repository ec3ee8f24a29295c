/*
 * Wraps each running mode in a MarshalByRefObject that remote clients call. Calls and properties
 * pass straight to the mode, while each mode event is re-raised through a RemoteEvent, so client
 * callbacks run on the shared EventRelay thread in the order raised and a failing client is
 * dropped. The scan and setup facades subscribe to the mode in their constructors and detach in
 * Dispose, after which the mode no longer reaches clients through them. No facade here disposes or
 * stops the mode itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CYVELIA.AR.Remote.Base.Interfaces;

namespace CYVELIA.AR.Remote.Base.Remoting
{
    /// <summary>
    /// Base of the remote faces of the modes: a MarshalByRefObject that lives as long as the
    /// mode runs. Dispose (by the RemoteServer when the mode stops) detaches it from the mode.
    /// </summary>
    public abstract class ModeFacade : MarshalByRefObject, IModeRemote
    {
        /// <summary>
        /// The mode under its base interface, used only for Start and Stop; the derived facades
        /// keep their own typed reference to the same object.
        /// </summary>
        private readonly IModeRemote _mode;
        /// <summary>
        /// The relay shared with the server; protected so LibraryModeFacade can build a RemoteEvent
        /// for each reanalysis call.
        /// </summary>
        protected readonly EventRelay Relay;

        protected ModeFacade(IModeRemote mode, EventRelay relay)
        {
            _mode = mode;
            Relay = relay;
        }

        public void Start()
        {
            _mode.Start();
        }

        public void Stop()
        {
            _mode.Stop();
        }

        /// <summary>
        /// RemoteServer calls this before it disconnects the facade and stops the mode, so each
        /// facade must undo its own subscriptions here.
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Null gives an infinite lease, so remoting keeps the facade alive while the mode runs; it
        /// ends with RemotingServices.Disconnect.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// Scan mode face: every call is forwarded, and ScanPositionFinished and ScanFinished are
    /// re-raised to remote subscribers.
    /// </summary>
    public sealed class ScanModeFacade : ModeFacade, IScanModeRemote
    {
        private readonly IScanModeRemote _mode;
        /// <summary>
        /// Client subscribers; the event accessors below add to and remove from these lists, never
        /// from the mode's events.
        /// </summary>
        private readonly RemoteEvent<Action<ScanPositionResult>> _positionFinished;
        private readonly RemoteEvent<Action<ScanFinishedResult>> _finished;

        public ScanModeFacade(IScanModeRemote mode, EventRelay relay)
            : base(mode, relay)
        {
            _mode = mode;
            _positionFinished = new RemoteEvent<Action<ScanPositionResult>>(relay);
            _finished = new RemoteEvent<Action<ScanFinishedResult>>(relay);
            // One handler per mode event however many clients there are; each raise fans out to
            // all current subscribers.
            _mode.ScanPositionFinished += OnScanPositionFinished;
            _mode.ScanFinished += OnScanFinished;
        }

        /// <summary>
        /// Detaching first stops new raises, Clear then drops the clients. Calls already queued on
        /// the relay hold their own snapshot of handlers and still run.
        /// </summary>
        public override void Dispose()
        {
            _mode.ScanPositionFinished -= OnScanPositionFinished;
            _mode.ScanFinished -= OnScanFinished;
            _positionFinished.Clear();
            _finished.Clear();
        }

        /// <summary>
        /// Runs on the mode's thread; Raise only queues the call, so a slow or vanished client does
        /// not hold up the scan.
        /// </summary>
        private void OnScanPositionFinished(ScanPositionResult result)
        {
            _positionFinished.Raise(h => h(result));
        }

        private void OnScanFinished(ScanFinishedResult result)
        {
            _finished.Raise(h => h(result));
        }

        /// <summary>
        /// The client's delegate is stored in the RemoteEvent and called later from the relay
        /// thread.
        /// </summary>
        public event Action<ScanPositionResult> ScanPositionFinished
        {
            add { _positionFinished.Add(value); }
            remove { _positionFinished.Remove(value); }
        }

        public event Action<ScanFinishedResult> ScanFinished
        {
            add { _finished.Add(value); }
            remove { _finished.Remove(value); }
        }

        /// <summary>
        /// Completion comes through ScanPositionFinished and ScanFinished, not from the return of
        /// this call.
        /// </summary>
        public void StartScan(string jobId, byte[] methodAsZip)
        {
            _mode.StartScan(jobId, methodAsZip);
        }

        public void StartScan(string jobId, string microPlate, int mountId, Dictionary<string, string> scanPositions)
        {
            _mode.StartScan(jobId, microPlate, mountId, scanPositions);
        }

        public void AbortScan()
        {
            _mode.AbortScan();
        }

        public bool IsScanRunning
        {
            get { return _mode.IsScanRunning; }
        }

        public ScanResult GetScanResult(string resultId)
        {
            return _mode.GetScanResult(resultId);
        }

        public ImageInfo OpenImage(string imageId)
        {
            return _mode.OpenImage(imageId);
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
    }

    /// <summary>
    /// Setup mode face: each of the five mode events has its own RemoteEvent, so a client
    /// subscribes to one without receiving the others.
    /// </summary>
    public sealed class SetupModeFacade : ModeFacade, ISetupModeRemote
    {
        private readonly ISetupModeRemote _mode;
        private readonly RemoteEvent<Action<AsyncStatus>> _moveToScanAreaDone, _moveWithinScanAreaDone, _moveZDone, _error;
        private readonly RemoteEvent<Action<AsyncStatus, long>> _imageAcquired;

        public SetupModeFacade(ISetupModeRemote mode, EventRelay relay)
            : base(mode, relay)
        {
            _mode = mode;
            _moveToScanAreaDone = new RemoteEvent<Action<AsyncStatus>>(relay);
            _moveWithinScanAreaDone = new RemoteEvent<Action<AsyncStatus>>(relay);
            _moveZDone = new RemoteEvent<Action<AsyncStatus>>(relay);
            _error = new RemoteEvent<Action<AsyncStatus>>(relay);
            // Status and image id travel together in one queued call.
            _imageAcquired = new RemoteEvent<Action<AsyncStatus, long>>(relay);
            // Subscribed only after every RemoteEvent field is set, so a raise that comes at once
            // already finds its list.
            _mode.StartMoveToScanAreaDone += OnMoveToScanAreaDone;
            _mode.StartMoveWithinScanAreaDone += OnMoveWithinScanAreaDone;
            _mode.StartMoveZDone += OnMoveZDone;
            _mode.Error += OnError;
            _mode.CameraImageAquiredDone += OnImageAcquired;
        }

        /// <summary>
        /// Mirror of the constructor: the five handlers come off the mode, then the five client
        /// lists are emptied.
        /// </summary>
        public override void Dispose()
        {
            _mode.StartMoveToScanAreaDone -= OnMoveToScanAreaDone;
            _mode.StartMoveWithinScanAreaDone -= OnMoveWithinScanAreaDone;
            _mode.StartMoveZDone -= OnMoveZDone;
            _mode.Error -= OnError;
            _mode.CameraImageAquiredDone -= OnImageAcquired;
            _moveToScanAreaDone.Clear();
            _moveWithinScanAreaDone.Clear();
            _moveZDone.Clear();
            _error.Clear();
            _imageAcquired.Clear();
        }

        private void OnMoveToScanAreaDone(AsyncStatus status)
        {
            _moveToScanAreaDone.Raise(h => h(status));
        }

        private void OnMoveWithinScanAreaDone(AsyncStatus status)
        {
            _moveWithinScanAreaDone.Raise(h => h(status));
        }

        private void OnMoveZDone(AsyncStatus status)
        {
            _moveZDone.Raise(h => h(status));
        }

        private void OnError(AsyncStatus status)
        {
            _error.Raise(h => h(status));
        }

        /// <summary>
        /// Status and id are captured by the lambda, so the queued call still has them after this
        /// handler returns.
        /// </summary>
        private void OnImageAcquired(AsyncStatus status, long imageId)
        {
            _imageAcquired.Raise(h => h(status, imageId));
        }

        public event Action<AsyncStatus> StartMoveToScanAreaDone
        {
            add { _moveToScanAreaDone.Add(value); }
            remove { _moveToScanAreaDone.Remove(value); }
        }

        public event Action<AsyncStatus> StartMoveWithinScanAreaDone
        {
            add { _moveWithinScanAreaDone.Add(value); }
            remove { _moveWithinScanAreaDone.Remove(value); }
        }

        public event Action<AsyncStatus> StartMoveZDone
        {
            add { _moveZDone.Add(value); }
            remove { _moveZDone.Remove(value); }
        }

        public event Action<AsyncStatus, long> CameraImageAquiredDone
        {
            add { _imageAcquired.Add(value); }
            remove { _imageAcquired.Remove(value); }
        }

        public event Action<AsyncStatus> Error
        {
            add { _error.Add(value); }
            remove { _error.Remove(value); }
        }

        public SetupModeParameter Init(string microPlate)
        {
            return _mode.Init(microPlate);
        }

        public SetupModeParameter Init(byte[] microPlate)
        {
            return _mode.Init(microPlate);
        }

        public void StartMoveToScanArea(int mountId, string scanAreaId)
        {
            _mode.StartMoveToScanArea(mountId, scanAreaId);
        }

        public RectangleF ScanViewAreaMm
        {
            get { return _mode.ScanViewAreaMm; }
        }

        public RectangleF ScanAreaMm
        {
            get { return _mode.ScanAreaMm; }
        }

        public void StartMoveWithinScanArea(PointF newPosMm)
        {
            _mode.StartMoveWithinScanArea(newPosMm);
        }

        public PointF CurPosInScanAreaMm
        {
            get { return _mode.CurPosInScanAreaMm; }
        }

        public float CurZPosMm
        {
            get { return _mode.CurZPosMm; }
        }

        public void StartMoveZ(float newZPosMm)
        {
            _mode.StartMoveZ(newZPosMm);
        }

        /// <summary>
        /// Synchronous path that hands back the image itself, where CameraImageAquiredDone hands
        /// out only an id.
        /// </summary>
        public ImageResult CameraSnapImage(TimeSpan timeout)
        {
            return _mode.CameraSnapImage(timeout);
        }

        public void StartCamera()
        {
            _mode.StartCamera();
        }

        public void FreezeCamera()
        {
            _mode.FreezeCamera();
        }

        public float CurExposureTimeMs
        {
            get { return _mode.CurExposureTimeMs; }
        }

        public void SetExposureTime(float newExposureTimeMs)
        {
            _mode.SetExposureTime(newExposureTimeMs);
        }

        public string CurSelectedIllumination
        {
            get { return _mode.CurSelectedIllumination; }
        }

        public void SelectIlluminiation(string newIlluminationId)
        {
            _mode.SelectIlluminiation(newIlluminationId);
        }

        /// <summary>
        /// Fetches a frame by the id that CameraImageAquiredDone delivered.
        /// </summary>
        public ImageResult GetImageData(long imageId)
        {
            return _mode.GetImageData(imageId);
        }
    }

    /// <summary>
    /// Library face: there are no mode events to relay, only reanalysis progress, which gets a
    /// RemoteEvent per call.
    /// </summary>
    public sealed class LibraryModeFacade : ModeFacade, ILibraryModeRemote
    {
        private readonly ILibraryModeRemote _mode;

        public LibraryModeFacade(ILibraryModeRemote mode, EventRelay relay)
            : base(mode, relay)
        {
            _mode = mode;
        }

        /// <summary>
        /// The constructor subscribed to nothing, so there is nothing to detach.
        /// </summary>
        public override void Dispose()
        {
        }

        public IEnumerable<string> QueryScanjobResultIds
        {
            // copied into a list, which crosses the wire whatever sequence the mode returns
            get { return new List<string>(_mode.QueryScanjobResultIds); }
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

        /// <summary>
        /// The client's progress callback is called through the relay, not on the mode's worker.
        /// </summary>
        public void StartReAnalyzeResult(string resultId, string assayName, Action<ReanalyzeResult> progressAction)
        {
            // A fresh subscriber list for each call, so the progress of this reanalysis reaches
            // only the client that started it.
            var progress = new RemoteEvent<Action<ReanalyzeResult>>(Relay);
            // With a null callback the list stays empty and every Raise returns without queuing
            // anything.
            if (progressAction != null)
                progress.Add(progressAction);
            // The lambda runs on the mode's thread and only queues; if the client's callback
            // throws, it is removed from this list and receives no later progress.
            _mode.StartReAnalyzeResult(resultId, assayName, result => progress.Raise(h => h(result)));
        }

        public void AbortReAnalysis()
        {
            _mode.AbortReAnalysis();
        }
    }
}
