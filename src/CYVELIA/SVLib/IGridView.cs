/*
 * Declares a read-only view of a two-dimensional point grid: point counts, spacings, corner and
 * center positions, a position for each index pair through GetPos, and a transform with its angle
 * and scaling; CreateView returns a view for another transform.
 */
using System.Diagnostics.CodeAnalysis;

namespace CYVELIA.SVLib
{
    public interface IGridView
    {
        SVMatrix2D Transform { get; }

        int Nx { get; }

        int Ny { get; }

        double Dx { get; }

        double Dy { get; }

        SVVec2D D { get; }

        SVVec2D[] Points { get; }

        SVVec2D TopLeft { get; }

        SVVec2D BottomRight { get; }

        SVVec2D TopRight { get; }

        SVVec2D BottomLeft { get; }

        SVVec2D Center { get; }

        SVVec2D GetPos(int ix, int iy);

        double AngleDeg { get; }

        double Scaling { get; }

        SVVec2D[] BoundingRect { get; }

        IGridView CreateView(SVMatrix2D transform);
    }
}
