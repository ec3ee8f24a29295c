/*
 * Displays an image from an ISVImageViewSrc at a chosen zoom, with scrollbars, a status line, and
 * two kinds of overlays: GOOs drawn by the source, and IGOOs held in a local list whose
 * interactive points can be dragged with the mouse. A source update only sets a flag and
 * invalidates. The next OnPaint reads the new header, resets to fit-to-window if the image size
 * changed, and then draws the background, the image section, the overlays and the zoom rectangle
 * in that order. Zooming, panning and scrolling all act on two shared rectangles that
 * CalcImageDrawingView keeps consistent: the visible section in image pixels, and the window
 * rectangle it is drawn into. Mouse handlers convert window points to image points and report
 * interactions through two events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace CYVELIA.Lib.Imaging
{
    /// <summary>
    /// All view state lives in instance fields that the paint, layout and mouse handlers read and
    /// write. The IGOO list is locked on the control itself in the add, remove, draw and hit-test
    /// paths.
    /// </summary>
    public sealed class SVImageView : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Width of a scrollbar, and also the amount CalcMaxImageDrawingArea takes off the plot
        /// area for each bar that is shown.
        /// </summary>
        private const int SCROLLBAR_SIZE = 17;
        /// <summary>
        /// Height reserved below the image plot area for the status label while ShowStatusLine is
        /// on.
        /// </summary>
        private const int STATUS_LINE_HEIGHT = 20;
        /// <summary>
        /// Zoom steps in ascending order, walked by index in ZoomIn and ZoomOut. Index 0 stands for
        /// fit-to-window and its value is never applied as a factor. Because that value is
        /// negative, stepping down from index 1 always lands below the fit factor, so ZoomOut then
        /// switches to fit-to-window.
        /// </summary>
        private static float[] m_aZOOM_FACTORS = { -1f, 0.125f, 0.25f, 0.5f, 1f, 2f, 4f, 8, 16f, 32f };
        /// <summary>
        /// Scale from image pixels to window pixels; at 2, one image pixel covers 2x2 window
        /// pixels. In fit-to-window mode CalcImageDrawingView overwrites it on every call.
        /// </summary>
        private float m_curZoomFactor;
        /// <summary>
        /// Index into m_aZOOM_FACTORS: 0 is fit-to-window, 1 to 9 are table steps, and 255 marks a
        /// free factor set by Zoom.
        /// </summary>
        private int m_curZoomIdx;
        /// <summary>
        /// Gates only the mouse wheel; direct calls to ZoomIn, ZoomOut and Zoom, and the zoom
        /// rectangle, still work when it is off.
        /// </summary>
        private bool m_zoomActive;
        private ISVImageViewSrc m_imgSrc;
        /// <summary>
        /// Header of the image last read from the source in OnPaint. It is null while there is no
        /// image, and the drawing, mouse and layout paths check it before using it.
        /// </summary>
        private SVImageHeader m_curImgHeader;
        /// <summary>
        /// Set by ImgSourceUpdated and cleared by OnPaint, so several updates between two paints
        /// cause a single read of the source.
        /// </summary>
        private bool m_imgSrcUpdated;
        /// <summary>
        /// Visible section of the image in image pixel coordinates. X and Y are the scroll
        /// position; Width and Height follow from the zoom and the free drawing space.
        /// </summary>
        private Rectangle m_curOrgImageViewROI;
        /// <summary>
        /// Image point that the next CalcImageDrawingView centres the section on. (-1, -1) means
        /// none, and the point is reset after one use.
        /// </summary>
        private Point m_lastZoomImgCoord;
        /// <summary>
        /// Client area minus the status line, still including the space the scrollbars take.
        /// </summary>
        private Rectangle m_imagePlotArea;
        private Rectangle m_statusLinePlotArea;
        /// <summary>
        /// Window rectangle the visible section is drawn into. It is centred in the free area on
        /// each axis where the zoomed image is smaller than that area, and it is empty when there
        /// is no image.
        /// </summary>
        private Rectangle m_curImageDrawingArea;
        private VScrollBar m_VScrollBar;
        private HScrollBar m_HScrollBar;
#region Display Settings
        private bool m_showGOOs;
        private bool m_showIGOOs;
        private Color m_imageBkgndColor;
        /// <summary>
        /// Fills the plot area around the image: a grey and white hatch while ImageBkgndColor is
        /// Empty, otherwise a solid brush. The control owns this brush and disposes it.
        /// </summary>
        private Brush m_brushBkg;
        private eSVIPInterpolationMode m_interpModeForStretch;
        private eSVIPInterpolationMode m_interpModeForShrink;
        private System.Drawing.Drawing2D.SmoothingMode m_GOOSmoothingMode;
        private bool m_showStatusLine;
        private Color m_statusLineBkgndColor;
#endregion
#region Mouse event
        /// <summary>
        /// The IGOO and interactive point being dragged. Set on mouse down over a hit point;
        /// cleared on mouse up or when the mouse leaves.
        /// </summary>
        private IGOOSelection m_selIGOO;
        /// <summary>
        /// The three button sets are tested as bit masks against the pressed button. Pan and zoom
        /// rectangle default to None, so by default only IGOO dragging responds to the mouse.
        /// </summary>
        private MouseButtons m_IGOODragButtons = MouseButtons.Left | MouseButtons.Right | MouseButtons.Middle;
        private MouseButtons m_panButtons = MouseButtons.None;
        private MouseButtons m_zoomRectButtons = MouseButtons.None;
        /// <summary>
        /// Window point where a pan or zoom rectangle drag started; the button that drags is kept
        /// in m_dragButton (None: no such drag).
        /// </summary>
        private Point m_dragStartWnd;
        /// <summary>
        /// Latest window point of the drag, used as the moving corner of the zoom rectangle.
        /// </summary>
        private Point m_dragCurWnd;
        /// <summary>
        /// Section origin at drag start. Each move applies the whole offset to this origin instead
        /// of adding up per-move offsets, so rounding does not accumulate.
        /// </summary>
        private Point m_panStartROI;
        private MouseButtons m_dragButton = MouseButtons.None;
        /// <summary>
        /// True when the drag button is in PanButtons; a button that is in both sets pans.
        /// </summary>
        private bool m_dragIsPan;
        #endregion
        private System.Windows.Forms.ContextMenuStrip m_popupMenue;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox1;
        private System.Windows.Forms.ToolStripMenuItem dfsfsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sfdfdfToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dfsfToolStripMenuItem;
        private Label m_textStatusLine;
        private IContainer components;

        //List of currently displayed graphical objects
        private List<SVIGOO> m_IGOOList = new List<SVIGOO>();

        /// <summary>
        /// Starts in fit-to-window mode (index 0) with no pending zoom centre. The wheel handler is
        /// attached here; InitializeComponent attaches the other mouse handlers.
        /// </summary>
        public SVImageView()
        {
            InitializeComponent();

            m_curZoomIdx = 0;
            m_curZoomFactor = 1f;
            m_zoomActive = true;
            m_lastZoomImgCoord = new Point(-1, -1);
            
            m_showGOOs = true;
            m_showIGOOs = true;
            m_imageBkgndColor = Color.Empty;
            m_brushBkg = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.DiagonalCross,
                                                                    Color.FromArgb(191, 191, 191), Color.White);
            m_interpModeForStretch = eSVIPInterpolationMode.NNEIGH;
            m_interpModeForShrink = eSVIPInterpolationMode.NNEIGH;
            m_GOOSmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            m_showStatusLine = true;
            m_statusLineBkgndColor = SystemColors.Control;
           

            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(OnMouseWheel);
        }

        /// <summary>
        /// Changes only through the zoom methods and the fit-to-window calculation in
        /// CalcImageDrawingView.
        /// </summary>
        public float CurZoomFactor 
        {
            get
            {
                return m_curZoomFactor;
            }
        }

        #region Public Properties

        [Category("SVImageView settings")]
        [Description("ShowGOOs")]
        public bool ShowGOOs
        {
            get
            {
                return m_showGOOs;
            }
            set
            {
                m_showGOOs = value;
                // Each display setter invalidates, so the new value takes effect on the next
                // paint.
                this.Invalidate();
            }
        }

        [Category("SVImageView settings")]
        [Description("ShowIGOOs")]
        public bool ShowIGOOs
        {
            get
            {
                return m_showIGOOs;
            }
            set
            {
                m_showIGOOs = value;
                this.Invalidate();
            }
        }

        [Category("SVImageView settings")]
        [Description("ImageBkgndColor")]
        public Color ImageBkgndColor
        {
            get
            {
                return m_imageBkgndColor;
            }
            set
            {
                m_imageBkgndColor = value;

                // The old brush is disposed before it is replaced, so each set releases the
                // previous GDI+ brush.
                m_brushBkg.Dispose();
                if (value == System.Drawing.Color.Empty)
                {
                    m_brushBkg = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.DiagonalCross,
                                                            Color.FromArgb(191, 191, 191), Color.White);
                }
                else
                {
                    m_brushBkg = new System.Drawing.SolidBrush(value);
                }
                this.Invalidate();
            }
        }

        [Category("SVImageView settings")]
        [Description("InterpModeForStretch")]
        public eSVIPInterpolationMode InterpModeForStretch
        {
            get
            {
                return m_interpModeForStretch;
            }
            set
            {
                m_interpModeForStretch = value;
                this.Invalidate();
            }
        }

        [Category("SVImageView settings")]
        [Description("InterpModeForShrink")]
        public eSVIPInterpolationMode InterpModeForShrink
        {
            get
            {
                return m_interpModeForShrink;
            }
            set
            {
                m_interpModeForShrink = value;
                this.Invalidate();
            }
        }

        [Category("SVImageView settings")]
        [Description("GOOSmoothingMode")]
        public System.Drawing.Drawing2D.SmoothingMode GOOSmoothingMode
        {
            get
            {
                return m_GOOSmoothingMode;
            }
            set
            {
                m_GOOSmoothingMode = value;
                this.Invalidate();
            }
        }

        [Category("SVImageView settings")]
        [Description("ShowStatusLine")]
        public bool ShowStatusLine
        {
            get
            {
                return m_showStatusLine;
            }
            set
            {
                m_showStatusLine = value;
                // Showing or hiding the status line changes the plot area height, so the layout
                // and scrollbar positions are recomputed before the repaint.
                CalcLayout();
                this.Invalidate();
            }
        }

        [Category("SVImageView settings")]
        [Description("Zoom active")]
        public bool ZoomActive
        {
            get
            {
                return m_zoomActive;
            }
            set
            {
                // No repaint is needed here, because the flag is read only when the next wheel
                // event arrives.
                m_zoomActive = value;
            }
        }

        /// <summary>
        /// Buttons that drag the interactive points of IGOOs (all by default).
        /// </summary>
        [Category("SVImageView settings")]
        public MouseButtons IGOODragButtons
        {
            get { return m_IGOODragButtons; }
            set { m_IGOODragButtons = value; }
        }

        /// <summary>
        /// Buttons that move the visible part of the image with the mouse.
        /// </summary>
        [Category("SVImageView settings")]
        public MouseButtons PanButtons
        {
            get { return m_panButtons; }
            set { m_panButtons = value; }
        }

        /// <summary>
        /// Buttons that draw a rectangle to zoom into.
        /// </summary>
        [Category("SVImageView settings")]
        public MouseButtons ZoomRectButtons
        {
            get { return m_zoomRectButtons; }
            set { m_zoomRectButtons = value; }
        }

        /// <summary>
        /// A bar's Enabled state also records whether it is shown: ShowScrollbars hides a bar by
        /// disabling it and moving it to the control edge.
        /// </summary>
        private bool IsVScrollbarActive
        {
            get
            {
                return m_VScrollBar.Enabled;
            }
        }

        private bool IsHScrollbarActive
        {
            get
            {
                return m_HScrollBar.Enabled;
            }
        }
        #endregion

        #region Public Events

        /// <summary>
        /// Raised on mouse down and on mouse move inside the drawn image, with the point converted
        /// to image coordinates. It is not raised while a pan or zoom-rectangle drag is under way.
        /// </summary>
        public event EventHandler<MouseInteractionArgs> OnMouseInteraction;
        /// <summary>
        /// Raised at drag start, on each drag move and at drag end, and also after each paint for
        /// every visible IGOO.
        /// </summary>
        public event EventHandler<IGOOInteractionArgs> OnIGOOInteraction;
        
        #endregion
        ~SVImageView()
        {
            // Runs the same disposal path with false, which here still disposes the container and
            // the background brush.
            Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container and the background brush are disposed before the base class
            // disposes the child controls.
            if (components != null)
            {
                components.Dispose();
            }
            components = null;

            if (m_brushBkg != null)
                m_brushBkg.Dispose();

            base.Dispose(disposing);
        }
		
        /// <summary>
        /// The handler is moved from the old source to the new one, so only the current source can
        /// trigger repaints. A null source leaves the view empty. The header is not read here;
        /// ImgSourceUpdated defers that read to the next paint.
        /// </summary>
        public void SetImageSource(ISVImageViewSrc imgSrc)
        {
            //  Remove the eventhandler from the previous source.
            if (m_imgSrc != null)
                m_imgSrc.SourceUpdated -= OnSourceUpdated;

            m_imgSrc = imgSrc;

            //  (Re)connect the eventhandler.
            if (m_imgSrc != null)
                m_imgSrc.SourceUpdated += OnSourceUpdated;

            ImgSourceUpdated();
        }

        /// <summary>
        /// Called when the image source reports an update.
        /// </summary>
        /// <param name="sender">The image source</param>
        /// <param name="e">The update arguments</param>
        private void OnSourceUpdated(object sender, SVImageViewSrcUpdatedEventArgs e)
        {
            ImgSourceUpdated();
        }

        /// <summary>
        /// Can also be called for changes the source does not report itself; the header is read
        /// again and compared on the next OnPaint.
        /// </summary>
        public void ImgSourceUpdated()
        {
            m_imgSrcUpdated = true;
            this.Invalidate();
        }

        /// <summary>
        /// Steps to the next larger table factor and centres the view on the given image point.
        /// Example: in fit-to-window at 0.3, the first entry above is 0.5 at index 3; from index 4
        /// (1.0) it goes to index 5 (2.0). Without an image, or when the factor is already 32 or
        /// more, the view stays unchanged.
        /// </summary>
        public void ZoomIn(Point zoomPtImgCoord)
        {
            if (m_imgSrc == null || m_curImgHeader == null)
            {
                return;
            }

            // Nothing lies above a factor at or beyond the largest table entry, whether it is a
            // free factor or the fit-to-window one.
            if (m_curZoomFactor >= m_aZOOM_FACTORS[m_aZOOM_FACTORS.Length - 1])
            {
                return;
            }

            // Index 255 marks a free zoom factor set by Zoom()
            if (m_curZoomIdx == 255)
            {
                //  Select the first predefined zoom level above the current factor
                for (int n = 1; n < m_aZOOM_FACTORS.Length; n++)
                {
                    if (m_aZOOM_FACTORS[n] > m_curZoomFactor)
                    {
                        m_curZoomIdx = n;
                        break;
                    }
                }
                m_curZoomFactor = m_aZOOM_FACTORS[m_curZoomIdx];
            }

            // Index 9 is the largest step, so there is nothing above it.
            if (m_curZoomIdx >= m_aZOOM_FACTORS.Length - 1)
            {
                return;
            }

            if (m_curZoomIdx < 0)
            {
                throw new ArgumentOutOfRangeException("m_curZoomIdx <0");
            }

            m_lastZoomImgCoord = zoomPtImgCoord;

            // Fit-to-window has no table position of its own, so the search takes the first entry
            // above the current fit factor.
            if (m_curZoomIdx == 0)
            {
                for (int n = 1; n < m_aZOOM_FACTORS.Length; n++)
                {
                    if (m_aZOOM_FACTORS[n] > m_curZoomFactor)
                    {
                        m_curZoomIdx = n;
                        break;
                    }
                }

                m_curZoomFactor = m_aZOOM_FACTORS[m_curZoomIdx];
            }
            else
            {
                m_curZoomFactor = m_aZOOM_FACTORS[++m_curZoomIdx];
            }

            // Applies the new factor to the section size and recentres the section on
            // m_lastZoomImgCoord.
            CalcImageDrawingView(false);

            Invalidate();
        }

        /// <summary>
        /// Steps to the next smaller table factor, or to fit-to-window when that step would show
        /// the image smaller than fit would. Example: with a fit factor of 0.6, stepping from index
        /// 3 (0.5) gives 0.25, which is below 0.6, so the view fits at 0.6 with the section origin
        /// at 0,0. From index 5 (2.0) with the same fit factor, it goes to index 4 (1.0) centred on
        /// the given point.
        /// </summary>
        public void ZoomOut(Point zoomPtImgCoord)
        {

            if (m_imgSrc == null || m_curImgHeader == null)
            {
                return;
            }

            if (m_curZoomIdx == 0)
            {
                return;
            }

            if (m_curZoomIdx < 0)
            {
                throw new ArgumentOutOfRangeException("m_curZoomIdx <0");
            }

            if (m_curZoomIdx == 255)
            {
                // A free factor (index 255) is mapped to the nearest table entry below it. The
                // loop stops at index 1, so a factor at or below 0.125 maps to 1 and the step
                // below falls back to fit-to-window.
                for (int n = m_aZOOM_FACTORS.Length - 1; n >= 0; --n)
                {
                    if (m_aZOOM_FACTORS[n] < m_curZoomFactor || n == 1)
                    {
                        m_curZoomIdx = n;
                        break;
                    }
                }
                m_curZoomFactor = m_aZOOM_FACTORS[m_curZoomIdx];
            }

            // The fit factor is computed on the whole plot area, scrollbar space included, the
            // same way CalcImageDrawingView computes it in fit mode.
            float minZoomFactor = CalcPortraitZoomFactor(m_imagePlotArea.Size);
            float newZoomFactor = m_aZOOM_FACTORS[m_curZoomIdx - 1];

            if (newZoomFactor < minZoomFactor)
            {
                // The fit-to-window branch does not store the zoom point, so the view starts at
                // the image origin instead of being centred.
                m_curZoomIdx = 0;

                m_curOrgImageViewROI.X = 0;
                m_curOrgImageViewROI.Y = 0;

                m_curZoomFactor = minZoomFactor;
            }
            else
            {
                m_lastZoomImgCoord = zoomPtImgCoord;

                m_curZoomFactor = m_aZOOM_FACTORS[--m_curZoomIdx];
            }

            CalcImageDrawingView(false);

            Invalidate();
        }

        public void ZoomCenter(float zoomFactor)
        {

            // The centre of the current section in image coordinates. Integer halving rounds down,
            // so a section 101 wide at X 0 centres on 50.
            Point ptCenter = new Point(m_curOrgImageViewROI.Left + m_curOrgImageViewROI.Width / 2,
                                        m_curOrgImageViewROI.Top + m_curOrgImageViewROI.Height / 2);
            Zoom(zoomFactor, ptCenter);
        }

        public void Zoom(float zoomFactor, Point zoomPtImgCoord)
        {
            // Any factor is accepted, not only table steps. Index 255 makes ZoomIn and ZoomOut map
            // the factor back onto the table before stepping. ZoomToWndRect caps its own factor at
            // 32 before calling this.
            m_lastZoomImgCoord = zoomPtImgCoord;
            m_curZoomFactor = zoomFactor;
            m_curZoomIdx = 255;

            CalcImageDrawingView(false);
            Invalidate();
        }


        /// <summary>
        /// Back to fit-to-window: the whole image, as after a new image size.
        /// </summary>
        public void ZoomFit()
        {
            // Only the section origin is reset here; CalcImageDrawingView recomputes the section
            // width and height from the fit factor.
            m_curZoomIdx = 0;
            m_curOrgImageViewROI.X = 0;
            m_curOrgImageViewROI.Y = 0;
            CalcImageDrawingView(false);
            Invalidate();
        }

        public int AddIGOO(SVIGOO newIGOO, bool updateView)
        {
            // Returns the object's own GOOID so the caller can remove it later. The list does not
            // check for an ID or object that is already present.
            int id = newIGOO.GOOID;
            lock (this)
            {
                m_IGOOList.Add(newIGOO);
                if (updateView)
                {
                    Invalidate();
                }
            }
            return id;
        }


        /// <summary>
        /// Removes only the first entry with the given ID, and repaints only when an entry was
        /// found and updateView is set.
        /// </summary>
        public void RemoveIGOO(int ID, bool updateView)
        {
            int idx = -1;
            lock (this)
            {
                for (int n = 0; n < m_IGOOList.Count; n++)
                {
                    if (ID == m_IGOOList[n].GOOID)
                    {
                        idx = n;
                        m_IGOOList.RemoveAt(idx);
                        break;
                    }
                }
            }
            if (idx != -1)
            {
                if (updateView)
                {
                    Invalidate();
                }
            }
        }


        public void RemoveAllIGOOs(bool updateView)
        {
            lock (this)
            {
                m_IGOOList.Clear();
            }
            // The repaint is requested even when the list was already empty.
            if (updateView)
            {
                Invalidate();
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            try
            {
                // Layout needs the final client size, so it is computed on load and again on every
                // resize.
                CalcLayout();
                Invalidate();
            }
            catch (System.Exception exc)
            {
            }
        }

        private void  OnPaint(object sender, PaintEventArgs e)
        {
            Graphics gdi = e.Graphics;

            try
            {
                //Clear the area off the scrollbars
                gdi.FillRectangle(new System.Drawing.SolidBrush(SystemColors.Control), ClientRectangle);

                //Update image source if viewed
                bool imageSizeChanged = false;
                // The flag is cleared before the source is read, so an update that arrives during
                // the read triggers one more paint.
                if (m_imgSrcUpdated)
                {
                    m_imgSrcUpdated = false;

                    if (m_imgSrc != null)
                    {
                        SVImageHeader newImgSource = m_imgSrc.AccessSource();
                        // A change from no image to an image, the reverse, or a different width or
                        // height counts as a size change. A new image of the same size keeps the
                        // current zoom and scroll position.
                        if( (m_curImgHeader == null && newImgSource != null ) ||
                            (m_curImgHeader != null && newImgSource == null ) ||
                            (m_curImgHeader != null && newImgSource != null &&
                                (    newImgSource.Width != m_curImgHeader.Width ||
                                    newImgSource.Height != m_curImgHeader.Height )))
                        {
                            imageSizeChanged = true;
                        }
                        m_curImgHeader = newImgSource;
                    }
                    else
                    {
                        // Without a source the header is dropped, so the empty-state branch below
                        // runs.
                        m_curImgHeader = null;
                    }
                }


                if (m_imgSrc == null || m_curImgHeader == null)
                {
                    // Empty state: both bars are hidden and the whole drawing area gets the
                    // background brush.
                    ShowScrollbars(false, false);
                    DrawImgBkgnd(gdi);
                    UpdateStatusLine(new Point(0, 0));
                }
                else
                {
                    //Image size must've changed - update layout
                    if (imageSizeChanged)
                    {
                        // Resets the zoom to fit-to-window and the section to the whole image.
                        CalcImageDrawingView(true);
                    }

                    //Show or hide scollbars as necessary
                    int zoomWidth = (int)((m_curZoomFactor * m_curImgHeader.Width) + 0.5);
                    int zoomHeight = (int)((m_curZoomFactor * m_curImgHeader.Height) + 0.5);
                    ShowScrollbars(zoomWidth > m_imagePlotArea.Width,
                                    zoomHeight > m_imagePlotArea.Height);

                    // SetSrollInfos reads the section that CalcImageDrawingView computed, so it
                    // runs after layout and before drawing.
                    SetSrollInfos();
                    DrawImgBkgnd(gdi);
                    DrawImgData(gdi, true);
                    DrawGOOs(gdi);
                    DrawIGOOs(gdi);
                    DrawZoomRect(gdi);

                    // The status line uses the current cursor position, so it is refreshed even
                    // when the paint was caused by something other than the mouse.
                    UpdateStatusLine(WndToImgCoord(PointToClient(Cursor.Position)));

                    DrawScrollBarGap(gdi);

                    // After each paint, every visible IGOO gets a PIXEL_UPDATE, so handlers can
                    // read again the pixel values under it.
                    if (m_showIGOOs)
                    {
                        foreach (SVIGOO IGOO in m_IGOOList)
                        {
                            if (IGOO.Visible)
                            {
                                FireOnIGOOInteraction(this, new IGOOInteractionArgs(IGOOInteractionArgs.eAction.PIXEL_UPDATE, IGOO));
                            }
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
            }
        }

        private void OnResize(object sender, EventArgs e)
        {
            try
            {
                CalcLayout();
                Invalidate();
            }
            catch (System.Exception exc)
            {
            }
        }

        private void OnMouseLeave(object sender, EventArgs e)
        {
            // Cancel the current IGOO selection when the mouse leaves the control
            if (m_selIGOO != null)
            {
                m_selIGOO = null;
            }
            if (m_dragButton != MouseButtons.None)
            {
                m_dragButton = MouseButtons.None;
                Invalidate();
            }
        }

        private void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                Point ptWndCoord = new Point(e.X, e.Y);

                // Presses outside the drawn image, on the background or the scrollbar gap, are
                // ignored; this includes pan and zoom-rectangle drags.
                if (m_imgSrc == null || m_curImgHeader == null ||
                    !m_curImageDrawingArea.Contains(ptWndCoord))
                {
                    return;
                }

                Point ptImgCoord = WndToImgCoord(ptWndCoord);
                // Listeners receive every press inside the image before the IGOO and drag handling
                // below runs.
                FireOnMouseInteraction(e, ModifierKeys, ptImgCoord);

                //Do hit test with all graphical overlays
                if (m_showIGOOs && (e.Button & m_IGOODragButtons) != 0)
                {
                    SVIGOO IGOO = null;
                    int interactivePtIdx = -1;
                    HitTestIGOOs(ptWndCoord, out IGOO, out interactivePtIdx);
                    // A hit on an interactive point takes precedence: the return stops a pan or
                    // zoom rectangle from starting with the same press.
                    if (IGOO != null && interactivePtIdx != -1)
                    {
                        //Start drag interaction with this IGOO
                        m_selIGOO = new IGOOSelection(IGOO, interactivePtIdx);
                        FireOnIGOOInteraction(this, new IGOOInteractionArgs(IGOOInteractionArgs.eAction.START_DRAG, m_selIGOO.IGOO));
                        return;
                    }
                }

                // Pan or zoom rectangle, when this button does one of them
                if ((e.Button & (m_panButtons | m_zoomRectButtons)) != 0)
                {
                    // The exact button value is stored, so only the release of that same button
                    // ends the drag.
                    m_dragButton = e.Button;
                    m_dragIsPan = (e.Button & m_panButtons) != 0;
                    m_dragStartWnd = ptWndCoord;
                    m_dragCurWnd = ptWndCoord;
                    m_panStartROI = m_curOrgImageViewROI.Location;
                }
            }
            catch (System.Exception exc)
            {
            }
        }

        private void OnMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                Point ptWndCoord = new Point(e.X, e.Y);

                // Releasing the drag button finishes a pan with nothing more to do, or zooms to
                // the rectangle between the press point and the release point.
                if (m_dragButton != MouseButtons.None && e.Button == m_dragButton)
                {
                    m_dragButton = MouseButtons.None;
                    if (!m_dragIsPan)
                    {
                        ZoomToWndRect(m_dragStartWnd, ptWndCoord);
                    }
                    Invalidate();
                    return;
                }

                // END_DRAG is sent wherever the mouse is released, so a drag ends with its button
                // also outside the image area.
                if (m_selIGOO != null)
                {
                    FireOnIGOOInteraction(this, new IGOOInteractionArgs(IGOOInteractionArgs.eAction.END_DRAG, m_selIGOO.IGOO));
                    
                    m_selIGOO = null;
                }

                if (m_imgSrc == null || m_curImgHeader == null ||
                    !m_curImageDrawingArea.Contains(ptWndCoord))
                {
                    return;
                }

                Point ptImgCoord = WndToImgCoord(ptWndCoord);
            }
            catch (System.Exception exc)
            {
            }
        }

        private void OnMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if( !m_zoomActive )
                {
                    return;
                }

                Point ptWndCoord = new Point(e.X, e.Y);

                if (m_imgSrc == null || m_curImgHeader == null)
                {
                    return;
                }

                // Only the sign of Delta counts, so a wheel event of one notch or of several
                // notches makes exactly one zoom step.
                if (e.Delta > 0)
                {
                    // The image point under the cursor becomes the zoom centre, so the section
                    // recentres there.
                    ZoomIn(WndToImgCoord(ptWndCoord));
                }
                else
                {
                    ZoomOut(WndToImgCoord(ptWndCoord));
                }
            }
            catch (System.Exception exc)
            {
            }
        }

        private void OnMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                Point ptWndCoord = new Point(e.X, e.Y);

                // A drag keeps updating outside the image area; only the image check applies, so
                // the zoom rectangle can extend past the image.
                if (m_dragButton != MouseButtons.None && m_curImgHeader != null)
                {
                    m_dragCurWnd = ptWndCoord;
                    if (m_dragIsPan)
                    {
                        // The image follows the mouse: the section moves against the drag, kept
                        // inside the image.
                        int x = m_panStartROI.X - (int)((ptWndCoord.X - m_dragStartWnd.X) / m_curZoomFactor);
                        int y = m_panStartROI.Y - (int)((ptWndCoord.Y - m_dragStartWnd.Y) / m_curZoomFactor);
                        m_curOrgImageViewROI.X = Math.Max(0, Math.Min(x, m_curImgHeader.Width - m_curOrgImageViewROI.Width));
                        m_curOrgImageViewROI.Y = Math.Max(0, Math.Min(y, m_curImgHeader.Height - m_curOrgImageViewROI.Height));
                    }
                    Invalidate();
                    return;
                }

                // Outside a drag, moves over the background or the scrollbars produce no event,
                // status update or hover feedback.
                if (m_imgSrc == null || m_curImgHeader == null ||
                    !m_curImageDrawingArea.Contains(ptWndCoord))
                {
                    return;
                }

                Point ptImgCoord = WndToImgCoord(ptWndCoord);

                UpdateStatusLine(ptImgCoord);
                FireOnMouseInteraction(e, ModifierKeys, ptImgCoord);

                //IGOO interactions
                if (m_showIGOOs)
                {
                    if (m_selIGOO == null)
                    {
                        //Not currently in IGOO drag interaction: do hit tests
                        SVIGOO hitIGOO = null;
                        int selInteractivePtIdx = -1;
                        HitTestIGOOs(ptWndCoord, out hitIGOO, out selInteractivePtIdx);
                        // The hand cursor shows that a press here would start an IGOO drag; with
                        // no drag buttons configured, the cursor stays the default.
                        Cursor = hitIGOO != null && m_IGOODragButtons != MouseButtons.None ? Cursors.Hand : Cursors.Default;
                    }
                    else
                    {
                        //Currently in IGOO drag interaction: update IGOO
                        SVIGOO currentIGOO = m_selIGOO.IGOO;
                        // The point is moved in image coordinates, so the drag result does not
                        // depend on the zoom.
                        currentIGOO.MoveIGOOPt(m_selIGOO.SelInteractivePt, ptImgCoord);
                        Invalidate();

                        FireOnIGOOInteraction(this, new IGOOInteractionArgs(IGOOInteractionArgs.eAction.DRAGGING, m_selIGOO.IGOO));
                    }
                }
            }
            catch (System.Exception exc)
            {
            }
        }

        #region  ScrollBar
        private void OnVScroll(object sender, ScrollEventArgs e)
        {
            try
            {
                int maxY = CalcMaxImageDrawingArea(IsHScrollbarActive, IsVScrollbarActive).Height;

                // Draw exactly to the end
                if (e.NewValue > m_curImgHeader.Height - m_curOrgImageViewROI.Height)
                {
                    m_curOrgImageViewROI.Y = m_curImgHeader.Height - m_curOrgImageViewROI.Height;
                }
                else
                {
                    m_curOrgImageViewROI.Y = e.NewValue;
                }

                // Only the section origin moves; SetSrollInfos writes the value back to the bar on
                // the next paint.
                Invalidate();
            }
            catch (System.Exception exc)
            {
            }
        }

        private void OnHScroll(object sender, ScrollEventArgs e)
        {
            try
            {
                int maxX = CalcMaxImageDrawingArea(IsHScrollbarActive, IsVScrollbarActive).Width;

                // Draw exactly to the end
                if (e.NewValue > m_curImgHeader.Width - m_curOrgImageViewROI.Width)
                {
                    // Same clamp as the vertical bar, applied to the width.
                    m_curOrgImageViewROI.X = m_curImgHeader.Width - m_curOrgImageViewROI.Width;
                }
                else
                {
                    m_curOrgImageViewROI.X = e.NewValue;
                }

                Invalidate();
            }
            catch (System.Exception exc)
            {
            }
        }
        #endregion 

        private void OnSelROIMoved(Rectangle movedROI)
        {
            // Replaces the whole section, size included; the next paint draws it without calling
            // CalcImageDrawingView.
            m_curOrgImageViewROI = movedROI;
            Invalidate();
        }


        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Overridden so the base class does not fill the background. Only the status line area
            // is painted here, and OnPaint fills the rest.
            DrawStatusLineBkg(e.Graphics);
        }

        #region Drawing Methods
        /// <summary>
        /// Gets the visible section from the source already scaled by the current zoom, then draws
        /// the returned bitmap over m_curImageDrawingArea.
        /// </summary>
        private void DrawImgData(Graphics gdi, bool imageWasUpdated)
        {
            // The section size comes from the drawn area divided by the zoom; 548 px at zoom 2
            // gives 274 image pixels. Intersecting with the image bounds cuts off any part that
            // would reach past the image edge.
            System.Drawing.Rectangle visibleSection = new Rectangle(
                            m_curOrgImageViewROI.Left, m_curOrgImageViewROI.Top,
                            (int)(m_curImageDrawingArea.Width / m_curZoomFactor),
                            (int)(m_curImageDrawingArea.Height / m_curZoomFactor));

            Rectangle imgBounds = new Rectangle(  0, 0,
                                            m_curImgHeader.Width, m_curImgHeader.Height);

            Rectangle realVisibleSection = Rectangle.Intersect(visibleSection, imgBounds);

            //Draw image at current zoom (saving GDI settings first) - clip to MAXIMUM drawing size!
            System.Drawing.Drawing2D.InterpolationMode savedInterpolation = gdi.InterpolationMode;
            // Nearest neighbour with a half-pixel offset means the final copy adds no smoothing of
            // its own and pixel edges line up. The source's interpolation mode is chosen
            // separately below.
            gdi.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            System.Drawing.Drawing2D.PixelOffsetMode savedPixOffs = gdi.PixelOffsetMode;
            gdi.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;

            eSVIPInterpolationMode interpMode;
            // A factor of exactly 1 uses the shrink mode.
            if (m_curZoomFactor <= 1.0f)
                interpMode = m_interpModeForShrink;
            else
                interpMode = m_interpModeForStretch;

            System.Drawing.Bitmap bmp = m_imgSrc.ToBitmap(realVisibleSection, m_curZoomFactor, 0, interpMode);

            gdi.DrawImage(bmp, m_curImageDrawingArea, new Rectangle(0, 0, bmp.Width, bmp.Height),
                            System.Drawing.GraphicsUnit.Pixel);
            
            // A new bitmap is created on every paint and disposed as soon as it has been drawn.
            bmp.Dispose();

            // The Graphics settings are restored, so the overlays and background drawn afterwards
            // use the caller's settings.
            gdi.InterpolationMode = savedInterpolation;
            gdi.PixelOffsetMode = savedPixOffs;
        }

        /// <summary>
        /// The source draws its own overlays through a renderer that receives the window position
        /// of the centre of image pixel (0,0) and the zoom. The clip keeps the overlays inside the
        /// drawn image.
        /// </summary>
        private void DrawGOOs(Graphics gdi)
        {
            if (!m_showGOOs)
            {
                return;
            }

            // Clip and smoothing are saved and restored, so the later drawing of IGOOs, the zoom
            // rectangle and the scrollbar gap is not affected.
            Region oldRegion = gdi.Clip;
            System.Drawing.Drawing2D.SmoothingMode oldSmoothingMode = gdi.SmoothingMode;

            gdi.Clip = new System.Drawing.Region(m_curImageDrawingArea);
            gdi.SmoothingMode = m_GOOSmoothingMode;

            SVGDIPlusOverlayRendering GOORendering = new SVGDIPlusOverlayRendering(gdi, ImgToWndCoord(new System.Drawing.Point(0, 0)), m_curZoomFactor);
            m_imgSrc.DrawGOOs(GOORendering);

            gdi.Clip = oldRegion;
            gdi.SmoothingMode = oldSmoothingMode;
        }

        /// <summary>
        /// The rectangle being drawn with a zoom rectangle button.
        /// </summary>
        private void DrawZoomRect(Graphics gdi)
        {
            // Only a zoom-rectangle drag draws here; during a pan the moving image itself is the
            // feedback.
            if (m_dragButton == MouseButtons.None || m_dragIsPan)
            {
                return;
            }
            // Taking Min and Max of the two points lets the drag go in any direction.
            Rectangle rc = Rectangle.FromLTRB(Math.Min(m_dragStartWnd.X, m_dragCurWnd.X), Math.Min(m_dragStartWnd.Y, m_dragCurWnd.Y),
                                              Math.Max(m_dragStartWnd.X, m_dragCurWnd.X), Math.Max(m_dragStartWnd.Y, m_dragCurWnd.Y));
            using (Pen pen = new Pen(Color.Yellow, 1))
            {
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                gdi.DrawRectangle(pen, rc);
            }
        }

        /// <summary>
        /// Zooms so that the image part under the window rectangle fills the plot area. A
        /// rectangle of less than 3 pixels a side is a click and does nothing.
        /// </summary>
        private void ZoomToWndRect(Point ptWnd1, Point ptWnd2)
        {
            if (m_imgSrc == null || m_curImgHeader == null ||
                Math.Abs(ptWnd1.X - ptWnd2.X) < 3 || Math.Abs(ptWnd1.Y - ptWnd2.Y) < 3)
            {
                return;
            }
            // Both corners are converted to image coordinates, and the +1 on the far side includes
            // both corner pixels. Example: a plot area of 565x454 and an image rectangle of 100x50
            // give min(5.65, 9.08) = 5.65, which is below the cap of 32; the view centres on the
            // middle of the rectangle.
            Point img1 = WndToImgCoord(ptWnd1);
            Point img2 = WndToImgCoord(ptWnd2);
            Rectangle rcImg = Rectangle.FromLTRB(Math.Min(img1.X, img2.X), Math.Min(img1.Y, img2.Y),
                                                 Math.Max(img1.X, img2.X) + 1, Math.Max(img1.Y, img2.Y) + 1);
            float zoomFactor = Math.Min((float)m_imagePlotArea.Width / rcImg.Width, (float)m_imagePlotArea.Height / rcImg.Height);
            zoomFactor = Math.Min(zoomFactor, m_aZOOM_FACTORS[m_aZOOM_FACTORS.Length - 1]);
            Zoom(zoomFactor, new Point(rcImg.X + rcImg.Width / 2, rcImg.Y + rcImg.Height / 2));
        }

        /// <summary>
        /// Draws the IGOOs in list order with the same clip, smoothing and coordinate mapping as
        /// the GOOs. The lock keeps the list from changing during the loop.
        /// </summary>
        private void DrawIGOOs(Graphics gdi)
        {
            if (!m_showIGOOs)
            {
                return;
            }
            Region oldRegion = gdi.Clip;
            System.Drawing.Drawing2D.SmoothingMode oldSmoothingMode = gdi.SmoothingMode;

            gdi.Clip = new System.Drawing.Region(m_curImageDrawingArea);
            gdi.SmoothingMode = m_GOOSmoothingMode;

            SVGOODrawingSurface GOODrawingSurface = new SVGOODrawingSurface(gdi, ImgToWndCoord(new System.Drawing.Point(0, 0)), m_curZoomFactor);

            lock (this)
            {
                foreach (SVIGOO IGOO in m_IGOOList)
                {
                    IGOO.Draw(GOODrawingSurface);
                }
            }

            gdi.Clip = oldRegion;
            gdi.SmoothingMode = oldSmoothingMode;
        }

        /// <summary>
        /// Fills only the bands of the free area around the image, so the image itself is not
        /// painted over: full-height bands on the left and right, and full-width bands above and
        /// below, with the corners filled twice. With no image, or a zero-width drawing area, the
        /// whole area is filled.
        /// </summary>
        private void DrawImgBkgnd(Graphics gdi)
        {
            // The area follows the current scrollbar state, so the background stops where the bars
            // begin.
            Rectangle maxDrawArea = CalcMaxImageDrawingArea(IsHScrollbarActive, IsVScrollbarActive);
            Brush brush = m_brushBkg;

            if (m_curImgHeader == null || m_curImageDrawingArea.Width == 0)
            {
                gdi.FillRectangle(brush, maxDrawArea);
                return;
            }

            if (m_curImageDrawingArea.X > maxDrawArea.X)
            {
                gdi.FillRectangle(brush, new Rectangle(maxDrawArea.X, maxDrawArea.Y,
                                                        m_curImageDrawingArea.X - maxDrawArea.X, maxDrawArea.Height));
            }
            if (m_curImageDrawingArea.Y > maxDrawArea.Y)
            {
                gdi.FillRectangle(brush, new Rectangle(maxDrawArea.X, maxDrawArea.Y,
                                                        maxDrawArea.Width, m_curImageDrawingArea.Y - maxDrawArea.Y));
            }
            if (m_curImageDrawingArea.Right < maxDrawArea.Right)
            {
                gdi.FillRectangle(brush, new Rectangle(m_curImageDrawingArea.Right, maxDrawArea.Y,
                                                        maxDrawArea.Right - m_curImageDrawingArea.Right, maxDrawArea.Height));
            }
            if (m_curImageDrawingArea.Bottom < maxDrawArea.Bottom)
            {
                gdi.FillRectangle(brush, new Rectangle(maxDrawArea.X, m_curImageDrawingArea.Bottom,
                                                        maxDrawArea.Width, maxDrawArea.Bottom - m_curImageDrawingArea.Bottom));
            }
        }

        /// <summary>
        /// Builds the same status text as UpdateStatusLine but draws it with GDI+ at the left edge
        /// of the status line, centred vertically.
        /// </summary>
        private void DrawStatusLine(Graphics gdi, Point curMousePosImgCoord)
        {
            if (!m_showStatusLine)
            {
                return;
            }

            //Status line text
            string statusText = "";
            if (m_imgSrc == null || m_curImgHeader == null)
            {
                statusText = "Empty image";
            }
            else
            {
                try
                {
                    // A coordinate beyond the image size is reset to 0 before the pixel lookup; a
                    // coordinate equal to the width passes through unchanged.
                    if (curMousePosImgCoord.X > m_curImgHeader.Width)
                    {
                        curMousePosImgCoord.X = 0;
                    }

                    if (curMousePosImgCoord.Y > m_curImgHeader.Height)
                    {
                        curMousePosImgCoord.Y = 0;
                    }

                    String myText = "Image ({0} x {1} x {2} Bpp; Zoom({3}%); Cursor({4},{5}); Value=";
                    object[] a = { m_curImgHeader.Width,
                                    m_curImgHeader.Height,
                                    m_curImgHeader.BitsPerPixel,
                                    (int)(m_curZoomFactor * 100),
                                    curMousePosImgCoord.X,
                                    curMousePosImgCoord.Y };

                    statusText = string.Format(myText, a );

                    // Channel values are joined with ", "; a null result shows as "?".
                    Object[] pixel = m_imgSrc.GetPixelValue(curMousePosImgCoord.X, curMousePosImgCoord.Y);
                    if (pixel == null)
                    {
                        statusText += "?";
                    }
                    else
                    {
                        for (int n = 0; n < pixel.Length; n++)
                        {
                            statusText += pixel[n].ToString();
                            if (n < pixel.Length - 1)
                            {
                                statusText += ", ";
                            }
                        }
                    }
                }
                catch (System.Exception exc)
                {
                }
            }

            float posX = m_statusLinePlotArea.X;
            // Centres the text vertically: the top is (20 - font height) / 2 below the top of the
            // status line.
            float posY = m_statusLinePlotArea.Top + ((m_statusLinePlotArea.Height - Font.Height) / 2.0f);
            gdi.DrawString(statusText, this.Font, new System.Drawing.SolidBrush( this.ForeColor),
                            posX, posY);
        }

        private void DrawStatusLineBkg(Graphics gdi)
        {
            if (!m_showStatusLine)
            {
                return;
            }
            gdi.FillRectangle(new System.Drawing.SolidBrush(m_statusLineBkgndColor), m_statusLinePlotArea);
        }

        /// <summary>
        /// Writes image size, bits per pixel, zoom percent, cursor image coordinates and the pixel
        /// value to the status label. The percent is truncated, so a zoom of 0.565 shows as
        /// "Zoom=56%".
        /// </summary>
        private void UpdateStatusLine(Point curMousePosImgCoord)
        {
            if (!m_showStatusLine)
            {
                return;
            }

            //Status line text
            string statusText = "";
            if (m_imgSrc == null || m_curImgHeader == null)
            {
                statusText = "Empty image";
                return;
            }
            else
            {
                try
                {
                    // Same reset as in DrawStatusLine: a coordinate beyond the image size becomes
                    // 0 before the lookup.
                    if (curMousePosImgCoord.X > m_curImgHeader.Width)
                    {
                        curMousePosImgCoord.X = 0;
                    }

                    if (curMousePosImgCoord.Y > m_curImgHeader.Height)
                    {
                        curMousePosImgCoord.Y = 0;
                    }

                    string myText = "Image={0}x{1}x{2}Bpp; Zoom={3}%; Cursor({4},{5}); Value=";
                    object[] a = { m_curImgHeader.Width,
                                    m_curImgHeader.Height,
                                    m_curImgHeader.BitsPerPixel,
                                    (int)(m_curZoomFactor * 100),
                                    curMousePosImgCoord.X,
                                    curMousePosImgCoord.Y };

                    statusText = string.Format(myText, a);

                    // If this lookup throws, statusText keeps the formatted prefix, and that
                    // prefix is still written to the label below.
                    Object[] pixel = m_imgSrc.GetPixelValue(curMousePosImgCoord.X, curMousePosImgCoord.Y);
                    if (pixel == null)
                    {
                        statusText += "?";
                    }
                    else
                    {
                        for (int n = 0; n < pixel.Length; n++)
                        {
                            statusText += pixel[n].ToString();
                            if (n < pixel.Length - 1)
                            {
                                statusText += ", ";
                            }
                        }
                    }
                }
                catch (System.Exception exc)
                {
                }
            }

            // The label is a child control and repaints itself, so the text needs no drawing in
            // OnPaint.
            m_textStatusLine.Text = statusText;
        }

        private void DrawScrollBarGap(Graphics gdi)
        {
            // With both bars shown, the square where they meet belongs to neither bar, so it is
            // filled with the control colour.
            if (!IsVScrollbarActive || !IsHScrollbarActive)
            {
                //No gap -> no drawing
                return;
            }

            gdi.FillRectangle(new System.Drawing.SolidBrush(SystemColors.Control), m_HScrollBar.Right, m_HScrollBar.Top, m_VScrollBar.Width, m_HScrollBar.Height);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Splits the client area into the plot area and the status line, positions the label and
        /// the scrollbars, and then recomputes the image view. CalcImageDrawingView reads
        /// m_imagePlotArea, so its results hold only after this has run.
        /// </summary>
        private void CalcLayout()
        {
            if (m_showStatusLine)
            {
                // Example: a 565x474 client gives a 565x454 plot area, and the status line starts
                // at y 455 with a height of 20.
                m_imagePlotArea = new Rectangle(ClientRectangle.X, ClientRectangle.Y,
                                            ClientRectangle.Width, ClientRectangle.Height - STATUS_LINE_HEIGHT);
                
                m_statusLinePlotArea = new Rectangle(m_imagePlotArea.X, m_imagePlotArea.Bottom + 1, m_imagePlotArea.Width, STATUS_LINE_HEIGHT);

                // Centres the label vertically within the status line, keeping the label's own
                // height.
                int textLineTop =(m_statusLinePlotArea.Height - m_textStatusLine.Size.Height) / 2 + m_statusLinePlotArea.Top;

                m_textStatusLine.Location = new Point(m_statusLinePlotArea.Left, textLineTop);
                m_textStatusLine.Size = new Size(m_statusLinePlotArea.Width, m_textStatusLine.Size.Height);
                m_textStatusLine.Visible = true;

            }
            else
            {
                m_textStatusLine.Visible = false;
                
                m_imagePlotArea = ClientRectangle;
                
                m_statusLinePlotArea = new Rectangle(0, 0, 0, 0);
            }

            //Size and position scrollbars
            Point sbLocation = new Point();
            Size sbSize = new Size();
            sbLocation.X = m_imagePlotArea.X;
            sbSize.Height = SCROLLBAR_SIZE;
            // A shown bar sits at the bottom of the plot area and is shortened by SCROLLBAR_SIZE
            // when the other bar is shown too, so the two do not overlap. A hidden bar is moved to
            // the bottom edge of the client area.
            if (IsHScrollbarActive)
            {
                sbLocation.Y = m_imagePlotArea.Bottom - SCROLLBAR_SIZE;
                if (IsVScrollbarActive)
                {
                    sbSize.Width = m_imagePlotArea.Width - SCROLLBAR_SIZE;
                }
                else
                {
                    sbSize.Width = m_imagePlotArea.Width;
                }
            }
            else
            {
                Rectangle cls = ClientRectangle;
                sbLocation.Y = cls.Bottom;
                sbSize.Width = m_imagePlotArea.Width;
            }

            m_HScrollBar.Location = sbLocation;
            m_HScrollBar.Size = sbSize;

            sbLocation.Y = m_imagePlotArea.Y;
            sbSize.Width = SCROLLBAR_SIZE;
            // The vertical bar follows the same rule at the right edge.
            if (IsVScrollbarActive)
            {
                sbLocation.X = m_imagePlotArea.Right - SCROLLBAR_SIZE;
                if (IsHScrollbarActive)
                {
                    sbSize.Height = m_imagePlotArea.Height - SCROLLBAR_SIZE;
                }
                else
                {
                    sbSize.Height = m_imagePlotArea.Height;
                }
            }
            else
            {
                sbLocation.X = ClientRectangle.Right;
                sbSize.Height = m_imagePlotArea.Height;
            }

            m_VScrollBar.Location = sbLocation;
            m_VScrollBar.Size = sbSize;

            // The plot area may have changed, so the section and the drawing area are recomputed
            // from it.
            CalcImageDrawingView(false);
        }

        /*
         * Calculate image viewing area at current zoom
         * In:  imageSizeChanged            - if true, image size has changed to full-size viewing of image
         * */
        private void CalcImageDrawingView(bool imageSizeChanged)
        {
            // With no image the drawing area is set to empty, which makes DrawImgBkgnd fill the
            // whole area.
            if (m_imgSrc == null || m_curImgHeader == null)
            {
                m_curImageDrawingArea = new Rectangle(0, 0, 0, 0);
                return;
            }

            if (imageSizeChanged)
            {
                m_curZoomIdx = 0;
                m_curOrgImageViewROI.X = 0;
                m_curOrgImageViewROI.Y = 0;
                m_curOrgImageViewROI.Width = m_curImgHeader.Width;
                m_curOrgImageViewROI.Height = m_curImgHeader.Height;
            }

            // The fit factor is recomputed on every call, so resizing the control while in fit
            // mode rescales the image.
            if (m_curZoomIdx == 0)      // Preserving aspect ratio and zoom to the whole image
            {
                m_curZoomFactor = CalcPortraitZoomFactor(m_imagePlotArea.Size);
            }

            int minWidth = (int)((m_curZoomFactor * m_curImgHeader.Width) + 0.5);
            int minHeight = (int)((m_curZoomFactor * m_curImgHeader.Height) + 0.5);
            // Scrollbars are chosen by comparing the full zoomed image with the plot area. The
            // free area below then shrinks by one bar's width on each axis that needs a bar.
            // Example: 1000x800 at zoom 2 in a 565x454 plot area needs both bars, leaving 548x437.
            ShowScrollbars(minWidth > m_imagePlotArea.Width, minHeight > m_imagePlotArea.Height);

            Rectangle maxImageDrawingArea = CalcMaxImageDrawingArea(minWidth > m_imagePlotArea.Width, minHeight > m_imagePlotArea.Height);
            // A plot area smaller than the bars leaves the previous section and drawing area
            // unchanged.
            if (maxImageDrawingArea.Width <= 0 || maxImageDrawingArea.Height <= 0)
            {
                return;
            }

            //Size of image viewing rect depends on max. space available for image drawing and current zoom
            if (maxImageDrawingArea.Width >= minWidth)
            {
                // The whole zoomed width fits, so the section spans the full image width.
                m_curOrgImageViewROI.Width = m_curImgHeader.Width;
            }
            else
            {
                // The free width divided by the zoom is rounded up, so a partly visible pixel at
                // the edge is still drawn; 548 / 2 gives 274.
                m_curOrgImageViewROI.Width = (int)(Math.Ceiling((double)(maxImageDrawingArea.Width / m_curZoomFactor)));
            }

            if (maxImageDrawingArea.Height >= minHeight)
            {
                m_curOrgImageViewROI.Height = m_curImgHeader.Height;
            }
            else
            {
                // Same rounding up for the height; 437 / 2 = 218.5 gives 219.
                m_curOrgImageViewROI.Height = (int)(Math.Ceiling((double)(maxImageDrawingArea.Height / m_curZoomFactor)));
            }

            if (m_curOrgImageViewROI.Width > m_curImgHeader.Width)
            {
                m_curOrgImageViewROI.Width = m_curImgHeader.Width;
            }

            if (m_curOrgImageViewROI.Height > m_curImgHeader.Height)
            {
                m_curOrgImageViewROI.Height = m_curImgHeader.Height;
            }

            //OrgImageViewROI size has changed when zooming - adjust center of OrgImageViewROI according to zoom center
            if (m_lastZoomImgCoord.X != -1)
            {
                // Example: a centre of (500, 400) with a 274x219 section gives an origin of (363,
                // 291).
                m_curOrgImageViewROI.X = m_lastZoomImgCoord.X - m_curOrgImageViewROI.Width / 2;
                m_curOrgImageViewROI.Y = m_lastZoomImgCoord.Y - m_curOrgImageViewROI.Height / 2;

                m_lastZoomImgCoord.X = -1;
                m_lastZoomImgCoord.Y = -1;

                //Make sure new org image roi fits into image's width and height
                if ((m_curOrgImageViewROI.X + m_curOrgImageViewROI.Width) > m_curImgHeader.Width + 1)
                {
                    m_curOrgImageViewROI.X = m_curImgHeader.Width + 1 - m_curOrgImageViewROI.Width;
                }
                if ((m_curOrgImageViewROI.Y + m_curOrgImageViewROI.Height) > m_curImgHeader.Height + 1)
                {
                    m_curOrgImageViewROI.Y = m_curImgHeader.Height + 1 - m_curOrgImageViewROI.Height;
                }
            }

            //Make sure new org image roi fits into image's width and height
            if ((m_curOrgImageViewROI.X + m_curOrgImageViewROI.Width) > m_curImgHeader.Width)
            {
                // A section that reaches past the image is shortened rather than moved, so its
                // origin stays where the scroll or zoom put it.
                m_curOrgImageViewROI.Width = m_curImgHeader.Width - m_curOrgImageViewROI.X;
            }
            if ((m_curOrgImageViewROI.Y + m_curOrgImageViewROI.Height) > m_curImgHeader.Height)
            {
                m_curOrgImageViewROI.Height = m_curImgHeader.Height - m_curOrgImageViewROI.Y;
            }
            // An origin made negative by centring near the left or top edge is set to 0; the width
            // and height were already set above.
            if (m_curOrgImageViewROI.X < 0)
            {
                m_curOrgImageViewROI.X = 0;
            }
            if (m_curOrgImageViewROI.Y < 0)
            {
                m_curOrgImageViewROI.Y = 0;
            }

            //Now calc size of image and offset of image in viewing area
            m_curImageDrawingArea.Location = maxImageDrawingArea.Location;
            // The drawing area starts at the top left of the free area and is the section size
            // times the zoom, rounded; 274 at zoom 2 gives 548.
            m_curImageDrawingArea.Width = (int)(m_curOrgImageViewROI.Width * m_curZoomFactor + 0.5);
            m_curImageDrawingArea.Height = (int)(m_curOrgImageViewROI.Height * m_curZoomFactor + 0.5);
            // Centring applies only on an axis where the whole zoomed image fits. Example: 800 px
            // at 0.565 gives a height of 452 in 454, so the image is offset by 1.
            if (minWidth <= maxImageDrawingArea.Width)
            {
                m_curImageDrawingArea.X += Math.Max(0, (maxImageDrawingArea.Width - m_curImageDrawingArea.Width) / 2);
            }
            if (minHeight <= maxImageDrawingArea.Height)
            {
                m_curImageDrawingArea.Y += Math.Max(0, (maxImageDrawingArea.Height - m_curImageDrawingArea.Height) / 2);
            }
        }


        /// <summary>
        /// Acts only when a bar's state changes, so repeated calls with the same arguments leave
        /// the bars where they are. Showing a bar sizes and places it from the plot area; hiding a
        /// bar disables it and moves it to the client edge, out of view.
        /// </summary>
        private void ShowScrollbars(bool showHScrollbar, bool showVScrollbar)
        {
            //Show or hide horizontal scrollbar
            Point sbPt = m_HScrollBar.Location;
            Size sbSize = m_HScrollBar.Size;
            if (showHScrollbar && !IsHScrollbarActive)
            {
                m_HScrollBar.Enabled = true;
                // The width of a newly shown horizontal bar depends on the requested vertical
                // state, not on the vertical bar's current state.
                if (showVScrollbar)
                {
                    sbSize.Width = m_imagePlotArea.Width - SCROLLBAR_SIZE;
                }
                else
                {
                    sbSize.Width = m_imagePlotArea.Width;
                }
                sbPt.Y = m_imagePlotArea.Bottom - SCROLLBAR_SIZE;
                m_HScrollBar.Size = sbSize;
                m_HScrollBar.Location = sbPt;
            }
            else if (!showHScrollbar && IsHScrollbarActive)
            {
                Rectangle cls = this.ClientRectangle;
                sbPt.Y = cls.Bottom;
                m_HScrollBar.Enabled = false;
                m_HScrollBar.Size = sbSize;
                m_HScrollBar.Location = sbPt;
            }

            //Show or hide vertical scrollbar
            sbPt = m_VScrollBar.Location;
            sbSize = m_VScrollBar.Size;
            if (showVScrollbar && !IsVScrollbarActive)
            {
                m_VScrollBar.Enabled = true;
                if (showHScrollbar)
                {
                    sbSize.Height = m_imagePlotArea.Height - SCROLLBAR_SIZE;
                }
                else
                {
                    sbSize.Height = m_imagePlotArea.Height;
                }
                sbPt.X = m_imagePlotArea.Right - SCROLLBAR_SIZE;
                m_VScrollBar.Size = sbSize;
                m_VScrollBar.Location = sbPt;

            }
            else if (!showVScrollbar && IsVScrollbarActive)
            {
                sbPt.X = this.ClientRectangle.Right;
                m_VScrollBar.Enabled = false;
                m_VScrollBar.Size = sbSize;
                m_VScrollBar.Location = sbPt;
            }
        }

        /// <summary>
        /// Maps each shown bar onto image pixels: the range runs from 0 to the image size and the
        /// page is the section size, so the thumb shows the visible fraction. The small step is a
        /// fifth of the section, and the value is the section origin, so the bar follows pans and
        /// zooms.
        /// </summary>
        private void SetSrollInfos()
        {
            if (m_imgSrc == null || m_curImgHeader == null)
            {
                return;
            }

            if (IsHScrollbarActive)
            {
                m_HScrollBar.Minimum = 0;
                m_HScrollBar.Maximum = m_curImgHeader.Width;
                m_HScrollBar.LargeChange = m_curOrgImageViewROI.Width;
                m_HScrollBar.SmallChange = m_curOrgImageViewROI.Width / 5;
                m_HScrollBar.Value = m_curOrgImageViewROI.X;
            }
            if (IsVScrollbarActive)
            {
                m_VScrollBar.Minimum = 0;
                m_VScrollBar.Maximum = m_curImgHeader.Height;
                m_VScrollBar.LargeChange = m_curOrgImageViewROI.Height;
                m_VScrollBar.SmallChange = m_curOrgImageViewROI.Height / 5;
                m_VScrollBar.Value = m_curOrgImageViewROI.Y;
            }
        }

        /// <summary>
        /// Removes 17 px at the bottom for a horizontal bar and 17 px on the right for a vertical
        /// bar. Callers pass the bar states they plan to use, which may differ from the current
        /// ones.
        /// </summary>
        private Rectangle CalcMaxImageDrawingArea(bool showHScrollbar, bool showVScrollbar)
        {
            Rectangle rc = m_imagePlotArea;
            if (showHScrollbar)
            {
                rc.Height -= SCROLLBAR_SIZE;
            }
            if (showVScrollbar)
            {
                rc.Width -= SCROLLBAR_SIZE;
            }
            return rc;
        }

        /// <summary>
        /// Finds the largest factor at which the whole image fits on both axes, capped at 1 so
        /// small images are not enlarged. Example: 1000x800 in 565x454 gives min(0.565, 0.5675) =
        /// 0.565; 200x100 gives 2.825, which is capped to 1. With no image the result is 1.
        /// </summary>
        private float CalcPortraitZoomFactor(Size maxImageDrawSize)
        {
            float zoomFactor = 1.0f;

            if (m_curImgHeader != null)
            {
                //Find "best" zoom factor that fits image data AND plot area as good as possible
                float zoomFactorX = (float) maxImageDrawSize.Width/ (float) m_curImgHeader.Width;
                float zoomFactorY = (float) maxImageDrawSize.Height/ (float) m_curImgHeader.Height;
                zoomFactor = Math.Min(zoomFactorX, zoomFactorY);
                if (zoomFactor > 1.0f)
                {
                    zoomFactor = 1.0f;
                }
            }

            return zoomFactor;
        }

        /// <summary>
        /// The drawing surface has no Graphics and serves only to map image points to window points
        /// during the test. The first visible and enabled IGOO in list order that reports a hit
        /// point wins.
        /// </summary>
        private void HitTestIGOOs(PointF mousePosWndCoord, out SVIGOO IGOO, out int interactivePtIdx)
        {
            IGOO = null;
            interactivePtIdx = -1;

            //Create dummy drawing surface for hit tests instead of using 'null'
            SVGOODrawingSurface GOODrawingSurface = new SVGOODrawingSurface(null,
                ImgToWndCoord(new Point(0, 0)), m_curZoomFactor);

            lock (this)
            {
                //Iterate over all currently visible and enabled IGOOs
                int idx;
                SVIGOO currIGOO;
                for (idx = 0; idx < m_IGOOList.Count; idx++)
                {
                    currIGOO = m_IGOOList[idx];
                    if (currIGOO.Visible && currIGOO.Enabled)
                    {
                        interactivePtIdx = currIGOO.HitTest(mousePosWndCoord, GOODrawingSurface);
                        if (interactivePtIdx != -1)
                        {
                            //Found IGOO that has been hit
                            IGOO = currIGOO;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inverts the drawing mapping: the window offset from the drawing area is divided by the
        /// zoom, added to the section origin, and truncated toward zero. Example: with area X 10,
        /// origin 100 and zoom 2, window x 30 gives image x 110.
        /// </summary>
        private Point WndToImgCoord(Point ptWnd)
        {
            return new Point((int)(((ptWnd.X - m_curImageDrawingArea.X) / m_curZoomFactor + m_curOrgImageViewROI.X)),
                                (int)(((ptWnd.Y - m_curImageDrawingArea.Y) / m_curZoomFactor + m_curOrgImageViewROI.Y)));
        }

        /// <summary>
        /// Maps an image pixel to the centre of its zoomed square by adding half the zoom. Example:
        /// pixel 110 with area X 10, origin 100 and zoom 2 gives 10 + 20 + 1 = 31. The overlay
        /// renderers receive pixel (0,0) mapped this way as their origin.
        /// </summary>
        private PointF ImgToWndCoord(Point ptImg)
        {
            return new PointF(m_curImageDrawingArea.X + (ptImg.X - m_curOrgImageViewROI.X) * m_curZoomFactor + m_curZoomFactor * 0.5f,
                            m_curImageDrawingArea.Y + (ptImg.Y - m_curOrgImageViewROI.Y) * m_curZoomFactor + m_curZoomFactor * 0.5f);
        }

		#region Events
        /// <summary>
        /// An exception thrown by a handler is caught and dropped, so the mouse handling that
        /// follows still runs.
        /// </summary>
        private void FireOnMouseInteraction(MouseEventArgs args, Keys modifierKeys, Point imgCoord)
        {
            try
            {
                if (OnMouseInteraction != null)
                {
                    OnMouseInteraction(this, new MouseInteractionArgs(args, modifierKeys, imgCoord));
                }
            }
            catch (System.Exception exc)
            {
            }
        }

        /// <summary>
        /// Same catch as for mouse events; the sender is passed through to the handlers unchanged.
        /// </summary>
        private void FireOnIGOOInteraction(Object sender, IGOOInteractionArgs args )
        {
            try
            {
                if (OnIGOOInteraction != null)
                {
                    OnIGOOInteraction(sender, args);
                }
            }
            catch (System.Exception exc)
            {
            }
        }
		#endregion
		#region Nested type: MouseInteractionArgs
        /// <summary>
        /// Carries the original mouse arguments, the modifier keys at the time of the event, and
        /// the event point in image coordinates.
        /// </summary>
        public class MouseInteractionArgs : EventArgs
        {
            private MouseEventArgs m_mouseEventArgs;
            private Keys m_modifierKeys;
            private Point m_imgCoord;

            public MouseInteractionArgs(MouseEventArgs mouseEventArgs, Keys modifierKeys, Point imgCoord)
            {
                m_mouseEventArgs = mouseEventArgs;
                m_modifierKeys = modifierKeys;
                m_imgCoord = imgCoord;
            }

            public MouseEventArgs MouseEventArgs
            {
                get
                {
                    return m_mouseEventArgs;
                }
            }

            public Keys ModifierKeys
            {
                get
                {
                    return m_modifierKeys;
                }
            }

            public Point ImgCoord
            {
                get
                {
                    return m_imgCoord;
                }
            }
        }

        #endregion

        #region Nested type: IGOOSelection
        /*
         *  Helper class containing information about currently selected IGOO
         * */
        protected class IGOOSelection
        {
            /// <summary>
            /// The IGOO and the index of its interactive point, as returned by HitTest; the index
            /// is passed to MoveIGOOPt on every drag move.
            /// </summary>
            private SVIGOO m_IGOO;
            private int m_selInteractivePt;


            public IGOOSelection(SVIGOO IGOO, int selInteractivePt)
            {
                m_IGOO = IGOO;
                m_selInteractivePt = selInteractivePt;
            }


            public SVIGOO IGOO
            {
                get
                {
                    return m_IGOO;
                }
            }

            public int SelInteractivePt
            {
                get
                {
                    return m_selInteractivePt;
                }
            }
        }

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Carries the action and the IGOO it concerns.
        /// </summary>
        public class IGOOInteractionArgs : EventArgs
        {
            public enum eAction
            {
                START_DRAG = 0,     //Dragging IGOO has started
                END_DRAG = 1,       //Dragging IGOO has ended
                DRAGGING = 2,       //IGOO is presently being dragged
                /// <summary>
                /// Sent after each paint for every visible IGOO, independent of any mouse action.
                /// </summary>
                PIXEL_UPDATE = 3
            }

            private SVIGOO m_IGOO;
            private eAction m_action;


            public IGOOInteractionArgs(IGOOInteractionArgs.eAction action, SVIGOO IGOO)
            {
                m_action = action;  
                m_IGOO = IGOO;
            }

            public SVIGOO IGOO
            {
                get
                {
                    return m_IGOO;
                }
            }

            public eAction Action
            {
                get
                {
                    return m_action;
                }
            }
        }

        #endregion

        #region Windows Component
        /// <summary>
        /// Creates both scrollbars disabled, which the IsHScrollbarActive and IsVScrollbarActive
        /// checks read as hidden, so the first layout treats both bars as hidden. The designer
        /// positions are replaced by CalcLayout on load and on resize. Double buffering applies to
        /// the full repaint that OnPaint does each time.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_VScrollBar = new System.Windows.Forms.VScrollBar();
            this.m_HScrollBar = new System.Windows.Forms.HScrollBar();
            this.m_popupMenue = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripComboBox1 = new System.Windows.Forms.ToolStripComboBox();
            this.dfsfsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sfdfdfToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dfsfToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_textStatusLine = new System.Windows.Forms.Label();
            this.m_popupMenue.SuspendLayout();
            this.SuspendLayout();
            this.m_VScrollBar.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_VScrollBar.Enabled = false;
            this.m_VScrollBar.Location = new System.Drawing.Point(548, 0);
            this.m_VScrollBar.Name = "m_VScrollBar";
            this.m_VScrollBar.Size = new System.Drawing.Size(SCROLLBAR_SIZE, 442);
            this.m_VScrollBar.TabIndex = 0;
            this.m_VScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.OnVScroll);
            // 
            // m_HScrollBar
            // 
            this.m_HScrollBar.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_HScrollBar.Enabled = false;
            this.m_HScrollBar.Location = new System.Drawing.Point(0, 425);
            this.m_HScrollBar.Name = "m_HScrollBar";
            this.m_HScrollBar.Size = new System.Drawing.Size(548, SCROLLBAR_SIZE);
            this.m_HScrollBar.TabIndex = 1;
            this.m_HScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.OnHScroll);
            // m_popupMenue
            this.m_popupMenue.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox1,
            this.dfsfsToolStripMenuItem,
            this.sfdfdfToolStripMenuItem,
            this.dfsfToolStripMenuItem});
            this.m_popupMenue.Name = "m_popupMenue";
            this.m_popupMenue.Size = new System.Drawing.Size(182, 95);
            // 
            // toolStripComboBox1
            // 
            this.toolStripComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox1.Items.AddRange(new object[] {
            "Full range",
            "Auto adjust"});
            this.toolStripComboBox1.Name = "toolStripComboBox1";
            this.toolStripComboBox1.Size = new System.Drawing.Size(121, 21);
            // 
            // dfsfsToolStripMenuItem
            // 
            this.dfsfsToolStripMenuItem.Name = "dfsfsToolStripMenuItem";
            this.dfsfsToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.dfsfsToolStripMenuItem.Text = "dfsfs";
            // 
            // sfdfdfToolStripMenuItem
            // 
            this.sfdfdfToolStripMenuItem.Name = "sfdfdfToolStripMenuItem";
            this.sfdfdfToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.sfdfdfToolStripMenuItem.Text = "sfdfdf";
            // 
            // dfsfToolStripMenuItem
            // 
            this.dfsfToolStripMenuItem.Name = "dfsfToolStripMenuItem";
            this.dfsfToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.dfsfToolStripMenuItem.Text = "dfsf";
            // textStatusline
            this.m_textStatusLine.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_textStatusLine.Location = new System.Drawing.Point(4, 460);
            this.m_textStatusLine.Name = "m_textStatusLine";
            this.m_textStatusLine.Size = new System.Drawing.Size(35, 13);
            this.m_textStatusLine.TabIndex = 2;
            this.m_textStatusLine.Text = "Empty image";
            // 
            // SVImageView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_textStatusLine);
            this.Controls.Add(this.m_VScrollBar);
            this.Controls.Add(this.m_HScrollBar);
            this.DoubleBuffered = true;
            this.Name = "SVImageView";
            this.Size = new System.Drawing.Size(565, 474);
            this.Load += new System.EventHandler(this.OnLoad);
            this.MouseLeave += new System.EventHandler(this.OnMouseLeave);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.Resize += new System.EventHandler(this.OnResize);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            this.m_popupMenue.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
