/*
 * Static 2-D helpers on integer points: Euclidean distance, direction angle in degrees, and a
 * scale, rotate and translate transform.
 */
using System;
using System.Drawing;
using CYVELIA.SVLib;

namespace CYVELIA.ArrayReaderImaging
{
    public static class PointOperations
    {
        /// <summary>
        /// Distance For Two Pixels
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <returns></returns>
        public static double DistPt2Pt(Point pt1, Point pt2)
        {
            double X = pt2.X - pt1.X;
            double Y = pt2.Y - pt1.Y;

            return Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// Returns The Angle Between Two Points In Degree
        /// </summary>
        /// <param name="ptRef"></param>
        /// <param name="pt2"></param>
        /// <returns></returns>
        public static double AnglePt2PtDeg(Point ptRef, Point pt2)
        {
            // The arcsine of dy/distance covers -90..90 degrees, and points to the left are
            // mirrored into the far quadrants to give -180..180. For ref (0,0) and pt (-1,1), asin
            // is 0.785, which becomes pi - 0.785, or 135 degrees. A point directly to the left
            // gives -180, and equal points give NaN.
            double asinVal = Math.Asin(((double)pt2.Y - (double)ptRef.Y) / DistPt2Pt(ptRef, pt2));
            if (pt2.X < ptRef.X)
            {
                if (asinVal > 0)
                    asinVal = Math.PI - asinVal;
                else
                    asinVal = -Math.PI - asinVal;
            }
            return SVPointOperations.ToDegree(asinVal);
        }

        /// <summary>
        /// Shifts pt into refPt's frame, scales it, rotates it with the standard rotation matrix
        /// and adds offsetPt; refPt itself is not added back. Each coordinate is truncated toward
        /// zero, so (1.7, -1.7) becomes (1, -1).
        /// </summary>
        public static Point TransformPt(Point pt, Point refPt, double angleDeltaDeg, double scaling, Point offsetPt)
        {
            var rpt = new Point(pt.X - refPt.X, pt.Y - refPt.Y);
            var scaledPoint = new PointF((float)(rpt.X * scaling), (float)(rpt.Y * scaling));
            var radian = Math.Sin(angleDeltaDeg * Math.PI / 180);
            var cos = Math.Cos(angleDeltaDeg * Math.PI / 180);
            var rotatedPoint = new PointF((float)(scaledPoint.X * cos - scaledPoint.Y * radian), (float)(scaledPoint.X * radian + scaledPoint.Y * cos));

            return new Point((int)(rotatedPoint.X) + offsetPt.X, (int)(rotatedPoint.Y) + offsetPt.Y);
        }
    }
}
