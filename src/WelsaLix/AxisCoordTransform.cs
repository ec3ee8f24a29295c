using System;
using CYVELIA.SVLib;

namespace WelsaLix
{
    /// <summary>
    /// Transform from user provided value (usual mm) to a digital position and vice versa
    /// </summary>
    internal class AxisCoordTransform
    {
        private readonly ExternalAxesControlConfig.AxisConfig _axisConfig;

        public AxisCoordTransform(ExternalAxesControlConfig.AxisConfig axisConfig)
        {
            _axisConfig = axisConfig;
        }

        /// <summary>
        /// Returns a device position rounded half away from zero, so 2.5 becomes 3 and -2.5 becomes
        /// -3. Example with Scaling 100 and Offset 50: 1.234 mm gives 173.4, which rounds to 173.
        /// </summary>
        public int Transform(double val, bool doRangeCheck = true)
        {
            // Apply the configured offset and scale
            int newVal = (int) Math.Round(val * _axisConfig.Scaling + _axisConfig.Offset, MidpointRounding.AwayFromZero);

            // Check for out of range
            if (doRangeCheck)
            {
                // The check runs on the converted device value, so configured limits are in device
                // units, not user units.
                if ((newVal < _axisConfig.MinPosition) || (newVal > _axisConfig.MaxPosition))
                {
                    throw new SVException(string.Format("Coordinate is out of range: newVal={0} min={1} max={2}", newVal, _axisConfig.MinPosition, _axisConfig.MaxPosition));
                }
            }

            return newVal;
        }

        /// <summary>
        /// Expects a device position; the range check runs before the conversion, on the same
        /// device units as Transform. A Scaling of zero gives infinity or NaN rather than an
        /// exception.
        /// </summary>
        public double InvTransform(double val, bool doRangeCheck = true)
        {
            // Check for out of range
            if (doRangeCheck)
            {
                if ((val < _axisConfig.MinPosition) || (val > _axisConfig.MaxPosition))
                {
                    throw new SVException(string.Format("Coordinate is out of range: newVal={0} min={1} max={2}", val, _axisConfig.MinPosition, _axisConfig.MaxPosition));
                }
            }

            return (val - _axisConfig.Offset) / _axisConfig.Scaling;
        }
    }
}
