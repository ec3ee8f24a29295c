using System;
using System.Runtime.InteropServices;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;

namespace CYVELIA.Imaging.OpenCV {
    /// <summary> <!-- SVArithmetic -->
    /// Arithmeticのラッピングのクラスです。Results keep the first source's format and saturate
    /// (cvAdd, cvAddS, cvSub, cvAnd, cvAddWeighted, cvConvertScale).
    /// </summary> <!-- SVArithmetic -->
    public partial class SVArithmetic : IDisposable
    {
        internal const int OP_ADD = 0, OP_SUB = 1, OP_AND = 2;

        /// <summary> <!-- Add -->
        /// dst = src + value
        /// </summary> <!-- Add -->
        public static void Add(CSVImage ImgSrc, out CSVImage ImgDst, double dValue)
        {
            ImgDst = CreateLike(ImgSrc);
            SvCv.SvImg src = SvCv.From(ImgSrc), dst = SvCv.From(ImgDst);
            SvCv.Check(SvCv.svcv_adds(ref src, ref dst, dValue));
        }

        /// <summary> <!-- Add -->
        /// dst = src + add
        /// </summary> <!-- Add -->
        public static void Add(CSVImage ImgSrc, out CSVImage ImgDst, CSVImage ImgAdd)
        {
            ImgDst = CreateLike(ImgSrc);
            Arith(OP_ADD, ImgSrc.GetROI(), ImgAdd.GetROI(), ImgDst.GetROI());
        }

        /// <summary> <!-- Sub -->
        /// dst = src - value
        /// </summary> <!-- Sub -->
        public static void Sub(CSVImage ImgSrc, out CSVImage ImgDst, double dValue)
        {
            Add(ImgSrc, out ImgDst, -dValue);
        }

        /// <summary> <!-- Sub -->
        /// dst = src - sub
        /// </summary> <!-- Sub -->
        public static void Sub(CSVImage ImgSrc, out CSVImage ImgDst, CSVImage ImgSub)
        {
            ImgDst = CreateLike(ImgSrc);
            Arith(OP_SUB, ImgSrc.GetROI(), ImgSub.GetROI(), ImgDst.GetROI());
        }

        /// <summary> <!-- Sub -->
        /// dst = src - sub into an existing ROI of the same size
        /// </summary> <!-- Sub -->
        public static void Sub(CSVImageROI RoiSrc, CSVImageROI RoiDst, CSVImageROI RoiSub)
        {
            Arith(OP_SUB, RoiSrc, RoiSub, RoiDst);
        }

        /// <summary> <!-- And -->
        /// dst = src AND and (bitwise)
        /// </summary> <!-- And -->
        public static void And(CSVImage ImgSrc, out CSVImage ImgDst, CSVImage ImgAnd)
        {
            ImgDst = CreateLike(ImgSrc);
            Arith(OP_AND, ImgSrc.GetROI(), ImgAnd.GetROI(), ImgDst.GetROI());
        }

        /// <summary> <!-- Invert -->
        /// dst = max - src, max being the largest value of the bit depth (255, 65535); 32-bit
        /// float images are inverted on the 16-bit scale of the data they are made from.
        /// </summary> <!-- Invert -->
        public static void Invert(CSVImage ImgSrc, out CSVImage ImgDst)
        {
            ImgDst = CreateLike(ImgSrc);
            uint bits = ImgSrc.GetImageHeader().NofBitsPerChannel;
            double maxValue = bits >= 16 ? 65535.0 : (double)((1u << (int)bits) - 1);
            SvCv.SvImg src = SvCv.From(ImgSrc), dst = SvCv.From(ImgDst);
            SvCv.Check(SvCv.svcv_convert_scale(ref src, ref dst, -1, maxValue));
        }

        /// <summary> <!-- AddWeighted -->
        /// dst = src1 * alpha + src2 * beta + gamma, in a new image of src1's size and format
        /// </summary> <!-- AddWeighted -->
        public static void AddWeighted(CSVImageROI RoiSrc1, double dAlpha, CSVImageROI RoiSrc2, double dBeta, double dGamma, out CSVImage ImgDst)
        {
            ImgDst = new CSVImage();
            ImgDst.Create(RoiSrc1.GetWidth(), RoiSrc1.GetHeight(), RoiSrc1.GetNofBitsPerChannel(), RoiSrc1.GetNofChannels(), false);
            SvCv.SvImg a = SvCv.From(RoiSrc1), b = SvCv.From(RoiSrc2), dst = SvCv.From(ImgDst);
            SvCv.Check(SvCv.svcv_add_weighted(ref a, dAlpha, ref b, dBeta, dGamma, ref dst));
        }

        private static CSVImage CreateLike(CSVImage ImgSrc)
        {
            CSVImage img = new CSVImage();
            img.Create(ImgSrc.GetImageHeader(), false);
            return img;
        }

        private static void Arith(int op, CSVImageROI RoiA, CSVImageROI RoiB, CSVImageROI RoiDst)
        {
            SvCv.SvImg a = SvCv.From(RoiA), b = SvCv.From(RoiB), dst = SvCv.From(RoiDst);
            SvCv.Check(SvCv.svcv_arith(op, ref a, ref b, ref dst, 1));
        }

        /// <summary>
        /// Private so that the class is used only through its static methods.
        /// </summary>
        private SVArithmetic()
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
