/*
 * Declares the final stitching step: one call receives the per-tile cutter results, the tile
 * matrix, a tile image source and a sink for the result.
 */
using CYVELIA.ArrayReaderImaging.ImageSink;
using CYVELIA.ArrayReaderImaging.ImageSource;
using CYVELIA.ArrayReaderImaging.Stitching.Cutter;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    public interface IComposer
    {
        void Compose(
            CutterResult[,] cutterResults,
            Tile[,] tileMatrix,
            IImageSource tileImageSource,
            IImageSink resultImageSink);
    }
}
