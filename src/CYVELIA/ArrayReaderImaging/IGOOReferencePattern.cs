/*
 * Draws a set of reference spots and can let the user move, scale and rotate the whole pattern
 * with two handles. Each spot is drawn as a cross inside a circle or square. The spots keep their
 * original pixel centres, and the pattern's state is an offset, scale and angle. OnDraw applies
 * these to every centre about the move spot. With interaction enabled the handles sit on two
 * chosen spots: dragging the first translates the pattern and dragging the second sets a bounded
 * absolute scale and rotation. Without interaction, drags are ignored.
 */
using System.Drawing;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;


namespace CYVELIA.ArrayReaderImaging
{
    public class IGOOReferencePattern : SVUserIGOO
    {
        #region RefSpotPix Class
        /// <summary>
        /// Pixel description of one reference spot: its centre, the box size used for drawing, and
        /// the shape that selects circle or square.
        /// </summary>
        public class RefSpotPix
        {
            private Point m_CenterPos;
            private readonly Size m_FerretSize;
            private readonly MicroArrayRefPattern2.ShapeType m_ShapeType;

            public RefSpotPix(Point centerPosPix, Size ferretSizePix, MicroArrayRefPattern2.ShapeType shapeType)
            {
                this.m_CenterPos = centerPosPix;
                this.m_FerretSize = ferretSizePix;
                this.m_ShapeType = shapeType;
            }

            public Point CenterPos
            {
                get { return m_CenterPos; }
            }

            public void Move(int offsetX, int offsetY)
            {
                // Writes the backing field directly; Point is a struct, so this would not compile
                // through a property. The pattern holds the caller's array, so moving a spot
                // changes what is drawn and the scaling baseline.
                this.m_CenterPos.X = this.m_CenterPos.X + offsetX;
                this.m_CenterPos.Y = this.m_CenterPos.Y + offsetY;
            }
            public Size FerretSize
            {
                get { return this.m_FerretSize; }
            }

            public MicroArrayRefPattern2.ShapeType ShapeType
            {
                get { return this.m_ShapeType; }
            }
        }
        #endregion

        #region Enums
        protected enum eVertices { MOVE = 0, SCALE_ROTATE };
        #endregion

        #region private Variables
        protected Point m_curPosOffsetPix;
        protected double m_curScaling;
        protected double m_curAngleDeltaDeg;
        protected readonly Color m_lineColor;
        protected readonly bool m_interactionEnabled;
        /// <summary>
        /// Indices into m_aOrgRefSpots of the spots carrying the move and scale/rotate handles. The
        /// move spot's original centre is also the pivot for scaling and rotation.
        /// </summary>
        protected readonly int m_vertexMoveIdx;
        protected readonly int m_vertexScaleRotIdx;

        /// <summary>
        /// Original spot centres, which this class never transforms in place; this is the array
        /// passed to the constructor.
        /// </summary>
        protected readonly RefSpotPix[] m_aOrgRefSpots;
        #endregion

        #region Public interface
        public IGOOReferencePattern(RefSpotPix[] aSpots, bool InteractionEnabled, int vertexMoveIdx, int vertexScaleRotIdx, Color lineColor)
        {
            m_aOrgRefSpots = aSpots;
            m_interactionEnabled = InteractionEnabled;
            m_vertexMoveIdx = vertexMoveIdx;
            m_vertexScaleRotIdx = vertexScaleRotIdx;
            m_lineColor = lineColor;

            // The offset starts at the move spot's centre, and drags add to it.
            m_curPosOffsetPix = new Point(m_aOrgRefSpots[vertexMoveIdx].CenterPos.X, m_aOrgRefSpots[vertexMoveIdx].CenterPos.Y);
            m_curScaling = 1.0;
            m_curAngleDeltaDeg = 0.0;

            if (m_interactionEnabled)
            {
                m_aVertices = new Point[2];
                this.m_aVertices[(int)eVertices.MOVE] = m_aOrgRefSpots[vertexMoveIdx].CenterPos;
                this.m_aVertices[(int)eVertices.SCALE_ROTATE] = m_aOrgRefSpots[vertexScaleRotIdx].CenterPos;
            }
            else
            {
                // Without interaction there is one vertex at (-100,-100), outside the image's
                // positive coordinates; OnVertexMove returns before using it.
                m_aVertices = new Point[1];
                m_aVertices[0].X = -100;
                m_aVertices[0].Y = -100;
            }
        }

        public bool Interaction
        {
            get { return this.m_interactionEnabled; }
        }

        public Point CurPosOffsetPix
        {
            get { return this.m_curPosOffsetPix; }
        }

        public double CurScaling
        {
            get { return this.m_curScaling; }
        }

        public double CurAngleDeltaDeg
        {
            get { return this.m_curAngleDeltaDeg; }
        }

        public Rectangle BoundingRect
        {
            get
            {
                Rectangle boundingRec;
                // The rectangle starts at the first spot's centre. Width and Height are set only
                // for more than two spots and then hold the largest centre X and Y. Example:
                // centres (10,20), (50,30) and (40,80) give (10,20,50,80); with two spots the size
                // stays 0×0.
                var startPt = m_aOrgRefSpots[0].CenterPos;
                boundingRec = new Rectangle(startPt.X, m_aOrgRefSpots[0].CenterPos.Y, 0, 0);
                if (m_aOrgRefSpots.Length > 2)
                {
                    var boundingWidth = 0;
                    var boundingHeight = 0;
                    foreach (var spotPix in m_aOrgRefSpots)
                    {
                        if (boundingWidth < spotPix.CenterPos.X)
                        {
                            boundingWidth = spotPix.CenterPos.X;
                        }
                        if (boundingHeight < spotPix.CenterPos.Y)
                        {
                            boundingHeight = spotPix.CenterPos.Y;
                        }
                    }
                    boundingRec.Width = boundingWidth;
                    boundingRec.Height = boundingHeight;
                }

                return boundingRec;
            }
        }
        #endregion

        #region Protected Utilities
        protected override void OnVertexMove(int vertexIdx, Point newVertexPos)
        {
            if (!m_interactionEnabled)
            {
                return;
            }
            var deltaMove = new Size(newVertexPos.X - this.m_aVertices[vertexIdx].X,
                                     newVertexPos.Y - this.m_aVertices[vertexIdx].Y);

            if (vertexIdx == (int)eVertices.MOVE)
            {
                for (int i = 0; i < this.m_aVertices.Length; i++)
                {
                    this.m_aVertices[i] = Point.Add(this.m_aVertices[i], deltaMove);
                }

                this.m_curPosOffsetPix = Point.Add(this.m_curPosOffsetPix, deltaMove);
            }
            else if (vertexIdx == (int)eVertices.SCALE_ROTATE)
            {
                {
                    // Scale and angle are absolute: the drag's distance and direction from the
                    // current move vertex are compared with those between the two original spot
                    // centres. Example: spots 100 px apart and a drag 90 px from the move vertex
                    // give scaling 0.9.
                    var newDist0 = PointOperations.DistPt2Pt(newVertexPos, this.m_aVertices[(int)eVertices.MOVE]);
                    var dist0 = PointOperations.DistPt2Pt(this.m_aOrgRefSpots[m_vertexScaleRotIdx].CenterPos, this.m_aOrgRefSpots[m_vertexMoveIdx].CenterPos);
                    var scaling = newDist0 / dist0;

                    var newPolar0 = PointOperations.AnglePt2PtDeg(this.m_aVertices[(int)eVertices.MOVE], newVertexPos);
                    var polar0 = PointOperations.AnglePt2PtDeg(this.m_aOrgRefSpots[m_vertexMoveIdx].CenterPos, this.m_aOrgRefSpots[m_vertexScaleRotIdx].CenterPos);
                    var deltaAngle = newPolar0 - polar0;

                    // Only scales strictly between 0.8 and 1.2 and angles within ±5 degrees are
                    // kept; otherwise the drag is ignored and the handle stays put.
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
            foreach (var spotPix in m_aOrgRefSpots)
            {
                // Every centre goes through the same pivot, angle, scale and offset, so the
                // pattern moves as one rigid, scaled shape.
                var refPosTl = PointOperations.TransformPt(spotPix.CenterPos,
                    m_aOrgRefSpots[m_vertexMoveIdx].CenterPos, m_curAngleDeltaDeg, m_curScaling, m_curPosOffsetPix);
                var draw = coordTransform.ImgToWndCoord(refPosTl);
                // The spot size follows the window zoom but not m_curScaling.
                DrawRefSpot(g, draw, spotPix.FerretSize, spotPix.ShapeType, coordTransform.ZoomX);
            }
        }

        private void DrawRefSpot(Graphics g, Point centerPt, Size ferretSize, MicroArrayRefPattern2.ShapeType shapeType, double zoom)
        {
            using (var redPen = new Pen(m_lineColor, (float)(1 * zoom)))
            {
                // ferretSize is a copy of the struct, so scaling it here leaves the stored spot
                // unchanged. Odd sizes lose a pixel when halved; e.g. width 5 puts the left edge 2
                // px from the centre.
                ferretSize.Width = (int)(ferretSize.Width * zoom);
                ferretSize.Height = (int)(ferretSize.Height * zoom);
                // Create a Center + Size rectangle.
                var rect = new Rectangle(centerPt.X - (ferretSize.Width / 2), centerPt.Y - (ferretSize.Height / 2), ferretSize.Width, ferretSize.Height);
                // Draw the micro-array origo X
                g.DrawLine(redPen, rect.Left, rect.Top, rect.Right, rect.Bottom);
                g.DrawLine(redPen, rect.Right, rect.Top, rect.Left, rect.Bottom);
                // Circle spots are drawn as a circle with a cross; all other shapes as a square
                // with a cross.
                if (shapeType == MicroArrayRefPattern2.ShapeType.CIRCLE)
                {
                    g.DrawEllipse(redPen, rect);
                }
                else
                {
                    g.DrawRectangle(redPen, rect);
                }
            }
        }
        #endregion
    }
}
