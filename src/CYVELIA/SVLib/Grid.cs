/*
 * Describes a rectangular lattice of Nx by Ny points and transformed views of it. Grid places
 * point (ix, iy) at (ix·Dx, iy·Dy) with TopLeft at the origin, and reports no rotation and a scale
 * of 1. TransformedGrid wraps any IGridView and passes each position and corner of the wrapped
 * view through its own Transform. CreateView chains these, so each layer applies its matrix on top
 * of the one beneath. A view's spacing, angle and scaling are measured from its transformed
 * points, not stored.
 */
namespace CYVELIA.SVLib
{
    public class Grid : IGridView
    {
        public SVMatrix2D Transform { get; private set; } 
        public int Nx { get; private set; }
        public int Ny { get; private set; }
        public double Dx { get; private set; }
        public double Dy { get; private set; }

        public Grid(int nx, int ny, double dx, double dy)
        {
            Transform = new SVMatrix2D();
            Nx = nx;
            Ny = ny;
            Dx = dx;
            Dy = dy;
        }

        public SVVec2D D
        {
            get { return new SVVec2D(Dx, Dy); }
        }

        public SVVec2D GetPos(int ix, int iy)
        {
            return new SVVec2D(ix * Dx, iy * Dy);
        }

        /// <summary>
        /// Row-major order with index = y·Nx + x: with Nx = 3, the point x = 2, y = 1 lands at
        /// index 5 and, for Dx = 1.5 and Dy = 2, sits at (3, 2).
        /// </summary>
        public SVVec2D[] Points
        {
            get
            {
                var points = new SVVec2D[Nx * Ny];

                for (var y = 0; y < Ny; y++)
                {
                    for (var x = 0; x < Nx; x++)
                    {
                        var pt = GetPos(x, y);
                        points[(y * Nx) + x] = pt;
                    }
                }

                return points;
            }
        }

        public SVVec2D TopLeft
        {
            get { return new SVVec2D(); }
        }

        /// <summary>
        /// Corners use Nx − 1 and Ny − 1 because the last point is one step short of Nx·Dx; for Nx
        /// = 3 and Dx = 1.5, the right edge is at x = 3.
        /// </summary>
        public SVVec2D TopRight
        {
            get { return new SVVec2D((Nx - 1) * Dx, 0); }
        }

        public SVVec2D BottomLeft
        {
            get { return new SVVec2D(0, (Ny - 1) * Dy); }
        }

        public SVVec2D BottomRight
        {
            get { return new SVVec2D((Nx - 1) * Dx, (Ny - 1) * Dy); }
        }

        public SVVec2D Center
        {
            get
            {
                // Midpoint of the corner span; for corners (0, 0) to (3, 2) this gives (1.5, 1).
                var topleft = TopLeft;
                return new SVVec2D((topleft.X + TopRight.X) / 2.0, (TopLeft.Y + BottomLeft.Y) / 2.0);
            }
        }

        /// <summary>
        /// TransformedGrid measures its Scaling against the view it wraps, and this base grid is
        /// the root of such chains, so it reports no rotation here and a scale of 1 below.
        /// </summary>
        public double AngleDeg
        {
            get { return 0; }
        }

        public double Scaling
        {
            get { return 1; }
        }

        /// <summary>
        /// The returned view reads this grid on every access instead of copying its points.
        /// </summary>
        public IGridView CreateView(SVMatrix2D transform)
        {
            return new TransformedGrid(this, transform);
        }

        public SVVec2D[] BoundingRect
        {
            get
            {
                var pts = new[] { TopLeft, TopRight, BottomLeft, BottomRight };
                return SVPointOperations.BoundingRect(pts);
            }
        }
    }


    public class TransformedGrid : IGridView
    {
        /// <summary>
        /// Nx, Ny and every untransformed position come from this wrapped view each time they are
        /// read.
        /// </summary>
        private readonly IGridView m_baseGrid;
        
        public int Nx { get { return m_baseGrid.Nx; } }
        public int Ny { get { return m_baseGrid.Ny; } }
        public SVMatrix2D Transform { get; private set; }

        public TransformedGrid(IGridView baseGrid, SVMatrix2D transform)
        {
            m_baseGrid = baseGrid;
            Transform = transform;
        }

        public SVVec2D D
        {
            get { return new SVVec2D(Dx, Dy); }
        }

        /// <summary>
        /// Length of one base X step after transformation; for a transform that doubles lengths, a
        /// base Dx of 1.5 becomes 3. Dy below measures the Y step the same way.
        /// </summary>
        public double Dx
        {
            get
            {
                // This transforms both ends of one step, so any translation in Transform cancels out.
                var vec = Transform.Transform(new SVVec2D(m_baseGrid.Dx, 0));
                return SVPointOperations.EuclideanDistance(Transform.Transform(new SVVec2D()), vec);
            }
        }

        public double Dy
        {
            get
            {
                var vec = Transform.Transform(new SVVec2D(0, m_baseGrid.Dy));
                return SVPointOperations.EuclideanDistance(Transform.Transform(new SVVec2D()), vec);
            }
        }

        public SVVec2D GetPos(int ix, int iy)
        {
            return Transform.Transform(m_baseGrid.GetPos(ix, iy));
        }

        public SVVec2D[] Points
        {
            get
            {
                var points = new SVVec2D[Nx * Ny];

                for (var y = 0; y < Ny; y++)
                {
                    for (var x = 0; x < Nx; x++)
                    {
                        var pt = GetPos(x, y);
                        points[(y * Nx) + x] = pt;
                    }
                }

                return points;
            }
        }
        
        public SVVec2D TopLeft
        {
            get { return Transform.Transform(m_baseGrid.TopLeft); }
        } 
        
        public SVVec2D BottomRight
        {
            get { return Transform.Transform(m_baseGrid.BottomRight); }
        } 
            
        public SVVec2D BottomLeft
        {
            get { return Transform.Transform(m_baseGrid.BottomLeft); }
        } 
        
        public SVVec2D TopRight
        {
            get { return Transform.Transform(m_baseGrid.TopRight); }
        } 
        
        public SVVec2D Center
        {
            get { return Transform.Transform(m_baseGrid.Center); }
        }

        public double AngleDeg
        {
            get
            {
                // Direction of the transformed top edge; its sign and zero direction follow
                // SVPointOperations.AnglePt2PtDeg.
                return SVPointOperations.AnglePt2PtDeg(TopLeft, TopRight);
            }
        }

        public double Scaling
        {
            get
            {
                // Ratio of the diagonal from the first point to BottomRight, after and before this
                // view's transform. When the wrapped view is itself transformed, d2 is taken from
                // it, so the ratio is relative to that view and not to the root grid. A
                // single-point grid makes both lengths zero, and the double division gives NaN.
                var d1 = SVPointOperations.EuclideanDistance(GetPos(0, 0), BottomRight);
                var d2 = SVPointOperations.EuclideanDistance(m_baseGrid.GetPos(0, 0), m_baseGrid.BottomRight);
                return d1/d2;
            }
        }

        /// <summary>
        /// Chaining: positions pass through this view's Transform first and then through the new
        /// one.
        /// </summary>
        public IGridView CreateView(SVMatrix2D transform)
        {
            return new TransformedGrid(this, transform);
        }

        public SVVec2D[] BoundingRect
        {
            get
            {
                // Only the four corners go to SVPointOperations.BoundingRect.
                var pts = new[] { TopLeft, TopRight, BottomLeft, BottomRight };
                return SVPointOperations.BoundingRect(pts);
            }
        }
    }
}
