using System;
using System.Runtime.InteropServices;
using CYVELIA.SVLib;
using CYVELIA.LORROLIO;
namespace CYVELIA.Imaging.OpenCV
{
    /// <summary>
    /// Only a private constructor and Dispose are here, so no instance can be created outside the
    /// class.
    /// </summary>
    public class SVStatistics : IDisposable
    {
        #region Constructors

        private SVStatistics()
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
        /// Number of non-zero pixels of a single-channel image (cvCountNonZero).
        /// </summary>
        public static int CountNonZero(CSVImage img)
        {
            SvCv.SvImg src = SvCv.From(img);
            int n;
            SvCv.Check(SvCv.svcv_count_nonzero(ref src, out n));
            return n;
        }

        /// <summary>
        /// Smallest and largest value of a single-channel ROI and their first positions, relative
        /// to the ROI (cvMinMaxLoc).
        /// </summary>
        public static void MinMax(CSVImageROI roi, out double min, out double max, out int minX, out int minY, out int maxX, out int maxY)
        {
            SvCv.SvImg src = SvCv.From(roi);
            int[] minXY = new int[2], maxXY = new int[2];
            SvCv.Check(SvCv.svcv_minmaxloc(ref src, out min, out max, minXY, maxXY));
            minX = minXY[0];
            minY = minXY[1];
            maxX = maxXY[0];
            maxY = maxXY[1];
        }

        /// <summary>
        /// Mean gray value of the image (of its first channel; cvAvg).
        /// </summary>
        public static double AvgIntensity(CSVImage img)
        {
            SvCv.SvImg src = SvCv.From(img);
            double[] mean = new double[4];
            SvCv.Check(SvCv.svcv_avg_sdv(ref src, mean, null));
            return mean[0];
        }

        #endregion

    }

}
