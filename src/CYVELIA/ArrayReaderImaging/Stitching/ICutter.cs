using System.Drawing;
using CYVELIA.ArrayReaderImaging.Stitching.Cutter;
using CYVELIA.LORROLIO;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// Calculates the boundaries of all tiles.
    /// </summary>
    public interface ICutter
    {
        /// <summary>
        /// Calculates the boundaries of all tiles.
        /// </summary>
        /// <param name="tiles">Tile matrix.</param>
        /// <param name="resultImageSize">Aggregated size of all cutted tiles.</param>
        CutterResult[,] Cut(Size cutterAreaSize, Tile[,] tiles, out Size resultImageSize, bool BackgroundIsDark);
    }
}
