using System.Linq;

namespace CYVELIA.Lib.Imaging
{
    /// <summary>
    /// Selects which interpolation method to use
    /// </summary>
    public enum eSVIPInterpolationMode
    {
        /// <summary>
        /// Nearest neighbor interpolation.  Fast, but pixellated.
        /// </summary>
        NNEIGH = Ipp.eSVIPInterpolationModeIpp.IPPI_INTER_NN,

        /// <summary>
        /// Bilinear interpolation.  Good for zooming in, washes out lines when zooming out.
        /// </summary>
        LINEAR = Ipp.eSVIPInterpolationModeIpp.IPPI_INTER_LINEAR,

        /// <summary>
        /// Bicubic interpolation.  Good for zooming in, washes out lines when zooming out.  
        /// Slighty slower and may produce overshoot from source data.
        /// </summary>
        BICUBIC = Ipp.eSVIPInterpolationModeIpp.IPPI_INTER_CUBIC,

        /// <summary>
        /// Lanczos interpolation.  High quality good for zooming in, washes out lines when zooming out.  
        /// May introduce artifacts under certain conditions.
        /// </summary>
        LANCZOS = Ipp.eSVIPInterpolationModeIpp.IPPI_INTER_LANCZOS,

        /// <summary>
        /// High quality, high performance interpolation for shrinking an image.  
        /// Not recommended for shrink factors less than 1.
        /// </summary>
        SUPERSAMPLE = Ipp.eSVIPInterpolationModeIpp.IPPI_INTER_SUPER
    }

    
}
