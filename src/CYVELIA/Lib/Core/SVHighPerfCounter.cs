using System;
using System.Diagnostics;

namespace CYVELIA.Lib.Core
{
    public static class SVHighPerfCounter
    {
        public static long m_DateTimeBaseTicksUs;
        public static long m_stopWatchBaseTimestamp;

        /// <summary>
        /// Wall-clock and stopwatch bases are captured once, so later system clock changes are not
        /// reflected in TicksUs or Now.
        /// </summary>
        static SVHighPerfCounter()
        {
            m_DateTimeBaseTicksUs = DateTime.Now.Ticks/10;
            m_stopWatchBaseTimestamp = Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// High frequency counter frequency in Hz
        /// </summary>
        public static long Frequency
        {
            get { return Stopwatch.Frequency; }
        }


        /// <summary>
        /// Raw high pref counter ticks since last system restart
        /// </summary>
        public static long RawTicks
        {
            get { return Stopwatch.GetTimestamp(); }
        }


        /// <summary>
        /// high performance counter ticks in ms resutlion since last
        /// system restart
        /// </summary>
        public static long TicksMs
        {
            get { return TicksUs/1000L; }
        }


        /// <summary>
        /// high performance counter ticks in us resultion since ast
        /// system restart
        /// </summary>
        public static long TicksUs
        {
            get
            {
                long utsTicks = Stopwatch.GetTimestamp() - m_stopWatchBaseTimestamp;
                // Microseconds per stopwatch tick; at 10,000,000 Hz this is 0.1, so 25,000 elapsed
                // ticks add 2,500 us.
                double uTicks = (1000000.0 / Stopwatch.Frequency);
                return m_DateTimeBaseTicksUs + (long) (utsTicks*uTicks);
            }
        }


        /// <summary>
        /// current time in datetime converted and corrected highperfomance counter
        /// </summary>
        public static DateTime Now
        {
            // Multiplying by 10 turns microseconds back into 100 ns DateTime ticks;
            // sub-microsecond precision is lost.
            get { return new DateTime(TicksUs*10); }
        }
    }
}
