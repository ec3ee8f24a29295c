/*
 * Row or column label with its drawing rectangle, which stays settable so layout updates can move
 * it in place; hit tests use the same rectangle.
 */
using System.Drawing;

namespace WinFormsControls.AreaSelection
{
	public class HeaderItem
	{
		private readonly string _name;
		private Rectangle _drawRect;

		public HeaderItem(string name, Rectangle drawRect)
		{
			_name = name;
			_drawRect = drawRect;
			Selected = false;
		}

		public Rectangle DrawRect { get { return _drawRect; } set { _drawRect = value; } }
		public string Name { get {return _name;} }
		public bool Selected { get; set; }

		public bool HitTest(Point mouseCoord)
		{
			return _drawRect.Contains(mouseCoord);
		}
	}
}
