/*
 * Holds a diagram's data series in the order they were added and derives the axis ranges from
 * them. Each range property folds one per-series bound through Extreme, over only the series that
 * are visible and hold values.
 */
using System;
using System.Collections.Generic;

namespace CYVELIA.LORROLIO
{
	/// <summary>
	/// The data series of a diagram. The value ranges are taken over the visible series that hold
	/// values.
	/// </summary>
	public class SVDiagramDataPool
	{
		private readonly List<SVDiagramDataSerie> m_aSeries = new List<SVDiagramDataSerie>();

		public SVDiagramDataSerie this[int idx] { get { return m_aSeries[idx]; } }
		public int Count { get { return m_aSeries.Count; } }

		public void Add(SVDiagramDataSerie dataSerie) { m_aSeries.Add(dataSerie); }
		public bool Remove(SVDiagramDataSerie dataSerie) { return m_aSeries.Remove(dataSerie); }
		public void Clear() { m_aSeries.Clear(); }

		private IEnumerable<SVDiagramDataSerie> Shown()
		{
			return m_aSeries.FindAll(s => s.Visible && s.Count > 0);
		}

		public bool HasData()
		{
			return m_aSeries.Exists(s => s.Visible && s.Count > 0);
		}

		private double Extreme(Func<SVDiagramDataSerie, double> value, bool max)
		{
			// With no visible series that holds values, the loop never runs. MaxValueX/Y then
			// return double.MinValue and MinValueX/Y return double.MaxValue, so callers check
			// HasData first.
			double result = max ? double.MinValue : double.MaxValue;
			foreach (SVDiagramDataSerie s in Shown())
				result = max ? Math.Max(result, value(s)) : Math.Min(result, value(s));
			return result;
		}

		public double MinValueX { get { return Extreme(s => s.MinValueX, false); } }
		public double MaxValueX { get { return Extreme(s => s.MaxValueX, true); } }
		public double MinValueY { get { return Extreme(s => s.MinValueY, false); } }
		public double MaxValueY { get { return Extreme(s => s.MaxValueY, true); } }
	}
}
