using CYVELIA.ArrayReaderImaging.Stitching.Registration;
using CYVELIA.LORROLIO;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// The registration matches two images to find a offset.
    /// </summary>
    public interface IRegistration
    {
        /// <summary>
        /// Finds the offset between two images, typically neighbouring tiles with overlapping
        /// borders.
        /// </summary>
        RegistrationResult Match(RegistrationParameters parameters, CSVImage image1, CSVImage image2);
    }
}
