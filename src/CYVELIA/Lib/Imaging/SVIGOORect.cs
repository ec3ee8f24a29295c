/*
 * Represents an axis-aligned rectangle on the overlay, held as two image-space handles: the anchor
 * at the top-left and the sizer at the bottom-right. Dragging the anchor moves the whole
 * rectangle. Dragging the sizer resizes it, but each axis changes only if the sizer would still be
 * strictly right of or below the anchor. Draw builds the four corners from the two handles, maps
 * them to the drawing surface, fills them when the fill is not transparent, outlines them with a
 * zoom-scaled pen, and then draws the handles.
 */
using System;
using System.Drawing;

namespace CYVELIA.Lib.Imaging
{
    public class SVIGOORect : SVIGOO
    {
        private Color m_fillColor;
        private Color m_lineColor;
        private float m_lineWidth;

        /// <summary>
        /// Member order gives the handle indices in m_aInteractivePts, and the array length is the
        /// member count, which is two.
        /// </summary>
        protected enum ePoints : int
        {
            ANCHOR,
            SIZER,
        }

        protected SVIGOORect()
        {
            // The default is a 10 by 10 red outline at the origin with a transparent fill, so Draw
            // skips the fill.
            Initialize(new RectangleF(0, 0, 10, 10), Color.Red, 0, Color.Transparent);
        }

        public SVIGOORect(RectangleF rect, Color lineColor)
        {
            Initialize(rect, lineColor, 0, Color.Transparent);
        }

        public SVIGOORect(RectangleF rect, Color lineColor, float lineWidth, Color fillColor)
        {
            Initialize(rect, lineColor, lineWidth, fillColor);
        }

        /// <summary>
        /// The size is the sizer minus the anchor, so this stays correct only while the sizer is
        /// right of and below the anchor.
        /// </summary>
        private RectangleF Rect
        {
            get
            {
                return new RectangleF(m_aInteractivePts[(int)ePoints.ANCHOR],
                                      new SizeF(
                                          m_aInteractivePts[(int)ePoints.SIZER].X - m_aInteractivePts[(int)ePoints.ANCHOR].X,
                                          m_aInteractivePts[(int)ePoints.SIZER].Y - m_aInteractivePts[(int)ePoints.ANCHOR].Y)
                                     );
            }
        }

        protected void Initialize(RectangleF rect, Color lineColor, float lineWidth, Color fillColor)
        {
            m_lineColor = lineColor;
            m_fillColor = fillColor;
            m_lineWidth = lineWidth;
            m_aInteractivePts = new PointF[System.Enum.GetNames(typeof(ePoints)).Length];
            // The anchor takes Left/Top and the sizer takes Right/Bottom, that is X + Width and Y
            // + Height.
            m_aInteractivePts[(int)ePoints.ANCHOR] = new PointF(rect.Left, rect.Top);
            m_aInteractivePts[(int)ePoints.SIZER] = new PointF(rect.Right, rect.Bottom);
        }

        /// <summary>
        /// Any index other than the anchor follows the sizer path, and the offset is measured from
        /// the point currently at ptIdx.
        /// </summary>
        public override void MoveIGOOPt(int ptIdx, PointF newPtPos)
        {
            float offsetX = newPtPos.X - m_aInteractivePts[ptIdx].X;
            float offsetY = newPtPos.Y - m_aInteractivePts[ptIdx].Y;
            if (ptIdx == (int)ePoints.ANCHOR)
            {
                m_aInteractivePts[(int)ePoints.ANCHOR].X += offsetX;
                m_aInteractivePts[(int)ePoints.ANCHOR].Y += offsetY;
                m_aInteractivePts[(int)ePoints.SIZER].X += offsetX;
                m_aInteractivePts[(int)ePoints.SIZER].Y += offsetY;
                return;
            }
            // The check is made per axis. With the anchor at (0,0) and the sizer at (10,10),
            // dragging the sizer to (-5,20) gives offset (-15,10). X would become -5, which is not
            // greater than 0, so it stays at 10, while Y moves to 20. The sizer ends at (10,20).
            if (m_aInteractivePts[(int)ePoints.SIZER].X + offsetX > m_aInteractivePts[(int)ePoints.ANCHOR].X)
            {
                m_aInteractivePts[(int)ePoints.SIZER].X += offsetX;
            }
            if (m_aInteractivePts[(int)ePoints.SIZER].Y + offsetY > m_aInteractivePts[(int)ePoints.ANCHOR].Y)
            {
                m_aInteractivePts[(int)ePoints.SIZER].Y += offsetY;
            }
        }

        public override void Draw(SVGOODrawingSurface ds)
        {
            // The corners go anchor, top-right, sizer, bottom-left. This order walks the edge, so
            // the polygon does not cross itself.
            PointF[] aPtsConvtd = new PointF[4];
            aPtsConvtd[0] = ds.ImgToGDICoord(m_aInteractivePts[(int)ePoints.ANCHOR]);
            aPtsConvtd[1] = ds.ImgToGDICoord(new PointF(m_aInteractivePts[(int)ePoints.SIZER].X, m_aInteractivePts[(int)ePoints.ANCHOR].Y));
            aPtsConvtd[2] = ds.ImgToGDICoord(m_aInteractivePts[(int)ePoints.SIZER]);
            aPtsConvtd[3] = ds.ImgToGDICoord(new PointF(m_aInteractivePts[(int)ePoints.ANCHOR].X, m_aInteractivePts[(int)ePoints.SIZER].Y));
            if (m_fillColor != Color.Transparent)
            {
                SolidBrush brush = new SolidBrush(m_fillColor);
                ds.GDI.FillPolygon(brush, aPtsConvtd);
            }
            // The pen width is scaled by the zoom, so a thick outline grows as the view zooms in.
            Pen pen = new Pen(m_lineColor, ds.ZoomSize(m_lineWidth));
            ds.GDI.DrawPolygon(pen, aPtsConvtd);
            DrawInteractivePts(ds);
        }
    }
}
