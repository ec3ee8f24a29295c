/*
 * Collects the patterns found by orientation detection in an ordered list, next to a separate list
 * of blobs. AddResult appends patterns and GetFoundPattern reads them back by index. Sorting with
 * CompareQualityOfFit puts the best fit at index 0.
 */
#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using CYVELIA.Imaging;
#endregion

namespace CYVELIA.ArrayReaderImaging.Algo
{
    public class AlgoOrientationDetectionResult {
        private List<AlgoOrientationDetectionFoundPattern> m_FoundPatterns;
		private List<CSVBlob> m_foundBlobs;
		
		public AlgoOrientationDetectionResult() {
			m_FoundPatterns = new List<AlgoOrientationDetectionFoundPattern>();
			m_foundBlobs = new List<CSVBlob>();
		}
		
		/// <summary>
		/// Copies the array into a new list, but leaves FoundBlobs null.
		/// </summary>
		public AlgoOrientationDetectionResult(AlgoOrientationDetectionFoundPattern[] FoundPatterns) {
			m_FoundPatterns = new List<AlgoOrientationDetectionFoundPattern>(FoundPatterns);
		}

		internal void AddResult(AlgoOrientationDetectionFoundPattern FoundPattern) {
			m_FoundPatterns.Add(FoundPattern);
		}
		
		/// <summary>
		/// Throws ArgumentOutOfRangeException for an index outside 0 to NOfFoundPatterns - 1.
		/// </summary>
		public AlgoOrientationDetectionFoundPattern GetFoundPattern(int FoundPatternIdx) {
			AlgoOrientationDetectionFoundPattern foundPattern = m_FoundPatterns[FoundPatternIdx];
			return foundPattern;
		}
		
		public void Sort(IComparer<AlgoOrientationDetectionFoundPattern> Comparer) {
			m_FoundPatterns.Sort(Comparer);
		}
		
		/// <summary>
		/// Empties only the pattern list; FoundBlobs keeps its contents.
		/// </summary>
		public void Clear() {
			m_FoundPatterns.Clear();
		}
		
		public int NOfFoundPatterns {
			get {
				return m_FoundPatterns.Count;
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
    }
}
