using System.Drawing;
using CYVELIA.SVReader.RackClasses;

namespace CYVELIA.SVReader.Imager
{
    /// <summary>
    /// Parameters for image scan of one area
    /// </summary>
    public class ScanAreaParams
    {
        /// <summary>
        /// All lengths are in mm. The size is the full width and height, not half extents.
        /// </summary>
        public ScanAreaParams(RackLayout.AreaTypeEnum scanAreaType, PointF scanAreaCenterPosMm,
                              SizeF scanAreaSize, double scanAreaZPosMm, SizeF tilesOverlapMm, SizeF maxDisplacementXYMm)
        {
            ScanAreaType = scanAreaType;
            // Converts a center and a size to a top-left rectangle. Example: center (50,30) with
            // size 20x10 gives X=40, Y=25, 20x10.
            ScanAreaMm = new RectangleF(scanAreaCenterPosMm.X - scanAreaSize.Width/2,
                                        scanAreaCenterPosMm.Y - scanAreaSize.Height/2, scanAreaSize.Width,
                                        scanAreaSize.Height);
            ScanAreaZPosMm = scanAreaZPosMm;

            TilesOverlapMm = tilesOverlapMm;
            MaxDisplacementXYMm = maxDisplacementXYMm;
        }

      
        /// <summary>
        /// microarray or multiwell plate
        /// </summary>
        RackLayout.AreaTypeEnum ScanAreaType { get; set;}

        /// <summary>
        /// area in mm
        /// </summary>
        RectangleF ScanAreaMm { get; set; }
       
        /// <summary>
        /// A value indicating the Z position during scanning
        /// </summary>
        double ScanAreaZPosMm { get; set; }

        /// <summary>
        /// overlap between neighbour tiles
        /// </summary>
        SizeF TilesOverlapMm { get; set;}

        /// <summary>
        /// maximal distance mount part can move in X and Y direction
        /// </summary>
        SizeF MaxDisplacementXYMm { get; set; }   

    }
}
