using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging.OpenCV
{
    /// <summary> <!-- SVBlobberOpenCV -->
    /// Blob labelling (in place of cvBlob's cvLabel and cvFilterByArea) and the Hough circle
    /// finder. Positions are relative to the given ROI.
    /// </summary> <!-- SVBlobberOpenCV -->
    public partial class SVBlobberOpenCV : IDisposable
    {
        /// <summary>
        /// Labels the 8-connected non-zero areas of a single-channel 8-bit ROI and keeps those of
        /// at least uiMinArea pixels. With a mask, only pixels where the mask is non-zero count.
        /// </summary>
        public static SVBlobberResultOpenCV Label(CSVImageROI RoiSrc, CSVImage ImgMask, uint uiMinArea)
        {
            if (ImgMask == null)
                return Label(RoiSrc, uiMinArea, uint.MaxValue);

            using (CSVImage masked = new CSVImage())
            {
                masked.Create(RoiSrc.GetWidth(), RoiSrc.GetHeight(), RoiSrc.GetNofBitsPerChannel(), RoiSrc.GetNofChannels(), false);
                SvCv.SvImg src = SvCv.From(RoiSrc), mask = SvCv.From(ImgMask), dst = SvCv.From(masked);
                SvCv.Check(SvCv.svcv_arith(SVArithmetic.OP_AND, ref src, ref mask, ref dst, 1));
                return Label(masked.GetROI(), uiMinArea, uint.MaxValue);
            }
        }

        /// <summary>
        /// Labels the 8-connected non-zero areas of a single-channel 8-bit ROI and keeps those with
        /// an area from uiMinArea to uiMaxArea pixels, numbered by their first pixel in raster
        /// order.
        /// </summary>
        public static SVBlobberResultOpenCV Label(CSVImageROI RoiSrc, uint uiMinArea, uint uiMaxArea)
        {
            SvCv.SvImg src = SvCv.From(RoiSrc);
            IntPtr labels;
            int count;
            SvCv.Check(SvCv.svcv_label(ref src, uiMinArea, uiMaxArea, out labels, out count));
            try
            {
                return new SVBlobberResultOpenCV(labels, count);
            }
            catch
            {
                SvCv.svcv_label_release(labels);
                throw;
            }
        }

        /// <summary>
        /// Finds circles with the Hough gradient method (cvHoughCircles) and returns them as
        /// CSVBlobCircle. The ROI is taken as 8-bit gray (16-bit data divided by 256). With
        /// bPreprocess the gray image is first gamma corrected (gamma other than 1), smoothed with
        /// a Gaussian of 2 * iSmoothRadius + 1 and dilated with a disc of 2 * iDilationRadius + 1
        /// (radius 0 skips the step). dScale is the inverse accumulator resolution (dp), iCanny
        /// the upper Canny threshold, iAccumThresh the accumulator threshold of a centre. When
        /// ImgDebug is given, the circles found are drawn into it.
        /// </summary>
        public static List<CSVBlob> FindCircles(CSVImageROI RoiSrc, CSVImage ImgDebug, double dScale, int iMinDist, int iCanny, bool bPreprocess,
            int iAccumThresh, int iMinRadius, int iMaxRadius, int iSmoothRadius, int iDilationRadius, double dGamma)
        {
            List<CSVBlob> circles = new List<CSVBlob>();
            using (CSVImage gray = new CSVImage())
            {
                gray.Create(RoiSrc.GetWidth(), RoiSrc.GetHeight(), 8, 1, false);
                SvCv.SvImg src = SvCv.From(RoiSrc), work = SvCv.From(gray);
                SvCv.Check(SvCv.svcv_convert_scale(ref src, ref work, RoiSrc.GetNofBitsPerChannel() == 16 ? 1.0 / 256.0 : 1.0, 0));

                if (bPreprocess)
                {
                    if (dGamma > 0 && dGamma != 1)
                    {
                        byte[] lut = new byte[256];
                        for (int i = 0; i < 256; i++)
                            lut[i] = (byte)Math.Round(255.0 * Math.Pow(i / 255.0, dGamma));
                        SvCv.Check(SvCv.svcv_lut(ref work, ref work, lut));
                    }
                    if (iSmoothRadius > 0)
                        SvCv.Check(SvCv.svcv_smooth(ref work, ref work, (int)SVFiltering.eSmoothType.GAUSSIAN, 2 * iSmoothRadius + 1, 0, 0, 0));
                    if (iDilationRadius > 0)
                        SvCv.Check(SvCv.svcv_morph(ref work, ref work, 2 * iDilationRadius + 1, 2 * iDilationRadius + 1, (int)SVMorphology.eShape.ELLIPSE, 1));
                }

                float[] xyr = new float[3 * 4096];
                int n;
                SvCv.Check(SvCv.svcv_hough_circles(ref work, Math.Max(1.0, dScale), Math.Max(1, iMinDist), Math.Max(1, iCanny), Math.Max(1, iAccumThresh),
                    iMinRadius, iMaxRadius, xyr, xyr.Length / 3, out n));
                n = Math.Min(n, xyr.Length / 3);

                SvCv.SvImg debug = ImgDebug != null ? SvCv.From(ImgDebug) : default(SvCv.SvImg);
                for (int i = 0; i < n; i++)
                {
                    int x = (int)Math.Round(xyr[3 * i]), y = (int)Math.Round(xyr[3 * i + 1]);
                    circles.Add(new CSVBlobCircle(x, y, xyr[3 * i + 2]));
                    if (ImgDebug != null)
                        SvCv.Check(SvCv.svcv_draw_circle(ref debug, x, y, (int)Math.Round(xyr[3 * i + 2]), 255, 1));
                }
            }
            return circles;
        }

        /// <summary>
        /// Private so that the class is used only through its static methods.
        /// </summary>
        private SVBlobberOpenCV()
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
