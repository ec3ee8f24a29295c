/*
 * Rates how sharp or focused a single-channel ROI is, as a value capped at 1. The ImageSharpness
 * variants divide twice the pixel standard deviation by a grey range. That range comes from black
 * and white levels given by the caller, from percentiles of a reference area's histogram, or from
 * the full bit depth. FocusValue instead walks the raw pixel rows through pointers, with helpers
 * for 8-bit and 16-bit pixels. The helpers sum either squared deviations from the mean or squared
 * differences of adjacent pixel pairs, and FocusValue turns that sum into a root mean, scaled by a
 * factor taken from the bit depth.
 */
using System;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging
{
    /// <summary>
    /// SIP++ compatible class for image sharpness calculation.
    /// </summary>
    public class SVImageSharpness
    {
        private SVImageSharpness()
        {
        }

        /// <summary>
        /// Returns min(1, 2·stdDev / (white − black)); for example, stdDev 32 with black 0 and
        /// white 255 gives 64/255 ≈ 0.251. An empty or inverted range returns 0 before any
        /// division.
        /// </summary>
        public static double ImageSharpness(CSVImageROI roi, double referenceBlackCounts, double referenceWhiteCounts)
        {
            if (referenceBlackCounts >= referenceWhiteCounts)
                return 0;
            else
            {
                double stdDev = SVStatistics.StdDev(SVConversion.RoiToArray(roi));

                return Math.Min(1, stdDev * 2 / (referenceWhiteCounts - referenceBlackCounts));
            }
        }

        public static double ImageSharpness(CSVImageROI roi, CSVImageROI referenceArea)
        {
            int sum = 0;
            int first = 0, last = 0;
            SVIPHistogram hist = SVIPHistogram.Create(referenceArea, null);

            int[] aHist = hist.Values;
            // The black and white levels are the 0.5% and 99.95% points of the cumulative
            // histogram; with an Area of 10000 the thresholds are 50 and 9995.
            int low = (int)(hist.Area * 0.005);
            int high = (int)(hist.Area * 0.9995);

            int referenceBlackCounts = 0, referenceWhiteCounts = 0;

            // Each level ends as the last bin index whose running total is still at or below its
            // threshold, so it stays 0 if the first bin alone exceeds that threshold.
            for (int i = 0; i < hist.MaxColor; i++)
            {
                sum += aHist[i];
                if (sum <= low)
                    referenceBlackCounts = i;
                if (sum <= high)
                    referenceWhiteCounts = i;
            }

            first = referenceBlackCounts;
            last = referenceWhiteCounts;

            if (first >= last)
                return 0;
            else
            {
                double stdDev = SVStatistics.StdDev(SVConversion.RoiToArray(roi));
                return Math.Min(1, stdDev * 2 / (last - first));
            }

        }

        public static double ImageSharpnessAbsolute(CSVImageROI roi)
        {
            // The full range of the bit depth is used, e.g. 255 for 8 bits, so the result is
            // 2·stdDev/255 there.
            double maxCounts = (1 << (int)roi.GetNofBitsPerChannel()) - 1;
            double minCounts = 0;

            if (maxCounts <= minCounts)
                return 0;
            else
            {
                double stdDev = SVStatistics.StdDev(SVConversion.RoiToArray(roi));
                double sharpness = stdDev * 2 / (maxCounts - minCounts);
                return Math.Min(1, sharpness);
            }

        }

        unsafe public static double FocusValue(CSVImageROI roi, FocusMethod focusMethod)
        {
            double focusValue = 0;

            if (roi.GetNofChannels() != 1)
            {
                throw new CSVImagingException(-1, "Only images with 1 channel are supported!");
            }
            int bitdepth = (int)roi.GetNofBitsPerChannel();
            //only 8 and 16 bits are supported
            if (bitdepth != 8 && bitdepth != 16)
            {
                throw new CSVImagingException(-1, "Only images with 8 or 16 bits depth are supported!");
            }

            int width = (int)roi.GetWidth();
            int height = (int)roi.GetHeight();
            int stride = (int)roi.GetNextLineBytes();

            // Focus methods other than the two handled here fall through and return 0.
            switch (focusMethod)
            {
                case FocusMethod.Variance:
                    {
                        focusValue = 0;
                        double mean = SVStatistics.Mean(SVConversion.RoiToArray(roi));
                        // Divides by 2^(bits−1)−1, which is 127 for 8 bits and 32767 for 16 bits,
                        // so the result is the RMS deviation from the mean relative to half the
                        // range.
                        double normalizingFactor = (1 << (bitdepth - 1)) - 1;

                        if (bitdepth == 8)
                        {
                            byte* src = roi.GetReadAccess();
                            focusValue = ComputeFocusValueFcia8(src, mean, width, height, stride);
                        }
                        else if (bitdepth == 16)
                        {
                            ushort* src = (ushort*)roi.GetReadAccess();
                            focusValue = ComputeFocusValueFcia16(src, mean, width, height, stride);
                        }
                        return Math.Min(1, Math.Sqrt(focusValue / (height * width)) / normalizingFactor);

                    }
                case FocusMethod.SquaredGradient:
                    {
                        focusValue = 0;
                        // Divides by 2^bits, i.e. 256 for 8 bits. The sum covers only the pixel
                        // pairs, but it is averaged over every pixel: a 4×1 row whose two pairs
                        // each differ by 16 gives 512/4 = 128, sqrt ≈ 11.31, /256 ≈ 0.044.
                        double normalizingFactor = (1 << bitdepth);

                        if (bitdepth == 8)
                        {
                            byte* src = roi.GetReadAccess();
                            focusValue = ComputeFocusValueFsg8(src, width, height, stride);
                        }
                        else if (bitdepth == 16)
                        {
                            ushort* src = (ushort*)roi.GetReadAccess();
                            focusValue = ComputeFocusValueFsg16(src, width, height, stride);
                        }
                        return Math.Min(1, Math.Sqrt(focusValue / (height * width)) / normalizingFactor);
                    }
                default: break;
            }

            return 0.0;
        }


        /// <summary>
        /// Adds the squared deviation from the given mean for every pixel of each row and moves
        /// down one row by adding the byte stride.
        /// </summary>
        unsafe private static double ComputeFocusValueFcia8(byte* src, double mean, int width, int height, int stride)
        {
            int x, y;
            byte* row;
            double diff;
            int maxX = width - 1;
            double focusValue = 0.0;

            if (height > 0)
            {
                row = src;
                for (y = height; y > 0; y--)
                {
                    for (x = 0; x <= maxX; x++)
                    {
                        diff = ((int)row[x]) - mean;
                        focusValue += diff * diff;
                    }
                    row = row + stride;
                }
            }
            return focusValue;
        }

        unsafe private static double ComputeFocusValueFcia16(ushort* src, double mean, int width, int height, int stride)
        {
            int x, y;
            ushort* row;
            double focusValue = 0.0;
            int maxX = width - 1;
            double diff;
            // The byte stride is halved and then doubled, so an odd stride is rounded down to even
            // (2051 becomes 2050). The row pointer is then advanced as a byte pointer by that
            // amount.
            stride = stride >> 1;
            int doubleStride = stride << 1;

            if (height > 0)
            {
                row = src;
                for (y = height; y > 0; y--)
                {
                    for (x = 0; x <= maxX; x++)
                    {
                        diff = ((int)row[x]) - mean;
                        focusValue += (diff * diff);
                    }
                    row = (ushort*)((byte*)row + doubleStride);
                }
            }
            return focusValue;
        }

        unsafe private static double ComputeFocusValueFsg8(byte* src, int width, int height, int stride)
        {
            int x, y;
            byte* row;
            double focusValue = 0.0;
            int maxX = width - 1;
            double diff;

            if (height > 0)
            {
                row = src;
                for (y = height; y > 0; y--)
                {
                    // Pixels are taken in disjoint pairs (0,1), (2,3) and so on. With width 5 the
                    // loop runs for x = 0 and x = 2, and the last pixel is never used.
                    for (x = 0; x < maxX; x += 2)
                    {
                        diff = ((int)row[x]) - ((int)row[x + 1]);
                        focusValue += (diff * diff);
                    }
                    row = row + stride;
                }
            }
            return focusValue;
        }


        unsafe private static double ComputeFocusValueFsg16(ushort* src, int width, int height, int stride)
        {
            int x, y;
            ushort* row;
            double focusValue = 0.0;
            int maxX = width - 1;
            double diff, val1;

            stride = stride >> 1;
            int doubleStride = stride << 1;

            if (height > 0)
            {
                row = src;
                for (y = height; y > 0; y--)
                {
                    // Uses the same disjoint pairing as the 8-bit version, with the row step
                    // handled like the 16-bit variance helper.
                    for (x = 0; x < maxX; x += 2)
                    {
                        val1 = (row[x]);
                        diff = val1 - row[x + 1];
                        focusValue += (diff * diff);
                    }
                    row = (ushort*)((byte*)row + doubleStride);
                }
            }
            return focusValue;
        }


    }
}
