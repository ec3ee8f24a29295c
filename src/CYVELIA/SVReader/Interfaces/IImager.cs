using System;
using CYVELIA.SVReader.Imager;
using System.Drawing.Imaging;
using CYVELIA.SVReader.RackClasses;

namespace CYVELIA.SVReader.Interfaces
{
    public delegate void ImagerAcquisitionFinishedHandler();

    public interface IImager
    {
        Action<Exception> OnError { get; set; }
        IImagerParams ImagerParams { get; }
        /// <summary>
        /// Scan image of given area.
        /// </summary>
        /// <param name="debugImagePathTemplate">If not null, unprocessed source image for each scan is saved under path specified debugImagePathTemplate</param>
        /// <returns></returns>
        ImagerScanResult DoScanArea(DebugImagePathTemplate debugImagePathTemplate = null);

        /// <summary>
        /// Together with ScanAborted, this is how a running DoScanArea is stopped.
        /// </summary>
        void AbortScan();

        bool ScanAborted { get; set; }

        event ImagerAcquisitionFinishedHandler OnImagerImageAcqFinished;
        event EventHandler<TileScanEventArgs> OnTileScanned;
    }
}
