using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CYVELIA.LORROLIO
{
	/// <summary>
	/// 2D diagram control
	/// </summary>
	public class SVDiagramControl : UserControl
	{
		/// <summary>
		/// Axis ranges saved before each box zoom. A value of -1.0 means that axis was autoscaled;
		/// DoZoomBack turns that value back into autoscale.
		/// </summary>
		private struct SZoomListEntry
		{
			private double m_xAxisMin;
			private double m_xAxisMax;
			private double m_yAxisMin;
			private double m_yAxisMax;

			public SZoomListEntry( double xAxisMin, double xAxisMax, double yAxisMin, double yAxisMax )
			{
				m_xAxisMin = xAxisMin;
				m_xAxisMax = xAxisMax;
				m_yAxisMin = yAxisMin;
				m_yAxisMax = yAxisMax;
			}

			public double XAxisMin
			{
				get { return m_xAxisMin; }
				set { m_xAxisMin = value; }
			}

			public double XAxisMax
			{
				get { return m_xAxisMax; }
				set { m_xAxisMax = value; }
			}

			public double YAxisMin
			{
				get { return m_yAxisMin; }
				set { m_yAxisMin = value; }
			}

			public double YAxisMax
			{
				get { return m_yAxisMax; }
				set { m_yAxisMax = value; }
			}
		}

		public enum eDrawType
		{
			LINE,		///< line
			AREA,		///< area
			HISTOGRAM	///< histogram
		}

		private eDrawType m_DrawType;		/// < \see DrawType
		private Color m_PlotAreaColor1;		///< backgound color 1
		private Color m_PlotAreaColor2;		///< background color 2
		private SmoothingMode m_SmoothingMode;	///< antialiasing flag

		private Font m_AxisFont;			///< \see AxisFont
		private SVDiagramAxis m_XAxis;			///< x axis
		private SVDiagramAxis m_YAxis;			///< y axis
		private Rectangle m_plotArea;			///< plot window
		private SVDiagramDataPool m_DataPool;	///< keeping the datum

		private Point m_zoomRectPt1;			///< rect point 1
		private Point m_zoomRectPt2;			///< rect point 2
		private bool m_zoomBox;				///< mouse pressed for zooming box?
		private List <SZoomListEntry> m_aZoomHistory;	///< zoom history

		private System.ComponentModel.IContainer components;
		private ContextMenuStrip m_PopupMenu;
		private ToolStripMenuItem m_PopupMenu_Zoom;
		private ToolStripMenuItem m_PopupMenu_ResetZoom;
		private ToolStripMenuItem m_PopupMenu_Stretch;
		private ToolStripMenuItem m_PopupMenu_ZoomBack;

		private const int C_BORDER = 3;		///< widow border
		private const int	C_TOP_SPACE = 15;	///< top space
		private const int	C_RIGHT_SPACE = 25;	///< right space
		private const int	C_BOTTOM_SPACE = 5;	///< bottom space


		public SVDiagramControl()
		{
			m_DataPool = new SVDiagramDataPool();

			// The axes exist before InitializeComponent: under Mono its ResumeLayout already
			// scales and resizes the control, and OnResize places the axes.
			m_XAxis = new SVDiagramAxisX();
			m_YAxis = new SVDiagramAxisY();

			InitializeComponent();

			ContextMenuStrip = m_PopupMenu;

			// All drawing happens in OnPaint into a back buffer. Together with the empty
			// OnPaintBackground, this avoids flicker.
			SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true );

			m_PlotAreaColor1 = Color.White;
			m_PlotAreaColor2 = Color.White;

			m_XAxis.NumbersFont = new Font( "Arial", 8f );
			m_YAxis.NumbersFont = new Font( "Arial", 8f );

			m_aZoomHistory = new List <SZoomListEntry>();

			m_SmoothingMode = SmoothingMode.Default;
		}

		/// <summary>
		/// Sets the range of the x axis
		/// </summary>
		/// <param name="minValue">minimum value</param>
		/// <param name="maxValue">maximum value</param>
		/// <param name="bRedraw">if true redraw at once</param>
		public void SetXAxisRange( double minValue, double maxValue, bool bRedraw )
		{
			// Autoscale is switched off first; otherwise OnPaint would overwrite this range with
			// the data extents.
			m_XAxis.AutoScale = false;
			m_XAxis.SetRange( minValue, maxValue );
			if ( bRedraw ) Update();
		}

		/// <summary>
		/// Sets the range of the y axis
		/// </summary>
		/// <param name="minValue">minimum value</param>
		/// <param name="maxValue">maximum value</param>
		/// <param name="bRedraw">if true redraw at once</param>
		public void SetYAxisRange( double minValue, double maxValue, bool bRedraw )
		{
			m_YAxis.AutoScale = false;
			m_YAxis.SetRange( minValue, maxValue );
			if ( bRedraw ) Update();
		}

		/// <summary>
		/// Overrides Update()
		/// </summary>
		public new void Update()
		{
			// Only queues a repaint. Because this hides Control.Update instead of overriding it,
			// calls made through a Control reference still run the base method.
			Invalidate();
		}

		#region Properties

		/// <summary>
		/// Gets or sets draw type of diagram 
		/// </summary>
		[Category("SVDiagram")]
		[Description("Draw type")]
		public eDrawType DrawType
		{
			get { return m_DrawType; }
			set
			{
				m_DrawType = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets plot area backgound color 1
		/// </summary>
		[Category("SVDiagram")]
		[Description("Plot area color 1")]
		public Color PlotAreaColor1
		{
			get { return m_PlotAreaColor1; }
			set
			{
				m_PlotAreaColor1 = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets plot area backgound color 2
		/// </summary>
		[Category("SVDiagram")]
		[Description("Plot area color 2")]
		public Color PlotAreaColor2
		{
			get { return m_PlotAreaColor2; }
			set
			{
				m_PlotAreaColor2 = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets anti aliasing status
		/// </summary>
		[Category("SVDiagram")]
		[Description("Anti aliasing")]
		public bool AntiAliasing
		{
			get { return (m_SmoothingMode == SmoothingMode.AntiAlias) ? true : false; }
			set
			{
				if ( value ) m_SmoothingMode = SmoothingMode.AntiAlias;
				else m_SmoothingMode = SmoothingMode.Default;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or set axis font
		/// </summary>
		[Category("SVDiagram")]
		[Description("Axis font")]
		public Font AxisFont
		{
			// The setter writes both axes, so reading the x axis font is enough.
			get { return m_XAxis.NumbersFont; }
			set
			{
				m_XAxis.NumbersFont = value;
				m_YAxis.NumbersFont = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or set x axis autoscale
		/// </summary>
		[Category("SVDiagram")]
		[Description("Autoscale X axis")]
		public bool AutoScaleXAxis
		{
			get { return m_XAxis.AutoScale; }
			set
			{
				m_XAxis.AutoScale = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or set y axis autoscale
		/// </summary>
		[Category("SVDiagram")]
		[Description("Autoscale Y axis")]
		public bool AutoScaleYAxis
		{
			get { return m_YAxis.AutoScale; }
			set
			{
				m_YAxis.AutoScale = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets data pool
		/// </summary>
		public SVDiagramDataPool DataPool
		{
			get { return m_DataPool; }
		}

		#endregion

		#region Event handling

		private void OnMouseDown( object sender, MouseEventArgs e )
		{
			if ( m_PopupMenu_Zoom.Checked && e.Button == MouseButtons.Left )
			{
				// Both corners start at the clipped press point, so a click without a drag gives
				// an empty box.
				m_zoomRectPt1 = ClipZoomPtToPlot( new Point( e.Location.X, e.Location.Y ) );
				m_zoomRectPt2 = ClipZoomPtToPlot( new Point( e.Location.X, e.Location.Y ) );
				m_zoomBox = true;
				DrawZoomRect();
			}
		}

		private void OnMouseMove( object sender, MouseEventArgs e )
		{
			if ( m_PopupMenu_Zoom.Checked && e.Button == MouseButtons.Left )
			{
				// The frame is reversible, so drawing the same rectangle a second time erases it.
				// The old frame must be erased here, before the corner moves, or it stays on
				// screen.
				DrawZoomRect();
				m_zoomRectPt2 = ClipZoomPtToPlot( new Point( e.Location.X, e.Location.Y ) );
				DrawZoomRect();
			}
		}

		private void OnMouseUp( object sender, MouseEventArgs e )
		{
			if ( m_PopupMenu_Zoom.Checked && m_zoomBox )
			{
				// Erase the frame before zooming so that no dashed outline is left over the
				// repaint.
				DrawZoomRect();
				DoBoxZoom();
				m_zoomBox = false;
			}
		}

		/// <summary>
		/// Clips zoom point if outside plot window
		/// </summary>
		/// <param name="pt">point</param>
		/// <returns>clipped point</returns>
		private Point ClipZoomPtToPlot( Point pt )
		{
			// Clamps to the axis strips, so WndCoord2Value never yields values outside the current
			// range.
			if ( pt.X < m_XAxis.Position.Left )
				pt.X = m_XAxis.Position.Left;
			if ( pt.X > m_XAxis.Position.Right )
				pt.X = m_XAxis.Position.Right;
			if ( pt.Y < m_YAxis.Position.Top )
				pt.Y = m_YAxis.Position.Top;
			if ( pt.Y > m_YAxis.Position.Bottom )
				pt.Y = m_YAxis.Position.Bottom;
			return pt;
		}

		/// <summary>
		/// Does box zoom
		/// </summary>
		private void DoBoxZoom()
		{
			// A zero-width or zero-height box would give a range with min equal to max, so the
			// click is ignored and nothing is added to the history.
			if ( m_zoomRectPt1.X == m_zoomRectPt2.X || m_zoomRectPt1.Y == m_zoomRectPt2.Y ) return;
			SVPointD ptv1 = WndCoord2Value( m_zoomRectPt1 );
			SVPointD ptv2 = WndCoord2Value( m_zoomRectPt2 );

			// Window Y grows downward, so the corners are ordered by value. This makes the drag
			// direction irrelevant.
			double xAxisMin = ( ptv1.X < ptv2.X ? ptv1.X : ptv2.X );
			double xAxisMax = ( ptv1.X > ptv2.X ? ptv1.X : ptv2.X );
			double yAxisMin = ( ptv1.Y < ptv2.Y ? ptv1.Y : ptv2.Y );
			double yAxisMax = ( ptv1.Y > ptv2.Y ? ptv1.Y : ptv2.Y );

			// keep current
			m_aZoomHistory.Add( new SZoomListEntry( (m_XAxis.AutoScale ? -1.0 : m_XAxis.MinValue), (m_XAxis.AutoScale ? -1.0 : m_XAxis.MaxValue), (m_YAxis.AutoScale ? -1.0 : m_YAxis.MinValue), (m_YAxis.AutoScale ? -1.0 : m_YAxis.MaxValue) ) );

			// set zoom range
			if ( Math.Round( xAxisMin ) < Math.Round( xAxisMax ) )
				SetXAxisRange( Math.Round( xAxisMin ), Math.Round( xAxisMax ), false );
			else
				SetXAxisRange( xAxisMin, xAxisMax, false );
			// Bounds are rounded to whole units with Math.Round's default to-even rule, unless
			// rounding would make them equal (0.1 to 0.4 stays 0.1..0.4). A box from
			// 2.4 to 7.6 gives 2..8, and 2.5 rounds to 2 while 3.5 rounds to 4. Both setters pass
			// false, so a single Invalidate below repaints.
			if ( Math.Round( yAxisMin ) < Math.Round( yAxisMax ) )
				SetYAxisRange( Math.Round( yAxisMin ), Math.Round( yAxisMax ), false );
			else
				SetYAxisRange( yAxisMin, yAxisMax, false );
			Invalidate();

			// enable menu commands
			m_PopupMenu_ResetZoom.Enabled = true;
			m_PopupMenu_ZoomBack.Enabled = true;
		}

		/// <summary>
		/// Resizes the control
		/// </summary>
		private void OnResize( object sender, EventArgs e )
		{
			// Example with axis needs of 40 (y) and 20 (x) in the 286x150 default size: the y
			// strip is (3, 15, 40, 150-(15+20+5)=110) and the x strip is (43, 125,
			// 286-(40+3+25)=218, 20).
			int iBorder = C_BORDER;	// border
			int iTopSpace = C_TOP_SPACE;	// area for highest x label
			int iRightSpace = C_RIGHT_SPACE;	// area for last y axis number
			int iBottomSpace = C_BOTTOM_SPACE;

			// calculate left needed pixel for the axis
			Rectangle yPos = new Rectangle( iBorder,
										 iTopSpace,
										 m_YAxis.NeededPlotSize,
										 ClientRectangle.Height - ( iTopSpace + m_XAxis.NeededPlotSize + iBottomSpace ) );
			// calculate space for x axis
			Rectangle xPos = new Rectangle( yPos.Right,
										 yPos.Bottom,
										 ClientRectangle.Width - ( yPos.Width + iBorder + iRightSpace ),
										 m_XAxis.NeededPlotSize );

			m_XAxis.Position = xPos;
			m_YAxis.Position = yPos;

			// The plot area has the x strip's horizontal span and ends at the y strip's bottom,
			// but starts one pixel above the y strip.
			m_plotArea = new Rectangle( m_YAxis.Position.Right, m_YAxis.Position.Top - 1, m_XAxis.Position.Width, m_YAxis.Position.Height + 1 );

			Refresh();
		}

		/// <summary>
		/// Overrides paint background to prevent flicker
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
		}

		private void OnPaint( object sender, PaintEventArgs e )
		{
			Graphics g = e.Graphics;

			try
			{
				// clear
				g.FillRectangle( new SolidBrush( BackColor ), ClientRectangle );

				// The layout can produce zero or negative sizes in a small control; in that case
				// only the background is painted.
				if ( m_plotArea.Width > 0 && m_plotArea.Height > 0 )
				{
					// draw plot area if data available
					if ( m_DataPool.HasData() )
					{
						// set axis automatically
						if ( m_XAxis.AutoScale )
						{
							// If every point shares one x value, the range would have zero width,
							// so it is widened by 1 on each side. For example, all x = 5 gives
							// 4..6.
							if ( m_DataPool.MinValueX == m_DataPool.MaxValueX )
								m_XAxis.SetRange( m_DataPool.MinValueX - 1.0, m_DataPool.MaxValueX + 1.0 );
							else
								m_XAxis.SetRange( m_DataPool.MinValueX, m_DataPool.MaxValueX );
						}
						if ( m_YAxis.AutoScale )
						{
							if ( m_DataPool.MinValueY == m_DataPool.MaxValueY )
								m_YAxis.SetRange( m_DataPool.MinValueY - 1.0, m_DataPool.MaxValueY + 1.0 );
							else
								m_YAxis.SetRange( m_DataPool.MinValueY, m_DataPool.MaxValueY );
						}
					}

					// The axes are drawn after autoscaling has set their range. Then the plot
					// background, grid and data are drawn on top, in that order.
					m_XAxis.Draw( g );
					m_YAxis.Draw( g );

					// draw plot area
					g.FillRectangle( new LinearGradientBrush( m_plotArea, m_PlotAreaColor1, m_PlotAreaColor2, LinearGradientMode.Vertical ), m_plotArea );
					g.DrawRectangle( new Pen( Color.Black ), m_plotArea );

					DrawGrid( g );

					// set antialiasing for drawing data
					SmoothingMode tmpSmoothingMode = e.Graphics.SmoothingMode;
					// Smoothing applies only to the data series and is restored in finally.
					e.Graphics.SmoothingMode = m_SmoothingMode;

					try
					{
						DrawDataPool( g );
					}
					catch ( Exception sexc )
					{
						throw sexc;
					}
					finally
					{
						// restore antialiasing
						e.Graphics.SmoothingMode = tmpSmoothingMode;
					}
				}

			}
			catch ( Exception )
			{
			}
		}

		#endregion

		#region painting methods

		/// <summary>
		/// Tick offsets are measured from the axis left for x and upward from the axis bottom for
		/// y. Lines are drawn strictly inside the plot area and inset one pixel to keep the frame
		/// visible. Solid long-tick lines are drawn after the dashed short ones so they lie on top.
		/// </summary>
		protected void DrawGrid( Graphics g )
		{
			bool bDrawShortTickmarks = true;
			bool bDrawLongTickMarks = true;

			DashStyle dashType = DashStyle.Dash;
			Color ltGray = Color.LightGray;
			Color dkGray = Color.DarkGray;

			if ( bDrawShortTickmarks )
			{
				Pen shortPen = new Pen( ltGray );
				shortPen.DashStyle = dashType;

				// draw x short grid lines
				int[] xShared = m_XAxis.ShortTickMarks;
				for ( int i = 0, c = xShared.Length; i < c; i++ )
				{
					int pos = m_XAxis.Position.Left + xShared[ i ];
					if ( pos > m_plotArea.Left && pos < m_plotArea.Right )
					{
						g.DrawLine( shortPen, pos, m_plotArea.Top + 1, pos, m_plotArea.Bottom - 1 );
					}
				}

				// draw y grid lines
				int[] yShared = m_YAxis.ShortTickMarks;
				for ( int i = 0, c = yShared.Length; i < c; i++ )
				{
					int pos = m_YAxis.Position.Bottom - yShared[ i ];
					if ( pos > m_plotArea.Top && pos < m_plotArea.Bottom )
					{
						g.DrawLine( shortPen, m_plotArea.Left + 1, pos, m_plotArea.Right - 1, pos );
					}
				}
			}

			if ( bDrawLongTickMarks )
			{
				Pen longPen = new Pen( dkGray );
				// draw x grid lines
				int[] xShared = m_XAxis.LongTickMarks;
				for ( int i = 0, c = xShared.Length; i < c; i++ )
				{
					int pos = m_XAxis.Position.Left + xShared[ i ];
					if ( pos > m_plotArea.Left && pos < m_plotArea.Right )
					{
						g.DrawLine( longPen, pos, m_plotArea.Top + 1, pos, m_plotArea.Bottom - 1 );
					}
				}

				// draw y grid lines
				int[] yShared = m_YAxis.LongTickMarks;
				for ( int i = 0, c = yShared.Length; i < c; i++ )
				{
					int pos = m_YAxis.Position.Bottom - yShared[ i ];
					if ( pos > m_plotArea.Top && pos < m_plotArea.Bottom )
					{
						g.DrawLine( longPen, m_plotArea.Left + 1, pos, m_plotArea.Right - 1, pos );
					}
				}
			}

			// A zero line is drawn only when 0 lies strictly inside the range.
			if ( m_XAxis.MinValue < 0 && m_XAxis.MaxValue > 0 )
			{
				Pen zeroPen = new Pen( dkGray );
				int pos = m_XAxis.Value2WndCoord( 0.0 );
				if ( pos > m_plotArea.Left && pos < m_plotArea.Right )
					g.DrawLine( zeroPen, pos, m_plotArea.Top + 1, pos, m_plotArea.Bottom - 1 );
			}
			if ( m_YAxis.MinValue < 0 && m_YAxis.MaxValue > 0 )
			{
				Pen zeroPen = new Pen( dkGray );
				int pos = m_YAxis.Value2WndCoord( 0.0 );
				if ( pos > m_plotArea.Top && pos < m_plotArea.Bottom )
					g.DrawLine( zeroPen, m_plotArea.Left + 1, pos, m_plotArea.Right - 1, pos );
			}
		}

		protected void DrawDataPool( Graphics g )
		{
			// The clip leaves out the top frame row; the previous clip is restored after all
			// series are drawn.
			Rectangle clipRect = new Rectangle( m_plotArea.Left, m_plotArea.Top + 1, m_plotArea.Width, m_plotArea.Height - 1 );
			Region prevClipRegion = g.Clip;
			g.Clip = new Region( clipRect );

			for ( int i = 0; i < m_DataPool.Count; i++ )
			{
				SVDiagramDataSerie dataSerie = m_DataPool[ i ];
				if ( dataSerie.Visible && dataSerie.Count > 0 )
					DrawDataSerie( dataSerie, g );
			}
			g.Clip = prevClipRegion;
		}

		protected void DrawDataSerie( SVDiagramDataSerie dataSerie, Graphics g )
		{
			if ( m_DrawType == eDrawType.LINE )
			{
				ArrayList pts = new ArrayList( dataSerie.Count );
				for ( int i = 0, count = dataSerie.Count; i < count; i++ )
				{
					Point wndPt = Value2WndCoord( dataSerie.Value( i ) );
					pts.Add( wndPt );
				}
				if ( pts.Count > 1 )
					g.DrawLines( new Pen( dataSerie.Color ), (Point[])pts.ToArray( typeof( Point ) ) );
				return;
			}

			// in this mode has the duplicate x coordinates only the maximum y value
			// note: this optimization is ridiculous, because histogram and line charts are
			// all ways very slow and this optimization executes in it's fastest path only with
			// very high pixel/sampe relation - maybe for logarithmic scales...
			if ( m_DrawType == eDrawType.AREA )
			{
				// Consecutive samples that land in the same pixel column are merged into the one
				// with the largest data Y. The comparison uses data Y, not window Y. For example,
				// columns 10, 10, 11 with values 3, 5, 2 give two points: column 10 at 5 and
				// column 11 at 2.
				ArrayList pts = new ArrayList( dataSerie.Count );

				// start with first value
				double maxValueSoFar = double.MinValue;
				Point maxValuePointSoFar = new Point( 0, 0 );
				for ( int i = 0, count = dataSerie.Count; i < count; i++ )
				{
					SVPointD valPt = dataSerie.Value( i );
					Point wndPt = Value2WndCoord( valPt );

					// first
					if ( i == 0 )
					{
						// The first sample seeds the running maximum, so the column test below
						// matches it and no placeholder point is emitted.
						maxValueSoFar = valPt.Y;
						maxValuePointSoFar = new Point( wndPt.X, wndPt.Y );
					}

					if ( wndPt.X == maxValuePointSoFar.X )
					{
						// same x coordinate: keep higher point
						if ( valPt.Y > maxValueSoFar )
						{
							maxValueSoFar = valPt.Y;
							maxValuePointSoFar.Y = wndPt.Y;
						}
					}
					else
					{
						// new x coordinate : old higher point is OK
						pts.Add( maxValuePointSoFar );

						// start new point
						maxValuePointSoFar = new Point( wndPt.X, wndPt.Y );
						maxValueSoFar = valPt.Y;
					}
				}

				// add last point
				pts.Add( maxValuePointSoFar );

				// The outline is drawn before the bottom corners are added, so it has no vertical
				// edges. The polygon is then closed along the plot bottom.
				if ( pts.Count > 1 )
					g.DrawLines( new Pen( dataSerie.Color ), (Point[])pts.ToArray( typeof( Point ) ) );

				// insert bottom left coordinate
				pts.Insert( 0, new Point( ( (Point)pts[ 0 ] ).X, m_plotArea.Bottom ) );
				// add bottom right coordinate
				pts.Add( new Point( ( (Point)pts[ pts.Count - 1 ] ).X, m_plotArea.Bottom ) );

				// draw poly
				Brush br = new SolidBrush( Color.FromArgb( 70, dataSerie.Color.R, dataSerie.Color.G, dataSerie.Color.B ) );
				// Alpha 70 of 255 lets the grid show through the fill.
				g.FillPolygon( br, (Point[])pts.ToArray( typeof( Point ) ) );
				return;
			}

			// histogram, draw bars for each value
			if ( m_DrawType == eDrawType.HISTOGRAM )
			{
				// DrawDataPool already skips empty series; this guards direct calls from derived
				// classes.
				if ( dataSerie.Count == 0 ) return;

				List <Point> pts = new List<Point>( m_XAxis.Position.Width + 20 );

				// per spalte max. einen wert anzeigen. zuerst schauen, ob samples pro spalte überhaupt größer als 1.
				// sind Kernel in pixel weniger als 1 muß in den kernel hinein gedacht werden und nicht außerhalb!
				bool doMaxPixP2 = false;
				// Measures how many pixels one x unit spans. Above 1 pixel, each bar gets a flat
				// top from x-0.5 to x+0.5. At 1 pixel or less, each column gets a single point.
				Point p1 = Value2WndCoord( 1.0, 0.0 );
				Point p0 = Value2WndCoord( 0.0, 0.0 );
				int valueAbsp = p1.X - p0.X;
				if ( valueAbsp > 1 )
					doMaxPixP2 = true;

				// first value left of window min value (or first if no such exists)
				int tempIdx = 0;
				// Skips samples left of the visible minimum. The break here and the one below
				// expect samples in ascending x.
				for ( ; tempIdx < dataSerie.Count; tempIdx++ )
				{
					if ( dataSerie.Value( tempIdx ).X >= m_XAxis.MinValue )
						break;
				}
				if ( tempIdx >= dataSerie.Count ) return;
				SVPointD lastPt = dataSerie.Value( tempIdx );
				double sampleMaxValue = lastPt.Y;

				Point lastWndPoint = Value2WndCoord( lastPt );
				int iIdx = lastWndPoint.X;

				// The polygon starts on the y=0 line at the left edge of the first bar.
				pts.Add( Value2WndCoord( lastPt.X - 0.5, 0.0 ) );

				for ( ; tempIdx < dataSerie.Count; tempIdx++ )
				{
					SVPointD pt = dataSerie.Value( tempIdx );
					// abort on right border of window, all other following points are out of the window
					if ( pt.X > m_XAxis.MaxValue )
						break;

					int curIdx = Value2WndCoord( pt ).X;
					// Samples in the same pixel column merge into their maximum. The bar for the
					// previous column is emitted only when the column changes.
					if ( curIdx == iIdx )
					{
						// same point as last one
						if ( pt.Y > sampleMaxValue )
							sampleMaxValue = pt.Y;
					}
					else
					{
						// new sample and different coordinates
						// output of the bar
						if ( doMaxPixP2 )
						{
							pts.Add( Value2WndCoord( lastPt.X - 0.5, sampleMaxValue ) );
							pts.Add( Value2WndCoord( lastPt.X + 0.5, sampleMaxValue ) );
						}
						else
						{
							// no value2grid relation > 1
							pts.Add( Value2WndCoord( lastPt.X, sampleMaxValue ) );
						}

						// new start values
						iIdx = curIdx;
						sampleMaxValue = pt.Y;
						lastPt = pt;
					}
				}

				// last sample
				pts.Add( Value2WndCoord( lastPt.X - 0.5, sampleMaxValue ) );
				pts.Add( Value2WndCoord( lastPt.X + 0.5, sampleMaxValue ) );
				pts.Add( Value2WndCoord( lastPt.X + 0.5, 0.0 ) );

				Point[] redisPoints = pts.ToArray();
				g.DrawLines( new Pen( dataSerie.Color ), redisPoints );
				// draw poly
				Brush br = new SolidBrush( Color.FromArgb( 70, dataSerie.Color.R, dataSerie.Color.G, dataSerie.Color.B ) );
				g.FillPolygon( br, redisPoints );

				return;
			}
		}

		/// <summary>
		/// Works in screen coordinates because DrawReversibleFrame draws on the screen, not on this
		/// control's Graphics. It does nothing unless a drag is in progress.
		/// </summary>
		protected void DrawZoomRect()
		{
			if ( !m_zoomBox ) return;

			Point pt1 = PointToScreen( m_zoomRectPt1 );
			Point pt2 = PointToScreen( m_zoomRectPt2 );
			Point loc = new Point();
			loc.X = ( pt1.X < pt2.X ? pt1.X : pt2.X );
			loc.Y = ( pt1.Y < pt2.Y ? pt1.Y : pt2.Y );
			Size size = new Size( Math.Abs( pt1.X - pt2.X ), Math.Abs( pt1.Y - pt2.Y ) );
			Rectangle rect = new Rectangle( loc, size );
			ControlPaint.DrawReversibleFrame( rect, Color.Transparent, FrameStyle.Dashed );
		}

		/// <summary>
		/// Coordinate converting
		/// </summary>
		/// <param name="x">x</param>
		/// <param name="y">y</param>
		/// <returns>point</returns>
		protected Point Value2WndCoord( double x, double y )
		{
			return new Point( m_XAxis.Value2WndCoord( x ), m_YAxis.Value2WndCoord( y ) );
		}

		protected Point Value2WndCoord( SVPointD pt )
		{
			return new Point( m_XAxis.Value2WndCoord( pt.X ), m_YAxis.Value2WndCoord( pt.Y ) );
		}

		protected SVPointD WndCoord2Value( Point pt )
		{
			return new SVPointD( m_XAxis.WndCoord2Value( pt.X ), m_YAxis.WndCoord2Value( pt.Y ) );
		}

		#endregion 

		#region context menu handling

		/// <summary>
		/// If either bound of an axis is -1, that axis goes back to autoscale. Otherwise the stored
		/// range is set again as a fixed range.
		/// </summary>
		void DoZoomBack( SZoomListEntry zoomValues )
		{
			if ( zoomValues.XAxisMin == -1 || zoomValues.XAxisMax == -1 )
			{
				// auto scale
				m_XAxis.AutoScale = true;
			}
			else
			{
				m_XAxis.AutoScale = false;
				SetXAxisRange( zoomValues.XAxisMin, zoomValues.XAxisMax, false );
			}

			if ( zoomValues.YAxisMin == -1 || zoomValues.YAxisMax == -1 )
			{
				// auto scale
				m_YAxis.AutoScale = true;
			}
			else
			{
				m_YAxis.AutoScale = false;
				SetYAxisRange( zoomValues.YAxisMin, zoomValues.YAxisMax, false );
			}

			Invalidate();
		}

		/// <summary>
		/// Enabled states are recomputed from the history each time the menu opens.
		/// </summary>
		private void OnPopupMenu_Opening( object sender, System.ComponentModel.CancelEventArgs e )
		{
			// reset zoom enabled
			m_PopupMenu_ResetZoom.Enabled = ( m_aZoomHistory.Count > 0 );
			// zoom back enabled
			m_PopupMenu_ZoomBack.Enabled = ( m_aZoomHistory.Count > 0 );
		}

		private void OnPopupMenu_ResetZoom_Click( object sender, EventArgs e )
		{
			if ( m_aZoomHistory.Count == 0 ) return;
			// The first entry holds the state before the first zoom. Restoring it and clearing the
			// list undoes every step.
			SZoomListEntry zoomValues = m_aZoomHistory[ 0 ];
			DoZoomBack( zoomValues );
			// remove all history items
			m_aZoomHistory.Clear();
		}

		private void OnPopupMenu_ZoomBack_Click( object sender, EventArgs e )
		{
			if ( m_aZoomHistory.Count == 0 ) return;

			// Entries are undone newest first.
			SZoomListEntry zoomValues = m_aZoomHistory[ m_aZoomHistory.Count - 1 ];

			DoZoomBack( zoomValues );

			// remove history
			m_aZoomHistory.RemoveAt( m_aZoomHistory.Count - 1 );
		}

		/// <summary>
		/// Zoom and Stretch are kept opposite. Only a checked Zoom lets a left drag draw a box.
		/// </summary>
		private void OnPopupMenu_Zoom_Click( object sender, EventArgs e )
		{
			// toggle zoom status
			m_PopupMenu_Zoom.Checked = !m_PopupMenu_Zoom.Checked;
			// toggle stretch status
			m_PopupMenu_Stretch.Checked = !m_PopupMenu_Zoom.Checked;
		}

		private void OnPopupMenu_Stretch_Click( object sender, EventArgs e )
		{
			// toggle stretch status
			m_PopupMenu_Stretch.Checked = !m_PopupMenu_Stretch.Checked;
			// toggle zoom status
			m_PopupMenu_Zoom.Checked = !m_PopupMenu_Stretch.Checked;
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
				components.Dispose();

			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_PopupMenu = new System.Windows.Forms.ContextMenuStrip( this.components );
			this.m_PopupMenu_ResetZoom = new System.Windows.Forms.ToolStripMenuItem();
			this.m_PopupMenu_Zoom = new System.Windows.Forms.ToolStripMenuItem();
			this.m_PopupMenu_Stretch = new System.Windows.Forms.ToolStripMenuItem();
			this.m_PopupMenu_ZoomBack = new System.Windows.Forms.ToolStripMenuItem();
			this.m_PopupMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_PopupMenu
			// 
			this.m_PopupMenu.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.m_PopupMenu_ZoomBack,
            this.m_PopupMenu_ResetZoom,
            this.m_PopupMenu_Zoom,
            this.m_PopupMenu_Stretch} );
			this.m_PopupMenu.Name = "contextMenuStrip1";
			this.m_PopupMenu.Size = new System.Drawing.Size( 171, 114 );
			this.m_PopupMenu.Opening += new System.ComponentModel.CancelEventHandler( this.OnPopupMenu_Opening );
			// 
			// m_PopupMenu_ResetZoom
			// 
			this.m_PopupMenu_ResetZoom.Name = "m_PopupMenu_ResetZoom";
			this.m_PopupMenu_ResetZoom.Size = new System.Drawing.Size( 170, 22 );
			this.m_PopupMenu_ResetZoom.Text = "Reset zoom";
			this.m_PopupMenu_ResetZoom.Click += new System.EventHandler( this.OnPopupMenu_ResetZoom_Click );
			// 
			// m_PopupMenu_Zoom
			// 
			this.m_PopupMenu_Zoom.Checked = true;
			this.m_PopupMenu_Zoom.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_PopupMenu_Zoom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.m_PopupMenu_Zoom.Name = "m_PopupMenu_Zoom";
			this.m_PopupMenu_Zoom.Size = new System.Drawing.Size( 170, 22 );
			this.m_PopupMenu_Zoom.Text = "Zoom";
			this.m_PopupMenu_Zoom.Click += new System.EventHandler( this.OnPopupMenu_Zoom_Click );
			// 
			// m_PopupMenu_Stretch
			// 
			this.m_PopupMenu_Stretch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.m_PopupMenu_Stretch.Name = "m_PopupMenu_Stretch";
			this.m_PopupMenu_Stretch.Size = new System.Drawing.Size( 170, 22 );
			this.m_PopupMenu_Stretch.Text = "Histogram stretch";
			this.m_PopupMenu_Stretch.Click += new System.EventHandler( this.OnPopupMenu_Stretch_Click );
			// 
			// m_PopupMenu_ZoomBack
			// 
			this.m_PopupMenu_ZoomBack.Name = "m_PopupMenu_ZoomBack";
			this.m_PopupMenu_ZoomBack.Size = new System.Drawing.Size( 170, 22 );
			this.m_PopupMenu_ZoomBack.Text = "Zoom back";
			this.m_PopupMenu_ZoomBack.Click += new System.EventHandler( this.OnPopupMenu_ZoomBack_Click );
			// 
			// SVDiagramControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.DoubleBuffered = true;
			this.Margin = new System.Windows.Forms.Padding( 0 );
			this.Name = "SVDiagramControl";
			this.Size = new System.Drawing.Size( 286, 150 );
			this.MouseDown += new System.Windows.Forms.MouseEventHandler( this.OnMouseDown );
			this.MouseMove += new System.Windows.Forms.MouseEventHandler( this.OnMouseMove );
			this.Resize += new System.EventHandler( this.OnResize );
			this.Paint += new System.Windows.Forms.PaintEventHandler( this.OnPaint );
			this.MouseUp += new System.Windows.Forms.MouseEventHandler( this.OnMouseUp );
			this.m_PopupMenu.ResumeLayout( false );
			this.ResumeLayout( false );
		}
		#endregion
	}
}
