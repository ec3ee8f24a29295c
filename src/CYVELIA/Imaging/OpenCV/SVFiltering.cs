using System;
using SVAPI = CYVELIA.LORROLIO;
using System.Security.Permissions;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;

namespace CYVELIA.Imaging.OpenCV {
    /// <summary> <!-- SVFiltering -->
    /// Filteringのラッピングのクラスです。
    /// </summary> <!-- SVFiltering -->
    public partial class SVFiltering : IDisposable
    {
        /// <summary>
        /// The implicit values are 0–4, in OpenCV's CV_BLUR_NO_SCALE…CV_BILATERAL order. Reordering
        /// changes the number each name carries.
        /// </summary>
        public enum eSmoothType
        {
            BLUR_NO_SCALE,
            BLUR,
            GAUSSIAN,
            MEDIAN,
            BILATERAL
        }
        /// <summary> <!-- Smooth -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのSmooth処理
        /// </summary> <!-- Smooth -->
        public static void Smooth(CSVImage ImgSrc, out CSVImage ImgDst, eSmoothType smoothType, int param1, int param2, double param3, double param4)
        {
            // The output copies the source header, so size, depth and channels match. The four
            // parameters go to the ROI overload unchanged.
            ImgDst = new SVAPI.CSVImage();
            ImgDst.Create(ImgSrc.GetImageHeader(), false);

            Smooth(ImgSrc.GetROI(), ImgDst.GetROI(), smoothType, param1, param2, param3, param4);
        }

        /// <summary> <!-- SmoothGaussian -->
        /// SmoothGaussian Smooth for ガウシアンFilter
        /// <remarks> smoothType: GAUSSIAN  </remarks>
        /// </summary> <!-- SmoothGaussian -->
        public static void SmoothGaussian(CSVImage ImgSrc, out CSVImage ImgDst, int apertureWidth)/*param1*/
        {
            ImgDst = new SVAPI.CSVImage();
            ImgDst.Create(ImgSrc.GetImageHeader(), false);

            SVAPI.CSVImageROI RoiDst;
            RoiDst = ImgDst.GetROI();
            // Height 0 and sigma 0 are passed. In cvSmooth these mean a square aperture and a
            // sigma derived from the aperture size.
            Smooth(ImgSrc.GetROI(), RoiDst, SVFiltering.eSmoothType.GAUSSIAN, apertureWidth, 0/*apertureHeight*/, 0, 0);
        }

        /// <summary> <!-- SmoothGaussian -->
        /// SmoothGaussian Smooth for ガウシアンFilter
        /// <remarks> smoothType: GAUSSIAN  </remarks>
        /// </summary> <!-- SmoothGaussian -->
        public static void SmoothGaussian(SVAPI.CSVImageROI RoiSrc, SVAPI.CSVImageROI RoiDst, int apertureWidth)/*param1*/
        {
            // Uses the same zero height and sigmas as the image overload.
            Smooth(RoiSrc, RoiDst, SVFiltering.eSmoothType.GAUSSIAN, apertureWidth, 0, 0, 0);
        }

        /// <summary> <!-- Smooth -->
        /// SV.SVAPI.CSVImageROIからSV.SVAPI.CSVImageROIのSmooth処理 (cvSmooth parameters)
        /// </summary> <!-- Smooth -->
        public static void Smooth(SVAPI.CSVImageROI RoiSrc, SVAPI.CSVImageROI RoiDst, eSmoothType smoothType, int param1, int param2, double param3, double param4)
        {
            SvCv.SvImg src = SvCv.From(RoiSrc), dst = SvCv.From(RoiDst);
            SvCv.Check(SvCv.svcv_smooth(ref src, ref dst, (int)smoothType, param1, param2, param3, param4));
        }

        /// <summary> <!-- Sobel -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのSobel処理
        /// <remarks> The result keeps the source format; 8- and 16-bit results saturate (negative slopes become 0). </remarks>
        /// </summary> <!-- Sobel -->
        public static void Sobel(CSVImage ImgSrc, out CSVImage ImgDst, int xOrder, int yOrder, int apertureSize)
        {
            ImgDst = new SVAPI.CSVImage();
            ImgDst.Create(ImgSrc.GetImageHeader(), false);

            SvCv.SvImg src = SvCv.From(ImgSrc), dst = SvCv.From(ImgDst);
            SvCv.Check(SvCv.svcv_sobel(ref src, ref dst, xOrder, yOrder, apertureSize));
        }

        /// <summary>
        /// Private so that the class is used only through its static members.
        /// </summary>
        private SVFiltering() /*外から生成できなくしている*/
        {
        }
        private void Cleanup()
        {
        }

protected virtual //: IDisposableの実装は基本的全てこれ
            void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
{
}

        /// <summary> <!-- Dispose -->
        /// リソースを破棄します。
        /// <remarks> 
        /// IDisposableの実装は基本的全てこれ
        /// </remarks>
        /// </summary> <!-- Dispose -->
public void Dispose()
{
    Dispose(true);
    GC.SuppressFinalize(this);
}
}
}
