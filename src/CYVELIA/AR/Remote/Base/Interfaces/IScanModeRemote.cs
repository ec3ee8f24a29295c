/*
 * Remote contract of the scan mode: start a scan from a zipped method or from plate, mount and
 * positions, follow it through ScanPositionFinished and ScanFinished, then fetch the result and
 * read its images through OpenImage, GetImageData and CloseImage.
 */
using System;
using System.Collections.Generic;

namespace CYVELIA.AR.Remote.Base.Interfaces
{
    public interface IScanModeRemote : IModeRemote
    {
        event Action<ScanPositionResult> ScanPositionFinished;
        event Action<ScanFinishedResult> ScanFinished;

        void StartScan(string jobId, byte[] methodAsZip);
        void StartScan(string jobId, string microPlate, int mountId, Dictionary<string, string> scanPositions);
        void AbortScan();
        bool IsScanRunning { get; }
        ScanResult GetScanResult(string resultId);
        ImageInfo OpenImage(string imageId);
        void CloseImage();
        byte[] GetImageData();
        byte[] GetImageData(int x, int y, int width, int height);
    }
}
