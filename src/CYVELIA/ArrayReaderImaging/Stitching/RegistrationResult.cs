using System.Linq;
using System.Drawing;
using CYVELIA.LORROLIO;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// Structure that contain all important parameters of image stitching
    /// </summary>
    public class RegistrationResult
    {
        /// <summary>
        /// Result offset of two images in pixels. Left top corner in image 1
        /// is [0,0] point.
        /// </summary>
        Size _Offset;

        /// <summary>
        /// A zero offset with quality 0 is what the matchers return when no pattern is found.
        /// </summary>
        public RegistrationResult()
        {
           _Offset = new Size();
           Quality = 0.0;
        }

        /// <summary>
        /// Size of image area containing overlapped areas
        /// </summary>
        public Size Offset
        {
            get
            {
                return _Offset;
            }
            set
            {
                _Offset = value;
            }
        }
        /// <summary>
        /// Angle that contain maschet overlap areas
        /// </summary>
        public double Rotation { get; set; }
        /// <summary>
        /// Scaling unused coef in future use
        /// </summary>
        public double Scaling { get; set; }
        /// <summary>
        /// Count of stitching visual realibility; valid from 0 to 1
        /// </summary>
        public double Quality { get; set; }
        /// <summary>
        /// Recomendation size of cutting rectangle in pixels
        /// </summary>
        public Size RecomendedCut { get; set; }
        /// <summary>
        /// Size of overlapping area
        /// </summary>
        public Size OverlapDimensions { get; set; }

        /// <summary>
        /// The start of the overlap inside image1, non-zero only for negative offsets.
        /// </summary>
        public Size OverlapShiftTopLeft { get; set; }

        /// <summary>
        /// The start of the overlap inside image2, non-zero only for positive offsets.
        /// </summary>
        public Size OverlapShiftRightBottom { get; set; }

        /// <summary>
        /// Temporary image that contain sampled overlapping area with measure value;
        /// For use into SVImageStitchResultDrawControl.
        /// Will be included into future upgrade.
        /// </summary>
        public CSVImage OverlapSumAreaLine;
    }
}
