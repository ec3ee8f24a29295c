/*
 * Carries one tile image of one channel through preprocessing, together with the flags that switch
 * each correction step and the acquisition and processed times. The ticket owns SrcImage and
 * ProcImg: Dispose releases both once and sets them to null, and later calls do nothing.
 */
using System;
using CYVELIA.Hal.Interfaces;
using CYVELIA.LORROLIO;

namespace SelviRel.Imager
{
    public class ProcessingTicket : IDisposable
    {
        private bool _disposed;

        public ProcessingTicket(int tileID, int channelIdx, IlluminationId illumId, CSVImage inputImg, CSVImage procImg)
        {
            TileID = tileID;
            ChannelIdx = channelIdx;
            IlluminationID = illumId;
            // A tick value of 0 marks both times as not yet set; preprocessing stamps
            // ImageProcessedTime.
            AcquisitionTime = new DateTime(0);
            ImageProcessedTime = new DateTime(0);
            SrcImage = inputImg;
            ProcImg = procImg;
        }

        ~ProcessingTicket()
        {
            // finalizer only called if Dispose() wasn't called
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is never read, so a finalizer run also disposes both images.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (SrcImage != null)
                SrcImage.Dispose();

            SrcImage = null;

            if (ProcImg != null)
                ProcImg.Dispose();

            ProcImg = null;
            _disposed = true;
        }

        #region public Methon
        public CSVImage SrcImage { get; set; }
        public CSVImage ProcImg { get; set; }

        public int TileID { get; private set; }
        public int ChannelIdx { get; private set; }
        public IlluminationId IlluminationID { get; private set; }
        public DateTime AcquisitionTime { get; set; }
        public DateTime ImageProcessedTime { get; set; }

        /// <summary>
        /// All four flags default to false, so each step stays off until the caller sets its flag.
        /// </summary>
        public bool DoFullRangeAdaption { get; set; }
        public bool DoShadingCorrection { get; set; }
        public bool DoRemap { get; set; }
        public bool RestoreSaturation { get; set; }
        #endregion
    }
}
