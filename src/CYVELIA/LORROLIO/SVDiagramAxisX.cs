/*
 * Maps values on a horizontal axis to window x coordinates and back, and draws the tick marks and
 * labels along the axis's top edge. The base class's CalcTickMarkPositions fills the tick arrays
 * with pixel offsets from the axis start, using the width returned by AxisLength, and every method
 * here adds m_axisPosition.Left to those offsets.
 */
using System.Drawing;

namespace CYVELIA.LORROLIO
{
    /// <summary>
    /// The x-axis of CSVDiagrammControl.
    /// </summary>
    internal class SVDiagramAxisX : SVDiagramAxis
	{
        /// <summary>
        /// Coverts a axis value in pixel coordinates.
        /// </summary>
        /// <param name="value">Value on this axis</param>
        /// <returns>Pixel coordinates</returns>
        public override int Value2WndCoord(double value)
        {
            // Adding 0.5 before the int cast rounds non-negative offsets to the nearest pixel,
            // e.g. Left=50, min=0, 0.5 values per pixel, value 10 gives 20.5, so 20, then 70.
            return m_axisPosition.Left + (int)((value - m_minValue) / m_valuesPerPixel + 0.5);
        }

        public override double WndCoord2Value(int coord)
        {
            // Inverse of Value2WndCoord but without rounding, so coord 70 in the same setup gives
            // (70-50)*0.5+0 = 10.
            return (coord - m_axisPosition.Left) * m_valuesPerPixel + m_minValue;
        }

        public override int NeededPlotSize
        {
            // Height reserved below the axis: one line of label text plus 10 pixels, matching the
            // 10-pixel gap DrawNumbers leaves under the axis top.
            get { return m_numbersFont.Height + 10; }
        }

        /// <summary>
        /// Length of the axis in pixel
        /// </summary>
        protected override int AxisLength
        {
            // The axis runs horizontally, so its width is the pixel length that the tick spacing
            // is computed for.
            get { return m_axisPosition.Width; }
        }

        /// <summary>
        /// Draw the line.
        /// </summary>
        /// <param name="g"></param>
        protected override void DrawLine(Graphics g)
        {
            g.DrawLine(new Pen(m_axisLineColor, m_axisLineWidth),
                m_axisPosition.Left, m_axisPosition.Top,
                m_axisPosition.Right, m_axisPosition.Top);
        }

        /// <summary>
        /// Draws the small tick marks.
        /// </summary>
        /// <param name="g"></param>
        protected override void DrawShortTickMarks(Graphics g)
        {
            int yStart = m_axisPosition.Top;
            int yEnd = m_axisPosition.Top + 3;
            Pen p = new Pen(m_axisLineColor, 1);
            for (int k = 0, K = m_aShortTickMarks.Length; k < K; k++)
            {
                // Negative offsets would lie left of the axis start and are not drawn.
                if (m_aShortTickMarks[k] >= 0)
                {
                    int xPos = m_axisPosition.Left + m_aShortTickMarks[k];
                    g.DrawLine(p, xPos, yStart, xPos, yEnd);
                }
            }
        }

        /// <summary>
        /// Draws the big tick marks.
        /// </summary>
        /// <param name="g"></param>
        protected override void DrawLongTickMarks(Graphics g)
        {
            int yStart = m_axisPosition.Top;
            int yEnd = m_axisPosition.Top + 5;
            Pen p = new Pen(m_axisLineColor, 1);
            for (int k = 0, K = m_aLongTickMarks.Length; k < K; k++)
            {
                if (m_aLongTickMarks[k] >= 0)
                {
                    int xPos = m_axisPosition.Left + m_aLongTickMarks[k];
                    g.DrawLine(p, xPos, yStart, xPos, yEnd);
                }
            }
        }

        /// <summary>
        /// Draws the numbers.
        /// </summary>
        /// <param name="g"></param>
        protected override void DrawNumbers(Graphics g)
        {
            SolidBrush brush = new SolidBrush(m_numbersColor);

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.FormatFlags = StringFormatFlags.NoClip;

            int spaceTick2Number = 10;
            for (int k = 0, K = m_aLongTickMarks.Length; k < K; k++)
            {
                if (m_aLongTickMarks[k] >= 0)
                {
                    // Labels are centred on the tick and start 10 pixels below the axis top;
                    // m_aNumbers is filled in the same loop as m_aLongTickMarks, so index k
                    // matches.
                    PointF p = new PointF(m_axisPosition.Left + m_aLongTickMarks[k], m_axisPosition.Top + spaceTick2Number);
                    g.DrawString(m_aNumbers[k], m_numbersFont, brush, p, format);
                }
            }
        }
    }
}
