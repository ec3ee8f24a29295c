using System;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;

namespace CYVELIA.LORROLIO
{
    /// <summary>
    /// Base class for the axes of the diagram.
    /// </summary>
    internal abstract class SVDiagramAxis
	{
        /// <summary>
        /// Caps the scale factors tried per decade to the three entries 1, 2 and 5 in
        /// CalcTickMarkPositions.
        /// </summary>
        protected const int MAX_STEPS = 3;        // Maximum allowed steps
        protected Rectangle m_axisPosition = new Rectangle(0, 0, 100, 100);
        protected double m_minValue;      // Minimum vaue in axis units
        protected double m_maxValue = 256;      // Maximum value in axis units
        protected double m_valuesPerPixel = 1;  // Value per pixel
        protected bool m_autoScale = true;
        protected bool m_autoRange2NextDecade = false;  // If true the range is set to the next decades
        protected Boolean m_drawAxisLine = true;
        protected Color m_axisLineColor = Color.Black;   // The color of the axis
        protected float m_axisLineWidth = 1.0F;   // The width of the axis line in pixels
        protected int[] m_aShortTickMarks;        // Positions of small tick marks [pix]
        protected int[] m_aLongTickMarks;         // Positions of big tick marks [pix]
        protected string[] m_aNumbers;            // The strings for the numbers on the long tick marks
        protected Color m_numbersColor = Color.Black;   // Color of the numbers
        protected Font m_numbersFont = new Font("Arial", 8);  // Font for the numbers
        /// <summary>
        /// Lower bound on the pixel distance between long tick marks; the axis length is divided by
        /// it to get the number of intervals.
        /// </summary>
        protected int m_MinPixPerInterval = 40;  // AutoScaling tries to draw a long tila mark every n Pixel
        public abstract int Value2WndCoord(double value);
        public abstract double WndCoord2Value(int coord);
        public abstract int NeededPlotSize { get; }

        /// <summary>
        /// Is called to get the axis length in pixels.
        /// </summary>
        protected abstract int AxisLength { get; }
        /// <summary>
        /// Draws the axis with the actual position.
        /// </summary>
        /// <param name="g"></param>
        protected abstract void DrawLine(System.Drawing.Graphics g);
        protected abstract void DrawShortTickMarks(System.Drawing.Graphics g);
        protected abstract void DrawLongTickMarks(System.Drawing.Graphics g);
        /// <summary>
        /// Draws the values of the long tick marsk.
        /// </summary>
        /// <param name="g"></param>
        protected abstract void DrawNumbers(System.Drawing.Graphics g);

        /// <summary>
        /// Constructor.
        /// </summary>
        public SVDiagramAxis()
        {

        }

        /// <summary>
        /// Draws the axis to a graphics objekt.
        /// </summary>
        /// <param name="g"></param>
        public virtual void Draw(System.Drawing.Graphics g)
        {
            // Short marks are drawn first so long marks and numbers paint over them where they
            // coincide. DrawLine is not part of this sequence.
            DrawShortTickMarks(g);
            DrawLongTickMarks(g);
            DrawNumbers(g);
        }

        /// <summary>
        /// Setz the miniumum and the maximum scale-value of the axis and recalculates
        /// the tick mark positions.
        /// </summary>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        public void SetRange(double minValue, double maxValue)
        {
            // Skips the recalculation when the range is unchanged. Any other call recomputes the
            // tick arrays, and with m_autoRange2NextDecade set it may also widen the stored range.
            if (m_minValue == minValue && m_maxValue == maxValue)
                return;

            m_minValue = minValue;
            m_maxValue = maxValue;
            CalcTickMarkPositions(AxisLength);
        }

        public Rectangle Position
        {
            get { return m_axisPosition; }
            set
            {
                m_axisPosition = value;
                // Tick positions are stored in pixels, so any change to the size of the rectangle
                // invalidates them.
                CalcTickMarkPositions(AxisLength);
            }
        }
        public int[] ShortTickMarks
        {
            get { return m_aShortTickMarks; }
        }
        public int[] LongTickMarks
        {
            get { return m_aLongTickMarks; }
        }
        public double MinValue
        {
            get { return m_minValue; }
        }
        public double MaxValue
        {
            get { return m_maxValue; }
        }
        public bool AutoScale
        {
            get { return m_autoScale; }
            set { m_autoScale = value; }
        }
        public Font NumbersFont
        {
            get { return m_numbersFont; }
            set { m_numbersFont = value; }
        }

        /// <summary>
        /// Calculates the Tick Mark positions.
        /// </summary>
        /// <param name="axisLength">Length of the axis in pixel</param>
        protected void CalcTickMarkPositions(int axisLength)
        {
            // A zero or negative length leaves the previous tick arrays untouched. Before any
            // successful run they are still null.
            if (axisLength <= 0)
                return;

            // ----------------------------------------------------------------
            // Calculate Scaling of the axis
            double[] aScaleFactor = { 1.0, 2.0, 5.0 };
            double rangeSize = m_maxValue - m_minValue;

            // An empty range would divide by zero below. The old tick arrays are kept.
            if (rangeSize == 0)
                return; // Ignores the calculation

            // Example: length 400, range 0..256 gives ceil(400/40) = 10 intervals, so the raw step
            // is 25.6.
            double roundRangeSize = rangeSize / Math.Ceiling((double)axisLength / m_MinPixPerInterval);   // Round domain size so we get at least 40 Pixel
            // The decade of the raw step, for example 1 for 25.6.
            double roundRangeLog = Math.Floor(Math.Log10(roundRangeSize));     // Number the size is divided to calculate the rounded size
            // Small steps take the decade from the reciprocal. For 0.3 this gives -ceil(0.52) =
            // -1.
            if (roundRangeSize < 5)
            {
                // Wegen den Rundungsfehlern muss hier neu ausgewertet werden, wenn der größte Wert kleiner 5 ist
                roundRangeLog = -Math.Ceiling(Math.Log10(1 / roundRangeSize));
            }

            bool bBreak = false;
            int k;
            double longStep=0.0;
            double shortStep=0.0;
            // Tries 1, 2 and 5 times 10^n, moving up one decade whenever none fits. The first
            // candidate that is at least the raw step wins. For 25.6 the candidates 10 and 20 are
            // too small, so the long step is 50 and the short step is 10.
            while (!bBreak)
            {
                for (k = 0; k < MAX_STEPS; k++)
                {
                    if (roundRangeSize <= aScaleFactor[k] * Math.Pow(10, roundRangeLog))
                    {
                        longStep = aScaleFactor[k] * Math.Pow(10, roundRangeLog);
                        shortStep = longStep / 5;
                        bBreak = true;
                        break;
                    }
                }
                roundRangeLog++;
            }

            // ----------------------------------------------------------------
            // Erweitert ggf. den Plotbereich 
            if (m_autoRange2NextDecade)
            {
                // Widens the range outward to whole long steps. With a step of 50, a max of 256
                // becomes 300 and a min of -30 becomes -50. The range size is recomputed so the
                // scale uses the widened range.
                if (m_maxValue >= 0)
                    m_maxValue = Math.Ceiling(Math.Abs(m_maxValue / longStep)) * longStep;
                else
                    m_maxValue = -Math.Floor(Math.Abs(m_maxValue / longStep)) * longStep;

                if (m_minValue >= 0)
                    m_minValue = Math.Floor(Math.Abs(m_minValue / longStep)) * longStep;
                else
                    m_minValue = -Math.Ceiling(Math.Abs(m_minValue / longStep)) * longStep;
                rangeSize = m_maxValue - m_minValue;
            }

            // Must be computed after any range widening, because every pixel conversion below
            // divides by it.
            m_valuesPerPixel = rangeSize / axisLength;   // Value per Pixel

            // ----------------------------------------------------------------
            // Positions of TickMarks

            // First long TickMark
            double firstLongTick = Math.Ceiling(m_minValue / longStep) * longStep - m_minValue;
            double firstShortTick = firstLongTick;
            

            // Short Tick Mark-Position finden
            List<int> shortTickMarks = new List<int>();
            // Each loop steps by adding a floating-point value, so rounding can accumulate. A tick
            // exactly at m_maxValue can be dropped if the sum ends up slightly above it.
            double valTemp = m_minValue + firstShortTick;
            while (valTemp <= m_maxValue)
            {
                shortTickMarks.Add(this.Value2PixelCoord(ref valTemp));
                valTemp += shortStep;
            }

            m_aShortTickMarks = shortTickMarks.ToArray();

            // Long Tick Mark-Position und Werte finden
            List<int> longTickMarks = new List<int>();
            List<string> longTickValues = new List<string>();

            valTemp = m_minValue + firstLongTick;
            while (valTemp <= m_maxValue)
            {
                longTickMarks.Add(Value2PixelCoord(ref valTemp));
                // Formatted with the current culture. Trailing zeros are trimmed only when the
                // separator appears after the first character, so integers such as 100 keep their
                // zeros.
                string strLabel = valTemp.ToString();
                if (strLabel.IndexOf(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator.ToCharArray()[0]) > 0)
                {
                    // trim Zeros at end
                    strLabel = strLabel.TrimEnd('0');
                    // trim dot if exists
                    strLabel = strLabel.TrimEnd(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator.ToCharArray());
                }

                // remove -0
                if (string.Compare(strLabel, "-0") == 0)
                {
                    // Rounding can produce a negative zero, which would otherwise print as "-0".
                    strLabel = "0";
                }

                longTickValues.Add(strLabel);
                valTemp += longStep;
            }

            // Both arrays have the same order and length. Index k of m_aNumbers labels
            // m_aLongTickMarks[k].
            m_aLongTickMarks = longTickMarks.ToArray();
            m_aNumbers = longTickValues.ToArray();
        }

        /// <summary>
        /// Converts an axis value into pixel coordinates.
        /// </summary>
        /// <param name="value">Value on this axis</param>
        /// <returns></returns>
        protected int Value2PixelCoord(ref double value)
        {
            // Pixel offset from the axis start. Adding 0.5 and casting rounds to nearest for
            // non-negative offsets, but values below m_minValue truncate toward zero.
            return (int)((value - m_minValue) / m_valuesPerPixel + 0.5);
        }
    }
}
