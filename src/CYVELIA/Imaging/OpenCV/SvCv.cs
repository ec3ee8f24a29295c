/*
 * Declares the native entry points of the OpenCV shim and the helpers that feed them. Callers
 * build SvImg headers with From, pass them by reference to an svcv_ function and hand its status
 * to Check, which throws with the library's last error text. Labelling results stay behind a
 * native handle until svcv_label_release.
 */
using System;
using System.Runtime.InteropServices;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging.OpenCV
{
    /// <summary>
    /// P/Invoke layer over the native OpenCV shim (stubs/opencv-shim, libsvcvshim.so), which takes
    /// the place of the 32-bit C++/CLI glue in Module1.cs. Images cross as SvImg headers over the
    /// ROI's own pixel buffer (no copy); a non-zero status becomes a COCVException.
    /// </summary>
    internal static unsafe class SvCv
    {
        /// <summary>
        /// The bare name lets the .NET loader add the platform's prefix and suffix when it probes
        /// for the library.
        /// </summary>
        private const string Lib = "svcvshim";

        /// <summary>
        /// Field order and types must match the native struct exactly, since it is passed by
        /// reference without conversion; Step is bytes per line, which can exceed Width times pixel
        /// size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SvImg
        {
            public IntPtr Data;
            public int Width, Height, Step, Bits, Channels;
        }

        /// <summary>
        /// Filled by svcv_label_get for one blob index; its layout must mirror the native record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SvBlob
        {
            public int Label, Area, MinX, MaxX, MinY, MaxY;
            public double Cx, Cy, M10, M01, M11, M20, M02, U11, U20, U02, N11, N20, N02, P1, P2, Perimeter;
            public int NPoly, Pad;
        }

        internal static SvImg From(CSVImageROI roi)
        {
            // A null ROI raises code -27 before any native call is made.
            if (roi == null)
                throw new COCVException(-27, "Image is not referenced to an object");
            SvImg img;
            // The header points at the ROI's own pixels, so the ROI must stay alive for the whole
            // native call.
            img.Data = (IntPtr)roi.GetReadAccess();
            img.Width = (int)roi.GetWidth();
            img.Height = (int)roi.GetHeight();
            img.Step = (int)roi.GetNextLineBytes();
            img.Bits = (int)roi.GetNofBitsPerChannel();
            img.Channels = (int)roi.GetNofChannels();
            return img;
        }

        internal static SvImg From(CSVImage img)
        {
            return From(img.GetROI());
        }

        internal static void Check(int rc)
        {
            if (rc != 0)
                throw new COCVException(rc, Marshal.PtrToStringAnsi(svcv_last_error()));
        }

        /// <summary>
        /// Returned as IntPtr and read with PtrToStringAnsi so that the marshaller does not try to
        /// free the native string.
        /// </summary>
        [DllImport(Lib)] internal static extern IntPtr svcv_last_error();
        [DllImport(Lib)] internal static extern int svcv_threshold(ref SvImg s, ref SvImg d, double thr, double max, int type);
        [DllImport(Lib)] internal static extern int svcv_smooth(ref SvImg s, ref SvImg d, int type, int p1, int p2, double p3, double p4);
        [DllImport(Lib)] internal static extern int svcv_sobel(ref SvImg s, ref SvImg d, int xo, int yo, int aperture);
        [DllImport(Lib)] internal static extern int svcv_resize(ref SvImg s, ref SvImg d, int interp);
        [DllImport(Lib)] internal static extern int svcv_warp_affine(ref SvImg s, ref SvImg d, float cx, float cy, double angle, double scale, double offx, double offy, int interp);
        [DllImport(Lib)] internal static extern int svcv_flip(ref SvImg s, ref SvImg d, int code);
        [DllImport(Lib)] internal static extern int svcv_remap(ref SvImg s, ref SvImg d, ref SvImg mx, ref SvImg my, int interp, double fill);
        [DllImport(Lib)] internal static extern int svcv_morph(ref SvImg s, ref SvImg d, int w, int h, int shape, int dilate);
        [DllImport(Lib)] internal static extern int svcv_match_template(ref SvImg s, ref SvImg t, ref SvImg res, int method);
        [DllImport(Lib)] internal static extern int svcv_minmaxloc(ref SvImg s, out double min, out double max, int[] minXY, int[] maxXY);
        [DllImport(Lib)] internal static extern int svcv_count_nonzero(ref SvImg s, out int n);
        [DllImport(Lib)] internal static extern int svcv_avg_sdv(ref SvImg s, double[] mean4, double[] sdv4);
        /// <summary>
        /// op takes SVArithmetic's OP_ADD (0), OP_SUB (1) or OP_AND (2); the edge detector passes
        /// its destination as both an operand and the output to mask in place.
        /// </summary>
        [DllImport(Lib)] internal static extern int svcv_arith(int op, ref SvImg a, ref SvImg b, ref SvImg d, double scale);
        [DllImport(Lib)] internal static extern int svcv_adds(ref SvImg s, ref SvImg d, double v);
        [DllImport(Lib)] internal static extern int svcv_add_weighted(ref SvImg a, double alpha, ref SvImg b, double beta, double gamma, ref SvImg d);
        /// <summary>
        /// Computes d = s * scale + shift: scale 1/256 turns 16-bit 51200 into 8-bit 200, and scale
        /// -1 with shift 255 maps 8-bit 10 to 245.
        /// </summary>
        [DllImport(Lib)] internal static extern int svcv_convert_scale(ref SvImg s, ref SvImg d, double scale, double shift);
        [DllImport(Lib)] internal static extern int svcv_lut(ref SvImg s, ref SvImg d, byte[] lut256);
        [DllImport(Lib)] internal static extern int svcv_canny(ref SvImg s, ref SvImg d, double t1, double t2, int aperture);
        /// <summary>
        /// xyr takes up to cap triplets of x, y and radius; callers clamp n to cap before they read
        /// it.
        /// </summary>
        [DllImport(Lib)] internal static extern int svcv_hough_circles(ref SvImg s, double dp, double minDist, double canny, double accum, int minR, int maxR, float[] xyr, int cap, out int n);
        [DllImport(Lib)] internal static extern int svcv_draw_circle(ref SvImg d, int x, int y, int r, double v, int thickness);
        /// <summary>
        /// The handle owns the labelling result and must reach svcv_label_release once, as Label
        /// ensures when wrapping it fails.
        /// </summary>
        [DllImport(Lib)] internal static extern int svcv_label(ref SvImg bin8, uint minArea, uint maxArea, out IntPtr handle, out int count);
        [DllImport(Lib)] internal static extern int svcv_label_get(IntPtr h, int i, out SvBlob blob);
        [DllImport(Lib)] internal static extern int svcv_label_polygon(IntPtr h, int i, int[] xy, int cap);
        [DllImport(Lib)] internal static extern int svcv_label_mask(IntPtr h, int i, ref SvImg d);
        [DllImport(Lib)] internal static extern void svcv_label_release(IntPtr h);
    }
}
