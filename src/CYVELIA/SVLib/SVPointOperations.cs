using System;

namespace CYVELIA.SVLib
{
    /// <summary>
    /// Geometry on points. Angles are in degrees, counted from the x axis towards the y axis,
    /// the same sense as SVMatrix2D's rotation.
    /// </summary>
    public static class SVPointOperations
    {
        public static double ToDegree(double rad)
        {
            return rad * 180.0 / Math.PI;
        }

        public static double EuclideanDistance(SVVec2D a, SVVec2D b)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>Direction of the line from a to b.</summary>
        public static double AnglePt2PtDeg(SVVec2D a, SVVec2D b)
        {
            return ToDegree(Math.Atan2(b.Y - a.Y, b.X - a.X));
        }

        /// <summary>The angle that turns the direction p1->p2 into v1->v2, in (-180, 180].</summary>
        public static double IntersectionAngle(SVVec2D v1, SVVec2D v2, SVVec2D p1, SVVec2D p2)
        {
            double angle = AnglePt2PtDeg(v1, v2) - AnglePt2PtDeg(p1, p2);
            while (angle > 180)
                angle -= 360;
            while (angle <= -180)
                angle += 360;
            return angle;
        }

        /// <summary>Returns [min, max] of the points.</summary>
        public static SVVec2D[] BoundingRect(SVVec2D[] points)
        {
            SVVec2D min = new SVVec2D(double.MaxValue, double.MaxValue);
            SVVec2D max = new SVVec2D(double.MinValue, double.MinValue);
            foreach (SVVec2D p in points)
            {
                min = new SVVec2D(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y));
                max = new SVVec2D(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y));
            }
            return new[] { min, max };
        }

        public static SVVec2D Rotate(SVVec2D center, SVVec2D p, double angleDeg)
        {
            return new SVMatrix2D(center, angleDeg, 1).Transform(p);
        }

        public static SVVec2D Scale(SVVec2D center, SVVec2D p, double factor)
        {
            return new SVMatrix2D(center, 0, factor).Transform(p);
        }

        public static SVVec2D RotateOrigin(SVVec2D p, double angleDeg)
        {
            return Rotate(new SVVec2D(), p, angleDeg);
        }

        public static SVVec2D ScaleOrigin(SVVec2D p, double factor)
        {
            return Scale(new SVVec2D(), p, factor);
        }
    }
}
