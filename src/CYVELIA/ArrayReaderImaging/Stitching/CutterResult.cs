/*
 * Data holder that pairs an image identifier with its region in local and global coordinates and a
 * list of Hole entries, which starts empty rather than null.
 */
using System.Collections.Generic;
using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    public class CutterResult
    {
        public Rectangle GlobalRoi { get; set; }
        public string ImageId { get; set; }
        public Rectangle Roi { get; set; }
        public List<Hole> Holes { get; set; } = new List<Hole>();
    }
}
