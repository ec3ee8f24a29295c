using System;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging
{
    public partial class CSVImageROIHelper : IDisposable
    {
        private CSVImageROIHelper()
        {
        }

        /// <summary>
        /// This is just a working hack. It is not clear what happens, if a 8 or 16bit image 
        /// with more than 1 channel is passed due to signed/unsigned conversion.
        /// </summary>
        /// <param name="roi"></param>
        /// <param name="fillColor"></param>
        public static void FillROI(CSVImageROI roi, uint fillColor)
        {
            // Only single-channel images of 8 to 16 bits are accepted.
            if (roi.GetNofChannels() != 1 || roi.GetNofBitsPerChannel() < 8 || roi.GetNofBitsPerChannel() > 16)
            {
                throw new CSVImagingException(-1, "Invalid source image format");
            }

            // The colour is clamped to the largest value the bit depth can hold, for example 12
            // bits caps it at 4095.
            fillColor = (uint)Math.Min((1 << (int)roi.GetNofBitsPerChannel()) - 1, fillColor);

            // Depths from 9 to 16 bits all fill with ushort writes; only exactly 8 bits uses the
            // byte path.
            if (roi.GetNofBitsPerChannel() == 8)
                FillROI8(roi, (byte)fillColor);
            else
                FillROI16(roi, (ushort)fillColor);
        }


        unsafe private static void FillROI16(CSVImageROI roi, ushort fillColor)
        {
            uint width = roi.GetWidth();
            uint height = roi.GetHeight();

            for (uint iy = 0; iy < height; iy++)
            {
                // Each row is found through the stride, so padding bytes at row ends are not
                // written.
                ushort* pDst = (ushort*)(roi.GetReadAccess() + roi.GetNextLineBytes() * iy);
                for (uint ix = 0; ix < width; ix++)
                {
                    pDst[ix] = fillColor;
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }
        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
