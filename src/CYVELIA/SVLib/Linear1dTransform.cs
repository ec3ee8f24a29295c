/*
 * Maps values along a line through (x0, y0) with slope m, and InvTransform undoes Transform; for
 * x0 = 0, y0 = 10 and m = 2, Transform maps 3 to 16.
 */
namespace CYVELIA.SVLib
{
    public class Linear1dTransform
    {
        readonly double m_x0;
        readonly double m_y0;
        readonly double m_m;

        public Linear1dTransform(double x0, double y0, double m)
        {
            m_x0 = x0;
            m_y0 = y0;
            m_m = m;
        }

        public double Transform(double v)
        {
            return m_y0 + (v - m_x0)*m_m;
        }

        public double InvTransform(double v)
        {
            return m_x0 + (v - m_y0)/m_m;
        }
    }
}
