/*
 * Holds one named, colored series of diagram points and tracks its X and Y bounds. Each SetValues
 * overload replaces the points with one point per array element, using the index as X and the
 * element as Y, and finds the Y bounds in the same pass. ClearValues resets the bounds so the
 * first value added sets both minimum and maximum.
 */
using System.Drawing;
using System.Collections.Generic;


namespace CYVELIA.LORROLIO
{
	public class SVDiagramDataSerie
	{
		string m_label;
		Color  m_Color;
		double m_minValueX;
		double m_maxValueX;
		double m_minValueY;
		double m_maxValueY;
		private bool m_isVisible;

		List<CYVELIA.LORROLIO.SVPointD> m_aValues;

		public SVDiagramDataSerie(string label, Color color)
		{
			m_label   = label;
			m_Color   = color;
			m_isVisible = true;
			m_aValues = new List<CYVELIA.LORROLIO.SVPointD>(2048);
			ClearValues();
		}

		// Properties
		public string  Label	{get{return m_label;}	set{m_label = value;}} 
		public bool    Visible  { set { m_isVisible = value; } get { return m_isVisible; } }
		public Color   Color    {get{return m_Color;}	set{m_Color = value;}}
		public double  MinValueX{get{return m_minValueX;}}
		public double  MaxValueX{get{return m_maxValueX;}}
		public double  MinValueY{get{return m_minValueY;}}
		public double  MaxValueY{get{return m_maxValueY;}}
		public int     Count    {get{return m_aValues.Count;}}

		public void ClearValues()
		{
			m_aValues.Clear();
			// Min starts at MaxValue and max at MinValue so any real value replaces them; an empty
			// series keeps Y min above Y max.
			m_minValueX = double.MaxValue;
			m_maxValueX = double.MinValue;
			m_minValueY = double.MaxValue;
			m_maxValueY = double.MinValue;
		}

		public void SetValues(double[] aValues)
		{
			ClearValues();
			m_aValues.Capacity = aValues.Length;
			m_minValueX = 0.0;
			// X is the index, so 5 values span X 0 to 4; an empty array gives 0 to -1.
			m_maxValueX = aValues.Length - 1;
			for(int i = 0; i < aValues.Length; i++)
			{
				double tmpV = aValues[i];
				m_aValues.Add(new SVPointD(i ,tmpV));

				if(tmpV > m_maxValueY)
				{
					m_maxValueY = tmpV;
				}

				if(tmpV < m_minValueY)
				{
					m_minValueY = tmpV;
				}
			}
		}

		public void SetValues(int[] aValues)
		{
			ClearValues();
			m_aValues.Capacity = aValues.Length;
			m_minValueX = 0.0;
			m_maxValueX = aValues.Length - 1;
			for(int i = 0; i < aValues.Length; i++)
			{
				// Each int converts to double exactly.
				double tmpV = (double) aValues[i];
				m_aValues.Add(new SVPointD(i, tmpV));

				if(tmpV > m_maxValueY)
				{
					m_maxValueY = tmpV;
				}

				if(tmpV < m_minValueY)
				{
					m_minValueY = tmpV;
				}
			}
		}

		/// <summary>
		/// An index outside 0 to Count-1 throws, as List indexing does.
		/// </summary>
		public SVPointD Value(int idx)
		{
			return m_aValues[idx];
		}
	}
}
