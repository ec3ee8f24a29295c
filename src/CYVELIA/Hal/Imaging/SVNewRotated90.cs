using System;
using CYVELIA.SVReader;
using CYVELIA.LORROLIO;

namespace CYVELIA.HAL.Imaging
{
    /// <summary>
    /// This class rotates single channel images with 8 or 16 bit per channel by 90 deg
    /// </summary>
    public class SVNewRotated90
    {
        /// <summary>
        /// Rotate image by 90 deg, just change the DImage size parameters
        /// </summary>
        /// <param name="srcImg">original image</param>
        /// <param name="dstImg">rotated image</param>
        public static void Process(CSVImage srcImg, out CSVImage dstImg, bool flipHorizontally)
        {
            dstImg = CSVImageFactory.Create();
            // Depths from 9 to 15 bits pass this check but are rejected by the dispatch below.
            if (srcImg.GetImageHeader().NofChannels != 1 ||
                 srcImg.GetImageHeader().NofBitsPerChannel < 8 || srcImg.GetImageHeader().NofBitsPerChannel > 16) //Operation doesn't support this image format yet.
            {
                throw new Exception("Unsupported source image format");
            }

            // create the dst image
            dstImg.Create(srcImg.GetHeight(), srcImg.GetWidth(), srcImg.GetImageHeader().NofBitsPerChannel, 1, false);

            
            if (srcImg.GetImageHeader().NofBitsPerChannel == 8)
            {
                TNewRotated90_byte(srcImg.GetROI(), dstImg.GetROI(),flipHorizontally);
            }
            else if (srcImg.GetImageHeader().NofBitsPerChannel == 16)
            {
                TNewRotated90_ushort(srcImg.GetROI(), dstImg.GetROI(), flipHorizontally);
            }
            else
            {
                throw new Exception("Unsupported source image format");
            }
        }

        private static unsafe void TNewRotated90_byte(CSVImageROI srcRoi, CSVImageROI dstRoi, bool flipHorizontally)
        {
            uint width = srcRoi.GetWidth();
            uint height = srcRoi.GetHeight();

            for (uint line = 0; line < height; ++line)
            {
                byte* pSrc = (byte*)srcRoi.GetReadAccess() + (line * srcRoi.GetNextLineBytes());
                uint row = height - 1 - line;

                if (flipHorizontally == true)
                {
                    row = line;
                }

                // The start of column row in the destination's first line is at an offset of row
                // times the bytes per pixel.
                byte* pDst = (byte*)dstRoi.GetWriteAccess() + (row * dstRoi.GetNextPixelBytes()); //actual line
                // Stepping by the destination line stride moves down one row in the same column
                // for each source pixel.
                uint nextDstPixelBytes = dstRoi.GetNextLineBytes(); //each next pixel (as soon as we are not in the right line anymore)

                for (uint pixel = 0; pixel < width; ++pixel)
                {
                    *(pDst + (pixel * nextDstPixelBytes)) = *(pSrc + pixel);
                }
            }
        }

        private static unsafe void TNewRotated90_ushort(CSVImageROI srcRoi, CSVImageROI dstRoi, bool flipHorizontally)
        {
            uint width = srcRoi.GetWidth();
            uint height = srcRoi.GetHeight();

            for (uint line = 0; line < height; ++line)
            {
                // The line offset is added in bytes before the cast, because the stride is in
                // bytes. The ushort pointer then advances two bytes per pixel.
                ushort* pSrc = (ushort*)((byte*)srcRoi.GetReadAccess() + (line * srcRoi.GetNextLineBytes()));
                uint row = height - 1 - line;

                if (flipHorizontally == true)
                {
                    row = line;
                }


                // The destination is addressed by byte offset and cast to ushort at the store, so
                // both the pixel stride and the line stride stay in bytes.
                byte* pDst = (byte*)dstRoi.GetWriteAccess() + (row * dstRoi.GetNextPixelBytes()); 
                uint nextDstPixelBytes = dstRoi.GetNextLineBytes();

                for (uint pixel = 0; pixel < width; ++pixel)
                {
                    *(ushort*)(pDst + (pixel * nextDstPixelBytes)) = *(pSrc + pixel);
                }
            }
        }

    }
}
