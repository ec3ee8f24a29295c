/*
 * Converts between nominal and corrected axis positions in millimetres. TransformXy maps XY
 * through a 2D correction matrix and then adds the X and Y reference offsets. The Z coordinate
 * only gets the third offset. Inverse transforms subtract the offsets first and then apply the
 * matrix inverse. SVAdvancedAxesPosCorrection also adds a focus-plane height. It evaluates the
 * plane at the corrected XY and removes that height again before inverting.
 */
using System;
using CYVELIA.SVLib;

namespace SVTMCAxesControl
{
    internal class SVMatrixAxesPosCorrection : ISVAxesPosCorrection
    {
        private readonly SVMatrix2D _corrMatrix;
        private readonly double[] _refOffsetsMm;

        public SVMatrixAxesPosCorrection(SVMatrix2D corrMatrix, double[] refOffsetsMm)
        {
            _corrMatrix = corrMatrix;
            _refOffsetsMm = refOffsetsMm;
        }

        public virtual double[] TransformXyz(double[] pos)
        {
            // Arrays of length 2 return only XY. Entries past index 2 are left at zero in the
            // result.
            if (pos.Length < 2)
            {
                throw new Exception("at least x and y axis is needed");
            }
            var transPos = new double[pos.Length];
            var transXy = TransformXy(new SVVec2D(pos[0], pos[1]));
            transPos[0] = transXy.X;
            transPos[1] = transXy.Y;

            if (pos.Length == 3)
            {
                transPos[2] = TransformZ(pos[2]);
            }
            return transPos;
        }

        /// <summary>
        /// With an identity matrix and offsets (1, 2), the point (10, 20) becomes (11, 22).
        /// </summary>
        public SVVec2D TransformXy(SVVec2D xyPos)
        {
            // apply transformation matrix
            return _corrMatrix.Transform(xyPos) + new SVVec2D(_refOffsetsMm[0], _refOffsetsMm[1]);
        }

        public virtual double[] InvTransformXyz(double[] pos)
        {
            if (pos.Length < 2)
            {
                throw new Exception("at least x and y axis is needed");
            }
            var invTransPos = new double[pos.Length];
            var invTransXy = InvTransformXy(new SVVec2D(pos[0], pos[1]));
            invTransPos[0] = invTransXy.X;
            invTransPos[1] = invTransXy.Y;
            if (pos.Length == 3)
            {
                invTransPos[2] = InvTransformZ(pos[2]);
            }
            return invTransPos;
        }

        /// <summary>
        /// Undoes TransformXy in reverse order: the offset is removed before the inverse matrix is
        /// applied.
        /// </summary>
        public SVVec2D InvTransformXy(SVVec2D xyPos)
        {
            // apply transformation matrix
            return _corrMatrix.Invers.Transform(xyPos - new SVVec2D(_refOffsetsMm[0], _refOffsetsMm[1]));
        }

        private double TransformZ(double zPos)
        {
            return zPos + _refOffsetsMm[2];
        }

        private double InvTransformZ(double zPos)
        {
            return zPos - _refOffsetsMm[2];
        }

    }  // SVMatrixAxesPosCorrection

    internal class SVAdvancedAxesPosCorrection : SVMatrixAxesPosCorrection
    {
        private readonly FocusPlaneLinearFit _focusPlane;

        public SVAdvancedAxesPosCorrection(SVMatrix2D corrMatrix, double[] refOffsetsMm, FocusPlaneLinearFit focusPlane)
            : base(corrMatrix, refOffsetsMm)
        {
            _focusPlane = focusPlane;
        }

        /// <summary>
        /// Needs three coordinates, because index 2 of the base result is updated.
        /// </summary>
        public override double[] TransformXyz(double[] xyzPos)
        {
            var xyTransPos = base.TransformXyz(xyzPos);
            xyTransPos[2] += _focusPlane.GetZ(new SVVec2D(xyTransPos[0], xyTransPos[1]));
            return xyTransPos;
        }

        public override double[] InvTransformXyz(double[] xyzPos)
        {
            // The plane is evaluated at the given corrected XY, which is the point TransformXyz
            // used. The height is then removed before the base class subtracts the Z offset. Only
            // the first three input values are passed on.
            var invTransZPos = xyzPos[2] - _focusPlane.GetZ(new SVVec2D(xyzPos[0], xyzPos[1]));
            return base.InvTransformXyz(new [] { xyzPos[0], xyzPos[1], invTransZPos });
        }
    }  // SVAdvancedAxesPosCorrection
}  // namespace SVTMCAxesControl
