using System;
using SVAPI = CYVELIA.LORROLIO;
using System.Security.Permissions;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Drawing;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;

namespace CYVELIA.Imaging.OpenCV {
    /// <summary> <!-- SVGeometry -->
    /// Geometryのラッピングのクラスです。
    /// </summary> <!-- SVGeometry -->
    public partial class SVGeometry : IDisposable
    {
        /// <summary>
        /// MapInterpolationMode sends AREA (2) to 3 and BICUBIC (3) to 2, so these numbers are not
        /// native codes.
        /// </summary>
        public enum eInterpolationMode
        {
            NNEIGH = 0,
            LINEAR = 1,
            AREA = 2,
            BICUBIC = 3,
            // Names the callers use for the same modes.
            NEAREST = NNEIGH,
            eNN = NNEIGH,
            NearestNeighbor = NNEIGH,
            NearestNeighbour = NNEIGH,
            INTERPOLATION_MODE_NEAREST_NEIGHBOR = NNEIGH,
            Linear = LINEAR,
            eIM_BILINEAR = LINEAR,
            CUBIC = BICUBIC,
            INTER_CUBIC = BICUBIC,
            INTERPOLATION_MODE_CUBIC = BICUBIC
        }
        /// <summary>
        /// Values 4–6 are not flip codes. MapFlipMode translates them, and FLIP_NONE has no
        /// mapping.
        /// </summary>
        public enum eFlipMode
        {
            FLIP_NONE = 0,
            FLIP_HORIZONTAL = 4,
            FLIP_VERTICAL = 5,
            FLIP_BOTH = 6,
            // Names the callers use for the same modes.
            eOff = FLIP_NONE,
            BOTH = FLIP_BOTH
        }

        /// <summary> <!-- Resize -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのResize処理
        /// </summary> <!-- Resize -->
        public static void Resize(SVAPI.CSVImage ImgSrc, out SVAPI.CSVImage ImgDst, double Scale, eInterpolationMode InterPMode)
        {
            // The size is truncated toward zero, so 640 × 0.5 gives 320 and 101 × 0.5 gives 50. A
            // scale below 1/width gives a size of 0.
            Resize(ImgSrc, out ImgDst, (UInt32)((double)ImgSrc.GetWidth() * Scale), (UInt32)((double)ImgSrc.GetHeight() * Scale), InterPMode);
        }

        /// <summary> <!-- Resize -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのResize処理
        /// </summary> <!-- Resize -->
        public static void Resize(SVAPI.CSVImage ImgSrc, out SVAPI.CSVImage ImgDst, double ScaleX, double ScaleY, eInterpolationMode InterPMode)
        {
            // Each axis is scaled on its own, so 640×480 with 0.5 and 2 gives 320×960.
            Resize(ImgSrc, out ImgDst, (UInt32)((double)ImgSrc.GetWidth() * ScaleX), (UInt32)((double)ImgSrc.GetHeight() * ScaleY), InterPMode);
        }

        /// <summary> <!-- Resize -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのResize処理
        /// </summary> <!-- Resize -->
        public static void Resize(SVAPI.CSVImage ImgSrc, out SVAPI.CSVImage ImgDst, UInt32 SizeX, UInt32 SizeY, eInterpolationMode InterPMode)
        {
            // Only the size changes. Bit depth and channel count come from the source.
            ImgDst = new SVAPI.CSVImage();
            SVAPI.CSVImageHeader header = ImgSrc.GetImageHeader();
            ImgDst.Create(
                SizeX,
                SizeY,
                header.NofBitsPerChannel,
                header.NofChannels,
                false/*bClear*/);

            Resize(ImgSrc.GetROI(), ImgDst.GetROI(), InterPMode);
        }

        // 座標回転
        /// <summary> <!-- Rotate -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのRotate処理
        /// </summary> <!-- Rotate -->
        public static void Rotate(SVAPI.CSVImage ImgSrc, out SVAPI.CSVImage ImgDst, System.Drawing.PointF ptCenter, double dAngle, double dScale, eInterpolationMode InterPMode)
        {
            ImgDst = new SVAPI.CSVImage();
            // The destination has the source's size and format, whatever the angle or scale.
            ImgDst.Create(ImgSrc.GetImageHeader(), false);

            Rotate(ImgSrc.GetROI(), ImgDst.GetROI(), ptCenter, dAngle, dScale, InterPMode);
        }

        /// <summary> <!-- RotateCenter -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのRotate処理（中心を指定しない場合）
        /// </summary> <!-- RotateCenter -->
        public static void RotateCenter(SVAPI.CSVImage ImgSrc, out SVAPI.CSVImage ImgDst, double dAngle, eInterpolationMode InterPMode)
        {
            ImgDst = new SVAPI.CSVImage();
            ImgDst.Create(ImgSrc.GetImageHeader(), false);

            CYVELIA.LORROLIO.CSVImageROI RoiDst = ImgDst.GetROI();
            CYVELIA.LORROLIO.CSVImageROI RoiSrc = ImgSrc.GetROI();
            // The center is half the source ROI, not the whole image, so a 640×480 ROI gives (320,
            // 240).
            PointF ptCenter = new PointF((float)RoiSrc.GetWidth() * 0.5f, (float)RoiSrc.GetHeight() * 0.5f);
            // The angle is narrowed to float and the scale is fixed at 1.
            Rotate(RoiSrc, RoiDst, ptCenter, (float)dAngle, 1, InterPMode);
        }

        /// <summary> <!-- RotateCenter -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのRotate処理（中心を指定しない場合）
        /// </summary> <!-- RotateCenter -->
        public static void RotateCenter(SVAPI.CSVImageROI RoiSrc, SVAPI.CSVImageROI RoiDst, double dAngle, eInterpolationMode InterPMode)
        {
            PointF ptCenter = new PointF((float)RoiSrc.GetWidth() * 0.5f, (float)RoiSrc.GetHeight() * 0.5f);
            Rotate(RoiSrc, RoiDst, ptCenter, (float)dAngle, 1, InterPMode);
        }

        /// <summary> <!-- SVGeometry, Flip -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのFlip処理
        /// </summary> <!-- SVGeometry, Flip -->
        public static void Flip(SVAPI.CSVImage ImgSrc, out SVAPI.CSVImage ImgDst, eFlipMode FlipMode)
        {
            ImgDst = new SVAPI.CSVImage();
            ImgDst.Create(ImgSrc.GetImageHeader(), false);

            Flip(ImgSrc.GetROI(), ImgDst.GetROI(), FlipMode);
        }

        /// <summary> <!-- Resize -->
        /// SV.SVAPI.CSVImageROIからSV.SVAPI.CSVImageROIのResize処理 (to the destination's size)
        /// </summary> <!-- Resize -->
        public static void Resize(SVAPI.CSVImageROI RoiSrc, SVAPI.CSVImageROI RoiDst, eInterpolationMode InterPMode)
        {
            SvCv.SvImg src = SvCv.From(RoiSrc), dst = SvCv.From(RoiDst);
            SvCv.Check(SvCv.svcv_resize(ref src, ref dst, MapInterpolationMode(InterPMode)));
        }

        /// <summary> <!-- Rotate -->
        /// SV.SVAPI.CSVImageROIからSV.SVAPI.CSVImageROIのRotate処理
        /// <remarks> cv2DRotationMatrix (angle in degrees, counter-clockwise on screen) and cvWarpAffine;
        /// pixels from outside the source become 0. </remarks>
        /// </summary> <!-- Rotate -->
        public static void Rotate(SVAPI.CSVImageROI RoiSrc, SVAPI.CSVImageROI RoiDst, System.Drawing.PointF ptCenter, double dAngle, double dScale, eInterpolationMode InterPMode)
        {
            Transform(RoiSrc, RoiDst, System.Drawing.PointF.Empty, ptCenter, dAngle, dScale, InterPMode);
        }

        /// <summary> <!-- Transform -->
        /// Rotate処理 into a destination whose upper left corner lies at ptOffset in the rotated frame
        /// (the bounding box of the rotated source may start at negative coordinates).
        /// </summary> <!-- Transform -->
        public static void Transform(SVAPI.CSVImageROI RoiSrc, SVAPI.CSVImageROI RoiDst, System.Drawing.PointF ptOffset, System.Drawing.PointF ptCenter, double dAngle, double dScale, eInterpolationMode InterPMode)
        {
            SvCv.SvImg src = SvCv.From(RoiSrc), dst = SvCv.From(RoiDst);
            SvCv.Check(SvCv.svcv_warp_affine(ref src, ref dst, ptCenter.X, ptCenter.Y, dAngle, dScale, -ptOffset.X, -ptOffset.Y, MapInterpolationMode(InterPMode)));
        }

        /// <summary> <!-- SVGeometry, Flip -->
        /// SV.SVAPI.CSVImageROIからSV.SVAPI.CSVImageROIのFlip処理
        /// </summary> <!-- SVGeometry, Flip -->
        public static void Flip(SVAPI.CSVImageROI RoiSrc, SVAPI.CSVImageROI RoiDst, eFlipMode FlipMode)
        {
            SvCv.SvImg src = SvCv.From(RoiSrc), dst = SvCv.From(RoiDst);
            SvCv.Check(SvCv.svcv_flip(ref src, ref dst, MapFlipMode(FlipMode)));
        }

        /// <summary> <!-- ConvertScale -->
        /// dst = src * dScale + dShift into a new single-precision (32-bit float) image of the same size and channels
        /// </summary> <!-- ConvertScale -->
        public static void ConvertScale(SVAPI.CSVImage ImgSrc, out SVAPI.CSVImage ImgDst, double dScale, double dShift)
        {
            ConvertScale(ImgSrc, out ImgDst, dScale, dShift, 32);
        }

        /// <summary> <!-- ConvertScale -->
        /// dst = src * dScale into a new 8-bit image (saturated), e.g. 1/256 turns 16-bit data into 8-bit data
        /// </summary> <!-- ConvertScale -->
        public static void ConvertScale(SVAPI.CSVImage ImgSrc, out SVAPI.CSVImage ImgDst, double dScale)
        {
            ConvertScale(ImgSrc, out ImgDst, dScale, 0, 8);
        }

        private static void ConvertScale(SVAPI.CSVImage ImgSrc, out SVAPI.CSVImage ImgDst, double dScale, double dShift, uint dstBits)
        {
            ImgDst = new SVAPI.CSVImage();
            ImgDst.Create(ImgSrc.GetWidth(), ImgSrc.GetHeight(), dstBits, ImgSrc.GetImageHeader().NofChannels, false);

            SvCv.SvImg src = SvCv.From(ImgSrc), dst = SvCv.From(ImgDst);
            SvCv.Check(SvCv.svcv_convert_scale(ref src, ref dst, dScale, dShift));
        }

        /// <summary> <!-- Remap -->
        /// dst(x, y) = src(mapX(x, y), mapY(x, y)) with absolute 32-bit float maps (cvRemap); pixels mapped from
        /// outside the source get iFillValue. ImgDst must already be created with the source's format.
        /// </summary> <!-- Remap -->
        public static void Remap(SVAPI.CSVImage ImgSrc, SVAPI.CSVImage ImgDst, SVAPI.CSVImage MapX, SVAPI.CSVImage MapY, eInterpolationMode InterPMode, int iFillValue)
        {
            SvCv.SvImg src = SvCv.From(ImgSrc), dst = SvCv.From(ImgDst), mx = SvCv.From(MapX), my = SvCv.From(MapY);
            SvCv.Check(SvCv.svcv_remap(ref src, ref dst, ref mx, ref my, MapInterpolationMode(InterPMode), iFillValue));
        }

        /// <summary>
        /// These codes follow OpenCV's CV_INTER_* numbering: NN 0, LINEAR 1, CUBIC 2, AREA 3.
        /// </summary>
        private static Int32 MapInterpolationMode(SVGeometry.eInterpolationMode Mode)
        {
            switch (Mode)
            {
                case eInterpolationMode.NNEIGH:
                    return 0;
                case eInterpolationMode.LINEAR:
                    return 1;
                case eInterpolationMode.AREA:
                    return 3;
                case eInterpolationMode.BICUBIC:
                    return 2;
                default:
                    throw new COCVException(-1, "Unsupported interpolation mode");
            }
        }

        /// <summary>
        /// In OpenCV, flip code 0 flips around the x axis (vertical), a positive code around the y
        /// axis (horizontal), and a negative code around both. FLIP_NONE and undefined values
        /// throw.
        /// </summary>
        private static Int32 MapFlipMode(SVGeometry.eFlipMode Mode)
        {
            switch (Mode)
            {
                case eFlipMode.FLIP_HORIZONTAL:
                    return 1; // flip horizontally
                case eFlipMode.FLIP_VERTICAL:
                    return 0 ;    // flip vertically
                case eFlipMode.FLIP_BOTH:
                    return -1; // flip both horizontally and vertically
            }

            throw new COCVException(-1, "Unsupported flip mode");
        }

        /// <summary>
        /// Private so that the class is used only through its static methods.
        /// </summary>
        private SVGeometry() /*外から生成できなくしている*/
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
