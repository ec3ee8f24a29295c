/*
 * Copies the X and Y of System.Drawing points into SVVec2D values; the list overload converts each
 * Point in order into a new list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CYVELIA.SVLib;

namespace SystemDrawingVec2D
{
    public static class Convert
    {
        public static SVVec2D ToSVVec2D(this Point point)
        {
            return new SVVec2D(point.X, point.Y);
        }

        public static SVVec2D ToSVVec2D(this PointF point)
        {
            return new SVVec2D(point.X, point.Y);
        }

        /// <summary>
        /// This overload is not an extension method. An empty list yields an empty result, and a
        /// null list throws when the foreach starts.
        /// </summary>
        public static List<SVVec2D> ToSVVec2D(List<Point> pts)
        {
            var vecs = new List<SVVec2D>();
            foreach (var pt in pts)
            {
                vecs.Add(ToSVVec2D(pt));
            }
            return vecs;
        }
    }
}
