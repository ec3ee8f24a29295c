/*
 * Placeholder optimizer whose Init and Optimize do nothing, leaving every tile offset unchanged.
 */
namespace CYVELIA.ArrayReaderImaging.Stitching.Optimizer
{
    using System.Drawing;

    public class DefaultTilePositionOptimization : ITilePositionOptimization
    {
        public void Init(Size maxOffset)
        {
        }

        public void Optimize(Tile[,] tileMatrix)
        {
        }
    }
}
