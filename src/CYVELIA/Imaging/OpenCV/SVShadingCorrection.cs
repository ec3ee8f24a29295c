/*
 * Evens out uneven brightness of single-channel 8- to 16-bit images with fixed-point gain
 * coefficients. CalcCoeffsFromRefImage turns a reference image into a 16-bit coefficient image.
 * Per pixel it holds the gain that lifts that pixel to the reference's largest value. DoCorrection
 * multiplies a source image or ROI by these gains and clips the result to the gray range. All work
 * happens in static methods, and the class holds no per-instance state.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using CYVELIA.SVLib;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging.OpenCV
{
    public class SVShadingCorrection : IDisposable
    {
        #region Member

        /// <summary>
        /// Fixed-point scale in which 8192 = 2^13 stands for gain 1.0. The correction loops shift
        /// right by 13 to undo it, so the two must stay in step.
        /// </summary>
        protected static uint m_COEFF_BASE = 8192;
        #endregion

        #region Constructors

        /// <summary>
        /// Private, so the class is used only through its static methods.
        /// </summary>
        private SVShadingCorrection()
        {
        }

        #endregion

        #region Deconstructor

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Optionally resizes the reference by subSampling, takes its maximum as the target value
        /// and builds gains limited to the open range 0.1 to 10. The result has the size of the
        /// image actually used, so with subSampling &gt; 1 it matches the resized reference and not
        /// shadingRef. The full-image DoCorrection then accepts only sources of that size. The
        /// caller owns the returned image.
        /// </summary>
        public static CSVImage CalcCoeffsFromRefImage(
            CSVImage shadingRef,
            int subSampling)
        {
            CSVImageROI refRoi;

            {
                CSVImage shadingRefLo = null;

                // A subSampling of 1 or less uses the reference as it is.
                if (subSampling > 1)
                {
                    SVGeometry.Resize(
                        shadingRef,
                        out shadingRefLo,
                        (double)subSampling,
                        SVGeometry.eInterpolationMode.BICUBIC);



                }

                if (shadingRefLo != null)
                    refRoi = shadingRefLo.GetROI();
                else
                    refRoi = shadingRef.GetROI();

                double minGrayVal;
                double refValue;
                int dummyLoc = 0;

                // Only the maximum is used; the four location outputs all go to one discarded
                // variable.
                SVStatistics.MinMax(refRoi, out minGrayVal, out refValue, out dummyLoc, out dummyLoc, out dummyLoc, out dummyLoc);

                CSVImage pCoeffImg;

                unsafe
                {
                    // Only 8-bit references take the byte path; every other depth is read as
                    // 16-bit.
                    if (refRoi.GetNofBitsPerPixel() == 8)
                    {
                        pCoeffImg = callRunUint8(
                            refRoi,
                            (float)refValue,
                            0.1f, 10f);
                    }
                    else
                    {
                        pCoeffImg = callRunUint16(
                            refRoi,
                            (float)refValue,
                            0.1f, 10f);

                    }
                }

                // Released here because only the coefficient image leaves this method.
                if (shadingRefLo != null)
                    shadingRefLo.Dispose();

                return pCoeffImg;
            }
        }

        /// <summary>
        /// The coefficient image is indexed in the coordinates of the ROI's parent image. The ROI's
        /// upper-left point selects the matching coefficient window, which must lie inside coeffs.
        /// dstImg is a new image of the ROI's size and format.
        /// </summary>
        public static void DoCorrection(
            CSVImageROI srcRoi,
            CSVImage coeffs,
            out CSVImage dstImg)
        {
            if (srcRoi.GetNofChannels() != 1 ||
                srcRoi.GetNofBitsPerChannel() < 8 ||
                srcRoi.GetNofBitsPerChannel() > 16)
                throw new COCVException(
                    -1,
                    "Unsupported source image format");

            if ((srcRoi.GetPointUpperLeft().X +
                (int)srcRoi.GetWidth()) > coeffs.GetWidth() ||
                (srcRoi.GetPointUpperLeft().Y +
                (int)srcRoi.GetHeight()) > coeffs.GetHeight())
                throw new COCVException(
                    -1,
                    "ROI bigger than the coeff image");

            dstImg = new CSVImage();

            dstImg.Create(
                srcRoi.GetWidth(),
                srcRoi.GetHeight(),
                srcRoi.GetNofBitsPerChannel(),
                srcRoi.GetNofChannels(),
                false);

            // Depths of 9 to 16 bits take the 16-bit path, with clipping at 2^bits - 1, e.g. 4095
            // for 12 bits per pixel.
            if (srcRoi.GetNofBitsPerChannel() == 8)
                callDoCorrectionUint8(srcRoi, coeffs, dstImg.GetROI());
            else
                callDoCorrectionUint16(srcRoi, coeffs, dstImg.GetROI());
        }

        public static void DoCorrection(
            CSVImage srcImg,
            CSVImage coeffs,
            out CSVImage dstImg)
        {
            // A full image must match the coefficient image exactly, while the ROI overload only
            // needs the ROI to fit inside it.
            if (srcImg.GetWidth() != coeffs.GetWidth() ||
                srcImg.GetHeight() != coeffs.GetHeight())
                throw new COCVException(
                    -1,
                    "Image size differs from the coeff image size");

            DoCorrection(srcImg.GetROI(), coeffs, out dstImg);
        }
        /// <summary>
        /// Computes refValue / pixel for every pixel. A gain strictly between minCorrFactor and
        /// maxCorrFactor is stored as gain * 8192, anything else as 8192 (gain 1). With refValue
        /// 200, pixel 100 gives 2 and is stored as 16384, and pixel 10 gives 20, out of range, so
        /// 8192. Pixel 0 gives infinity, or NaN when refValue is 0; both fail the test and also
        /// yield 8192.
        /// </summary>
        protected unsafe static CSVImage callRunUint8(
            CSVImageROI refRoi,
            float refValue,
            float minCorrFactor,
            float maxCorrFactor)
        {
             // A maxCorrFactor above 10 is rejected; CalcCoeffsFromRefImage passes exactly 10.
             if (maxCorrFactor > 10)
                throw new COCVException(
                        -1,
                        "Maximum correction factor out of range");
        
            CSVImage pCoeffImg = new CSVImage();
            pCoeffImg
                    .Create(
                        refRoi.GetWidth(),
                        refRoi.GetHeight(),
                        16,
                        1,
                        false);

                CSVImageROI coeffRoi = pCoeffImg.GetROI();

                uint width = coeffRoi.GetWidth();
                uint height = coeffRoi.GetHeight();

                for (uint l = 0; l < height; ++l)
                {
                    // Each row start is found from its own stride, since rows can be padded.
                    byte* refRoiData = (byte*)((long)refRoi.GetReadAccess() +
                        (int)(refRoi.GetNextLineBytes() * l));

                    ushort* coeffData = (ushort*)((long)coeffRoi.GetWriteAccess() +
                        (int)(coeffRoi.GetNextLineBytes() * l));

                    for (uint p = 0; p < width; ++p)
                    {
                        float tmp;


                        tmp = (float)refValue / (float)refRoiData[p];

                        if (tmp > minCorrFactor &&
                            tmp < maxCorrFactor)
                        {
                            // 16 bits hold gains below 8; a larger one is stored as the
                            // largest coefficient instead of wrapping to a small gain.
                            coeffData[p] =
                                (ushort)Math.Min((uint)(tmp * m_COEFF_BASE), 0xFFFFu);
                        }
                        else
                        {
                            coeffData[p] = (ushort)m_COEFF_BASE;
                        }
                    }
                }
            return pCoeffImg;
        }
        /// <summary>
        /// Same as callRunUint8 but for 16-bit references; the coefficient pointer advances per
        /// pixel while the reference row is indexed by p.
        /// </summary>
        protected unsafe static CSVImage callRunUint16(
            CSVImageROI refRoi,
            float refValue,
            float minCorrFactor,
            float maxCorrFactor)
        {
            if (maxCorrFactor > 10)
                throw new COCVException(
                        -1,
                        "Maximum correction factor out of range");
            
            ushort* refRoiData;
            ushort* coeffData;

            CSVImage pCoeffImg = new CSVImage();
            pCoeffImg
                .Create(
                    refRoi.GetWidth(),
                    refRoi.GetHeight(),
                    16,
                    1,
                    false);

            CSVImageROI coeffRoi = pCoeffImg.GetROI();

            uint width = coeffRoi.GetWidth();
            uint height = coeffRoi.GetHeight();

            for (uint l = 0; l < height; ++l)
            {
                refRoiData = (ushort*)((long)refRoi.GetReadAccess() +
                    (int)(refRoi.GetNextLineBytes() * l));

                coeffData = (ushort*)((long)coeffRoi.GetWriteAccess() +
                    (int)(coeffRoi.GetNextLineBytes() * l));

                for (uint p = 0; p < width; ++p)
                {
                    float tmp;

                    tmp = (float)refValue / (float)refRoiData[p];

                    if (tmp > minCorrFactor &&
                        tmp < maxCorrFactor)
                        // Gains of 8 and more are stored as the largest coefficient, as above.
                        *coeffData = (ushort)Math.Min((uint)(tmp * m_COEFF_BASE), 0xFFFFu);
                    else
                        *coeffData = (ushort)m_COEFF_BASE;

                    ++coeffData;
                }
            }
            return pCoeffImg;
        }
        /// <summary>
        /// Output = (coefficient * source) &gt;&gt; 13, limited to maxGray. With coefficient 16384
        /// (gain 2), source 100 gives 200, and source 200 gives 400, which is clipped to 255. The
        /// coefficient window starts at the source ROI's upper-left point, matching the bounds
        /// check in DoCorrection.
        /// </summary>
        protected unsafe static void callDoCorrectionUint8(
            CSVImageROI srcRoi,
            CSVImage coeffs,
            CSVImageROI dstRoi)
        {
            uint maxGray =
                (uint)(Math.Pow(2, srcRoi.GetNofBitsPerPixel()) - 1);
          
                byte* srcData;
                byte* dstData;
                ushort* coeffData;

                {
                    uint widthRow = dstRoi.GetWidth();
                    uint nofRows = dstRoi.GetHeight();

                    CSVImageROI coeffRoi =
                        coeffs.GetROI(
                            (uint)srcRoi.GetPointUpperLeft().X,
                            (uint)srcRoi.GetPointUpperLeft().Y,
                            srcRoi.GetWidth(),
                            srcRoi.GetHeight());

                	for (uint l = 0; l < nofRows; ++l)
                	{
                        srcData = (byte*)((long)srcRoi.GetReadAccess() +
                            (int)(srcRoi.GetNextLineBytes() * l));

                        coeffData = (ushort*)((long)coeffRoi.GetReadAccess() +
                            (int)(coeffRoi.GetNextLineBytes() * l));

                        dstData = (byte*)((long)dstRoi.GetWriteAccess() +
                            (int)(dstRoi.GetNextLineBytes() * l));

                        for (uint p = 0; p < widthRow; ++p)
                        {
                            uint result = 
                                ((uint)(*coeffData * *srcData)) >>
                                13;

                            // A result equal to maxGray also ends as maxGray, through the else
                            // branch.
                            if (result < maxGray)
                                *dstData = (byte)result;
                            else
                                *dstData = (byte)maxGray;

                            ++srcData;
                            ++coeffData;
                            ++dstData;
                        }
                	}
                }
            }
        /// <summary>
        /// 16-bit counterpart of callDoCorrectionUint8, with the same formula and clipping at
        /// 2^bits - 1.
        /// </summary>
        protected unsafe static void callDoCorrectionUint16(
            CSVImageROI srcRoi,
            CSVImage coeffs,
            CSVImageROI dstRoi)
        {
            uint maxGray =
                (uint)(Math.Pow(2, srcRoi.GetNofBitsPerPixel()) - 1);

            ushort* dstData;
            ushort* srcData;
            ushort* coeffData;

            {
                uint widthRow = dstRoi.GetWidth();
                uint nofRows = dstRoi.GetHeight();

                CSVImageROI coeffRoi =
                    coeffs.GetROI(
                        (uint)srcRoi.GetPointUpperLeft().X,
                        (uint)srcRoi.GetPointUpperLeft().Y,
                        srcRoi.GetWidth(),
                        srcRoi.GetHeight());

                for (uint l = 0; l < nofRows; ++l)
                {
                    srcData = (ushort*)((long)srcRoi.GetReadAccess() +
                        (int)(srcRoi.GetNextLineBytes() * l));

                    coeffData = (ushort*)((long)coeffRoi.GetReadAccess() +
                        (int)(coeffRoi.GetNextLineBytes() * l));

                    dstData = (ushort*)((long)dstRoi.GetWriteAccess() +
                        (int)(dstRoi.GetNextLineBytes() * l));

                    // Byte distance from the destination row to the source row. Adding it to the
                    // advancing dstData reads the source pixel in the same column, so only two
                    // pointers need incrementing.
                    nint pp = (nint)((byte*)srcData - (byte*)dstData);

                    // Counts down over widthRow pixels, since the column index itself is not used.
                    for (uint p = widthRow; p > 0; --p)
                    {
                        uint result =
                            ((uint)(*((ushort*)(pp + (byte*)dstData)) * *coeffData)) >> 13;

                        if (result < maxGray)
                            *dstData = (ushort)result;
                        else
                            *dstData = (ushort)maxGray;

                        ++dstData;
                        ++coeffData;
                    }
                }
            }
        }
        #endregion
    }
}
