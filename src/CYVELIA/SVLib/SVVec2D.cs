/*
 * A double-precision 2D point with add, subtract, scale and divide operators, in-place and copying
 * scaling, and static helpers that scale or shift every point of a list by writing each result
 * back into it.
 */
using System;
using System.Collections.Generic;

namespace CYVELIA.SVLib
{
    /// <summary>
    /// 2D vector (point) in double precision. A value type: callers scale copies in place.
    /// </summary>
    [Serializable]
    public struct SVVec2D
    {
        /// <summary>
        /// Chaining to this() zero-initialises the struct, so the auto-property setters may run
        /// before all its fields are assigned.
        /// </summary>
        public SVVec2D(double x, double y)
            : this()
        {
            X = x;
            Y = y;
        }

        public SVVec2D(SVVec2D other)
            : this(other.X, other.Y)
        {
        }

        public double X { get; set; }

        public double Y { get; set; }

        /// <summary>Scales this vector in place.</summary>
        public void Scale(double factor)
        {
            Scale(factor, factor);
        }

        /// <summary>Scales this vector in place, per component.</summary>
        public void Scale(double factorX, double factorY)
        {
            X *= factorX;
            Y *= factorY;
        }

        /// <summary>Component-wise product.</summary>
        public SVVec2D OpScale(double factorX, double factorY)
        {
            // Unlike Scale, this leaves the vector unchanged: (2; 3).OpScale(10, 0.5) returns (20;
            // 1.5).
            return new SVVec2D(X * factorX, Y * factorY);
        }

        public double EuclideanDistance(SVVec2D other)
        {
            return SVPointOperations.EuclideanDistance(this, other);
        }

        public static void Scale(List<SVVec2D> points, double factor)
        {
            for (int i = 0; i < points.Count; i++)
            {
                // The list indexer returns a copy of the struct, so the result is assigned back;
                // calling points[i].Scale would change only that copy.
                points[i] = points[i] * factor;
            }
        }

        public static void Offset(List<SVVec2D> points, SVVec2D offset)
        {
            for (int i = 0; i < points.Count; i++)
            {
                points[i] = points[i] + offset;
            }
        }

        public static SVVec2D operator +(SVVec2D a, SVVec2D b)
        {
            return new SVVec2D(a.X + b.X, a.Y + b.Y);
        }

        public static SVVec2D operator -(SVVec2D a, SVVec2D b)
        {
            return new SVVec2D(a.X - b.X, a.Y - b.Y);
        }

        public static SVVec2D operator *(SVVec2D a, double f)
        {
            return new SVVec2D(a.X * f, a.Y * f);
        }

        public static SVVec2D operator /(SVVec2D a, double f)
        {
            // A zero divisor follows double arithmetic and gives infinities or NaN instead of
            // throwing.
            return new SVVec2D(a.X / f, a.Y / f);
        }

        public override string ToString()
        {
            // InvariantCulture keeps a dot as decimal separator, so X = 1.5, Y = -2 prints as
            // (1.5; -2) on any locale, clear of the semicolon.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}; {1})", X, Y);
        }
    }
}
