/*
 * Paints a filled disc of one 16-bit value into an image: the disc's bounding square is clipped to
 * the image, taken as a writable ROI, and each pixel in it is tested by its squared distance from
 * the centre.
 */
using CYVELIA.LORROLIO;
using CYVELIA.Imaging.OpenCV;

namespace CYVELIA.ArrayReaderImaging
{
    public class ImageDraw
    {
        public static unsafe void DrawFilledCircleUshort(CSVImage img, int centerX, int centerY, int radius, ushort fillValue)
        {
            // Pixels are written as ushort through raw pointers, so any other bit depth is
            // rejected before memory is touched.
            if (img.GetImageHeader().NofBitsPerPixel != 16)
                throw new System.Exception("image must be 16 bit");

            int x = centerX - radius;
            int y = centerY - radius;
            int w = 2 * radius;
            int h = 2 * radius;

            // Clamping the corner keeps the unsigned ROI origin non-negative; e.g. centre (3,10)
            // with radius 5 gives x = -2, clamped to 0.
            if (x < 0)
                x = 0;
            if (y < 0)
                y = 0;
            if (w + x > (long)img.GetWidth())
                w = (int)img.GetWidth() - x;
            if (h + y > (long)img.GetHeight())
                h = (int)img.GetHeight() - y;

            CSVImageROI ROI = img.GetROI((uint)x, (uint)y, (uint)w, (uint)h);
            int squaredRadius = radius * radius;

            for (uint yy = 0; yy < ROI.GetHeight(); yy++)
            {
                // Each row starts at the ROI base plus the row stride in bytes, so any padding
                // between rows is respected.
                ushort* pLine = (ushort*)(ROI.GetWriteAccess() + ROI.GetNextLineBytes() * (long)yy);

                for (uint xx = 0; xx < ROI.GetWidth(); xx++)
                {
                    // ROI indices are shifted back by the clamped origin into image coordinates
                    // before being compared with the centre.
                    int xDiff = (int)xx + x - centerX;
                    int yDiff = (int)yy + y - centerY;
                    int distanceSquared = xDiff * xDiff + yDiff * yDiff;

                    // Squared values avoid a square root; with radius 5, a pixel at offset (3,4)
                    // gives 25 and is filled.
                    if (distanceSquared <= squaredRadius)
                        pLine[xx] = fillValue;
                }
            }
        }
    }
}
