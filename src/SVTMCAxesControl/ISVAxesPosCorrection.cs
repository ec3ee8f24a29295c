/*
 * Declares paired forward and inverse transforms for XYZ position arrays and XY vectors.
 */
using CYVELIA.SVLib;

namespace SVTMCAxesControl
{
    internal interface ISVAxesPosCorrection
    {
        double[] TransformXyz(double[] pos);
        SVVec2D TransformXy(SVVec2D xyPos);
        double[] InvTransformXyz(double[] pos);
        SVVec2D InvTransformXy(SVVec2D xyPos);
    }
}
