/*
 * Mirrors single-channel images left to right into a newly allocated image of the same size and
 * bit depth, leaving the source unchanged. FlipHorizontally checks the format and then dispatches
 * by depth to a byte loop or a ushort loop. Those loops walk the rows by line stride and write
 * each pixel to the mirrored column.
 */
using System;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;

namespace CYVELIA.Imaging
{
    internal class Geometry
    {
        public static CSVImage FlipHorizontally(CSVImage srcImg)
        {
            // Depths from 9 to 15 pass this check but reach the final else below and throw there.
            // Example: a 12-bit image throws "Unsupported source image format".
            if (srcImg.GetImageHeader().NofChannels != 1 ||
                srcImg.GetImageHeader().NofBitsPerChannel < 8 ||
                srcImg.GetImageHeader().NofBitsPerChannel > 16)
                throw new Exception("Unsupported source image format");

            CSVImage dstImg = CSVImageFactory.Create();
            // The destination has the source's width, height and bit depth, with one channel.
            dstImg.Create(srcImg.GetWidth(), srcImg.GetHeight(), srcImg.GetImageHeader().NofBitsPerChannel, 1, false);

            if (srcImg.GetImageHeader().NofBitsPerChannel == 8)
                FlipHorizontally_byte(srcImg.GetROI(), dstImg.GetROI());
            else if (srcImg.GetImageHeader().NofBitsPerChannel == 16)
                FlipHorizontally_ushort(srcImg.GetROI(), dstImg.GetROI());
            else
                throw new Exception("Unsupported source image format");

            return dstImg;
        }

        /// <summary>
        /// This method flips an image horizontally 
        /// </summary>
        unsafe static void FlipHorizontally_byte(CSVImageROI srcRoi, CSVImageROI dstRoi)
        {
            // Both loops use the source ROI's width and height for the destination as well.
            // Example: the row [a b c d] becomes [d c b a], since column 0 is written to index 3.
            UInt32 nofCols = srcRoi.GetWidth();
            UInt32 nofRows = srcRoi.GetHeight();
            // iterate over all lines
            for (UInt32 r = 0; r < nofRows; r++)
            {
                byte* pSrcBuffer = (byte*)srcRoi.GetReadAccess() + r * srcRoi.GetNextLineBytes();
                byte* pDstBuffer = (byte*)dstRoi.GetWriteAccess() + r * dstRoi.GetNextLineBytes();

                // iterate over all columns
                // (Pixel flip)
                for (UInt32 c = 0; c < nofCols; c++)
                    *(pDstBuffer + (nofCols - c - 1)) = *(pSrcBuffer + (c));
            }
        }

        unsafe static void FlipHorizontally_ushort(CSVImageROI srcRoi, CSVImageROI dstRoi)
        {
            UInt32 nofCols = srcRoi.GetWidth();
            UInt32 nofRows = srcRoi.GetHeight();
            // iterate over all lines
            for (UInt32 r = 0; r < nofRows; r++)
            {
                // The stride is in bytes, so the offset is added to a byte pointer before the
                // cast. Adding it to a ushort pointer would scale the offset by two.
                ushort* pSrcBuffer = (ushort*)((byte*)srcRoi.GetReadAccess() + r * srcRoi.GetNextLineBytes());
                ushort* pDstBuffer = (ushort*)((byte*)dstRoi.GetWriteAccess() + r * dstRoi.GetNextLineBytes());

                // iterate over all columns
                // (Pixel flip)
                for (UInt32 c = 0; c < nofCols; c++)
                    *(pDstBuffer + (nofCols - c - 1)) = *(pSrcBuffer + (c));
            }
        }
    }
}
