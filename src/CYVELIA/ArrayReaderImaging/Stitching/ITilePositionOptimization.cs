using System.Drawing;
using CYVELIA.LORROLIO;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// This interface is used for determining the position of a tile against neighbor tiles.
    /// </summary>
    public interface ITilePositionOptimization
    {
        /// <summary>
        /// Must be called before Optimize; it sets the largest tile offset allowed.
        /// </summary>
        void Init(Size maxOffset);

        /// <summary>
        /// Adjusts tile positions in place inside the matrix.
        /// </summary>
        void Optimize(Tile[,] tileMatrix);
    }
}
