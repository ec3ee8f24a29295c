using CYVELIA.Imaging;
using CYVELIA.LORROLIO;

namespace CYVELIA.ArrayReaderImaging.Algo
{
    /// <summary>
    /// Finds the reference pattern (markers) in an 8 bit image.
    /// </summary>
    public interface IAlgoOrientationDetection
    {
        AlgoOrientationDetectionResult Analyze(CSVImage srcImage8, SVImageBuffer resultImages, bool needMarkerDetectionImage = true);
    }
}
