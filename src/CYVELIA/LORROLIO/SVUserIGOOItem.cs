using System.Drawing;
using CYVELIA.Lib.Imaging;

namespace CYVELIA.LORROLIO
{
	/// <summary>
	/// A user IGOO as an IGOO of the SVImageView: the view hit-tests and drags the vertices held
	/// here; drawing and moving go to the SVUserIGOO, which sends its vertices back through
	/// ISVUserIGOODisplay.UserIGOOUpdateVertex.
	/// </summary>
	internal class SVUserIGOOItem : SVIGOO
	{
		private readonly SVUserIGOO m_userIGOO;

		public SVUserIGOOItem(SVUserIGOO userIGOO)
		{
			m_userIGOO = userIGOO;
			Point[] aVertices = userIGOO.Vertices ?? new Point[0];
			m_aInteractivePts = new PointF[aVertices.Length];
			for (int i = 0; i < aVertices.Length; i++)
			{
				m_aInteractivePts[i] = aVertices[i];
			}
		}

		public SVUserIGOO UserIGOO
		{
			get { return m_userIGOO; }
		}

		public void UpdateVertex(int idx, int x, int y)
		{
			if (idx >= 0 && idx < m_aInteractivePts.Length)
			{
				m_aInteractivePts[idx] = new PointF(x, y);
			}
		}

		public override void MoveIGOOPt(int ptIdx, PointF newPtPos)
		{
			m_userIGOO.OnUserIGOOMove(ptIdx, Point.Round(newPtPos));
		}

		public override void Draw(SVGOODrawingSurface ds)
		{
			m_userIGOO.OnUserIGOODraw(ds.GDI, Point.Round(ds.RefPt), ds.ZoomFactor, ds.ZoomFactor);
			DrawInteractivePts(ds);
		}
	}
}
