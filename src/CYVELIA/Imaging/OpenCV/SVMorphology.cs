/*
 * Grey-level dilation, erosion, opening and closing through the native svcv_morph call, whose last
 * argument picks dilation (1) or erosion (0). The CSVImageROI overloads write into a destination
 * the caller prepared. The CSVImage overloads create the destination from the source header and
 * then call them. Opening runs erosion then dilation, and closing runs dilation then erosion, with
 * the second pass reading and writing the destination ROI in place.
 */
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
    /// <summary> <!-- SVMorphology -->
    /// Gray-levelによるMorphologyのラッピングのクラスです。
    /// </summary> <!-- SVMorphology -->
    public partial class SVMorphology  : IDisposable
    {
        /// <summary>
        /// The shape goes to the shim as its integer value: RECT 0, CROSS 1, ELLIPSE 2.
        /// </summary>
        public enum eShape
        {
            RECT,
            CROSS,
            ELLIPSE,
            // Names the callers use for the same shape.
            Rect = RECT,
            /// <summary>
            /// Like Rect above, these aliases share RECT's value, so the shim receives 0 for them.
            /// </summary>
            Rectangle = RECT,
            Rectangular = RECT
        }

        /// <summary> <!-- MorphologicalDilate -->
        /// SV.SVAPI.CSVImageROIからSV.SVAPI.CSVImageROIのDilate処理 (anchor in the middle of the neighbourhood)
        /// </summary> <!-- MorphologicalDilate -->
        public static void Dilate(SVAPI.CSVImageROI RoiSrc, SVAPI.CSVImageROI RoiDst, UInt32 NeighWidth, UInt32 NeighHeight, eShape NeighShape)
        {
            SvCv.SvImg src = SvCv.From(RoiSrc), dst = SvCv.From(RoiDst);
            // Passing 1 selects dilation, and Erode makes the same call with 0. The neighbourhood
            // sizes are cast from UInt32 to int.
            SvCv.Check(SvCv.svcv_morph(ref src, ref dst, (int)NeighWidth, (int)NeighHeight, (int)NeighShape, 1));
        }

        /// <summary> <!-- MorphologicalErode -->
        /// SV.SVAPI.CSVImageROIからSV.SVAPI.CSVImageROIのErode処理
        /// </summary> <!-- MorphologicalErode -->
        public static void Erode(SVAPI.CSVImageROI RoiSrc, SVAPI.CSVImageROI RoiDst, UInt32 NeighWidth, UInt32 NeighHeight, eShape NeighShape)
        {
            SvCv.SvImg src = SvCv.From(RoiSrc), dst = SvCv.From(RoiDst);
            // Same native call as Dilate, with 0 selecting erosion.
            SvCv.Check(SvCv.svcv_morph(ref src, ref dst, (int)NeighWidth, (int)NeighHeight, (int)NeighShape, 0));
        }

        /// <summary> <!-- MorphologicalDilate -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのDilate処理
        /// </summary> <!-- MorphologicalDilate -->
        public static void Dilate(SVAPI.CSVImage ImgSrc, out SVAPI.CSVImage ImgDst, UInt32 NeighWidth, UInt32 NeighHeight, eShape NeighShape)
        {
            // The destination copies the source header, so size, depth and channels match the
            // source.
            ImgDst = new SVAPI.CSVImage();
            ImgDst.Create(ImgSrc.GetImageHeader(), false);

            Dilate(ImgSrc.GetROI(), ImgDst.GetROI(), NeighWidth, NeighHeight, NeighShape);
        }

        /// <summary> <!-- MorphologicalErode -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのErode処理
        /// </summary> <!-- MorphologicalErode -->
        public static void Erode(SVAPI.CSVImage ImgSrc, out SVAPI.CSVImage ImgDst, UInt32 NeighWidth, UInt32 NeighHeight, eShape NeighShape)
        {
            ImgDst = new SVAPI.CSVImage();
            ImgDst.Create(ImgSrc.GetImageHeader(), false);

            Erode(ImgSrc.GetROI(), ImgDst.GetROI(), NeighWidth, NeighHeight, NeighShape);
        }

        /// <summary> <!-- MorphologicalOpen -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのOpen処理
        /// <remarks> Erodeの後dilation </remarks>
        /// </summary> <!-- MorphologicalOpen -->
        public static void Open(SVAPI.CSVImage ImgSrc, out SVAPI.CSVImage ImgDst, UInt32 NeighWidth, UInt32 NeighHeight, eShape NeighShape)
        {
            ImgDst = new SVAPI.CSVImage();
            ImgDst.Create(ImgSrc.GetImageHeader(), false);

            // Erosion fills ImgDst from the source image, which is only read.
            Erode(ImgSrc.GetROI(), ImgDst.GetROI(), NeighWidth, NeighHeight, NeighShape);
            // Create is called again with the destination's own header before the dilation pass,
            // which then takes ImgDst as both input and output.
            ImgDst.Create(ImgDst.GetImageHeader(), false);

            Dilate(ImgDst.GetROI(), ImgDst.GetROI(), NeighWidth, NeighHeight, NeighShape);
        }

        /// <summary> <!-- MorphologicalOpen -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのOpen処理
        /// </summary> <!-- MorphologicalOpen -->
        public static void Open(SVAPI.CSVImageROI RoiSrc, SVAPI.CSVImageROI RoiDst, UInt32 NeighWidth, UInt32 NeighHeight, eShape NeighShape)
        {
            // The dilation takes RoiDst as both input and output, so RoiSrc is read only by the
            // erosion.
            Erode(RoiSrc, RoiDst, NeighWidth, NeighHeight, NeighShape);
            Dilate(RoiDst, RoiDst, NeighWidth, NeighHeight, NeighShape);
        }

        /// <summary> <!-- MorphologicalClose -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのClose処理
        /// <remarks> dilation→erode </remarks>
        /// </summary> <!-- MorphologicalClose -->
        public static void Close(SVAPI.CSVImage ImgSrc, out SVAPI.CSVImage ImgDst, UInt32 NeighWidth, UInt32 NeighHeight, eShape NeighShape)
        {
            ImgDst = new SVAPI.CSVImage();
            ImgDst.Create(ImgSrc.GetImageHeader(), false);

            // Mirrors Open with the order swapped: dilation from the source into ImgDst, a second
            // Create call with ImgDst's own header, then erosion in place.
            Dilate(ImgSrc.GetROI(), ImgDst.GetROI(), NeighWidth, NeighHeight, NeighShape);
            ImgDst.Create(ImgDst.GetImageHeader(), false);

            Erode(ImgDst.GetROI(), ImgDst.GetROI(), NeighWidth, NeighHeight, NeighShape);
        }

        /// <summary> <!-- MorphologicalClose -->
        /// SV.SVAPI.CSVImageからSV.SVAPI.CSVImageのClose処理
        /// </summary> <!-- MorphologicalClose -->
        public static void Close(SVAPI.CSVImageROI RoiSrc, SVAPI.CSVImageROI RoiDst, UInt32 NeighWidth, UInt32 NeighHeight, eShape NeighShape)
        {
            // Dilation before erosion is what makes this a closing. Swapping the two calls gives
            // Open.
            Dilate(RoiSrc, RoiDst, NeighWidth, NeighHeight, NeighShape);
            Erode(RoiDst, RoiDst, NeighWidth, NeighHeight, NeighShape);
        }
        /// <summary>
        /// Private, so the class is used only through its static methods.
        /// </summary>
        private SVMorphology() /*外から生成できなくしている*/
        {
        }
        private void Cleanup()
        {
        }

/// <summary>
/// Holds no native resource, so both disposal paths do nothing.
/// </summary>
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
