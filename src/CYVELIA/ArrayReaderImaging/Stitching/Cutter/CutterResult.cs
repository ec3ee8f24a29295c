using System.Collections.Generic;
using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching.Cutter
{    
    /// <summary>
    /// One tile's placement in the stitched image. Roi is the part of the tile that is kept, and
    /// GlobalRoi is where that part lands. Both always have the same size.
    /// </summary>
    public class CutterResult
    {
        /// <summary>
        /// region of interest of image in global view
        /// </summary>
        public Rectangle GlobalRoi { get; set; }
        /// <summary>
        /// region of interest of the image
        /// </summary>
        public Rectangle Roi { get; set; }
        /// <summary>
        /// holes in the cullter area
        /// </summary>
        public List<Hole> Holes { get; set; }
    }
}
