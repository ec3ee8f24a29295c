namespace Valrarix.BeldaRo
{
	/** Simple calibration class useable for linear transforms. 

    Created June 2011 **/
	public class Linear1dTransform
	{
		private double m_x0, m_y0, m_m;

		/** Constructor 

        @param x0 x offset
        @param y0 y offset
        @param m Slope **/
		public Linear1dTransform(double x0, double y0, double m)
		{
			m_x0 = x0;
			m_y0 = y0;
			m_m = m;
		}

		/** Transform from native to calibrated value space

        @param[in] v Measured value
        @retval Calibrated value **/
		public double Transform(double v)
		{
			// Example: with x0 = 2, y0 = 10 and m = 3, a measured value of 4 gives 10 + (4 - 2) *
			// 3 = 16.
			return m_y0 + (v - m_x0) * m_m;
		}

		/** Transform from calibrated to native value space

		@param v[in] Calibrated value
		@retval Native value **/
		public double InvTransform(double v)
		{
			// This inverts Transform, so 16 maps back to 4 with the values above; a slope of zero
			// divides by zero.
			return m_x0 + (v - m_y0) / m_m;
		}
	}
}
