/*
 * Receives drawing calls for lines, ellipses, polylines, polygons, rectangles and text, each
 * styled by an SVGOORenderingProperties. SVGOO.Draw implementations issue these calls, and the
 * second Text overload also takes a Font and a scale flag.
 */
using System.Collections.Generic;

using System.Drawing;

namespace CYVELIA.Lib.Imaging
{
    public interface ISVGOORendering
    {
        void Line(PointF a, PointF b, SVGOORenderingProperties properties);

        void Ellipse(PointF center, SizeF radius, SVGOORenderingProperties properties);

        void Polyline(IEnumerable<PointF> points, SVGOORenderingProperties properties);

        void Polygon(IEnumerable<PointF> points, SVGOORenderingProperties properties);

        void Rectangle(PointF a, PointF b, SVGOORenderingProperties properties);

        void Text(PointF location, string text, SVGOORenderingProperties properties);

        void Text(PointF location, string text, Font font, bool scale, SVGOORenderingProperties properties);
    }
    
}
