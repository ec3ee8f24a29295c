using System;
using System.Drawing;

namespace CYVELIA.Lib.Imaging
{
    /// <summary>
    /// This abstract class is the parent of shapes that are drawn on SVGOOLayer. 
    /// </summary>
    public abstract class SVIGOO
    {
        /// <summary>
        /// GOO Counter
        /// </summary>
        private static int m_GOOCounter = 0;
        /// <summary>
        /// Set once in the constructor from a static counter, so ids follow creation order in the
        /// process.
        /// </summary>
        protected int m_GOOID;
        /// <summary>
        /// The Global Features affect the interactive points of each instance of SVIGOO.
        /// </summary>
        public static GlobalInteractiveFeatures m_globalFeatures = new GlobalInteractiveFeatures();

        /// <summary>
        /// If true then it is drawn, else it is not drawn.
        /// </summary>
        protected bool m_visible;
        /// <summary>
        /// If true then it reacts to mouse actions, else it is unresponsive.
        /// </summary>
        protected bool m_enabled;
        /// <summary>
        /// Points are defined in image coordinate space, so it automatically tracks the translation.
        /// </summary>
        protected PointF[] m_aInteractivePts;

        /// <summary>
        /// GOOID that is unique throughout the whole process.
        /// </summary>
        public int GOOID
        {
            get { return m_GOOID; }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; }
        }

        /// <summary>
        /// Access to the points for calculation or loading/saving.
        /// </summary>
        public PointF[] AccessVertices()
        {
            return m_aInteractivePts;
        }

        /// <summary>
        /// Each instance takes the next counter value as its id and starts visible and enabled.
        /// </summary>
        public SVIGOO()
        {
            m_GOOID = m_GOOCounter++;
            m_visible = true;
            m_enabled = true;
        }

        /// <summary>
        /// Parent answers with the index of the pt that the mouse is directly on (like hit TEST).
        /// Returns -1 if a hit is not found.
        /// </summary>
        public int HitTest(PointF mousePtWndCoord, SVGOODrawingSurface ds)
        {
            int idx = -1;
            if (m_enabled && m_aInteractivePts != null)
            {
                // With ResizeOnZoom the handles scale with zoom, so the hit radius must scale too;
                // otherwise it stays a fixed number of pixels.
                float radiusInPix = m_globalFeatures.ResizeOnZoom
                                        ? m_globalFeatures.DrawRadiusPix*ds.ZoomFactor
                                        : m_globalFeatures.DrawRadiusPix;
                // Sets a floor so small handles can still be grabbed: with the defaults, a 5 pixel
                // handle is tested at 10 pixels.
                float sensitivityRadiusPix = radiusInPix < m_globalFeatures.MinHitTestRadiusPix
                                                 ? m_globalFeatures.MinHitTestRadiusPix
                                                 : radiusInPix;
                for (int i = 0; i < m_aInteractivePts.Length; i++)
                {
                    // The handle is mapped into window coordinates so its distance is measured in
                    // the same space as the mouse point.
                    PointF ptInWnd = ds.ImgToGDICoord(m_aInteractivePts[i]);
                    // Despite the name this is the true distance, not its square, so it is
                    // compared directly with the radius.
                    float distFromMoustPtSq = (float)
                                              (Math.Sqrt(
                                                  (mousePtWndCoord.X - ptInWnd.X)*(mousePtWndCoord.X - ptInWnd.X) +
                                                  (mousePtWndCoord.Y - ptInWnd.Y)*(mousePtWndCoord.Y - ptInWnd.Y))
                                                  );
                    // The first handle in array order that is close enough wins, so when handles
                    // overlap the lower index is returned.
                    if (distFromMoustPtSq < sensitivityRadiusPix)
                    {
                        idx = i;
                        break;
                    }
                }
            }
            return idx;
        }

        /// <summary>
        /// Implement this if you want the shape to be movable.
        /// </summary>
        public abstract void MoveIGOOPt(int ptIdx, PointF newPtPos);

        /// <summary>
        /// Implement this method for your shape.
        /// </summary>
        public abstract void Draw(SVGOODrawingSurface ds);

        /// <summary>
        /// Draws the interactive points associated with this igoo. 
        /// The points grow when zoomed in if you set the "ResizeOnZoom" to true 
        /// in SVIGOO.m_globalFeatures. Use the static instance m_globalFeatures to adjust all
        /// instances of the SVIGOO's draw quantities (at least for the interactive part).
        /// Call this in the Draw method.
        /// </summary>
        public void DrawInteractivePts(SVGOODrawingSurface ds)
        {
            // Disabled shapes show no handles, just as HitTest ignores them.
            if (!m_enabled || m_aInteractivePts == null)
                return;
            // The radius is in image units here because it is scaled again by the conversion
            // below. Without ResizeOnZoom it is divided by zoom first, so a 5 pixel radius stays 5
            // pixels on screen; with it, the handle grows to 5 * zoom pixels.
            float radiusInPix = m_globalFeatures.ResizeOnZoom
                                    ? m_globalFeatures.DrawRadiusPix
                                    : m_globalFeatures.DrawRadiusPix/ds.ZoomFactor;
            for (int i = 0; i < m_aInteractivePts.Length; i++)
            {
                RectangleF rect = new RectangleF(m_aInteractivePts[i].X - radiusInPix,
                                                 m_aInteractivePts[i].Y - radiusInPix,
                                                 radiusInPix*2, radiusInPix*2);
                RectangleF rectConvt = ds.ImgToGDICoord(rect);
                if (m_globalFeatures.FillColor != Color.Transparent)
                {
                    SolidBrush brush = new SolidBrush(m_globalFeatures.FillColor);
                    ds.GDI.FillEllipse(brush, rectConvt);
                }
                // A pen width of 0 draws a one pixel outline whatever the zoom.
                Pen pen = new Pen(m_globalFeatures.BorderColor, 0);
                ds.GDI.DrawEllipse(pen, rectConvt);
            }
        }

        /// <summary>
        /// This class controls features associated with each instance of SVIGOO.
        /// </summary>
        public class GlobalInteractiveFeatures
        {
            private float m_drawRadiusPix;
            private float m_minHitTestRadiusPix;
            private Color m_fillColor;
            private Color m_borderColor;
            private bool m_resizeOnZoom;

            /// <summary>
            /// Defaults: a 5 pixel handle drawn white with a black border, tested at least 10
            /// pixels out, not scaled by zoom.
            /// </summary>
            public GlobalInteractiveFeatures()
            {
                m_drawRadiusPix = 5;
                m_minHitTestRadiusPix = 10;
                m_fillColor = Color.FromArgb(255, 255, 255);
                m_borderColor = Color.FromArgb(0, 0, 0);
                m_resizeOnZoom = false;
            }

            public GlobalInteractiveFeatures(float drawRadiusPix, float minHitTestRadiusPix, Color fillColor, Color borderColor, bool resizeOnZoom)
            {
                m_drawRadiusPix = drawRadiusPix;
                m_minHitTestRadiusPix = minHitTestRadiusPix;
                m_fillColor = fillColor;
                m_borderColor = borderColor;
                m_resizeOnZoom = resizeOnZoom;
            }

            public float DrawRadiusPix
            {
                get { return m_drawRadiusPix; }
            }

            public float MinHitTestRadiusPix
            {
                get { return m_minHitTestRadiusPix; }
            }

            public Color FillColor
            {
                get { return m_fillColor; }
            }

            public Color BorderColor
            {
                get { return m_borderColor; }
            }

            public bool ResizeOnZoom
            {
                get { return m_resizeOnZoom; }
            }
        }
    }
}
