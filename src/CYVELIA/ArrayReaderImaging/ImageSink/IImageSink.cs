using System.Drawing;
using CYVELIA.LORROLIO;

namespace CYVELIA.ArrayReaderImaging.ImageSink
{
    /// <summary>
    /// Receives the pieces of a stitched image.
    /// </summary>
    public interface IImageSink
    {
        void CreateResultImage(Size sizeAfterStitching, Size userDefinedROIsize, int bitsPerChannel);

        void AddImage(int id, CSVImage image, Point pos, int tileWidth);
    }
}
