/*
 * Rectangular area that fills its rectangle with the color for its scan status and, when selected,
 * adds a 2 px yellow outline grown by Border on every side.
 */
using System.Drawing;
using CYVELIA.SVReader.RackClasses;

namespace WinFormsControls.AreaSelection
{
	class Plate : Area
	{
		public Plate(string id, Point center, Size size) : base(id, center, size)
		{
		}

		public override void Draw(Graphics g)
		{
			g.FillRectangle(new SolidBrush(_aStatusColors[(int)(ScanStatus)]), _rect);
            if (Selected)
            {
                var rect = _rect;
                rect.Inflate(Border, Border);
                g.DrawRectangle(new Pen(Color.Yellow, 2f), rect);
            }
		}
	}
}
