/*
 * Tests SVImageDisplayControl on a shown 400 x 300 form holding a black 100 x 80 8-bit image, set
 * to zoom 2 after a first render. The fixture runs in a single-threaded apartment, as Windows
 * Forms needs. Renders go through DrawToBitmap of the inner SVImageView. Positions are measured as
 * the bounding boxes of black pixels (the image) and red pixels (the user IGOO). Mouse input is
 * simulated by calling Control's protected OnMouseDown, OnMouseMove and OnMouseUp on the view
 * through reflection, with window coordinates. The tests cover drawing scale, dragging a vertex in
 * image coordinates with its events, release outside the image, and the ends of the zoom table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CYVELIA.Lib.Imaging;
using CYVELIA.LORROLIO;
using NUnit.Framework;

namespace CYVELIA.Tests
{
	/// <summary>
	/// SVImageDisplayControl on the managed SVImageView: a user IGOO drawn and dragged through it.
	/// </summary>
	[TestFixture, Apartment(System.Threading.ApartmentState.STA)]
	public class DisplayTests
	{
		/// <summary>A red 10x10 image pixel square with its top left corner at the one vertex.</summary>
		private class SquareIGOO : SVUserIGOO
		{
			/// <summary>
			/// Moves records each position the display passes to OnVertexMove, in image
			/// coordinates, so tests can check the conversion the display made.
			/// </summary>
			public readonly List<Point> Moves = new List<Point>();

			public SquareIGOO(Point pos)
			{
				// The IGOO has a single vertex, so every vertex index the display passes is 0.
				m_aVertices = new[] { pos };
			}

			protected override void OnDraw(Graphics g, SVCoordTransform coordTransform)
			{
				Point p1 = coordTransform.ImgToWndCoord(m_aVertices[0]);
				// Both corners are converted to window coordinates, so the square scales with the
				// zoom. At zoom 2 its 10 image pixels span 20 window pixels.
				Point p2 = coordTransform.ImgToWndCoord(new Point(m_aVertices[0].X + 10, m_aVertices[0].Y + 10));
				g.FillRectangle(Brushes.Red, Rectangle.FromLTRB(p1.X, p1.Y, p2.X, p2.Y));
			}

			protected override void OnVertexMove(int vertexIdx, Point newVertexPos)
			{
				Moves.Add(newVertexPos);
				// Storing the new position makes later draws and hit tests use it. The drag test
				// checks that the vertex is grabbed at the new place.
				m_aVertices[vertexIdx] = newVertexPos;
			}
		}

		private Form m_form;
		private SVImageDisplayControl m_display;
		private SVImageView m_view;
		private CSVImage m_image;

		[SetUp]
		public void SetUp()
		{
			// black 8-bit image, 100 x 80
			m_image = new CSVImage();
			m_image.Create(100, 80, 8, 1, true);
			// Showing the form gives the controls their handles and sizes. With Dock.Fill, the
			// display takes the 400 x 300 client area.
			m_form = new Form { ClientSize = new Size(400, 300) };
			m_display = new SVImageDisplayControl { Dock = DockStyle.Fill };
			m_form.Controls.Add(m_display);
			m_form.Show();
			m_display.SetGlobalIGOOFeatures(2, 6, Color.White, Color.Blue, false);
			m_display.Image = m_image;
			// Single throws unless the display has exactly one SVImageView child.
			m_view = m_display.Controls.OfType<SVImageView>().Single();
			Render();                           // reads the image: fit to window (zoom 1)
			// The zoom is set after the first render, because that render fits the image to the
			// window.
			m_display.ZoomFactor = 2.0;
		}

		[TearDown]
		public void TearDown()
		{
			m_form.Dispose();
			m_image.Dispose();
		}

		private Bitmap Render()
		{
			// Each call returns a new bitmap of the view's size, which the caller must dispose.
			Bitmap bmp = new Bitmap(m_view.Width, m_view.Height);
			m_view.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
			return bmp;
		}

		private static Rectangle FindBox(Bitmap bmp, Func<Color, bool> match)
		{
			// Starting at int.MaxValue and -1 lets the first match set all four edges at once.
			int l = int.MaxValue, t = int.MaxValue, r = -1, b = -1;
			for (int y = 0; y < bmp.Height; y++)
				for (int x = 0; x < bmp.Width; x++)
					if (match(bmp.GetPixel(x, y)))
					{
						l = Math.Min(l, x); t = Math.Min(t, y); r = Math.Max(r, x); b = Math.Max(b, y);
					}
			// With no matching pixel, r is still -1 and the result is Rectangle.Empty. Otherwise
			// right and bottom are made exclusive, so matches on columns 41 to 60 give X 41 and
			// Width 20.
			return r < 0 ? Rectangle.Empty : Rectangle.FromLTRB(l, t, r + 1, b + 1);
		}

		/// <summary>
		/// The loose thresholds allow for anti-aliased or blended edge pixels.
		/// </summary>
		private static bool IsRed(Color c) { return c.R > 200 && c.G < 60 && c.B < 60; }

		private static bool IsBlack(Color c) { return c.R < 20 && c.G < 20 && c.B < 20; }

		private static void AssertNear(int expected, int actual, string what)
		{
			// One pixel of slack absorbs rounding in the image-to-window conversion.
			Assert.That(Math.Abs(expected - actual), Is.LessThanOrEqualTo(1), what + ": expected " + expected + ", was " + actual);
		}

		private void Mouse(string method, MouseButtons button, Point ptWnd)
		{
			// GetMethod finds Control's protected single-argument handler by name. The event has
			// one click and no wheel delta.
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(m_view, new object[] { new MouseEventArgs(button, 1, ptWnd.X, ptWnd.Y, 0) });
		}

		[Test]
		public void UserIGOO_IsDrawnAtItsImagePositionScaledByTheZoom()
		{
			// At zoom 2, the vertex (20, 30) is drawn 40 and 60 window pixels from the image's
			// corner, and the square is 20 x 20.
			m_display.AddUserIGOO(new SquareIGOO(new Point(20, 30)));

			using (Bitmap bmp = Render())
			{
				// The image box is found from its black pixels, and the square is measured from
				// its red pixels.
				Rectangle imageBox = FindBox(bmp, IsBlack);
				Rectangle square = FindBox(bmp, IsRed);

				Assert.That(m_display.ZoomFactor, Is.EqualTo(2.0));
				AssertNear(200, imageBox.Width, "image width at zoom 2");
				AssertNear(160, imageBox.Height, "image height at zoom 2");
				// image pixel (20,30) starts at 2 x (20,30) from the image's corner (plus half a pixel)
				AssertNear(imageBox.X + 40 + 1, square.X, "square left");
				AssertNear(imageBox.Y + 60 + 1, square.Y, "square top");
				AssertNear(20, square.Width, "square width");
				AssertNear(20, square.Height, "square height");
			}
		}

		[Test]
		public void UserIGOO_DraggedInInteractionMode_MovesInImageCoordinates()
		{
			SquareIGOO igoo = new SquareIGOO(new Point(20, 30));
			m_display.AddUserIGOO(igoo);
			// Only in INTERACTION mode does a left press grab IGOO vertices.
			m_display.MouseLBtnMode = SVImageDisplayControl.eMouseLBtnMode.INTERACTION;
			var actions = new List<CSVEventIGOOInteraction.eAction>();
			var ids = new List<int>();
			m_display.IGOOInteraction += (s, e) => { ids.Add(e.IGOOID); actions.Add(e.Action); };
			var clicks = new List<SVImageDisplayControl.SVMouseEventArgs>();
			m_display.MouseInteraction += (s, e) => clicks.Add(e);

			Point vertexWnd;
			using (Bitmap bmp = Render())
			{
				Rectangle square = FindBox(bmp, IsRed);
				// The square's top left pixel is the vertex's window position, so the press lands
				// on the vertex.
				vertexWnd = square.Location;
			}
			// grab the vertex, move by 20 x 10 window pixels = 10 x 5 image pixels at zoom 2
			Mouse("OnMouseDown", MouseButtons.Left, vertexWnd);
			Mouse("OnMouseMove", MouseButtons.Left, new Point(vertexWnd.X + 20, vertexWnd.Y + 10));
			Mouse("OnMouseUp", MouseButtons.Left, new Point(vertexWnd.X + 20, vertexWnd.Y + 10));

			// Press, move and release together raise exactly one MouseInteraction. It carries the
			// press point (20, 30) in image coordinates, not the release point.
			Assert.That(clicks.Count, Is.EqualTo(1));
			Assert.That(clicks[0].MouseBtn, Is.EqualTo((int)SVImageDisplayControl.eMouseBtn.LEFT));
			Assert.That(clicks[0].MousePtImgCoords, Is.EqualTo(new Point(20, 30)));
			// The single move arrives as (30, 35), that is (20 + 10, 30 + 5) image pixels.
			Assert.That(igoo.Moves, Is.EqualTo(new[] { new Point(30, 35) }));
			Assert.That(actions, Is.EqualTo(new[] { CSVEventIGOOInteraction.eAction.GRAB_START,
				CSVEventIGOOInteraction.eAction.MOVING, CSVEventIGOOInteraction.eAction.GRAB_END }));
			// Every interaction event names the dragged IGOO.
			Assert.That(ids, Is.All.EqualTo(igoo.ID));
			using (Bitmap bmp = Render())
			{
				Rectangle square = FindBox(bmp, IsRed);
				// The square is redrawn 20 and 10 window pixels further, where the mouse was
				// released.
				AssertNear(vertexWnd.X + 20, square.X, "moved square left");
				AssertNear(vertexWnd.Y + 10, square.Y, "moved square top");
			}

			// the display took the new vertex position from the IGOO: it is grabbed there again,
			// and no more at the old place
			Mouse("OnMouseDown", MouseButtons.Left, vertexWnd);
			Mouse("OnMouseUp", MouseButtons.Left, vertexWnd);
			// A press and release at the old place added no events, so nothing was grabbed there.
			Assert.That(actions.Count, Is.EqualTo(3));
			Mouse("OnMouseDown", MouseButtons.Left, new Point(vertexWnd.X + 20, vertexWnd.Y + 10));
			Assert.That(actions.Last(), Is.EqualTo(CSVEventIGOOInteraction.eAction.GRAB_START));
		}

		[Test]
		public void UserIGOO_ReleasedOutsideTheImage_EndsTheDrag()
		{
			SquareIGOO igoo = new SquareIGOO(new Point(20, 30));
			m_display.AddUserIGOO(igoo);
			m_display.MouseLBtnMode = SVImageDisplayControl.eMouseLBtnMode.INTERACTION;
			var actions = new List<CSVEventIGOOInteraction.eAction>();
			m_display.IGOOInteraction += (s, e) => actions.Add(e.Action);
			Point vertexWnd;
			using (Bitmap bmp = Render())
				vertexWnd = FindBox(bmp, IsRed).Location;
			// This point lies near the view's bottom right corner, off the image.
			Point outside = new Point(m_view.Width - 2, m_view.Height - 2);

			Mouse("OnMouseDown", MouseButtons.Left, vertexWnd);
			Mouse("OnMouseUp", MouseButtons.Left, outside);
			Assert.That(actions.Last(), Is.EqualTo(CSVEventIGOOInteraction.eAction.GRAB_END));

			// with no button held the IGOO no longer follows the mouse
			Mouse("OnMouseMove", MouseButtons.None, new Point(vertexWnd.X + 20, vertexWnd.Y + 10));
			// Neither the release outside the image nor a move with no button held produced a
			// vertex move.
			Assert.That(igoo.Moves, Is.Empty);
		}

		[Test]
		public void ZoomingInAboveAndOutBelowTheZoomTable_StaysAtItsEnds()
		{
			Point center = new Point(50, 40);
			// The first two calls push past the top of the zoom table and the last two past its
			// bottom. Only the final zoom is asserted.
			m_view.Zoom(64f, center);
			m_view.ZoomIn(center);
			m_view.Zoom(0.1f, center);
			m_view.ZoomOut(center);
			// zoomed out below the table's smallest factor: fit to window, which is zoom 1 here
			Assert.That(m_display.ZoomFactor, Is.EqualTo(1.0).Within(0.01));
		}
	}
}
