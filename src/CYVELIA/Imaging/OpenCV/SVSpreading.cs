/*
 * Restores saturated pixels and stretches pixel values toward the full range of the channel depth,
 * working in place on an image's region of interest. Each public entry point checks the bits per
 * channel: 8-bit data goes to a byte loop and every other depth goes to a ushort loop.
 * RestoreSaturatedPixels reads a second image as a mask with one byte per pixel and sets each
 * pixel whose mask byte is 1 to the channel maximum. FullRangeAdaption multiplies each pixel by
 * max / (max - meanvalue) and clamps the result at max. Rows are found through their line stride,
 * so any padding between rows is never touched.
 */
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging.OpenCV
{
    public class SVSpreading 
    {
        /// <summary>
        /// The image is changed in place. The mask must be at least as wide and as tall as the
        /// image ROI, because it is indexed with the image's own width and height.
        /// </summary>
        protected static unsafe void RestoreSaturatedPixels8(CSVImage roi, CSVImage saturatedPixels)
        {
            CSVImageROI imageRoi = roi.GetROI();
            CSVImageROI maskRoi = saturatedPixels.GetROI();
            uint shift = roi.GetImageHeader().NofBitsPerChannel - 1;
            // maxValue is 2^bits - 1. For 8 bits the shift is 7, 2 << 7 = 256, so maxValue = 255.
            // For 16 bits it is 65535.
            int maxValue = (int)((ulong)(2 << (int)(unchecked((ulong)shift))) - 1);
            uint width = imageRoi.GetWidth();
            uint height = imageRoi.GetHeight();
            uint y = 0u;
            if (0u < height)
            {
                do
                {
                    // Each row starts at its base address plus y times that image's stride. Image
                    // and mask rows are therefore located independently, even when the two images
                    // have different padding.
                    void* readAccess = (void*)(imageRoi.GetReadAccess() + imageRoi.GetNextLineBytes() * y);
                    byte* writeAccess = maskRoi.GetWriteAccess() + maskRoi.GetNextLineBytes() * y;
                    if (0u < width)
                    {
                        byte* ptr = (byte*)readAccess;
                        // Distance from image row to mask row, so ptr + maskOffset reads the mask
                        // byte for the same column.
                        nint maskOffset = (nint)(writeAccess - (byte*)readAccess);
                        uint remaining = width;
                        do
                        {
                            // Only a mask byte of exactly 1 causes the overwrite. A value of 0, or
                            // any other value, leaves the pixel as it was.
                            if (*(byte*)(maskOffset + ptr) == 1)
                            {
                                *(sbyte*)ptr = (sbyte)maxValue;
                            }
                            ptr++;
                            remaining -= 1u;
                        }
                        while (remaining > 0u);
                    }
                    y += 1u;
                }
                while (y < height);
            }
        }
        /// <summary>
        /// 16-bit version of RestoreSaturatedPixels8; pixels are read as ushort while the mask stays
        /// one byte per pixel.
        /// </summary>
        protected static unsafe void RestoreSaturatedPixels16(CSVImage roi, CSVImage saturatedPixels)
        {
            CSVImageROI imageRoi = roi.GetROI();
            CSVImageROI maskRoi = saturatedPixels.GetROI();
            uint shift = roi.GetImageHeader().NofBitsPerChannel - 1;
            int maxValue = (int)((ulong)(2u << (int)(unchecked((ulong)shift))) - 1uL);
            uint width = imageRoi.GetWidth();
            uint height = imageRoi.GetHeight();
            uint y = 0u;
            if (0u < height)
            {
                do
                {
                    ushort* ptr = (ushort*)(imageRoi.GetReadAccess() + imageRoi.GetNextLineBytes() * y);
                    byte* ptr2 = maskRoi.GetWriteAccess() + maskRoi.GetNextLineBytes() * y;
                    uint x = 0u;
                    if (0u < width)
                    {
                        do
                        {
                            if (ptr2[x] == 1)
                            {
                                ptr[x] = (ushort)maxValue;
                            }
                            x += 1u;
                        }
                        while (x < width);
                    }
                    y += 1u;
                }
                while (y < height);
            }
        }
        public static void RestoreSaturatedPixels(CSVImage img, CSVImage saturatedPixels)
        {
            // Only exactly 8 bits takes the byte path. Depths such as 10, 12 or 16 bits all go to
            // the ushort path.
            if (img.GetImageHeader().NofBitsPerChannel == 8u)
            {
                RestoreSaturatedPixels8(img, saturatedPixels);
            }
            else
            {
                RestoreSaturatedPixels16(img, saturatedPixels);
            }
        }
        /// <summary>
        /// Stretches the image in place so that a pixel at maxValue - meanvalue maps to maxValue.
        /// Every brighter pixel saturates, and darker pixels scale up linearly.
        /// </summary>
        protected static unsafe void FullRangeAdaption8(CSVImageROI srcDstRoi, int meanvalue)
        {
            uint width = srcDstRoi.GetWidth();
            uint height = srcDstRoi.GetHeight();
            uint nofBitsPerChannel = srcDstRoi.GetNofBitsPerChannel() - 1u;
            uint maxValue = (uint)((2L << (int)((ulong)nofBitsPerChannel)) - 1L);
            uint divisor = maxValue - (uint)meanvalue;
            // If meanvalue equals maxValue, the divisor would be zero. Forcing it to 1 makes the
            // step a plain multiply by maxValue, so every nonzero pixel then clamps to maxValue.
            if (divisor == 0u)
            {
                divisor = 1u;
            }
            uint y = 0u;
            if (0u < height)
            {
                do
                {
                    byte* ptr = srcDstRoi.GetWriteAccess() + srcDstRoi.GetNextLineBytes() * y;
                    uint x = 0u;
                    if (0u < width)
                    {
                        do
                        {
                            // Example with 8 bits and meanvalue 55: the divisor is 200. Pixel 100
                            // gives 25500 / 200 = 127 after truncation. Pixel 220 gives 56100 /
                            // 200 = 280, which the check below clamps to 255.
                            uint scaled = (uint)(*(byte*)((long)ptr + (long)((ulong)x)) * maxValue) / divisor;
                            // The clamp is needed because any pixel above the divisor scales past
                            // maxValue, and the narrowing store would otherwise keep only the low
                            // byte. Storing maxValue through sbyte writes the 0xFF bit pattern.
                            if (scaled > maxValue)
                            {
                                *(sbyte*)((long)ptr + (long)((ulong)x)) = (sbyte)maxValue;
                            }
                            else
                            {
                                *(sbyte*)((long)ptr + (long)((ulong)x)) = (sbyte)scaled;
                            }
                            x += 1u;
                        }
                        while (x < width);
                    }
                    y += 1u;
                }
                while (y < height);
            }
        }
        /// <summary>
        /// 16-bit version of FullRangeAdaption8; the product pixel * max is computed in uint, so for
        /// 16 bits values near 65535 square to just under 2^32.
        /// </summary>
        protected static unsafe void FullRangeAdaption16(CSVImageROI srcDstRoi, int meanvalue)
        {
            uint width = srcDstRoi.GetWidth();
            uint height = srcDstRoi.GetHeight();
            uint nofBitsPerChannel = srcDstRoi.GetNofBitsPerChannel() - 1u;
            uint maxValue = (uint)((2L << (int)((ulong)nofBitsPerChannel)) - 1L);
            uint divisor = maxValue - (uint)meanvalue;
            if (divisor == 0u)
            {
                divisor = 1u;
            }
            uint y = 0u;
            if (0u < height)
            {
                do
                {
                    ushort* ptr = (ushort*)(srcDstRoi.GetWriteAccess() + srcDstRoi.GetNextLineBytes() * y);
                    uint x = 0u;
                    if (0u < width)
                    {
                        do
                        {
                            // Byte offset x * 2 addresses the x-th 16-bit pixel in the row.
                            uint scaled = (uint)(*(ushort*)((byte*)ptr + x * 2u) * maxValue) / divisor;
                            // This is the same clamp as in the 8-bit loop. The short store writes
                            // 65535 as the 0xFFFF bit pattern, which reads back as 65535 through
                            // ushort.
                            if (scaled > maxValue)
                            {
                                *(short*)((byte*)ptr + x * 2u) = (short)maxValue;
                            }
                            else
                            {
                                *(short*)((byte*)ptr + x * 2u) = (short)scaled;
                            }
                            x += 1u;
                        }
                        while (x < width);
                    }
                    y += 1u;
                }
                while (y < height);
            }
        }
        /// <summary>
        /// Like RestoreSaturatedPixels, this sends 8 bits to the byte loop and any other depth to
        /// the ushort loop, passing meanvalue through unchanged.
        /// </summary>
        public static void FullRangeAdaption(CSVImageROI srcDstRoi, int meanvalue)
        {
            if (srcDstRoi.GetNofBitsPerChannel() == 8u)
            {
                FullRangeAdaption8(srcDstRoi, meanvalue);
            }
            else
            {
                FullRangeAdaption16(srcDstRoi, meanvalue);
            }
        }
    }
}
