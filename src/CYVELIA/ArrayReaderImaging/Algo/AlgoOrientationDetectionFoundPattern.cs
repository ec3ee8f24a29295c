/*
 * Holds one detected placement of a reference pattern: its rotation, scale, top-left position,
 * quality of fit and bounding rectangle, plus the time taken and the blobs behind it. Rotation,
 * scale, quality and rectangle are fixed at construction, while position, time and blob list can
 * change afterwards. The nested comparer orders placements by quality of fit for
 * AlgoOrientationDetectionResult.Sort.
 */
using System.Collections.Generic;
#region Using Directives
using System.Drawing;
using CYVELIA.Imaging;
using CYVELIA.SVLib;
#endregion

namespace CYVELIA.ArrayReaderImaging.Algo
{
	public class AlgoOrientationDetectionFoundPattern
	{
		#region Private data items
		private readonly double m_ScalingFactor;
		private readonly double m_RotationDegrees;
		private readonly double m_QOF;

		private SVVec2D m_PositionTL;

		private readonly Rectangle m_BoundingRect;

		private long m_millisecondsNeeded;

		private List<CSVBlob> m_foundBlobs;
		#endregion Private data items
		
		#region Constructor (s)

		/// <summary>
		/// Constructor
		/// </summary>
		public AlgoOrientationDetectionFoundPattern()
		{
			// Neutral placement: unit scale, no rotation, zero quality, origin position and an
			// empty rectangle.
			m_ScalingFactor = 1.0;
			m_RotationDegrees = 0.0;
			m_QOF = 0.0;
			m_PositionTL = new SVVec2D(0.0, 0.0);
			m_BoundingRect = new Rectangle();
            FoundBlobs = new List<CSVBlob>();
		}

		public AlgoOrientationDetectionFoundPattern(double RotationDeg, double ScalingFactor, SVVec2D OffsetTL, double QualityOfFit, Rectangle boundingRect)
		{
			m_RotationDegrees = RotationDeg;
			m_ScalingFactor = ScalingFactor;
			m_PositionTL = OffsetTL;
			m_QOF = QualityOfFit;
			m_BoundingRect = boundingRect;
            FoundBlobs = new List<CSVBlob>();
		}
		#endregion Constructor (s)
		
		#region Properties
		public double ScalingFactor
		{
			get
			{
				return m_ScalingFactor;
			}
		}
		
		public double RotationDeg
		{
			get
			{
				return m_RotationDegrees;
			}
		}
		
		public SVVec2D PositionTL
		{
			get
			{
				return m_PositionTL;
			}
			set
			{
				m_PositionTL = value;
			}
		}
		
		public double QualityOfFit
		{
			get
			{
				return m_QOF;
			}
		}
		
		public Rectangle BoundingRect
		{
			get
			{
				return m_BoundingRect;
			}
		}
		
		public long MillisecondsNeeded
		{
			get {
				return m_millisecondsNeeded;
			}
			set {
				m_millisecondsNeeded = value;
			}
		}

		public List<CSVBlob> FoundBlobs
		{
			get {
				return m_foundBlobs;
			}
			set {
				m_foundBlobs = value;
			}
		}
        #endregion Properties

        #region Public
        public class CompareQualityOfFit : IComparer<AlgoOrientationDetectionFoundPattern>
		{
			public virtual int Compare(AlgoOrientationDetectionFoundPattern a, AlgoOrientationDetectionFoundPattern b)
			{
				// Reverses the usual order so that higher quality sorts first; e.g. a = 0.9 and b
				// = 0.7 give diff 0.2 and -1, placing a before b. Equal values, and a NaN
				// difference, return 0.
				double diff = a.m_QOF - b.m_QOF;
				if (diff > 0.0)
					return -1;
				else if (diff < 0)
					return 1;
				else
					return 0;
			}
		}
        #endregion Public
    }
}
