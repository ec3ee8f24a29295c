/*
 * Data holder for one hole's rectangle in two coordinate frames; the constructor takes the local
 * rectangle first, then the global one.
 */
using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    public class Hole
    {
        public Hole(Rectangle localRoi, Rectangle globalRoi)
        {
            GlobalHoleRoi = globalRoi;
            LocalHoleRoi = localRoi;
        }

        public Rectangle GlobalHoleRoi { get; set; }
        public Rectangle LocalHoleRoi { get; set; }
    }
}
