/*
 * Converts a DateTime to whole milliseconds since DateTime.MinValue, dropping sub-millisecond
 * ticks.
 */
using System;

namespace CYVELIA.Lib.Core
{
    public static class SVClassExtensions
    {
        public static long ToTicksMs(this DateTime time)
        {
            return time.Ticks / TimeSpan.TicksPerMillisecond;
        }
    }
}
