using System;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging
{
    public partial class SVConversion
    {
        /// <summary>
        /// Converts a 1-channel ROI of 8 to 16 bits to an 8-bit image: srcMinPixVal and below give 0,
        /// srcMaxPixVal and above give 255, values between are scaled linearly.
        /// </summary>
        public static unsafe void Grey16To8(CSVImageROI SrcRoi, out CSVImage ImgDst, uint srcMinPixVal, uint srcMaxPixVal)
        {
            uint bits = SrcRoi.GetNofBitsPerChannel();
            if (SrcRoi.GetNofChannels() != 1 || bits < 8 || bits > 16)
            {
                throw new CSVImagingException(-1, "Invalid source image format");
            }
            if (srcMinPixVal > srcMaxPixVal)
            {
                throw new CSVImagingException(-1, "Invalid range for MinPxVal,MaxPxVal");
            }

            ImgDst = new CSVImage();
            ImgDst.Create(SrcRoi.GetWidth(), SrcRoi.GetHeight(), 8, 1, false);

            // an 8-bit source is read one byte per pixel, so its table has 256 entries
            byte[] aLookupTable = new byte[bits == 8 ? 256 : 65536];
            for (uint v = 0; v < aLookupTable.Length; v++)
            {
                if (v <= srcMinPixVal)
                    aLookupTable[v] = 0;
                else if (v >= srcMaxPixVal)
                    aLookupTable[v] = 255;
                else
                    aLookupTable[v] = (byte)(255.0 * (v - srcMinPixVal) / (srcMaxPixVal - srcMinPixVal) + 0.5);
            }

            CSVImageROI DstRoi = ImgDst.GetROI();
            fixed (byte* paLookupTable = aLookupTable)
            {
                if (bits == 8)
                    Grey16To8FromLookup8(paLookupTable, SrcRoi, DstRoi);
                else
                    Grey16To8FromLookup16(paLookupTable, SrcRoi, DstRoi);
            }
        }

        /// <summary>
        /// The pixel values of a 1-channel 8- or 16-bit ROI, line by line.
        /// </summary>
        public static unsafe double[] RoiToArray(CSVImageROI roi)
        {
            uint bits = roi.GetNofBitsPerChannel();
            if (roi.GetNofChannels() != 1 || bits < 8 || bits > 16)
            {
                throw new CSVImagingException(-1, "Invalid source image format");
            }
            uint width = roi.GetWidth();
            uint height = roi.GetHeight();
            double[] aValues = new double[width * height];
            for (uint iy = 0; iy < height; iy++)
            {
                byte* pLine = roi.GetReadAccess() + roi.GetNextLineBytes() * iy;
                for (uint ix = 0; ix < width; ix++)
                {
                    aValues[iy * width + ix] = bits == 8 ? pLine[ix] : ((ushort*)pLine)[ix];
                }
            }
            return aValues;
        }
    }
}
