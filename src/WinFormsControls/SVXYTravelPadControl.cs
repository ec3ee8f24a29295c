/*
 * A Windows Forms pad that maps an XY travel range in millimetres onto a pixel area, centred in
 * the control, and draws a camera view rectangle and cross at the current position. Left clicks
 * and SetPos are clamped so the camera rectangle stays inside the area, converted back to
 * millimetres and raised through OnMovementChanged. The drawn and stored position does not move
 * until UpdateDisplayPosition is called, which commits the pending pixel position. SetActiveArea
 * must run before SetCameraViewRect and SetPos, because both use the range and the scale factor it
 * sets.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using CYVELIA.Lib.Logging;

namespace WinFormsControls
{
    public partial class SVXYTravelPadControl : System.Windows.Forms.UserControl
    {

        public class XYMovementChangeEventArgs : EventArgs { public PointF XYPosition { get; set; } }

        /// <summary>
        /// Raised with the requested position in millimetres; handlers run synchronously on the
        /// caller's thread.
        /// </summary>
        public event EventHandler<XYMovementChangeEventArgs> OnMovementChanged;
        
        /// <summary>
        /// Committed position in millimetres, as returned by GetPos; only UpdateDisplayPosition
        /// changes it.
        /// </summary>
        private PointF m_curPosMm = new PointF(0.0f, 0.0f);

        /// <summary>
        /// Committed centre of the camera rectangle in client pixels, used for drawing.
        /// </summary>
        private PointF m_curPosPix;
        /// <summary>
        /// Pending pixel position from the last request; it becomes current only in
        /// UpdateDisplayPosition.
        /// </summary>
        private PointF m_tempPosPix;

        private RectangleF m_activeAreaMm = new RectangleF(0.0f, 0.0f, 0.0f, 0.0f);
        private SizeF m_activeAreaSizePix = new SizeF(1.0F, 1.0F);

        /// <summary>
        /// Camera view size in pixels, truncated to whole pixels.
        /// </summary>
        private Size m_CameraRectSizePix;
        /// <summary>
        /// Rectangle of the camera size centred on the committed pixel position; the corner is
        /// truncated to int.
        /// </summary>
        Rectangle m_CameraViewRectPix 
        {
            get
            {
                Point pt = new Point((int)(m_curPosPix.X - m_CameraRectSizePix.Width / 2.0),
                                     (int)(m_curPosPix.Y - m_CameraRectSizePix.Height / 2.0));

                return (new Rectangle(pt, m_CameraRectSizePix));
            }
        }

        /// <summary>
        /// Pixels per millimetre, shared by every conversion in both directions.
        /// </summary>
        private double m_normFactor = 1.0;


        public SVXYTravelPadControl()
        {
            InitializeComponent();
        }
        
        public void SetActiveArea(RectangleF rectMm)
        {
            SVLogger.Debug(this.GetType().Name + string.Format(".SetActiveArea(): rectMm = {0}", rectMm.ToString()));
            
            m_activeAreaMm = rectMm;

            // Scales by the tighter axis so the whole range fits the control. For example, a
            // 200x100 pixel control and a 400x100 mm range give 0.5 px/mm and a 200x50 pixel area.
            // The factor is not recomputed on resize, so call this after the control has its size.
            m_normFactor = Math.Min(this.ClientRectangle.Width / rectMm.Width, this.ClientRectangle.Height / rectMm.Height);

            m_activeAreaSizePix = new SizeF((rectMm.Width * (float)m_normFactor), rectMm.Height * (float)m_normFactor);
        }

        /// <summary>
        /// Sizes larger than the range are cut to it on each axis before scaling with the same
        /// factor, so the camera rectangle never exceeds the active area.
        /// </summary>
        public void SetCameraViewRect(SizeF CameraViewRect)
        {
            if(CameraViewRect.Width > m_activeAreaMm.Width)
            {
                CameraViewRect.Width = m_activeAreaMm.Width;
            }

            if (CameraViewRect.Height > m_activeAreaMm.Height)
            {
                CameraViewRect.Height = m_activeAreaMm.Height;
            }


            m_CameraRectSizePix = new Size((int)(CameraViewRect.Width * m_normFactor), (int)(CameraViewRect.Height * m_normFactor));
        }

        public PointF GetPos()
        {
            SVLogger.Debug(this.GetType().Name + string.Format(".GetPos(): newPos = {0}", m_curPosMm.ToString()));
            return m_curPosMm;
        }

        /// <summary>
        /// RectangleF.Contains counts the right and bottom edges as outside, so those positions are
        /// logged and ignored.
        /// </summary>
        public void SetPos(PointF newPos)
        {
            if (m_activeAreaMm.Contains(newPos))
            {
                SVLogger.Debug(this.GetType().Name + string.Format(".SetPos(): newPos = {0}", newPos.ToString()));

                // Maps millimetres to client pixels by offset, scale and the area's left-top
                // corner, then clamps like a click would.
                PointF newVal = CalcMouseLocation(new PointF((float)((newPos.X - m_activeAreaMm.X) * m_normFactor + ActiveArea.X),
                                                              (float)((newPos.Y - m_activeAreaMm.Y) * m_normFactor + ActiveArea.Y)));

                UpdateMovementPosition(newVal);
            }
            else
            {
                SVLogger.Debug(this.GetType().Name + string.Format(".SetPos(): newPos = {0} out of range", newPos.ToString()));
            }
        }

        /// <summary>
        /// False when the camera view covers the whole area on both axes, since there is then no
        /// room to move; clicks are ignored and the axes are drawn gray.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return (m_activeAreaSizePix.Width > m_CameraRectSizePix.Width ||
                        m_activeAreaSizePix.Height > m_CameraRectSizePix.Height);
            }
        }

        /// <summary>
        /// Errors while painting are only traced, so a bad state does not break the window's paint
        /// cycle.
        /// </summary>
        private void OnPaint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            try
            {
                Color axesColor = (IsActive) ? Color.LawnGreen : Color.Gray;

                g.FillRectangle(new SolidBrush(Color.DarkBlue), this.ClientRectangle);
                Rectangle ActiveAreaPix = new Rectangle((int)ActiveArea.X, (int)ActiveArea.Y, 
                                                            (int)ActiveArea.Width, (int)ActiveArea.Height);

                g.FillRectangle(new SolidBrush(this.BackColor), ActiveAreaPix);
                g.DrawRectangle(new Pen(Color.Yellow), ActiveAreaPix);

                float curX = m_curPosPix.X;
                float curY = m_curPosPix.Y;

                // The camera rectangle is drawn in outline and then filled with a semi-transparent
                // green.
                g.DrawRectangle(new Pen(axesColor), m_CameraViewRectPix);
                g.FillRectangle(new SolidBrush(Color.FromArgb(100, Color.GreenYellow)), m_CameraViewRectPix);

                g.DrawLine(new Pen(axesColor), curX - 4, curY, curX + 4, curY);
                g.DrawLine(new Pen(axesColor), curX, curY - 4, curX, curY + 4);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("!! Exception SVTravelPadControl.OnPaint: " + ex.ToString());
            }
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (IsActive && e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                PointF pos = CalcMouseLocation((PointF)e.Location);

                UpdateMovementPosition(pos);
            }
        }
        
        /// <summary>
        /// Computed on each use from the current client size, so it stays centred after a resize.
        /// For example, a 200x100 control with a 200x50 area gives a rectangle at (0, 25).
        /// </summary>
        RectangleF ActiveArea
        {
            get 
            {
                RectangleF rect;

                rect = new RectangleF((float)(this.ClientRectangle.Width / 2.0 - m_activeAreaSizePix.Width / 2.0),
                                      (float)(this.ClientRectangle.Height / 2.0 - m_activeAreaSizePix.Height / 2.0),
                                      (float)m_activeAreaSizePix.Width,
                                      (float)m_activeAreaSizePix.Height);
                return rect; 
            }
        }

        /// <summary>
        /// Converts the pixel position to millimetres against the active area's corner and fires
        /// the event, leaving the committed position and display untouched.
        /// </summary>
        private void UpdateMovementPosition(PointF newPosPix)
        {
            m_tempPosPix = new PointF(newPosPix.X, newPosPix.Y);

            PointF newVal = new PointF(m_activeAreaMm.X + (m_tempPosPix.X - ActiveArea.X) / (float)m_normFactor,
                                       m_activeAreaMm.Y + (m_tempPosPix.Y - ActiveArea.Y) / (float)m_normFactor);

            FireOnMovementChanged(newVal);
        }

        /// <summary>
        /// Call after the requested move has been done, typically from an OnMovementChanged
        /// handler; it adopts the pending position, recomputes millimetres and repaints.
        /// </summary>
        public void UpdateDisplayPosition()
        {
            m_curPosPix = m_tempPosPix;

            m_curPosMm = new PointF(m_activeAreaMm.X + (m_curPosPix.X - ActiveArea.X) / (float)m_normFactor,
                                      m_activeAreaMm.Y + (m_curPosPix.Y - ActiveArea.Y) / (float)m_normFactor);

            Invalidate();
        }


        /// <summary>
        /// Keeps the camera rectangle's centre at least half its size away from each edge. For
        /// example, with the area from x 0 to 200 and a 40 pixel camera width, x stays within 20 to
        /// 180, so a click at 10 becomes 20.
        /// </summary>
        private PointF CalcMouseLocation(PointF mouseLocation)
        {
            float leftX = ActiveArea.X;
            float topY = ActiveArea.Y;
            float rightX = leftX + ActiveArea.Width;
            float lowerY = topY + ActiveArea.Height;

            float x = (float)((mouseLocation.X < leftX + m_CameraRectSizePix.Width / 2.0) ? leftX + m_CameraRectSizePix.Width / 2.0 :
                        (mouseLocation.X > rightX - m_CameraRectSizePix.Width / 2.0) ? rightX - m_CameraRectSizePix.Width / 2.0 : mouseLocation.X);

            float y = (float)((mouseLocation.Y < topY + m_CameraRectSizePix.Height / 2.0) ? topY + m_CameraRectSizePix.Height / 2.0 :
                        (mouseLocation.Y > lowerY - m_CameraRectSizePix.Height / 2.0) ? lowerY - m_CameraRectSizePix.Height / 2.0 : mouseLocation.Y);


            PointF res = new PointF(x, y);

            return res;
        }

        /// <summary>
        /// Nothing happens beyond logging when no handler is attached.
        /// </summary>
        private void FireOnMovementChanged(PointF pos)
        {
            SVLogger.Debug(this.GetType().Name + string.Format(".FireOnMovementChanged(): Pos = {0}", pos.ToString()));

            if(OnMovementChanged != null)
            {
                OnMovementChanged(this, new XYMovementChangeEventArgs { XYPosition = pos });
            }
        }
    }
}
