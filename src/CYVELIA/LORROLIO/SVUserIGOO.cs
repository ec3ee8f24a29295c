/*
 * Base for a user-drawn shape that holds vertex points and is driven by a host display. The host
 * assigns an ID and a display with SetID and SetDisplayX, then calls OnUserIGOODraw with a
 * reference point and zoom factors. Those values are bundled into an SVCoordTransform for the
 * subclass's OnDraw. When a vertex is dragged, the subclass updates its vertices and every vertex
 * is reported back to the display.
 */
using System;
using System.Windows.Forms;

using System.Drawing;

namespace CYVELIA.LORROLIO
{
    /**
     * @class	SVUserIGOO
     *
     * @brief	IGOO フォームの再利用性を高めるための抽象クラス。
     */
    public abstract class SVUserIGOO : IDisposable
    {
        protected int m_ID;
        /// <summary>
        /// Stays null until a subclass fills it, and OnUserIGOOMove reads its Length.
        /// </summary>
        protected Point[] m_aVertices = null;
        internal ISVUserIGOODisplay m_DisplayX;

        protected abstract void OnDraw(System.Drawing.Graphics g, SVCoordTransform coordTransform);

        protected abstract void OnVertexMove(int vertexIdx, System.Drawing.Point newVertexPos);

        public SVUserIGOO()
        { }

        private void ClearDisplayX()
        {
            m_DisplayX = null;
        }

        public int ID
        {
            get { return m_ID; }
        }

        internal void SetID(int lID)
        {
            m_ID = lID;
        }

        internal void SetDisplayX(ISVUserIGOODisplay displayX)
        {
            m_DisplayX = displayX;
        }

        /// <summary>
        /// Moving vertex 1 of a three-point shape sends three updates, all under m_ID.
        /// </summary>
        internal void OnUserIGOOMove(int vertexIdx, System.Drawing.Point newVertexPos)
        {
            OnVertexMove(vertexIdx, newVertexPos);
            
            for (int i = 0; i < m_aVertices.Length; i++)
            {
                m_DisplayX.UserIGOOUpdateVertex(m_ID, i,
                    m_aVertices[i].X, m_aVertices[i].Y);
            }
        }

        internal void OnUserIGOODraw(System.Drawing.Graphics g, System.Drawing.Point refPt, double dZoomX, double dZoomY)
        {
            // Builds a new transform on each draw call.
            OnDraw(g, new SVCoordTransform(refPt, dZoomX, dZoomY));
        }

        internal System.Drawing.Point[] Vertices { get { return m_aVertices; } }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            { m_DisplayX = null; }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
