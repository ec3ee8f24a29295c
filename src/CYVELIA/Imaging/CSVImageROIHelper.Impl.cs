/*
 * Fills an 8-bit ROI with one value and copies the pixels of one ROI into another.
 */
using System;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging
{
    public partial class CSVImageROIHelper
    {
        unsafe private static void FillROI8(CSVImageROI roi, byte fillColor)
        {
            uint width = roi.GetWidth();
            uint height = roi.GetHeight();

            for (uint iy = 0; iy < height; iy++)
            {
                // Each row starts one line stride further on, so any padding past the width is
                // left alone; one byte per pixel means the fill expects a single-channel 8-bit
                // ROI.
                byte* pDst = roi.GetWriteAccess() + roi.GetNextLineBytes() * iy;
                for (uint ix = 0; ix < width; ix++)
                {
                    pDst[ix] = fillColor;
                }
            }
        }

        /// <summary>
        /// Copies the pixels of src into dst (same size and format).
        /// </summary>
        public static void Copy(CSVImageROI dst, CSVImageROI src)
        {
            CSVImageROI.Copy(dst, src);
        }
    }
}
