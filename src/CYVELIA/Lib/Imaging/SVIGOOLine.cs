/*
 * Represents a line shape on the overlay with three interactive points in image coordinates: the
 * start, the end, and a handle at their midpoint. Dragging the midpoint handle moves the whole
 * line. Dragging either end moves only that end and then recomputes the midpoint, so the handle
 * always stays centered. Draw maps both ends through the drawing surface, scales the pen width by
 * the zoom, and then draws the handles.
 */
using System;

namespace CYVELIA.Lib.Imaging
{
    public class SVIGOOLine : SVIGOO
    {
        protected System.Drawing.Color m_lineColor;
        protected float m_lineWidth;

        /// <summary>
        /// Member order gives the index of each point in m_aInteractivePts, and Initialize sizes
        /// that array from the member count, which is three.
        /// </summary>
        protected enum ePoints : int
        {
            START_POINT,
            END_POINT,
            MOVE_POINT
        }

        private System.Drawing.PointF StartPoint
        {
            get { return m_aInteractivePts[0]; }
        }

        private System.Drawing.PointF EndPoint
        {
            get { return m_aInteractivePts[1]; }
        }

        protected SVIGOOLine()
        {
            // The default line runs from (0,0) to (100,100), so its move handle starts at (50,50).
            Initialize(new System.Drawing.PointF(0, 0), new System.Drawing.PointF(100, 100), System.Drawing.Color.Red, 0);
        }

        public SVIGOOLine(System.Drawing.PointF pt1, System.Drawing.PointF pt2)
        {
            Initialize(pt1, pt2, System.Drawing.Color.Red, 0);
        }

        public SVIGOOLine(System.Drawing.PointF pt1, System.Drawing.PointF pt2, System.Drawing.Color lineColor,
                             float lineWidth)
        {
            Initialize(pt1, pt2, lineColor, lineWidth);
        }

        /// <summary>
        /// The offset is taken from the current position of the dragged point, and ptIdx must be 0,
        /// 1 or 2 to index the array. For example, with start (0,0) and end (100,100), dragging the
        /// handle from (50,50) to (60,50) gives offset (10,0), so the start becomes (10,0) and the
        /// end becomes (110,100).
        /// </summary>
        public override void MoveIGOOPt(int ptIdx, System.Drawing.PointF newPtPos)
        {
            float offsetX = newPtPos.X - m_aInteractivePts[ptIdx].X;
            float offsetY = newPtPos.Y - m_aInteractivePts[ptIdx].Y;
            //Global Move line
            if (ptIdx == (int) ePoints.MOVE_POINT)
            {
                m_aInteractivePts[0].X += offsetX;
                m_aInteractivePts[0].Y += offsetY;
                m_aInteractivePts[1].X += offsetX;
                m_aInteractivePts[1].Y += offsetY;
                m_aInteractivePts[2].X += offsetX;
                m_aInteractivePts[2].Y += offsetY;
                return;
            }
            //One line point is moving
            m_aInteractivePts[ptIdx].X += offsetX;
            m_aInteractivePts[ptIdx].Y += offsetY;
            // After an end moves, the handle is recomputed rather than shifted. If the start goes
            // to (20,0) while the end stays at (100,100), the handle becomes (60,50).
            m_aInteractivePts[2] = CalcMovePoint(m_aInteractivePts[0], m_aInteractivePts[1]);
        }

        public override void Draw(SVGOODrawingSurface ds)
        {
            System.Drawing.PointF pt1InGDI = ds.ImgToGDICoord(m_aInteractivePts[(int) ePoints.START_POINT]);
            System.Drawing.PointF pt2InGDI = ds.ImgToGDICoord(m_aInteractivePts[(int) ePoints.END_POINT]);
            // Only the two ends are drawn as the line; the midpoint exists only as a handle.
            System.Drawing.Pen pen = new System.Drawing.Pen(m_lineColor, ds.ZoomSize(m_lineWidth));
            ds.GDI.DrawLine(pen, pt1InGDI, pt2InGDI);
            DrawInteractivePts(ds);
        }

        private void Initialize(System.Drawing.PointF pt1, System.Drawing.PointF pt2, System.Drawing.Color lineColor, float lineWidth)
        {
            m_lineColor = lineColor;
            m_lineWidth = lineWidth;
            m_aInteractivePts = new System.Drawing.PointF[System.Enum.GetNames(typeof(ePoints)).Length];
            m_aInteractivePts[(int)ePoints.START_POINT] = pt1;
            m_aInteractivePts[(int)ePoints.END_POINT] = pt2;
            m_aInteractivePts[(int)ePoints.MOVE_POINT] = CalcMovePoint(pt1, pt2);
        }

        private System.Drawing.PointF CalcMovePoint(System.Drawing.PointF startPoint, System.Drawing.PointF endPoint)
        {
            // Adds half the difference to the start, which gives the average of the two points;
            // (0,0) and (100,100) give (50,50).
            return new System.Drawing.PointF((endPoint.X - startPoint.X)/2 + startPoint.X,
                                               (endPoint.Y - startPoint.Y)/2 + startPoint.Y);
        }
    }
}
