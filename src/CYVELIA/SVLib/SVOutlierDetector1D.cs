using System;
using System.Linq;

namespace CYVELIA.SVLib
{
    /// <summary>
    /// Simple detection of "bad" values in a data set. Implemented methods ... inter quartile range.
    /// 
    /// e.g. inter quartile range: Also IQR does not take all values into account. It relies on a fixed percentage of the values.
    /// It less sensitive for the general noise in the data. It gives better results when used on data sets that involve outliers.
    /// Quartiles can be unreliable with little amounts of data!
    /// </summary>
    public class SVOutlierDetector1D
    {
        private double[] m_data;

        private eSVOutlierDetectionMethod m_method;

        // Inter quartile 
        private double m_lowerQuartile;
        private double m_upperQuartile;
        private double m_interQuartileRange;

        /// <summary>
        /// The quartiles are computed once here, so later changes to the data are not seen.
        /// </summary>
        public SVOutlierDetector1D(double[] data, eSVOutlierDetectionMethod method)
        {
            m_data = data;
            m_method = method;

            switch (method)
            {
                case eSVOutlierDetectionMethod.InterQuartileRange:
                    InitIQR();
                    break;
                default:
                    throw new SVException("Outlier detection method not supported!");

            }
        }

        public double[] RemoveOutliers(double[] pointList)
        {
            var ret = pointList.Where(d => !CheckIfOutlier(d)).ToArray();
            return ret;
        }

        public double[] RemoveOutliers()
        {
            return m_data.Where(d => !CheckIfOutlier(d)).ToArray();
        }

        public bool CheckIfOutlier(double point)
        {
            switch (m_method)
            {
                case eSVOutlierDetectionMethod.InterQuartileRange:
                    return CheckIfOutlierIQR(point);
                default:
                    throw new SVException("Outlier detection method not supported!");
            }
        }

        #region Inter Quartile Detection

        private bool CheckIfOutlierIQR(double point)
        {
            // Tukey fences: values more than 1.5*IQR outside the quartiles count as outliers.
            double lowerQuartileBorder = m_lowerQuartile - 1.5 * m_interQuartileRange;
            double upperQuartileBorder = m_upperQuartile + 1.5 * m_interQuartileRange;
            return (point < lowerQuartileBorder || point > upperQuartileBorder);
        }

        private void InitIQR()
        {
            // Sort value before calculation of quartiles
            double[] sorted = m_data.ToArray();
            Array.Sort(sorted);

            // Calculate indices of the quartiles
            int upperQuartileIndex = (int)Math.Floor(0.75 * sorted.Length) - 1;
            upperQuartileIndex = upperQuartileIndex >= sorted.Length ? sorted.Length - 1 : upperQuartileIndex;
            upperQuartileIndex = upperQuartileIndex < 0 ? 0 : upperQuartileIndex;

            int lowerQuartileIndex = (int)Math.Floor(0.25 * sorted.Length) - 1;
            lowerQuartileIndex = lowerQuartileIndex >= sorted.Length ? sorted.Length - 1 : lowerQuartileIndex;
            lowerQuartileIndex = lowerQuartileIndex < 0 ? 0 : lowerQuartileIndex;

            m_upperQuartile = sorted[upperQuartileIndex];

            m_lowerQuartile = sorted[lowerQuartileIndex];
            m_interQuartileRange = m_upperQuartile - m_lowerQuartile;

        }
        #endregion
    }
}
