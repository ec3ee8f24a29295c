using CYVELIA.ArrayReaderImaging.Stitching.Registration;
using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching.Cutter
{
    /// <summary>
    /// A gap in the stitched image, given both in stitched coordinates and in the coordinates of
    /// the tile that supplies its pixels. Both rectangles have the same size.
    /// </summary>
    public class Hole
    {
        public Hole(Rectangle localRoi, Rectangle globalRoi)
        {
            GlobalHoleRoi = globalRoi;
            LocalHoleRoi = localRoi;
        }

        /// <summary>
        /// Hole ROI in global coordinate system
        /// </summary>
        public Rectangle GlobalHoleRoi { get; set; }
        /// <summary>
        /// Hole ROI in local tile coordinate system
        /// </summary>
        public Rectangle LocalHoleRoi { get; set; }
    }
}
