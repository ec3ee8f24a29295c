/*
 * Adds Center extensions for System.Drawing RectangleF and WPF Rect, each returning (left +
 * width/2, top + height/2); the WPF version returns a Vector, not a Point.
 */
using System.Windows;

namespace CYVELIA.SVLib
{
    public static class SVExtensions
    {
        public static System.Drawing.PointF Center(this System.Drawing.RectangleF rect)
        {
            return new System.Drawing.PointF(rect.Left + (rect.Width / 2f), rect.Top + (rect.Height / 2f));
        }

        public static System.Windows.Vector Center(this System.Windows.Rect rect)
        {
            return new System.Windows.Vector(rect.Left + (rect.Width / 2.0), rect.Top + (rect.Height / 2.0));
        }
    }
}
