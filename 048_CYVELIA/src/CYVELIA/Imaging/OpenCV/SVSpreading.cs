using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging.OpenCV
{
    /// <summary>
    /// Per-pixel correction helpers for 8-bit and 16-bit frames; the public entry points pick the
    /// routine from the bit depth.
    /// </summary>
    public class SVSpreading 
    {
        /// <summary>
        /// Sets every 8-bit pixel whose mask byte is 1 to the maximum value. The mask must be at
        /// least as wide and tall as the image ROI, one byte per pixel.
        /// </summary>
        protected static unsafe void wm(CSVImage roi, CSVImage saturatedPixels)
        {
            CSVImageROI roi2 = roi.GetROI();
            CSVImageROI cSVImageROI = saturatedPixels.GetROI();
            uint imageHeader = roi.GetImageHeader().NofBitsPerChannel - 1;
            // Maximum pixel value, 2 << (bits - 1) minus 1; for 8 bits that is 2 << 7 - 1 = 255.
            int num = (int)((ulong)(2 << (int)(unchecked((ulong)imageHeader))) - 1);
            uint width = roi2.GetWidth();
            uint height = roi2.GetHeight();
            uint num2 = 0u;
            if (0u < height)
            {
                do
                {
                    void* readAccess = (void*)((byte*)roi2.GetReadAccess() + roi2.GetNextLineBytes() * num2);
                    byte* writeAccess = (byte*)cSVImageROI.GetWriteAccess() + cSVImageROI.GetNextLineBytes() * num2;
                    if (0u < width)
                    {
                        byte* ptr = (byte*)readAccess;
                        // Distance from image row to mask row, so ptr + num3 reads the mask byte
                        // for the same column.
                        nint num3 = (nint)(writeAccess - (byte*)readAccess);
                        uint num4 = width;
                        do
                        {
                            // Only a mask value of exactly 1 marks a saturated pixel; any other
                            // value leaves the pixel as it is.
                            if (*(byte*)(num3 + ptr) == 1)
                            {
                                *(sbyte*)ptr = (sbyte)num;
                            }
                            ptr++;
                            num4 -= 1u;
                        }
                        while (num4 > 0u);
                    }
                    num2 += 1u;
                }
                while (num2 < height);
            }
        }
        /// <summary>
        /// 16-bit version of wm; pixels are read as ushort while the mask stays one byte per pixel.
        /// </summary>
        protected static unsafe void wn(CSVImage roi, CSVImage saturatedPixels)
        {
            CSVImageROI roi2 = roi.GetROI();
            CSVImageROI cSVImageROI = saturatedPixels.GetROI();
            uint imageHeader = roi.GetImageHeader().NofBitsPerChannel - 1;
            // For 16 bits this is 2 << 15 - 1 = 65535; for 12 bits stored in 16, 4095.
            int num = (int)((ulong)(2u << (int)(unchecked((ulong)imageHeader))) - 1uL);
            uint width = roi2.GetWidth();
            uint height = roi2.GetHeight();
            uint num2 = 0u;
            if (0u < height)
            {
                do
                {
                    ushort* ptr = (ushort*)((byte*)roi2.GetReadAccess() + roi2.GetNextLineBytes() * num2);
                    byte* ptr2 = (byte*)cSVImageROI.GetWriteAccess() + cSVImageROI.GetNextLineBytes() * num2;
                    uint num3 = 0u;
                    if (0u < width)
                    {
                        do
                        {
                            if (ptr2[num3] == 1)
                            {
                                ptr[num3] = (ushort)num;
                            }
                            num3 += 1u;
                        }
                        while (num3 < width);
                    }
                    num2 += 1u;
                }
                while (num2 < height);
            }
        }
        /// <summary>
        /// Any depth other than exactly 8 bits goes down the 16-bit path.
        /// </summary>
        public static void RestoreSaturatedPixels(CSVImage img, CSVImage saturatedPixels)
        {
            if (img.GetImageHeader().NofBitsPerChannel == 8u)
            {
                wm(img, saturatedPixels);
            }
            else
            {
                wn(img, saturatedPixels);
            }
        }
        /// <summary>
        /// Scales each 8-bit pixel by max / (max - meanvalue) and clips at max. With meanvalue 55:
        /// 255 / 200, so 100 becomes 127 and 220 is clipped to 255.
        /// </summary>
        protected static unsafe void wo(CSVImageROI srcDstRoi, int meanvalue)
        {
            uint width = srcDstRoi.GetWidth();
            uint height = srcDstRoi.GetHeight();
            uint nofBitsPerChannel = srcDstRoi.GetNofBitsPerChannel() - 1u;
            uint num = (uint)((2L << (int)((ulong)nofBitsPerChannel)) - 1L);
            uint num2 = num - (uint)meanvalue;
            // meanvalue equal to max would divide by zero; the divisor is forced to 1 instead.
            if (num2 == 0u)
            {
                num2 = 1u;
            }
            uint num3 = 0u;
            if (0u < height)
            {
                do
                {
                    byte* ptr = (byte*)srcDstRoi.GetWriteAccess() + srcDstRoi.GetNextLineBytes() * num3;
                    uint num4 = 0u;
                    if (0u < width)
                    {
                        do
                        {
                            uint num5 = (uint)(*(byte*)((long)ptr + (long)((ulong)num4)) * num) / num2;
                            // Clip so a scaled value above max does not wrap when narrowed to a
                            // byte.
                            if (num5 > num)
                            {
                                *(sbyte*)((long)ptr + (long)((ulong)num4)) = (sbyte)num;
                            }
                            else
                            {
                                *(sbyte*)((long)ptr + (long)((ulong)num4)) = (sbyte)num5;
                            }
                            num4 += 1u;
                        }
                        while (num4 < width);
                    }
                    num3 += 1u;
                }
                while (num3 < height);
            }
        }
        /// <summary>
        /// 16-bit version of wo; the product pixel * max is computed in uint, so for 16 bits values
        /// near 65535 square to just under 2^32.
        /// </summary>
        protected static unsafe void wp(CSVImageROI srcDstRoi, int meanvalue)
        {
            uint width = srcDstRoi.GetWidth();
            uint height = srcDstRoi.GetHeight();
            uint nofBitsPerChannel = srcDstRoi.GetNofBitsPerChannel() - 1u;
            uint num = (uint)((2L << (int)((ulong)nofBitsPerChannel)) - 1L);
            uint num2 = num - (uint)meanvalue;
            if (num2 == 0u)
            {
                num2 = 1u;
            }
            uint num3 = 0u;
            if (0u < height)
            {
                do
                {
                    ushort* ptr = (ushort*)((byte*)srcDstRoi.GetWriteAccess() + srcDstRoi.GetNextLineBytes() * num3);
                    uint num4 = 0u;
                    if (0u < width)
                    {
                        do
                        {
                            // Byte offset num4 * 2 addresses the num4-th 16-bit pixel in the row.
                            uint num5 = (uint)(*(ushort*)((byte*)ptr + num4 * 2u) * num) / num2;
                            if (num5 > num)
                            {
                                *(short*)((byte*)ptr + num4 * 2u) = (short)num;
                            }
                            else
                            {
                                *(short*)((byte*)ptr + num4 * 2u) = (short)num5;
                            }
                            num4 += 1u;
                        }
                        while (num4 < width);
                    }
                    num3 += 1u;
                }
                while (num3 < height);
            }
        }
        /// <summary>
        /// Stretches brightness in place; meanvalue is expected between 0 and the maximum pixel
        /// value.
        /// </summary>
        public static void FullRangeAdaption(CSVImageROI srcDstRoi, int meanvalue)
        {
            if (srcDstRoi.GetNofBitsPerChannel() == 8u)
            {
                wo(srcDstRoi, meanvalue);
            }
            else
            {
                wp(srcDstRoi, meanvalue);
            }
        }
    }
}
