/*
 * Remote contract of the library mode: list, fetch and delete stored scan results, read their
 * images and rerun an analysis. The parameterless CloseImage and GetImageData work on the image
 * that OpenImage opened.
 */
using System;
using System.Collections.Generic;

namespace CYVELIA.AR.Remote.Base.Interfaces
{
    public interface ILibraryModeRemote : IModeRemote
    {
        IEnumerable<string> QueryScanjobResultIds { get; }
        void DeleteScanjobResult(string resultId);
        ScanResult GetScanjobResult(string resultId);
        ImageInfo OpenImage(string resultId, string imageId);
        void CloseImage();
        byte[] GetImageData();
        byte[] GetImageData(int x, int y, int width, int height);
        void StartReAnalyzeResult(string resultId, string assayName, Action<ReanalyzeResult> progressAction);
        void AbortReAnalysis();
    }
}
