/*
 * Maps values on a vertical axis to window y coordinates and back, and draws ticks and
 * right-aligned labels against the axis's right edge. Screen y grows downward, so each tick offset
 * from CalcTickMarkPositions is subtracted from m_axisPosition.Bottom, putting the minimum value
 * at the bottom.
 */
using System.Drawing;

namespace CYVELIA.LORROLIO
{
    /// <summary>
    /// The y-Axis of CSVDiagrammControl.
    /// </summary>
    internal class SVDiagramAxisY : SVDiagramAxis
	{

        /// <summary>
        /// Converts a axis value in pixel coordinates
        /// </summary>
        /// <param name="value"></param>
        public override int Value2WndCoord(double value)
        {
            // E.g. Bottom=300, min=0, 2 values per pixel, value 100 gives offset 50.5, so 50, then
            // y = 250.
            return m_axisPosition.Bottom - (int)((value - m_minValue) / m_valuesPerPixel + 0.5);
        }

        public override double WndCoord2Value(int coord)
        {
            // Negating the distance from Bottom undoes the flip: coord 250 in that setup gives
            // -(250-300)*2+0 = 100.
            return -(coord - m_axisPosition.Bottom) * m_valuesPerPixel + m_minValue;
        }

        public override int NeededPlotSize
        {
            // Width reserved beside the axis: three font heights plus 10 pixels, leaving room for
            // multi-digit labels.
            get { return m_numbersFont.Height * 3 + 10; }
        }

        /// <summary>
        /// Length of the axis in pixel.
        /// </summary>
        protected override int AxisLength
        {
            // The axis runs vertically, so its height is the pixel length that the tick spacing is
            // computed for.
            get { return m_axisPosition.Height; }
        }

        /// <summary>
        /// Draw the line.
        /// </summary>
        /// <param name="g"></param>
        protected override void DrawLine(Graphics g)
        {
            g.DrawLine(new Pen(m_axisLineColor, m_axisLineWidth),
                m_axisPosition.Right, m_axisPosition.Top,
                m_axisPosition.Right, m_axisPosition.Bottom);
        }

        /// <summary>
        /// Draws the small tick marks.
        /// </summary>
        /// <param name="g"></param>
        protected override void DrawShortTickMarks(Graphics g)
        {
            int xStart = m_axisPosition.Right;
            // Tick marks extend leftward from the right edge, 3 pixels for short ticks and 5 for
            // long ones.
            int xEnd = m_axisPosition.Right - 3;
            Pen p = new Pen(m_axisLineColor, 1);
            for (int k = 0, K = m_aShortTickMarks.Length; k < K; k++)
            {
                if (m_aShortTickMarks[k] >= 0)
                {
                    // Offsets are counted upward from Bottom; negative ones would fall below the
                    // axis and are skipped.
                    int yPos = m_axisPosition.Bottom - m_aShortTickMarks[k];
                    g.DrawLine(p, xStart, yPos, xEnd, yPos);
                }
            }
        }

        /// <summary>
        /// Draws the big tick marks.
        /// </summary>
        /// <param name="g"></param>
        protected override void DrawLongTickMarks(Graphics g)
        {
            int xStart = m_axisPosition.Right;
            int xEnd = m_axisPosition.Right - 5;
            Pen p = new Pen(m_axisLineColor, 1);
            for (int k = 0, K = m_aLongTickMarks.Length; k < K; k++)
            {
                if (m_aLongTickMarks[k] >= 0)
                {
                    int yPos = m_axisPosition.Bottom - m_aLongTickMarks[k];
                    g.DrawLine(p, xStart, yPos, xEnd, yPos);
                }
            }
        }

        /// <summary>
        /// Draw the numbers.
        /// </summary>
        /// <param name="g"></param>
        protected override void DrawNumbers(Graphics g)
        {
            SolidBrush brush = new SolidBrush(m_numbersColor);

            StringFormat format = new StringFormat();
            // Far alignment makes each label end at the anchor point, so labels of any width
            // finish 10 pixels left of the axis.
            format.Alignment = StringAlignment.Far;
            format.FormatFlags = StringFormatFlags.NoClip;

            int spaceTick2Number = 10;
            for (int k = 0, K = m_aLongTickMarks.Length; k < K; k++)
            {
                if (m_aLongTickMarks[k] >= 0)
                {
                    // Shifting up by half the font height centres the text line vertically on its
                    // tick.
                    PointF p = new PointF(m_axisPosition.Right - spaceTick2Number, m_axisPosition.Bottom - m_aLongTickMarks[k] - m_numbersFont.Height / 2);
                    g.DrawString(m_aNumbers[k], m_numbersFont, brush, p, format);
                }
            }
        }
    }
}
