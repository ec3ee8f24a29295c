/*
 * Draws overlay graphics (rectangles, circles, lines and text) onto a CSVImage through its AddGOO*
 * methods, to mark shapes, blobs, points and timing figures. The static methods are independent
 * and share no state. Most of them do nothing when the image is null, but AddTimestampsToImg has
 * no such check. The point markers round sub-pixel SVVec2D positions to whole pixels and then draw
 * two lines, each 2 pixels wide.
 */
namespace CYVELIA.ArrayReaderImaging
{
    using CYVELIA.ArrayReaderImaging.MicroArray;
    using CYVELIA.Imaging;
    using CYVELIA.Imaging.OpenCV;
    using CYVELIA.LORROLIO;
    using CYVELIA.SVLib;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public class GOOHelper
    {
        /// <summary>
        /// Draws a red outline of the given shape at Pos; shape types other than RECT and CIRCLE
        /// draw nothing.
        /// </summary>
        public static void PlaceShapeMarker(CSVImage Img, Point Pos, Size Size, MicroArrayRefPattern2.ShapeType Type)
        {
            if (Img != null)
            {
                switch (Type)
                {
                    case MicroArrayRefPattern2.ShapeType.RECT:
                    {
                        Rectangle rectangle = new Rectangle(Pos, Size);
                        Img.AddGOORect(rectangle, Color.Red, 1, Color.Transparent);
                        break;
                    }
                    case MicroArrayRefPattern2.ShapeType.CIRCLE:
                        // The circle's size argument is the mean of width and height under integer
                        // division, so 10x7 gives 8.
                        Img.AddGOOCircle(Pos, (uint)((Size.Width + Size.Height) / 2), Color.Red, 1, Color.Transparent);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes one line per dictionary entry, as "key: value ms", down the left edge in the
        /// dictionary's enumeration order.
        /// </summary>
        public static void AddTimestampsToImg(CSVImage img, Dictionary<string, long> aTimes)
        {
            Dictionary<string, long>.KeyCollection keys = aTimes.Keys;
            int startHeight = 0;
            foreach (string key in keys)
            {
                string time = key + ": " + aTimes[key].ToString() + " ms";
                img.AddGOOText(new Point(0, startHeight), time, 18, "Arial", Color.LightGreen, Color.Transparent);
                // Lines step 20 pixels apart for 18-point text, so entries sit at y = 0, 20, 40
                // and so on.
                startHeight += 20;
            }
        }

        public static void PlaceBlobInfo(CSVImage Img, CSVBlob Blob)
        {
            if (Img != null)
            {
                // Five lines: centre of gravity, Ferret box width x height, area, eccentricity to
                // five decimals and compactness to three.
                string text = "CoG: " + Blob.CenterOfGravity + "\nF: " + ((Rectangle)Blob.Ferret).Width + "x" + ((Rectangle)Blob.Ferret).Height + "\nA: " + Blob.Area + "\nEx: " + Blob.Eccentricity.ToString("0.00000") + "\nCmp: " + Blob.Compactness.ToString("0.000");
                Img.AddGOOText((PointF)Blob.Center, text, 3, "Arial", Color.Red, Color.Transparent);
            }
        }

        public static void PlaceMarker(CSVImage Img, SVVec2D Pos, uint Size, Color LineColor)
        {
            if (Img != null)
            {
                // Adding 0.5 before the int cast rounds non-negative coordinates to the nearest
                // pixel; e.g. Pos (10.6, 4.2) with Size 3 gives centre (11, 4) and corners (8, 1)
                // and (14, 7).
                Point point = new Point((int)(Pos.X + 0.5) - ((int)Size), (int)(Pos.Y + 0.5) - ((int)Size));
                Point point2 = new Point((int)(Pos.X + 0.5) + ((int)Size), (int)(Pos.Y + 0.5) + ((int)Size));
                Point point3 = new Point((int)(Pos.X + 0.5) + ((int)Size), (int)(Pos.Y + 0.5) - ((int)Size));
                Point point4 = new Point((int)(Pos.X + 0.5) - ((int)Size), (int)(Pos.Y + 0.5) + ((int)Size));
                // The two diagonals form an X whose half-width is Size.
                Img.AddGOOLine(point, point2, LineColor, 2);
                Img.AddGOOLine(point3, point4, LineColor, 2);
            }
        }

        /// <summary>
        /// Draws the same X marker as the SVVec2D overload, using the integer position without
        /// rounding.
        /// </summary>
        public static void PlaceMarker(CSVImage img, Point pos, uint size, Color lineColor)
        {
            if (img != null)
            {
                Point point = new Point(pos.X - ((int)size), pos.Y - ((int)size));
                Point point2 = new Point(pos.X + ((int)size), pos.Y + ((int)size));
                Point point3 = new Point(pos.X + ((int)size), pos.Y - ((int)size));
                Point point4 = new Point(pos.X - ((int)size), pos.Y + ((int)size));
                img.AddGOOLine(point, point2, lineColor, 2);
                img.AddGOOLine(point3, point4, lineColor, 2);
            }
        }

        public static void PlaceCross(CSVImage Img, SVVec2D pos, uint Size, Color LineColor)
        {
            if (Img != null)
            {
                // Size is halved by integer division so the whole cross spans about Size pixels;
                // e.g. Size 9 gives arms of 4 on each side of the rounded centre.
                Size /= 2;
                Point point = new Point((int)(pos.X + 0.5), (((int)(pos.Y + 0.5)) - ((int)Size)));
                Point point2 = new Point((int)(pos.X + 0.5), (((int)(pos.Y + 0.5)) + ((int)Size)));
                Point point3 = new Point((((int)(pos.X + 0.5)) + ((int)Size)), (int)(pos.Y + 0.5));
                Point point4 = new Point((((int)(pos.X + 0.5)) - ((int)Size)), (int)(pos.Y + 0.5));
                Img.AddGOOLine(point, point2, LineColor, 2);
                Img.AddGOOLine(point3, point4, LineColor, 2);
            }
        }
    }
}
