using System;
using System.Drawing;

namespace CYVELIA.LORROLIO
{
	/// <summary>
	/// Image to window coordinates of a display: the window position of image pixel (0,0) and the
	/// zoom factors per axis.
	/// </summary>
	public class SVCoordTransform
	{
		private readonly Point m_refPt;
		private readonly double m_zoomX;
		private readonly double m_zoomY;

		public SVCoordTransform(Point refPt, double zoomX, double zoomY)
		{
			m_refPt = refPt;
			m_zoomX = zoomX;
			m_zoomY = zoomY;
		}

		public double ZoomX { get { return m_zoomX; } }
		public double ZoomY { get { return m_zoomY; } }

		public Point ImgToWndCoord(Point imgPt)
		{
			return new Point((int)Math.Round(m_refPt.X + imgPt.X * m_zoomX), (int)Math.Round(m_refPt.Y + imgPt.Y * m_zoomY));
		}
	}
}
