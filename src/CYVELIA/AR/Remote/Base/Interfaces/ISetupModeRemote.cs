/*
 * Remote contract of the setup mode: Init with a microplate returns the ranges and choices to use,
 * each Start* move reports through its *Done event, and the camera runs or freezes on request. A
 * snap returns the image itself; acquired frames come as an id through CameraImageAquiredDone.
 */
using System;
using System.Drawing;

namespace CYVELIA.AR.Remote.Base.Interfaces
{
    public interface ISetupModeRemote : IModeRemote
    {
        event Action<AsyncStatus> StartMoveToScanAreaDone;
        event Action<AsyncStatus> StartMoveWithinScanAreaDone;
        event Action<AsyncStatus> StartMoveZDone;
        /// <summary>
        /// The second argument is the image id, to be fetched with GetImageData(long).
        /// </summary>
        event Action<AsyncStatus, long> CameraImageAquiredDone;
        event Action<AsyncStatus> Error;

        SetupModeParameter Init(string microPlate);
        SetupModeParameter Init(byte[] microPlate);
        void StartMoveToScanArea(int mountId, string scanAreaId);
        RectangleF ScanViewAreaMm { get; }
        RectangleF ScanAreaMm { get; }
        void StartMoveWithinScanArea(PointF newPosMm);
        PointF CurPosInScanAreaMm { get; }
        float CurZPosMm { get; }
        void StartMoveZ(float newZPosMm);
        ImageResult CameraSnapImage(TimeSpan timeout);
        void StartCamera();
        void FreezeCamera();
        float CurExposureTimeMs { get; }
        void SetExposureTime(float newExposureTimeMs);
        string CurSelectedIllumination { get; }
        void SelectIlluminiation(string newIlluminationId);
        ImageResult GetImageData(long imageId);
    }
}
