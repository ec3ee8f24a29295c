using System;
using System.Runtime.InteropServices;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging.OpenCV
{
    /// <summary> <!-- SVEdgeDetection -->
    /// Edge detection (cvSmooth, cvCanny).
    /// </summary> <!-- SVEdgeDetection -->
    public partial class SVEdgeDetection : IDisposable
    {
        /// <summary>
        /// Canny edges of a single-channel ROI into ImgDst (created as 8-bit, edges 255). The ROI
        /// is taken as 8-bit gray (16-bit data divided by 256), mean filtered over iBlurSize x
        /// iBlurSize when iBlurSize is above 0, then Gaussian smoothed with dSigma; dThreshold is
        /// the upper hysteresis threshold and half of it the lower. ImgSmoothed, when given,
        /// receives the smoothed gray image; ImgMask, when given, keeps edges only where it is
        /// non-zero.
        /// </summary>
        public static void Canny(CSVImageROI RoiSrc, double dSigma, int iBlurSize, double dThreshold, CSVImage ImgSmoothed, CSVImage ImgMask, CSVImage ImgDst)
        {
            if (ImgDst == null)
                throw new COCVException(-333, "Destination image is not referenced to an object");

            using (CSVImage gray = new CSVImage())
            {
                gray.Create(RoiSrc.GetWidth(), RoiSrc.GetHeight(), 8, 1, false);
                SvCv.SvImg src = SvCv.From(RoiSrc), work = SvCv.From(gray);
                SvCv.Check(SvCv.svcv_convert_scale(ref src, ref work, RoiSrc.GetNofBitsPerChannel() == 16 ? 1.0 / 256.0 : 1.0, 0));
                if (iBlurSize > 0)
                    SvCv.Check(SvCv.svcv_smooth(ref work, ref work, (int)SVFiltering.eSmoothType.BLUR, iBlurSize, iBlurSize, 0, 0));
                if (dSigma > 0)
                    SvCv.Check(SvCv.svcv_smooth(ref work, ref work, (int)SVFiltering.eSmoothType.GAUSSIAN, 0, 0, dSigma, dSigma));
                if (ImgSmoothed != null)
                {
                    ImgSmoothed.Create(gray.GetImageHeader(), false);
                    SvCv.SvImg smoothed = SvCv.From(ImgSmoothed);
                    SvCv.Check(SvCv.svcv_convert_scale(ref work, ref smoothed, 1, 0));
                }

                ImgDst.Create(RoiSrc.GetWidth(), RoiSrc.GetHeight(), 8, 1, false);
                SvCv.SvImg dst = SvCv.From(ImgDst);
                SvCv.Check(SvCv.svcv_canny(ref work, ref dst, dThreshold / 2, dThreshold, 3));
                if (ImgMask != null)
                {
                    SvCv.SvImg mask = SvCv.From(ImgMask);
                    SvCv.Check(SvCv.svcv_arith(SVArithmetic.OP_AND, ref dst, ref mask, ref dst, 1));
                }
            }
        }

        /// <summary>
        /// Private so that the class is used only through its static methods.
        /// </summary>
        private SVEdgeDetection()
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
