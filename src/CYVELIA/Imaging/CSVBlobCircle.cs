using System;
using System.Drawing;
using SVAPI = CYVELIA.LORROLIO;

namespace CYVELIA.Imaging {
    /// <summary>
    /// A blob that is an ideal circle, given by its centre and radius.
    /// </summary>
    public partial class CSVBlobCircle {
        private readonly int m_X, m_Y;
        private readonly double m_Radius;

        /// <summary>
        /// Circle around (x, y); position and Feret box are the bounding square.
        /// </summary>
        public CSVBlobCircle(int x, int y, double radius) {
            m_X = x;
            m_Y = y;
            m_Radius = radius;
            int r = (int)Math.Ceiling(radius);
            m_Position = new Point(x - r, y - r);
            m_Center = new PointF(x, y);
            m_CenterOfGravity = new PointF(x, y);
            m_Ferret = new Rectangle(x - r, y - r, 2 * r + 1, 2 * r + 1);
            m_Area = Math.PI * radius * radius;
            m_Circumference = 2 * Math.PI * radius;
            m_Compactness = 1.0;
        }

        /// <summary>
        /// 8-bit mask of the Feret box: 255 inside the circle, 0 outside.
        /// </summary>
        public override unsafe SVAPI.CSVImage GetMask() {
            Rectangle box = (Rectangle)m_Ferret;
            SVAPI.CSVImage mask = new SVAPI.CSVImage();
            mask.Create((uint)box.Width, (uint)box.Height, 8, 1, true);
            using (SVAPI.CSVImageROI roi = mask.GetROI()) {
                byte* p = roi.GetWriteAccess();
                for (int y = 0; y < box.Height; y++) {
                    for (int x = 0; x < box.Width; x++) {
                        double dx = box.X + x - m_X, dy = box.Y + y - m_Y;
                        if (dx * dx + dy * dy <= m_Radius * m_Radius)
                            p[y * roi.GetNextLineBytes() + x] = 255;
                    }
                }
            }
            return mask;
        }
    }
}
