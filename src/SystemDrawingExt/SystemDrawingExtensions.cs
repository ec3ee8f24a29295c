using System.Collections.Generic;
using System.Drawing;

namespace SystemDrawingExt
{
    public static class SystemDrawingExtensions
    {
        /// <summary>
        /// Возвращает наиболее вероятную точку центра фигуры.
        /// </summary>
        /// <param name = "rect" > обязательный параметр.</param>
        public static Point Center(this Rectangle rect)
        {
            // Integer division truncates toward zero, so an odd sum loses the half. For example,
            // Left 0 and Right 5 give 2, and Left -5 and Right 0 give -2.
            var s =
                new Point((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);
            return s;
        }

        /// <summary>
        /// Возвращает наиболее вероятную точку центра фигуры.
        /// </summary>
        /// <param name = "rect" > обязательный параметр.</param>
        public static PointF CenterF(this Rectangle rect)
        {
            // Dividing by 2f keeps the half that Center drops. For example, Left 0 and Right 5
            // give 2.5.
            var s =
                new PointF((rect.Left + rect.Right) / 2f, (rect.Top + rect.Bottom) / 2f);
            return s;
        }

        /// <summary>
        /// Возвращает точку соответствующую правой вершине Rectangle.
        /// </summary>
        /// <param name="rect">обязательный параметр.</param>
        public static Point TopRight(this Rectangle rect)
        {
            // Right is X + Width, one past the last column, so this corner lies just outside the
            // filled pixels. The same holds for Bottom.
            var s =
                new Point(rect.Right, rect.Top);
            return s;
        }

        /// <summary>
        /// Возвращает точку соответствующую нижней левой вершине Rectangle
        /// </summary>
        /// <param name="rect">обязательный параметр.</param>
        public static Point BottomLeft(this Rectangle rect)
        {
            var s =
                new Point(rect.Left, rect.Bottom);
            return s;
        }

        /// <summary>
        /// Возвращает точку соответствующую нижней правой вершине Rectangle
        /// </summary>
        /// <param name="rect">обязательный параметр.</param>
        public static Point BottomRight(this Rectangle rect)
        {
            var s =
                new Point(rect.Right, rect.Bottom);
            return s;
        }


        /// <summary>
        /// Возвращает список точек, соответствующих всем вершинам Rectangle.
        /// </summary>
        public static List<Point> Points(this Rectangle rect)
        {
            // The corners go clockwise in screen coordinates, where Y grows downward, starting at
            // Location, the top-left corner. Callers may rely on this order.
            var s = new List<Point>
            {
                /*1*/rect.Location,
                /*2*/TopRight(rect),
                /*3*/BottomRight(rect),
                /*4*/BottomLeft(rect)
            };
            return s;
        }
    }
}
