/*
 * Immutable style bundle of outline color, fill color and line width, passed with every
 * ISVGOORendering call.
 */
using System.Drawing;

namespace CYVELIA.Lib.Imaging
{
    public class SVGOORenderingProperties
    {
        Color m_color;
        Color m_fillColor;
        /// <summary>
        /// Stored as given, with no range check.
        /// </summary>
        double m_lineWidth;

        public SVGOORenderingProperties(Color color, Color fillColor, double lineWidth)
        {
            m_color = color;
            m_fillColor = fillColor;
            m_lineWidth = lineWidth;
        }

        public Color Color { get { return m_color; } }
        public Color FillColor { get { return m_fillColor; } }
        public double LineWidth { get { return m_lineWidth; } }

    }
}
