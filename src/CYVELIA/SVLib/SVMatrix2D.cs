using System;

namespace CYVELIA.SVLib
{
    /// <summary>
    /// 2D affine transformation (2x3 matrix):
    /// x' = M00 * x + M01 * y + M02;  y' = M10 * x + M11 * y + M12.
    /// </summary>
    [Serializable]
    public class SVMatrix2D
    {
        public double M00, M01, M02, M10, M11, M12;

        /// <summary>Identity.</summary>
        public SVMatrix2D()
            : this(1, 0, 0, 1, 0, 0)
        {
        }

        /// <summary>Translation by t.</summary>
        public SVMatrix2D(SVVec2D t)
            : this(1, 0, 0, 1, t.X, t.Y)
        {
        }

        /// <summary>Rotation by angleDeg and scaling by scale about center.</summary>
        public SVMatrix2D(SVVec2D center, double angleDeg, double scale)
        {
            double rad = angleDeg * Math.PI / 180.0;
            double c = scale * Math.Cos(rad);
            double s = scale * Math.Sin(rad);
            M00 = c;
            M01 = -s;
            M10 = s;
            M11 = c;
            M02 = center.X - c * center.X + s * center.Y;
            M12 = center.Y - s * center.X - c * center.Y;
        }

        public SVMatrix2D(double m00, double m01, double m10, double m11, double m02, double m12)
        {
            M00 = m00;
            M01 = m01;
            M10 = m10;
            M11 = m11;
            M02 = m02;
            M12 = m12;
        }

        /// <summary>The composition this o m: m is applied first, then this.</summary>
        public SVMatrix2D Multiply(SVMatrix2D m)
        {
            return new SVMatrix2D(
                M00 * m.M00 + M01 * m.M10, M00 * m.M01 + M01 * m.M11,
                M10 * m.M00 + M11 * m.M10, M10 * m.M01 + M11 * m.M11,
                M00 * m.M02 + M01 * m.M12 + M02, M10 * m.M02 + M11 * m.M12 + M12);
        }

        public SVVec2D Transform(SVVec2D p)
        {
            return new SVVec2D(M00 * p.X + M01 * p.Y + M02, M10 * p.X + M11 * p.Y + M12);
        }

        /// <summary>The inverse transformation.</summary>
        public SVMatrix2D Invers
        {
            get
            {
                double det = M00 * M11 - M01 * M10;
                if (det == 0)
                {
                    throw new SVLibException("SVMatrix2D: matrix is singular");
                }
                double i00 = M11 / det, i01 = -M01 / det, i10 = -M10 / det, i11 = M00 / det;
                return new SVMatrix2D(i00, i01, i10, i11, -(i00 * M02 + i01 * M12), -(i10 * M02 + i11 * M12));
            }
        }
    }
}
