using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// Class that define parameters for image stitching process
    /// </summary>
    public class RegistrationParameters
    {
        /// <summary>
        /// Maximum displacement value (Pythagoras) of two images in pixels. Typically equal
        /// half size of image.
        /// </summary>
        public Size MaxDisplacementPix {get; set;}
        /// <summary>
        /// Minimum stitching quality needed for continue process
        /// </summary>
        public double MinQuality { get; set; }
        /// <summary>
        /// Size of image area uset to find maximum corelations between overlapped images
        /// </summary>
        public Size MatchRegion { get; set; }
        /// <summary>
        /// In future use
        /// </summary>
        public double MaxRotation { get; set; }
        /// <summary>
        /// In future use
        /// </summary>
        public double MaxScaling { get; set; }
    }
}
