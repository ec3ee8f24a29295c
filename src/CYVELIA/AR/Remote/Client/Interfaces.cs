using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using CYVELIA.AR.Remote.Base;

namespace CYVELIA.AR.Remote.Client
{
    /// <summary>
    /// A connection to the remote server (ClientFactory.Connect). The Start* calls return at once
    /// and report completion through their callback, on a thread of the connection.
    /// </summary>
    public interface IClientProxy : IDisposable
    {
        void StartInit(Action<AsyncStatus> done);
        void StartShutdown(Action<AsyncStatus> done);
        void StartUnloadSample(Action<AsyncStatus> done);
        void StartLoadSample(Action<AsyncStatus> done);
        InstrumentStatus CurInstrumentStatus { get; }
        string InstrumentId { get; }
        Dictionary<string, string> VersionInfo { get; }
        Dictionary<string, string> SystemFolders { get; }
        /// <summary>
        /// Starts the mode T (IScanMode, ISetupMode or ILibraryMode) on the server; a running mode
        /// is stopped first.
        /// </summary>
        T StartMode<T>() where T : IMode;
        void StopMode();
    }

    /// <summary>
    /// A running mode. Dispose detaches its callbacks; it does not stop the mode on the server.
    /// </summary>
    public interface IMode : IDisposable
    {
    }

    public interface IScanMode : IMode
    {
        void StartScan(string jobId, Stream methodZip, Action<ScanPositionResult> positionFinished,
            Action<ScanFinishedResult> scanFinished);
        void StartScan(string jobId, string microplate, int mountId, Dictionary<string, string> scanPositions,
            Action<ScanPositionResult> positionFinished, Action<ScanFinishedResult> scanFinished);
        void AbortScan();
        ScanResult GetScanResult(string resultId);
        ImageInfo OpenImage(string imageId);
        byte[] GetImageData();
        byte[] GetImageData(int x, int y, int width, int height);
        void CloseImage();
    }

    public interface ISetupMode : IMode
    {
        void Init(string microplate);
        void Init(Stream microplate);
        List<string> AvailableScanAreas { get; }
        List<string> AvailableIlluminations { get; }
        List<int> AvailableMounts { get; }
        float ExposureTimeRangeMinMs { get; }
        float ExposureTimeRangeMaxMs { get; }
        float CurExposureTimeMs { get; }
        float GetZRangeMinMm { get; }
        float GetZRangeMaxMm { get; }
        float CurZPosMm { get; }
        RectangleF ScanAreaMm { get; }
        void StartMoveZ(float zPosMm, Action<AsyncStatus> done);
        void StartMoveWithinScanArea(PointF posMm, Action<AsyncStatus> done);
        void StartMoveToScanArea(int mountId, string scanArea, Action<AsyncStatus> done);
        void SelectIlluminiation(string illumination);
        void SetExposureTime(float exposureTimeMs);
        /// <summary>
        /// Live camera: imageAcquired gets the id of each frame, for GetImageData.
        /// </summary>
        void StartContinuousAcquisition(Action<AsyncStatus, long> imageAcquired);
        void StopAcquisition();
        ImageResult GetImageData(long imageId);
        ImageResult SingleImageAcquisiton(TimeSpan timeout);
    }

    public interface ILibraryMode : IMode
    {
        IEnumerable<string> QueryScanjobResultIds { get; }
        void DeleteScanjobResult(string resultId);
        ScanResult GetScanjobResult(string resultId);
        ImageInfo OpenImage(string resultId, string imageId);
        void CloseImage();
        byte[] GetImageData();
        byte[] GetImageData(int x, int y, int width, int height);
        void StartReAnalyzeResult(string resultId, string assayName, Action<ReanalyzeResult> progress);
        void AbortReAnalysis();
    }
}
