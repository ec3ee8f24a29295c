/*
 * Static helpers that reduce int or double arrays to a minimum, maximum, mean, population standard
 * deviation or a rescaling relative to the maximum. StdDev calls Mean, and Normalize calls Max.
 */
using System;

namespace CYVELIA.Imaging
{
    /// <summary>
    /// Statistics class that provides static calculation methods similar to the
    /// ones in the SIP++ library.
    /// </summary>
    public class SVStatistics : IDisposable
    {
        /// <summary>
        /// An empty array returns int.MaxValue, because the seed is never replaced.
        /// </summary>
        public static int Min(int[] aValues)
        {
            int res = int.MaxValue;
            for (int i = 0; i < aValues.Length; i++)
            {
                int value = aValues[i];
                if (value < res)
                    res = value;
            }
            return res;
        }

        /// <summary>
        /// An empty array returns int.MinValue.
        /// </summary>
        public static int Max(int[] aValues)
        {
            int res = int.MinValue;
            for (int i = 0; i < aValues.Length; i++)
            {
                int value = aValues[i];
                if (value > res)
                    res = value;
            }
            return res;
        }

        public static double Mean(double[] aValues)
        {
            double sum = 0;
            for (int i = 0; i < aValues.Length; i++)
                sum += aValues[i];
            return sum / aValues.Length;
        }

        public static double Mean(int[] aValues)
        {
            // The sum is kept in a long, so many large ints can be added without wrapping at int
            // range.
            long sum = 0;
            for (int i = 0; i < aValues.Length; i++)
                sum += aValues[i];
            return (double)sum / (double)aValues.Length;
        }

        /// <summary>
        /// Population form, dividing by N rather than N−1: {1, 3} has mean 2, squared deviations 1
        /// and 1, and the result is sqrt(2/2) = 1.
        /// </summary>
        public static double StdDev(double[] aValues)
        {
            double sum = 0, temp;
            double aveg = Mean(aValues);

            for (int i = 0; i < aValues.Length; i++)
            {
                temp = aValues[i] - aveg;
                sum += temp * temp;
            }
            return Math.Sqrt(sum / aValues.Length);
        }

        public static double StdDev(int[] aValues)
        {
            double sum = 0, temp;
            double aveg = Mean(aValues);

            for (int i = 0; i < aValues.Length; i++)
            {
                temp = aValues[i] - aveg;
                sum += temp * temp;
            }
            return Math.Sqrt(sum / aValues.Length);
        }

        /// <summary>
        /// Scales each value so that the maximum maps to refBase; {2, 4} with refBase 1 becomes
        /// {0.5, 1}.
        /// </summary>
        public static double[] Normalize(int[] aValues, double refBase)
        {
            int max = Max(aValues);

            double[] res = new double[aValues.Length];
            for (int i = 0; i < res.Length; i++)
            {
                res[i] = aValues[i] / (double)max * refBase;
            }
            return res;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// The private constructor keeps callers from creating instances, so the class is used
        /// through its static methods.
        /// </summary>
        private SVStatistics()
        {
        }

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
