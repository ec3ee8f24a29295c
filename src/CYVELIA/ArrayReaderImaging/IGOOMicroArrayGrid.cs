/*
 * Draws an editable grid of spot boxes for a micro-array layout over an image and tracks how the
 * user has moved, scaled and rotated it. The constructor turns the layout's millimetre spacing
 * into pixel sizes and puts two drag vertices on the array's top-left and bottom-right corners.
 * OnVertexMove translates everything when the first vertex is dragged, or derives a bounded scale
 * and angle from the second. OnDraw maps every spot through that offset, angle and scale into
 * window coordinates, and the getters expose the results.
 */
using System.Drawing;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;


namespace CYVELIA.ArrayReaderImaging
{
    public class IGOOMicroArrayGrid : SVUserIGOO
    {
        protected enum eVertices { MOVE = 0, SCALE_ROTATE };

        #region Private variables
        private MicroArrayLayout m_MicroArrayLayout;
        /// <summary>
        /// Total spot count, NofSpotsX × NofSpotsY, used as the loop bound in OnDraw.
        /// </summary>
        protected readonly int m_nofSpots;
        protected double m_resPerPixelMm;
        /// <summary>
        /// Size of one spot box in pixels, derived from the layout pitch.
        /// </summary>
        private Size m_roiSizePix;
        protected readonly Rectangle m_arrayRect;
        protected Point m_curPosOffsetPix;
        /// <summary>
        /// Reference spot offset minus the centre of the first box, recomputed whenever the grid is
        /// moved.
        /// </summary>
        protected Point m_curRefSpot2ArrayDelta;
        protected Point m_RefSpotOffsetPix;
        protected double m_curAngleDeltaDeg;
        protected double m_curScaling;

        /// <summary>
        /// The two starting vertex positions, never updated after construction, so scale and angle
        /// are always measured against the original diagonal.
        /// </summary>
        protected Point m_vertexScaleRotPos;
        protected Point m_vertexMovePos;
        protected readonly Color m_lineColor;
        #endregion

        #region Public interface
        public IGOOMicroArrayGrid(MicroArrayLayout microArrayLayout, SVVec2D RefPosTLPix, Point refSpotOffsetPix, double rotateAngle, double resPerPixMm, Color lineColor)
        {
            this.m_MicroArrayLayout = microArrayLayout;
            this.m_resPerPixelMm = resPerPixMm;
            this.m_nofSpots = this.m_MicroArrayLayout.NofSpotsX * this.m_MicroArrayLayout.NofSpotsY;

            // Pitch in millimetres times m_resPerPixelMm gives a box size in pixels, truncated;
            // e.g. 0.5 mm × 20 = 10 px.
            this.m_roiSizePix = new Size((int)(this.m_MicroArrayLayout.SpotDistMmX * this.m_resPerPixelMm),
                                         (int)(this.m_MicroArrayLayout.SpotDistMmY * this.m_resPerPixelMm));

            this.m_lineColor = lineColor;
            this.m_curScaling = 1.0;
            this.m_curAngleDeltaDeg = rotateAngle;

            this.m_aVertices = new Point[2];

            // Despite the variable name this is the whole array extent in pixels: pitch × spot
            // count × resolution, e.g. 0.5 × 8 × 20 = 80 px.
            var arraySizeMm = new Size(
                (int)(this.m_MicroArrayLayout.SpotDistMmX * this.m_MicroArrayLayout.NofSpotsX * this.m_resPerPixelMm),
                (int)(this.m_MicroArrayLayout.SpotDistMmY * this.m_MicroArrayLayout.NofSpotsY * this.m_resPerPixelMm));

            var arrayWidth = arraySizeMm.Width;
            var arrayHeight = arraySizeMm.Height;
            // The rectangle starts half a box up and left of the reference position, so that
            // position becomes the centre of the first box.
            this.m_arrayRect = new Rectangle((int)RefPosTLPix.X - (this.m_roiSizePix.Width / 2), (int)RefPosTLPix.Y - (this.m_roiSizePix.Height / 2), arrayWidth, arrayHeight);
            this.m_vertexMovePos = new Point(this.m_arrayRect.Left, this.m_arrayRect.Top);
            this.m_aVertices[(int)eVertices.MOVE] = this.m_vertexMovePos;
            this.m_vertexScaleRotPos = new Point(this.m_arrayRect.Right, this.m_arrayRect.Bottom);
            this.m_aVertices[(int)eVertices.SCALE_ROTATE] = this.m_vertexScaleRotPos;
            this.m_curPosOffsetPix = new Point(this.m_vertexMovePos.X, this.m_vertexMovePos.Y);
            this.m_RefSpotOffsetPix = refSpotOffsetPix;
            // arrayCenter is the centre of the first box (offset plus half a box), not of the
            // whole array.
            var arrayCenter = new Size(this.m_curPosOffsetPix.X + (this.m_roiSizePix.Width / 2), this.m_curPosOffsetPix.Y + (this.m_roiSizePix.Height / 2));
            this.m_curRefSpot2ArrayDelta = Point.Subtract( this.m_RefSpotOffsetPix, arrayCenter);
        }

        public Point CurPosOffsetPix
        {
            get { return this.m_curPosOffsetPix; }
        }

        public Point CurRefSpot2ArrayDelta
        {
            get { return this.m_curRefSpot2ArrayDelta; }
        }

        public double CurScaling
        {
            get { return this.m_curScaling; }
        }

        public double CurAngleDeltaDeg
        {
            get { return this.m_curAngleDeltaDeg; }
        }

        public Point RefSpotOffsetPix
        {
            get { return this.m_RefSpotOffsetPix; }
            // Setting this does not recompute CurRefSpot2ArrayDelta; that happens only in the
            // constructor and after a MOVE drag.
            set { this.m_RefSpotOffsetPix = value; }
        }
        #endregion

        #region Protected utilities
        protected override void OnVertexMove(int vertexIdx, Point newVertexPos)
        {
            // The delta is taken from the vertex's current position, so successive drag events add
            // up.
            var deltaMove = new Size(newVertexPos.X - this.m_aVertices[vertexIdx].X,
                                     newVertexPos.Y - this.m_aVertices[vertexIdx].Y);

            if (vertexIdx == (int)eVertices.MOVE)
            {
                // Both vertices shift by the same delta, so the scale/rotate handle keeps its
                // place relative to the grid.
                for (int i = 0; i < this.m_aVertices.Length; i++)
                {
                    this.m_aVertices[i] = Point.Add(this.m_aVertices[i], deltaMove);
                }

                this.m_curPosOffsetPix = Point.Add(this.m_curPosOffsetPix, deltaMove);
                var arrayCenter = new Size(this.m_curPosOffsetPix.X + (this.m_roiSizePix.Width / 2), this.m_curPosOffsetPix.Y + (this.m_roiSizePix.Height / 2));
                this.m_curRefSpot2ArrayDelta = Point.Subtract(this.m_RefSpotOffsetPix, arrayCenter);
            }
            else if (vertexIdx == (int)eVertices.SCALE_ROTATE)
            {
                {
                    // Scale and angle are absolute: the dragged point's distance and direction
                    // from the current move vertex are compared with the original diagonal.
                    // Translation cancels out because both vertices moved together. Example: an
                    // original diagonal of 100 px and a drag to 110 px from the move vertex gives
                    // scaling 1.1.
                    var newDist0 = PointOperations.DistPt2Pt(newVertexPos, this.m_aVertices[(int)eVertices.MOVE]);
                    var dist0 = PointOperations.DistPt2Pt(this.m_vertexScaleRotPos, this.m_vertexMovePos);
                    var scaling = newDist0 / dist0;

                    var newPolar0 = PointOperations.AnglePt2PtDeg(this.m_aVertices[(int)eVertices.MOVE], newVertexPos);
                    var polar0 = PointOperations.AnglePt2PtDeg(this.m_vertexMovePos, this.m_vertexScaleRotPos);
                    var deltaAngle = newPolar0 - polar0;

                    // A drag outside scale 0.8–1.2 or outside ±5 degrees is ignored entirely,
                    // leaving the vertex, scale and angle as they were; e.g. scaling 1.25 is
                    // rejected.
                    if ((scaling > 0.8) & (scaling < 1.2) & (deltaAngle > -5) & (deltaAngle < 5))
                    {
                        this.m_aVertices[(int)eVertices.SCALE_ROTATE] = newVertexPos;
                        this.m_curScaling = scaling;
                        this.m_curAngleDeltaDeg = deltaAngle;
                    }
                }
            }
        }

        protected override void OnDraw(Graphics g, SVCoordTransform coordTransform)
        {
            var zoomX = coordTransform.ZoomX;
            using (var redPen = new Pen(m_lineColor, (float)(1 * zoomX)))
            {
                var startX = this.m_arrayRect.Left;
                var startY = this.m_arrayRect.Top;

                // The on-screen box size uses ZoomX for both width and height and follows the
                // current scaling.
                var roiWidth = (int)(this.m_roiSizePix.Width * zoomX * this.m_curScaling);
                var roiHeight = (int)(this.m_roiSizePix.Height * zoomX * this.m_curScaling);

                // -- Draw the micro-array grid.
                for (int i = 0; i < this.m_nofSpots; i++)
                {
                    var centerPt = this.m_MicroArrayLayout.GetSpotPosMm(i);
                    // The spot centre in millimetres is converted to pixels and added to the
                    // array's top-left. It is then passed with the original move vertex, angle,
                    // scale and current offset to TransformPt before the window conversion.
                    var startPosWndInt = new Point(startX + (int)(centerPt.X * this.m_resPerPixelMm), startY + (int)(centerPt.Y * this.m_resPerPixelMm));
                    startPosWndInt = coordTransform.ImgToWndCoord(PointOperations.TransformPt(startPosWndInt, this.m_vertexMovePos, this.m_curAngleDeltaDeg, this.m_curScaling, this.m_curPosOffsetPix));
                    // The box extends a full box width and height up and left from the transformed
                    // point.
                    var roiRec = new Rectangle(startPosWndInt.X - (roiWidth), startPosWndInt.Y - (roiHeight), roiWidth, roiHeight);
                    g.DrawRectangle(redPen, roiRec);

                }
            }
        }
        #endregion
    }
}
