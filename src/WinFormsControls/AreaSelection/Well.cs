using System.Drawing;

namespace WinFormsControls.AreaSelection
{
	/// <summary>
	/// A round well: like a plate, but filled and outlined as an ellipse in its rectangle.
	/// </summary>
	class Well : Area
	{
		public Well(string id, Point center, Size size) : base(id, center, size)
		{
		}

		public override void Draw(Graphics g)
		{
			g.FillEllipse(new SolidBrush(_aStatusColors[(int)(ScanStatus)]), _rect);
			if (Selected)
			{
				var rect = _rect;
				rect.Inflate(Border, Border);
				g.DrawEllipse(new Pen(Color.Yellow, 2f), rect);
			}
		}
	}
}
