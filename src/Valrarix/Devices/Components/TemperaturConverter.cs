namespace Valrarix.Devices.Components
{
    /// <summary>
    /// Basic temperatur sensor conversion class.
    /// </summary>
    class TemperaturConverter
    {
        private double m_offset_mV;
	    private double m_slope_mV_p_degC;
        private int m_adcBits = 10; // 10 bit ADC.
        private double m_adcMax_mV = 3300; // ADC max 3300 mV = 3.3V.

	    public TemperaturConverter(double offset_mV, double slope_mV_p_degC)
        {
		    m_offset_mV = offset_mV;
		    m_slope_mV_p_degC = slope_mV_p_degC; 
	    }
	
	    // Conversion. Result is in degree celsius.
	    public double DegreeC(int adcCounts)
        {
		    // Converts counts to millivolts over 1024 steps of a 3.3 V range, so 512 counts gives
		    // 1650 mV.
		    double measurement_mV = adcCounts * m_adcMax_mV / (1 << m_adcBits);
		    // Linear sensor model. With a 500 mV offset and a slope of 10 mV per degree, 1650 mV
		    // gives 115 degrees Celsius.
		    return (measurement_mV - m_offset_mV) / m_slope_mV_p_degC;
	    }
    }
}
