/*
 * Wraps a mask image as a coloured overlay. The constructor copies each mask pixel into a Bitmap:
 * nonzero pixels get the given colour and zero pixels are fully transparent. OnDraw then paints
 * that bitmap at its image position, stretched by the window zoom. Dragging is not supported.
 */
using System;
using System.Drawing;
using CYVELIA.LORROLIO;

namespace CYVELIA.ArrayReaderImaging
{
    public class IGOOBitmap : SVUserIGOO
    {
        private readonly Bitmap m_bitmap;
        private Point m_posImg;

        public unsafe IGOOBitmap(Point posImg, CSVImage mask, Color color)
        {
            // The single vertex sits at (-100,-100), outside the image's positive coordinates;
            // dragging it would reach OnVertexMove, which throws.
            m_aVertices = new[] { new Point(-100, -100) };

            m_posImg = posImg;
            var roi = mask.GetROI();

            m_bitmap = new Bitmap((int)mask.GetWidth(), (int)mask.GetHeight());
            for (var y = 0; y < m_bitmap.Height; y++)
            {
                // Each row starts at the ROI base address plus y times the line stride in bytes,
                // and x then indexes one byte per pixel.
                var pData = (byte*)((IntPtr)roi.GetReadAccess() + (int)roi.GetNextLineBytes() * y).ToPointer();
                for (var x = 0; x < m_bitmap.Width; x++)
                {
                    var mVal = pData[x];
                    if (mVal > 0)
                    {
                        m_bitmap.SetPixel(x, y, color);
                    }
                    else
                    {
                        m_bitmap.SetPixel(x, y, Color.FromArgb(0, Color.Blue));
                    }

                }
            }
        }


        protected override void OnDraw(Graphics g, SVCoordTransform coordTransform)
        {
            var startPosWnd = coordTransform.ImgToWndCoord(m_posImg);
            // NearestNeighbor keeps the mask pixels as hard-edged blocks when zoomed instead of
            // blending them into the image.
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            var bitmapRect = new RectangleF(startPosWnd.X, startPosWnd.Y, (float)(m_bitmap.Width * coordTransform.ZoomX),
                (float)(m_bitmap.Height * coordTransform.ZoomY));
            g.DrawImage(m_bitmap, bitmapRect);
        }

        protected override void OnVertexMove(int vertexIdx, Point newVertexPos)
        {
            throw new NotSupportedException();
        }
    }
}
