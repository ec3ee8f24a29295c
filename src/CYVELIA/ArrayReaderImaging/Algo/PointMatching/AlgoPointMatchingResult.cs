/*
 * Mutable carrier for one point-matching outcome: angle, offset, scale and quality, plus a
 * detailed orientation result and an Exception slot.
 */
using System;
using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Algo.PointMatching
{
    public class AlgoPointMatchingResult
    {
        public double Angle { get; set; }

        public SizeF Offset { get; set; }

        public double Scale { get; set; }

        public double Quality { get; set; }

        public AlgoOrientationDetectionResult DetailedResult { get; set; }

        public Exception Error { get; set; }
    }
}
