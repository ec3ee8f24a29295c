/*
 * Rotates XY about the origin by a fixed angle and then adds fixed offsets, while Z gets only its
 * offset. The Xyz methods pass the first two entries through the XY methods and the third through
 * the private Z helpers into a new array. Inverse methods subtract the offsets and then rotate by
 * the negated angle, undoing the forward mapping.
 */
using System;
using CYVELIA.SVLib;

namespace SVTMCAxesControl
{
    /// <summary>
    /// Uses A x B + C for correction with no additional variables calculated
    /// </summary>
    internal class SVSimpleAxesPosCorrection : ISVAxesPosCorrection
    {
        /// <summary>
        /// Angles of 0.01 degrees or less in magnitude count as zero in both directions, so the
        /// inverse still matches the forward result.
        /// </summary>
        private readonly Double _xyAxesRotationDeg;
        /// <summary>
        /// Indexed as X, Y, Z; the Z entry is read only for three-element positions.
        /// </summary>
        private readonly Double[] _refOffsetsMm;

        public SVSimpleAxesPosCorrection(Double xyAxesRotationDeg, Double[] refOffsetsMm)
        {
            _xyAxesRotationDeg = xyAxesRotationDeg;
            _refOffsetsMm = refOffsetsMm;
        }

        public double[] TransformXyz(Double[] pos)
        {
            if (pos.Length < 2)
            {
                throw new Exception("at least x and y axis is needed");
            }

            // A new array is returned; unless the input has exactly three entries, everything past
            // index 1 stays 0.
            var rPos = new double[pos.Length];
            var xyPos = TransformXy(new SVVec2D(pos[0], pos[1]));
            rPos[0] = xyPos.X;
            rPos[1] = xyPos.Y;
            if (pos.Length == 3)
            {
                rPos[2] = TransformZ(pos[2]);
            }

            return rPos;
        }

        public SVVec2D TransformXy(SVVec2D xyPos)
        {
            // Example at 90 degrees with offsets (1, 2): point (1, 0) rotates to (0, 1), then
            // shifts to (1, 3).
            if (Math.Abs(_xyAxesRotationDeg) > 0.01)
            {
                var alpha = (_xyAxesRotationDeg * Math.PI) / 180.0;
                var cosAlp = Math.Cos(alpha);
                var sinAlp = Math.Sin(alpha);
                return new SVVec2D(
                    (xyPos.X * cosAlp) - (xyPos.Y * sinAlp) + _refOffsetsMm[0],
                    (xyPos.X * sinAlp) + (xyPos.Y * cosAlp) + _refOffsetsMm[1]);
            }

            return new SVVec2D(
                xyPos.X + _refOffsetsMm[0],
                xyPos.Y + _refOffsetsMm[1]);
        }

        public double[] InvTransformXyz(Double[] pos)
        {
            if (pos.Length < 2)
            {
                throw new Exception("at least x and y axis is needed");
            }

            var rPos = new double[pos.Length];
            var xyPos = InvTransformXy(new SVVec2D(pos[0], pos[1]));
            rPos[0] = xyPos.X;
            rPos[1] = xyPos.Y;
            if (pos.Length == 3)
            {
                rPos[2] = InvTransformZ(pos[2]);
            }

            return rPos;
        }

        public SVVec2D InvTransformXy(SVVec2D xyPos)
        {
            if (Math.Abs(_xyAxesRotationDeg) > 0.01)
            {
                var alpha = (_xyAxesRotationDeg * Math.PI) / 180.0;
                var cosAlp = Math.Cos(alpha);
                var sinAlp = Math.Sin(alpha);

                // Offsets come off first, reversing the forward order; (1, 3) at 90 degrees
                // becomes (0, 1), then rotates back to (1, 0).
                var x = xyPos.X - _refOffsetsMm[0];
                var y = xyPos.Y - _refOffsetsMm[1];
                return new SVVec2D(
                    (x * cosAlp) + (y * sinAlp),
                    (-x * sinAlp) + (y * cosAlp));
            }

            return new SVVec2D(
                xyPos.X - _refOffsetsMm[0],
                xyPos.Y - _refOffsetsMm[1]);
        }

        private double TransformZ(Double zPos)
        {
            return zPos + _refOffsetsMm[2];
        }

        private double InvTransformZ(Double zPos)
        {
            return zPos - _refOffsetsMm[2];
        }
    }
}
