/*
 * Shows a fixed-size rectangle over the image that the user drags by its single top-left vertex to
 * choose an area. OnVertexMove adds each drag into an offset. OnDraw passes the rectangle's corner
 * with that offset through the point transform into window coordinates and scales its size by the
 * zoom.
 */
using System.Drawing;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;


namespace CYVELIA.ArrayReaderImaging
{
    public class IGOORefSpotSelection : SVUserIGOO
    {
        #region Enums
        protected enum eVertices { MOVE = 0 };
        #endregion

        #region Private variables
        protected readonly Rectangle m_RectArea;
        /// <summary>
        /// Stays 0.0 in this class and is passed to the drawing transform with a scale of 1.0.
        /// </summary>
        protected double m_curAngleDeltaDeg;
        protected Point m_curPosOffsetPix;
        protected Point m_vertexMovePos;
        protected readonly Color m_lineColor;
        #endregion

        #region Public interface
        public IGOORefSpotSelection(Rectangle rectArea, Color lineColor)
        {
            this.m_RectArea = rectArea;
            this.m_lineColor = lineColor;
            this.m_curAngleDeltaDeg = 0.0;
            this.m_aVertices = new Point[1];
            // The offset starts at the top-left corner, and the
            // drawing transform adds it to the rectangle position.
            m_curPosOffsetPix = new Point(m_RectArea.Left, m_RectArea.Top);
            this.m_vertexMovePos = new Point(this.m_RectArea.Left, this.m_RectArea.Top);
            this.m_aVertices[(int)eVertices.MOVE] = this.m_vertexMovePos;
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
                for (int i = 0; i < this.m_aVertices.Length; i++)
                {
                    this.m_aVertices[i] = Point.Add(this.m_aVertices[i], deltaMove);
                }

                // Offset and vertex start at the same corner and get the same deltas, so the
                // offset always equals the vertex position.
                this.m_curPosOffsetPix = Point.Add(this.m_curPosOffsetPix, deltaMove);
            }
        }

        protected override void OnDraw(Graphics g, SVCoordTransform coordTransform)
        {
            var zoomX = coordTransform.ZoomX;
            using (var redPen = new Pen(m_lineColor, (float)(1 * zoomX)))
            {
                // Height is scaled by ZoomX as well, so both sides follow the horizontal zoom.
                var roiWidth = (int)(this.m_RectArea.Width * zoomX);
                var roiHeight = (int)(this.m_RectArea.Height * zoomX);

                var startPosWndInt = new Point(this.m_RectArea.Left, this.m_RectArea.Top);
                // The original corner, its pivot, the angle, unit scale and current offset go
                // through TransformPt, then the result is converted from image to window
                // coordinates.
                startPosWndInt = coordTransform.ImgToWndCoord(PointOperations.TransformPt(startPosWndInt, this.m_vertexMovePos, this.m_curAngleDeltaDeg, 1.0, this.m_curPosOffsetPix));

                var roiRec = new Rectangle(startPosWndInt.X, startPosWndInt.Y, roiWidth, roiHeight);

                g.DrawRectangle(redPen, roiRec);
            }
        }
        #endregion
    }
}
