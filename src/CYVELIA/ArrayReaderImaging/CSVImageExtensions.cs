/*
 * Extension methods that cut a rectangular region of interest out of a CSVImage. GetCenteredROI
 * centres a requested size in the image and throws when the size is below 1 or larger than the
 * image. GetROISafe clips a requested rectangle to the image bounds instead of failing. Both
 * finish with a plain GetROI call that takes unsigned coordinates.
 */
using System;
using System.Drawing;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;

namespace CYVELIA.ArrayReaderImaging
{
    public static class CSVImageExtensions
    {
         public static CSVImageROI GetCenteredROI(this CSVImage image, int w, int h)
         {
            if (w < 1 || h < 1)
            {
                throw new Exception("GetCenteredROI: ROI too small");
            }
            int imgWdt = (int) image.GetWidth();
            int imgHgt = (int)image.GetHeight();
            int offflsetX = imgWdt  - w;
            int offflsetY = imgHgt - h;
            if (offflsetX<0  || offflsetY<0)
            {
                throw new Exception(string.Format("GetCenteredROI: ROI too large: img {0},{1}  ROI: {2},{3}", image.GetWidth(), image.GetHeight(), w, h));
            }
            // Integer division puts any odd leftover pixel on the right or bottom side. For
            // example, an image 101 wide with w = 50 gives an offset of 51, so left = 25 and the
            // right margin is 26.
            return image.GetROI((uint)(offflsetX/2), (uint)(offflsetY / 2), (uint)w, (uint)h);
         }

        public static CSVImageROI GetROISafe(this CSVImage image, uint left, uint top, uint width, uint height)
        {
            Rectangle bounds = new Rectangle(0, 0, (int)image.GetWidth(), (int)image.GetHeight());
            Rectangle rect = new Rectangle((int)left, (int)top, (int)width, (int)height);
            Rectangle union = Rectangle.Union(bounds, rect);
            // The union equals the image bounds only when the requested rectangle lies fully
            // inside the image, so in that case the arguments pass through unchanged.
            if (union.Equals(bounds))
            {
                return image.GetROI(left, top, width, height);
            }
            else
            {
                // When the rectangle lies entirely outside the image, Intersect returns an empty
                // rectangle, so GetROI receives zero width and height.
                Rectangle intersect = Rectangle.Intersect(bounds, rect);
                return image.GetROI((uint)intersect.X, (uint)intersect.Y, (uint)intersect.Width, (uint)intersect.Height);
            }
        }
    }
}
