using System.Drawing;
using CYVELIA.LORROLIO;

namespace CYVELIA.ArrayReaderImaging.ImageSource
{
    /// <summary>
    /// Hands out tile images by tile id; the caller owns the returned image.
    /// </summary>
    public interface IImageSource
    {
        CSVImage GetImage(int id, Point pos, int tileWidth);
    }
}
