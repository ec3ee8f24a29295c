/*
 * Describes one cell of a microarray grid. It holds an index that can be reassigned, a rectangle
 * fixed at construction, and two settable IGOOBitmap masks, one for spots and one for background.
 */
using System.Drawing;
using CYVELIA.ArrayReaderImaging;

namespace CYVELIA.SVReader.Modes
{
    public class MicroarrayGridItem
    {
        private long m_idx;
        private readonly Rectangle m_Rect;

        public MicroarrayGridItem(long Idx, Rectangle rect)
        {
            m_idx = Idx;
            m_Rect = rect;
        }

        public long Idx
        {
            get { return m_idx; }
            set { m_idx = value; }
        }

        public Rectangle GridRectangle
        {
            get { return m_Rect; }
        }

        public IGOOBitmap SpotMaskIGOO { get; set; }
        public IGOOBitmap BkgMaskIGOO { get; set; }
    }
}
