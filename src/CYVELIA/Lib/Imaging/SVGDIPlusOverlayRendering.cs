/*
 * Draws overlay lines, ellipses, polylines, polygons, rectangles and text onto a GDI+ Graphics,
 * taking every coordinate in image space and mapping it to drawing space with one zoom factor and
 * reference offset fixed at construction. Each shape method first converts its points through
 * ImgToGDICoord, then fills the shape when FillColor is not Color.Transparent, and then draws the
 * outline with a pen whose width is the line width times the zoom factor. Because the fill comes
 * first, the outline is painted over its edge. Text converts only its anchor point, may scale the
 * font size by the zoom, and draws nothing when that size falls below 1.
 */
using System.Collections.Generic;
using System.Drawing;

namespace CYVELIA.Lib.Imaging
{
    /// <summary>
    /// This renderer will render shapes and text using GDI+.
    /// </summary>
    public class SVGDIPlusOverlayRendering : ISVGOORendering
    {
        /// <summary>
        /// Target surface that every public drawing method paints on; it is supplied by the caller
        /// and only held here.
        /// </summary>
        private Graphics m_GDI;
        /// <summary>
        /// Drawing-space position that image point (0,0) maps to, added after scaling.
        /// </summary>
        private PointF m_refPoint;
        /// <summary>
        /// Image-to-drawing scale applied to coordinates, rectangle sizes, line widths and,
        /// optionally, font sizes.
        /// </summary>
        private float m_zoomFactor;

        public Graphics Graphics
        {
            get { return m_GDI; }
        }

        public float ZoomFactor
        {
            get { return m_zoomFactor; }
        }

        public PointF RefPoint
        {
            get { return m_refPoint; }
        }

        public SVGDIPlusOverlayRendering(Graphics GDI, PointF refPt, float zoomFactor)
        {
            m_GDI = GDI;
            m_refPoint = refPt;
            m_zoomFactor = zoomFactor;
        }

        /// <summary>
        /// Maps each point as x * zoom + refX and y * zoom + refY, keeping input order. For
        /// example, with zoom 2 and reference (10,5), image point (3,4) becomes (16,13).
        /// </summary>
        private PointF[] ImgToGDICoord(IEnumerable<PointF> aPtsInImg)
        {
            List<PointF> aPts = new List<PointF>();
            foreach (PointF ptInImg in aPtsInImg)
            {
                aPts.Add(new PointF(ptInImg.X * m_zoomFactor + m_refPoint.X, ptInImg.Y * m_zoomFactor + m_refPoint.Y));
            }
            return aPts.ToArray();
        }

        private PointF ImgToGDICoord(PointF ptInImg)
        {
            return new PointF(ptInImg.X * m_zoomFactor + m_refPoint.X, ptInImg.Y * m_zoomFactor + m_refPoint.Y);
        }

        /// <summary>
        /// Only the origin is offset, because width and height are lengths and are just scaled.
        /// With zoom 2 and reference (10,5), (1,1,4,3) becomes (12,7,8,6).
        /// </summary>
        private RectangleF ImgToGDICoord(RectangleF rectInImg)
        {
            return new RectangleF(rectInImg.X * m_zoomFactor + m_refPoint.X, rectInImg.Y * m_zoomFactor + m_refPoint.Y,
                rectInImg.Width * m_zoomFactor, rectInImg.Height * m_zoomFactor);
        }

        /// <summary>
        /// Scales a length, not a position, so the reference offset is not added; used for pen
        /// widths and scaled font sizes.
        /// </summary>
        private double ZoomSize(double orgSize)
        {
            return orgSize * m_zoomFactor;
        }

        #region ISVGOORendering Members

        public void Line(PointF a, PointF b, SVGOORenderingProperties properties)
        {
            Pen pen = new Pen(properties.Color, (float) ZoomSize(properties.LineWidth));
            m_GDI.DrawLine(pen, ImgToGDICoord(a), ImgToGDICoord(b));
        }

        public void Ellipse(PointF center, SizeF radius, SVGOORenderingProperties properties)
        {
            // Builds the bounding box from center and radii in image space before mapping it. For
            // example, center (5,5) with radii (2,1) gives the box (3,4,4,2).
            RectangleF rect = ImgToGDICoord(new RectangleF(center.X - radius.Width, center.Y - radius.Height,
                radius.Width * 2, radius.Height * 2));
            if (properties.FillColor != Color.Transparent)
            {
                SolidBrush brush = new SolidBrush(properties.FillColor);
                m_GDI.FillEllipse(brush, rect);
            }
            Pen pen = new Pen(properties.Color, (float) ZoomSize(properties.LineWidth));
            m_GDI.DrawEllipse(pen, rect);
        }

        public void Polyline(IEnumerable<PointF> points, SVGOORenderingProperties properties)
        {
            // Points are mapped once and the same array is used for the whole polyline.
            PointF[] ptsConvt = ImgToGDICoord(points);
            Pen pen = new Pen(properties.Color, (float) ZoomSize(properties.LineWidth));
            m_GDI.DrawLines(pen, ptsConvt);
        }

        public void Polygon(IEnumerable<PointF> points, SVGOORenderingProperties properties)
        {
            PointF[] ptsConvt = ImgToGDICoord(points);
            // The fill is skipped only for exactly Color.Transparent, so a partly transparent
            // color is still filled.
            if (properties.FillColor != Color.Transparent)
            {
                SolidBrush brush = new SolidBrush(properties.FillColor);
                m_GDI.FillPolygon(brush, ptsConvt);
            }
            Pen pen = new Pen(properties.Color, (float) ZoomSize(properties.LineWidth));
            m_GDI.DrawPolygon(pen, ptsConvt);
        }

        public void Rectangle(PointF a, PointF b, SVGOORenderingProperties properties)
        {
            // a and b are opposite corners in any order.
            RectangleF rect = ImgToGDICoord(RectangleF.FromLTRB(System.Math.Min(a.X, b.X), System.Math.Min(a.Y, b.Y),
                System.Math.Max(a.X, b.X), System.Math.Max(a.Y, b.Y)));
            // The rectangle is normalized before mapping, so its width and height are never
            // negative.
            if (properties.FillColor != Color.Transparent)
            {
                SolidBrush brush = new SolidBrush(properties.FillColor);
                m_GDI.FillRectangle(brush, rect);
            }
            Pen pen = new Pen(properties.Color, (float) ZoomSize(properties.LineWidth));
            m_GDI.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
        }

        public void Text(PointF location, string text, SVGOORenderingProperties properties)
        {
            // Without a font the control's default font is used, at the same size on screen.
            Text(location, text, SystemFonts.DefaultFont, false, properties);
        }

        public void Text(PointF location, string text, Font font, bool scale, SVGOORenderingProperties properties)
        {
            PointF location_Offseted = ImgToGDICoord(location);
            // When scale is false, the font keeps its size at every zoom. When scale is true, the
            // size is multiplied by the zoom; size 8 at zoom 0.1 gives 0.8, and the method returns
            // without drawing.
            float fontSizeInPixels = (float) (scale ? ZoomSize(font.Size) : font.Size);
            if (fontSizeInPixels < 1)
                return;

            Font newFont = font;
            if (scale)
            {
                newFont = (Font) font.Clone();
                // The replacement font keeps the name, style and unit of the passed font and
                // changes only the size.
                newFont = new Font(font.Name, fontSizeInPixels, font.Style, font.Unit);
            }


            // The background box is measured with the font actually used and placed with its
            // top-left corner at the mapped location, so it sits behind the text drawn next.
            if (properties.FillColor != Color.Transparent)
            {
                SolidBrush brush = new SolidBrush(properties.FillColor);
                SizeF size = m_GDI.MeasureString(text, newFont);
                m_GDI.FillRectangle(brush,
                    new RectangleF(location_Offseted.X, location_Offseted.Y, size.Width, size.Height));
            }

            SolidBrush solidBrushText = new SolidBrush(properties.Color);
            // Text is drawn after the background box so it stays visible on top of it.
            m_GDI.DrawString(text, newFont, solidBrushText, location_Offseted.X, location_Offseted.Y);
        }

        #endregion //ISVGOORendering Members
    }
}
