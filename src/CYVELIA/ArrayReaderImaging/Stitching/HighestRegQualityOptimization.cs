/*
 * Turns pairwise registration results into absolute tile offsets by walking the tile grid row by
 * row. Each tile is chained onto its top or left neighbour, whichever edge reports the higher
 * quality. Tiles above and to the left are visited first, so their offsets are already final when
 * they are read here.
 */
namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// Positions every tile relative to the neighbor (top or left) whose
    /// registration delivered the higher quality.
    /// </summary>
    public class HighestRegQualityOptimization : ITilePositionOptimization
    {
        #region ITilePositionOptimization Members

        public void Init(System.Drawing.Size maxOffset)
        {
            // nothing to do
        }

        public void Optimize(Tile[,] tileMatrix)
        {
            // The first dimension is columns and the second is rows. The same column count is
            // passed to TileXYFromId to turn an edge's image id back into grid coordinates.
            int columns = tileMatrix.GetLength(0);
            int rows = tileMatrix.GetLength(1);

            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    Tile tile = tileMatrix[column, row];
                    Edge edge = null;
                    int offsetX = 0;
                    int offsetY = 0;
                    int neighborX, neighborY;
                    // Starting at zero means that, with no top edge, a left edge wins only if its
                    // quality is above zero. A tile with neither edge, or with no winning edge,
                    // gets offset (0,0).
                    double bestQuality = 0.0;

                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Top))
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Top];
                        bestQuality = edge.RegistrationResult.Quality;
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighborX, out neighborY);
                        // Absolute offset is the neighbour's absolute offset plus the pairwise
                        // offset; e.g. a neighbour at (0,480) with edge offset (3,-2) gives
                        // (3,478).
                        offsetX = edge.RegistrationResult.Offset.Width + tileMatrix[neighborX, neighborY].Offset.Width;
                        offsetY = edge.RegistrationResult.Offset.Height + tileMatrix[neighborX, neighborY].Offset.Height;
                    }

                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Left];
                        // The comparison is strict, so on equal quality the top neighbour's
                        // placement is kept.
                        if (edge.RegistrationResult.Quality > bestQuality)
                        {
                            Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighborX, out neighborY);
                            offsetX = edge.RegistrationResult.Offset.Width + tileMatrix[neighborX, neighborY].Offset.Width;
                            offsetY = edge.RegistrationResult.Offset.Height + tileMatrix[neighborX, neighborY].Offset.Height;
                        }
                    }

                    tile.Offset = new System.Drawing.Size(offsetX, offsetY);
                }
            }
        }

        #endregion
    }
}
