/*
 * Converts System.Drawing integer and float points, singly or as a list, into SVVec2D values by
 * copying X and Y.
 */
using CYVELIA.SVLib;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SystemDrawingVec2D
{
    public static class Convert
    {
        public static SVVec2D ToSVVec2D(this System.Drawing.Point point)
        {
            return new SVVec2D(point.X, point.Y);
        }

        public static SVVec2D ToSVVec2D(this System.Drawing.PointF point)
        {
            return new SVVec2D(point.X,point.Y);
        }

        
        /// <summary>
        /// Unlike the single-point overloads, this is not an extension method. It returns a new
        /// list with one vector per point in input order, so an empty list yields an empty result.
        /// </summary>
        public static List<SVVec2D> ToSVVec2D(List<System.Drawing.Point> pts)
        {
            List<SVVec2D> res = new List<SVVec2D>();
            foreach(var pt in pts)
            {
                res.Add(pt.ToSVVec2D());
            }
            return res;
        }
    }

}
