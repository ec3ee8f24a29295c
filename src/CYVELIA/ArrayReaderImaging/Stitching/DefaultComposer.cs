/*
 * Builds the stitched image tile by tile in row order. For each tile it copies the cut region of
 * the tile's image to that region's global position in the sink, then copies every hole patch the
 * cutter assigned to that tile.
 */
using CYVELIA.ArrayReaderImaging.ImageSource;
using CYVELIA.ArrayReaderImaging.ImageSink;
using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    public class DefaultComposer : IComposer
    {
        public void Compose(CutterResult[,] cutterResults, Tile[,] tileMatrix, IImageSource tileImageSource, IImageSink resultImageSink)
        {
            var xDim = tileMatrix.GetLength(0);
            var yDim = tileMatrix.GetLength(1);

            for (var y = 0; y < yDim; y++)
                for (var x = 0; x < xDim; x++)
                {
                    var tile = tileMatrix[x, y];
                    // The tile image is requested by ImageId with a default Point and the grid's x
                    // dimension. It is disposed once all its regions have been added.
                    using (var tileImage = tileImageSource.GetImage(tile.ImageId, default(Point), xDim))
                    {
                        var cutterResult = cutterResults[x, y];
                        AddToImageSink(resultImageSink, cutterResult.Roi, cutterResult.GlobalRoi, tileImage);

                        foreach (var hole in cutterResult.Holes)
                        {
                            AddToImageSink(resultImageSink, hole.LocalHoleRoi, hole.GlobalHoleRoi, tileImage);
                        }
                    }
                }
        }

        private static void AddToImageSink(IImageSink resultImageSink, Rectangle srcRect, Rectangle dstRect, CYVELIA.LORROLIO.CSVImage tileImage)
        {
            using (var croppedImg = tileImage.GetROI((uint)srcRect.X, (uint)srcRect.Y, (uint)srcRect.Width, (uint)srcRect.Height))
            using (var clone = new CYVELIA.LORROLIO.CSVImage())
            {
                clone.Create(croppedImg);
                // Only dstRect.Location is used, so the size placed is srcRect's size. Both
                // temporary images are disposed as soon as AddImage returns.
                resultImageSink.AddImage(0, clone, dstRect.Location, 0);
            }
        }

    }
}
