using System;
using System.Linq;

namespace CYVELIA.SVLib
{
    public class SVAngleCalcHelper
    {
        /// <summary>
        /// Calculates difference of two angles between two given angles
        /// in deg [°]. Example: Difference between 180° and -178° is 2°,
        /// difference between 0° and -90° is 90° ...
        /// Result can be also negative: -1° and 1° returns -2°. Positive
        /// direction is clockwise.
        /// </summary>
        /// <param name="angleA">Angle A in deg [°] (range [-180°, 180°])</param>
        /// <param name="angleB">Angle B in deg [°] (range [-180°, 180°])</param>
        /// <returns></returns>
        public static double CalcDiffAngleDeg(double angleA, double angleB)
        {
            if (angleA > 180 || angleA < -180 || angleB > 180 || angleB < -180)
            {
                throw new ArgumentException("Angle not range [-180°, 180]");
            }

            // Calculate difference between angles
            double diffWithoutSign = 180 - Math.Abs(Math.Abs(angleA - angleB) - 180);

            // The sign follows the raw comparison, not the wrap, so 180 vs -178 returns +2.
            if (angleA > angleB)
            {
                return diffWithoutSign;
            }
            else
            {
                return -diffWithoutSign;
            }
        }

        /// <summary>
        /// Calculates mean angle from an array of angles
        /// Takes care that angles cross boundary between 180° and -180°,
        /// mean of -179° and 179° would be 180°. Also angles which cross
        /// the boundary with multiple additions of 180°.
        /// 
        /// </summary>
        /// <param name="angles">Array of angles, not all 180° and not all -180° (Range [-180°, +180°]) otherwise ArgumentException is thrown.</param>
        /// <returns>Mean angle in deg [°] in range [-180°, 180°]</returns>
        public static double CalcMeanAngleDeg(double[] angles)
        {
            if (angles.Length == 0)
            {
                throw new ArgumentException();
            }

            if (angles.Where(item => item > 180 || item < -180).Count() != 0)
            {
                throw new ArgumentException("Angle not range [-180°, 180]");
            }
            
            if (angles.Length == 1)
            {
                return angles[0];
            }

            // Convert angle from [-180°, 180°] to [0°, 360°]
            // -> switch to cartesian coordinates because there is no
            // crossing at 180° -> -180°

            var cosVal = angles.ToList().Sum(item => Math.Cos((item < 0.0 ? item + 360.0 : item) * Math.PI / 180.0)) / angles.Length;
            var sinVal = angles.ToList().Sum(item => Math.Sin((item < 0.0 ? item + 360.0 : item) * Math.PI / 180.0)) / angles.Length;

            // Mean angle of zero should be 0 ° (not 16.26 °)
            if (cosVal == 0 || sinVal == 0)
            {
                return 0.0;
            }

            return Math.Atan2(sinVal, cosVal) * 180 / Math.PI;

        }

        /// <summary>
        /// Calculates the standard deviation of a data set of angles.
        /// This method uses the mean to calculate the standard deviation
        /// around the mean angle (which is the mean of all angles and not
        /// an angle in the angle array). If just one angle is given
        /// standard deviation is zero.
        /// </summary>
        /// <param name="angles">Array of angles (range [-180°, 180°]) which cannot be all 180° or all -180° otherwise an exception is thrown.</param>
        /// <returns>Standard deviation of data set in deg [°]</returns>
        public static double CalcStdDevDeg(double[] angles)
        {
            if (angles.Length == 0)
            {
                throw new ArgumentException();
            }

            if (angles.Where(item => item > 180 || item < -180).Count() != 0)
            {
                throw new ArgumentException("Angle not range [-180°, 180]");
            }

            if (angles.Length == 1)
            {
                return 0.0;
            }
            
            double meanAngle = SVAngleCalcHelper.CalcMeanAngleDeg(angles);

            // Calculate standard deviation
            var val = angles.ToList().Sum(item => SVAngleCalcHelper.CalcDiffAngleDeg(item, meanAngle) * SVAngleCalcHelper.CalcDiffAngleDeg(item, meanAngle));

            // Sample standard deviation (n-1) of the signed wrapped differences from the circular
            // mean.
            double stdDev = Math.Sqrt(val / (angles.Length - 1));
            return stdDev;
        }
    }
}
