/*
 * Base for a clickable shape on the selection grid: it keeps a center and size, derives a pixel
 * rectangle from them whenever either changes, and leaves painting to subclasses while providing
 * the hit test they all share.
 */
using System.Drawing;
using System.Linq;
using CYVELIA.SVReader.RackClasses;

namespace WinFormsControls.AreaSelection
{
    public abstract class Area
    {
        protected Rectangle _rect;
        private Size _size;
        private Point _center;

        public abstract void Draw(Graphics g);

        /// <summary>
        /// Indexed by the integer value of ScanStatus in Plate.Draw, so only status values 0 to 3
        /// have a color.
        /// </summary>
        protected readonly Color[] _aStatusColors = new Color[4] { Color.Gray, Color.Gold, Color.Lime, Color.Red };

        protected Area(string id, Point center, Size size)
        {
            Id = id;
            Center = center;
            Size = size;
            Border = 2;
            ScanStatus = UcAreaSelection.eAreaScanStatus.INACTIV;
            Selected = false;
            UpdateRect();
        }

        public string Id { get; private set; }

        public Point Center
        {
            get { return _center; }
            set
            {
                _center = value;
                UpdateRect();
            }
        }

        public Size Size
        {
            get { return _size; }
            set
            {
                _size = value;
                UpdateRect();
            }
        }

        private void UpdateRect()
        {
            // Integer halving shifts odd sizes one pixel toward the top left: center 50 with width
            // 11 gives left 45, spanning 45 to 55.
            _rect = new Rectangle(Center.X - Size.Width / 2, Center.Y - Size.Height / 2, Size.Width, Size.Height);
        }

        protected int Border { get; private set; }

        public bool Selected { get; set; }

        public UcAreaSelection.eAreaScanStatus ScanStatus { protected get; set; }

        public bool HitTest(Point mouseCoord)
        {
            return _rect.Contains(mouseCoord);
        }
    }
}
