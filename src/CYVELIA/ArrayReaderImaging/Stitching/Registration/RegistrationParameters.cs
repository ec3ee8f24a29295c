/*
 * Bundles the displacement limit, minimum match quality and sample-strip size that registration
 * reads.
 */
using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching.Registration
{
    public class RegistrationParameters
    {
        public Size MaxDisplacementPix { get; set; }
        public double MinQuality { get; set; }
        public Size MatchRegion { get; set; }
    }
}
