/*
 * Maps image-pixel coordinates onto a GDI+ Graphics surface. It first scales by a zoom factor and
 * then adds a reference-point offset, and both are fixed when the surface is constructed.
 */
using System.Drawing;

namespace CYVELIA.Lib.Imaging
{
    public class SVGOODrawingSurface
    {
        Graphics m_GDI;
        Rectangle m_clippingArea;
        PointF m_refPoint;
        float m_zoomFactor;

        public SVGOODrawingSurface(Graphics GDI, PointF refPt, float zoomFactor)
        {
            m_GDI = GDI;
            m_refPoint = refPt;
            m_zoomFactor = zoomFactor;
            m_clippingArea = new Rectangle(0, 0, 1000, 1000);
        }

        public Graphics GDI
        {
            get
            {
                return m_GDI;
            }
        }
        public PointF RefPt
        {
            get
            {
                return m_refPoint;
            }
        }

        public float ZoomFactor
        {
            get
            {
                return m_zoomFactor;
            }
        }

        /// <summary>
        /// Applies the single-point mapping to each element and returns a new array of the same
        /// length, so an empty input gives an empty array.
        /// </summary>
        public PointF[] ImgToGDICoord(PointF[] aPtsInImg)
        {
            PointF[] aRet = new PointF[aPtsInImg.Length];
            for (int i = 0; i < aRet.Length; i++)
            {
                aRet[i] = new PointF(aPtsInImg[i].X * m_zoomFactor + m_refPoint.X, aPtsInImg[i].Y * m_zoomFactor + m_refPoint.Y);
            }
            return aRet;
        }

        public PointF ImgToGDICoord(PointF ptInImg)
        {
            // Scales first and then offsets: with zoom 2 and RefPt (10, 5), image point (3, 4)
            // maps to (16, 13).
            return new PointF(ptInImg.X * m_zoomFactor + m_refPoint.X, ptInImg.Y * m_zoomFactor + m_refPoint.Y);
        }

        public RectangleF ImgToGDICoord(RectangleF rectInImg)
        {            
            // Only the corner is offset, while width and height are only scaled, so a 4x3
            // rectangle at zoom 2 becomes 8x6 wherever it lies.
            return new RectangleF(rectInImg.X * m_zoomFactor + m_refPoint.X, rectInImg.Y * m_zoomFactor + m_refPoint.Y, rectInImg.Width * m_zoomFactor, rectInImg.Height * m_zoomFactor);
        }

        /// <summary>
        /// Scales a length without any offset, for sizes rather than positions.
        /// </summary>
        public float ZoomSize(float orgSize)
        {
            return orgSize * m_zoomFactor;
        }
    }
}
