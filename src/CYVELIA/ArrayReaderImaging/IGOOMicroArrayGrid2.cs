/*
 * Draws a micro-array box grid whose placement is held as a reference point in millimetres, a
 * rotation angle and a scale. The user changes these by dragging two vertices. GetTransform builds
 * one matrix from the three values and the pixel resolution. The layout's BoxGrid view is
 * projected through that matrix both to place the vertices and to draw the lines. Dragging the
 * first vertex translates the reference point; dragging the second sets an absolute scale and
 * angle, accepted only within tolerances taken from the reference pattern.
 */
using System.Drawing;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;


namespace CYVELIA.ArrayReaderImaging
{
    public class IGOOMicroArrayGrid2 : SVUserIGOO
    {
        #region Enums
        private enum eVertices { MOVE = 0, SCALE_ROTATE };
        #endregion

        #region Members
        private readonly MicroArrayLayout m_microArrayLayout;
        private readonly double m_resPerPixelMm;
        private readonly Color m_lineColor;
        private readonly IGridView m_gridView;
        private readonly double m_UpperRotationLimitInDeg;
        private readonly double m_LowerRotationLimitInDeg;
        private readonly double m_UpperScaleLimit;
        private readonly double m_LowerScaleLimit;
        #endregion

        #region Properties
        /// <summary>
        /// Grid origin in millimetres; OnVertexMove updates it on a MOVE drag.
        /// </summary>
        public SVVec2D ReferencePointPosMm { get; private set; }

        public double Scaling { get; private set; }

        public double RotationAngleDeg { get; private set; }
        #endregion

        #region public Interface
        public IGOOMicroArrayGrid2(
          MicroArrayRefPattern2 microArrayRefPattern2,
          MicroArrayLayout microArrayLayout,
          SVVec2D referencePointPosMm,
          double rotationAngleDeg,
          double scaling,
          double resPerPixMm,
          Color lineColor)
        {
            this.m_microArrayLayout = microArrayLayout;

            // Rotation tolerance is a percentage of a full turn, 3.6 degrees per percent, so 2 %
            // allows ±7.2°. Scale tolerance becomes a fraction, so 10 % accepts scaling from 0.9
            // to 1.1.
            m_UpperRotationLimitInDeg = 3.6 * microArrayRefPattern2.ToleranceRotationPercent;
            m_UpperScaleLimit = microArrayRefPattern2.ToleranceScalePercent / 100D;
            m_LowerRotationLimitInDeg = -1 * m_UpperRotationLimitInDeg;
            m_LowerScaleLimit = -1 * m_UpperScaleLimit;

            ReferencePointPosMm = referencePointPosMm;
            RotationAngleDeg = rotationAngleDeg;
            Scaling = scaling;

            this.m_resPerPixelMm = resPerPixMm;
            this.m_lineColor = lineColor;

            this.m_gridView = microArrayLayout.BoxGrid;

            this.m_aVertices = new Point[2];
            m_aVertices[(int)eVertices.MOVE] = CalculateGridTopLeftPoint();
            m_aVertices[(int)eVertices.SCALE_ROTATE] = CalculateGridBottomRightPoint();
        }
        #endregion

        #region Private Utilitys
        private SVMatrix2D GetTransform()
        {
            // A translation to the reference point in pixels is composed with a rotation by
            // RotationAngleDeg and a scale of Scaling × m_resPerPixelMm about the origin.
            var transform = new SVMatrix2D(ReferencePointPosMm * m_resPerPixelMm);
            transform = transform.Multiply(new SVMatrix2D(new SVVec2D(), RotationAngleDeg, Scaling * m_resPerPixelMm));
            return transform;
        }

        /// <summary>
        /// Projects the grid through the current transform and truncates its top-left corner to
        /// whole pixels. This sets the move vertex at construction and after an accepted
        /// scale/rotate.
        /// </summary>
        private Point CalculateGridTopLeftPoint()
        {
            var transform = GetTransform();
            var grid = m_gridView.CreateView(transform);

            var topLeft = grid.TopLeft;
            return new Point((int)topLeft.X, (int)topLeft.Y);
        }

        private Point CalculateGridBottomRightPoint()
        {
            var transform = GetTransform();
            var grid = m_gridView.CreateView(transform);

            var bottomRight = grid.BottomRight;
            return new Point((int)bottomRight.X, (int)bottomRight.Y);
        }
        #endregion

        #region Protected utility
        protected override void OnVertexMove(int vertexIdx, Point newVertexPos)
        {
               if (vertexIdx == (int)eVertices.MOVE)
            {
                var deltaMove = new Size(newVertexPos.X - m_aVertices[vertexIdx].X,
                                     newVertexPos.Y - m_aVertices[vertexIdx].Y);

                var transform = GetTransform();
                // Adding the drag delta to the transformed origin and dividing by the resolution
                // gives the new reference point in millimetres. Example: res 20, origin (200,100)
                // and a drag of (+10,0) give (10.5, 5) mm.
                var orgPt = transform.Transform(new SVVec2D()); //(0,0) transformed
                orgPt += new SVVec2D(deltaMove.Width, deltaMove.Height);
                ReferencePointPosMm = orgPt * 1 / m_resPerPixelMm;

                // Both vertices shift by the drag, so they stay on the grid corners without being
                // recomputed.
                for (int i = 0; i < this.m_aVertices.Length; i++)
                {
                    m_aVertices[i] = Point.Add(m_aVertices[i], deltaMove);
                }
            }
            else if (vertexIdx == (int)eVertices.SCALE_ROTATE)
            {
                // The pivot for scale and rotation is the reference point in pixels, truncated to
                // integers.
                var orgPoint = ReferencePointPosMm * m_resPerPixelMm; // (0,0) Org transformed
                var orgPt = new Point((int)orgPoint.X, (int)orgPoint.Y);
                {
                    var newDist0 = PointOperations.DistPt2Pt(orgPt, newVertexPos);
                    // The baseline is the grid's bottom-right corner at scale 1 with no rotation,
                    // so the resulting scaling is absolute, not relative to the previous drag.
                    var transformScale = new SVMatrix2D(ReferencePointPosMm * m_resPerPixelMm);
                    transformScale = transformScale.Multiply(new SVMatrix2D(new SVVec2D(), 0, 1 * m_resPerPixelMm));
                    var grid2 = transformScale.Transform(m_gridView.BottomRight); // bottomRight with only scale transform
                    var dist0 = PointOperations.DistPt2Pt(orgPt, new Point((int)grid2.X, (int)grid2.Y));

                    var scaling = newDist0 / dist0;


                    var newPolar0 = PointOperations.AnglePt2PtDeg(orgPt, newVertexPos);

                    // The baseline angle uses the bottom-right corner at the new scale but
                    // unrotated, so deltaAngle is the full rotation rather than an increment.
                    var transformRotate = new SVMatrix2D(ReferencePointPosMm * m_resPerPixelMm);
                    transformRotate = transformRotate.Multiply(new SVMatrix2D(new SVVec2D(), 0, scaling * m_resPerPixelMm));
                    var grid4 = transformRotate.Transform(m_gridView.BottomRight); // bottomRight without rotation
                    var polar0 = PointOperations.AnglePt2PtDeg(orgPt, new Point((int)grid4.X, (int)grid4.Y));

                    var deltaAngle = newPolar0 - polar0;

                    // Scale limits are inclusive and angle limits exclusive; a rejected drag
                    // changes nothing.
                    if (((scaling - 1.0) <= m_UpperScaleLimit) &
                         ((scaling - 1.0) >= m_LowerScaleLimit) &
                         (deltaAngle > m_LowerRotationLimitInDeg) &
                         (deltaAngle < m_UpperRotationLimitInDeg))
                    {
                        Scaling = scaling;
                        RotationAngleDeg = deltaAngle;

                        // The scale/rotate vertex takes the raw drag position. The move vertex is
                        // recomputed because scaling and rotating about the reference point shift
                        // the grid's top-left.
                        m_aVertices[(int)eVertices.SCALE_ROTATE] = newVertexPos;
                        m_aVertices[(int)eVertices.MOVE] = CalculateGridTopLeftPoint();
                    }
                }
            }
        }

        protected override void OnDraw(Graphics g, SVCoordTransform coordTransform)
        {
            var transform = GetTransform();
            var grid = m_gridView.CreateView(transform);
            var zoomX = coordTransform.ZoomX;
            using (var redPen = new Pen(m_lineColor, (float)(1 * zoomX)))
            {
                // x runs to NofSpotsX inclusive, so NofSpotsX + 1 vertical lines are drawn, each
                // from grid row 0 to row Ny − 1. Grid positions are truncated image pixels
                // converted to window coordinates.
                for (var x = 0; x <= m_microArrayLayout.NofSpotsX; x++)
                {
                    SVVec2D pos1 = grid.GetPos(x, 0);
                    Point start1Pt = new Point((int)pos1.X, (int)pos1.Y);
                    SVVec2D pos2 = grid.GetPos(x, grid.Ny - 1);
                    var end1Pt = new Point((int)pos2.X, (int)pos2.Y);

                    var startPosWndInt = coordTransform.ImgToWndCoord(start1Pt);
                    var endPosWndInt = coordTransform.ImgToWndCoord(end1Pt);
                    g.DrawLine(redPen, startPosWndInt, endPosWndInt);
                }

                // Horizontal lines work the same way: NofSpotsY + 1 of them, each spanning columns
                // 0 to Nx − 1.
                for (var y = 0; y <= m_microArrayLayout.NofSpotsY; y++)
                {
                    SVVec2D pos1 = grid.GetPos(0, y);
                    Point start2Pt = new Point((int)pos1.X, (int)pos1.Y);
                    SVVec2D pos2 = grid.GetPos(grid.Nx - 1, y);
                    var end2Pt = new Point((int)pos2.X, (int)pos2.Y);

                    var startPosWndInt = coordTransform.ImgToWndCoord(start2Pt);
                    var endPosWndInt = coordTransform.ImgToWndCoord(end2Pt);
                    g.DrawLine(redPen, startPosWndInt, endPosWndInt);
                }

            }
        }
        #endregion
    }
}
