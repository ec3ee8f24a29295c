/*
 * Holds five point-matching limits: a maximum rotation, a maximum scaling change, a maximum
 * displacement radius, whether all reference points must be matched, and a minimum match quality.
 * The constructor stores the values as given and read-only properties expose them, so a configured
 * instance never changes.
 */
namespace CYVELIA.ArrayReaderImaging.Algo.PointMatching
{
    public class AlgoPointMatchingConfig
    {
        private readonly double _maxRotationAngle;
        private readonly double _maxScalingDelta;
        private readonly double _maxDisplaceRadius;
        private readonly bool _matchAllRefPoints;
        private readonly double _minMatchQuality;

        /// <summary>
        /// No range check is made here, so zero or negative limits are kept unchanged and passed on
        /// to whichever code reads these properties.
        /// </summary>
        public AlgoPointMatchingConfig(double maxRotationAngle, double maxScalingDelta, double maxDisplaceRadius, bool matchAllRefPoints, double minMatchQuality)
        {
            _maxRotationAngle = maxRotationAngle;
            _maxScalingDelta = maxScalingDelta;
            _maxDisplaceRadius = maxDisplaceRadius;
            _matchAllRefPoints = matchAllRefPoints;
            _minMatchQuality = minMatchQuality;
        }

        public double MaxRotationAngle
        {
            get
            {
                return _maxRotationAngle;
            }
        }

        public double MaxScalingDelta
        {
            get
            {
                return _maxScalingDelta;
            }
        }

        public double MaxDisplaceRadius
        {
            get
            {
                return _maxDisplaceRadius;
            }
        }

        public bool MatchAllRefPoints
        {
            get
            {
                return _matchAllRefPoints;
            }
        }

        public double MinMatchQuality
        {
            get
            {
                return _minMatchQuality;
            }
        }
    }
}
