using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching.Optimizer
{
    /// <summary>
    /// This class takes only informations of tile reference in top-left corner.
    /// For all other tiles only the inverted offsets are merged for transforming to each tile.
    /// This is the fastest tile-to-tile optimization but also a naive one.
    /// </summary>
    public class TopLeftOffsetOptimization : ITilePositionOptimization
    {
        #region ITilePositionOptimization Members

        /// <summary>
        /// Keeps no state, so maxOffset is not used.
        /// </summary>
        public void Init(Size maxOffset)
        {
        }

        /// <summary>
        /// Goes row by row, left to right, so the left and top neighbours have their offsets
        /// already when a tile is reached.
        /// </summary>
        public void Optimize(Tile[,] tileMatrix)
        {
            // solve from left to right
            int x = tileMatrix.GetLength(0);
            int y = tileMatrix.GetLength(1);
            for (int j = 0; j < y; j++)
                for (int i = 0; i < x; i++)
                {
                    // set offset for top-left tile
                    Tile tile = tileMatrix[i, j];

                    // next tile in line
                    Edge edge = null;

                    // offset x and y
                    int offsetX = 0;
                    int offsetY = 0;

                    // take only offset from top
                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Top) && i == 0)
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Top];

                        // get neighbour
                        int neighbourX;
                        int neighbourY;
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighbourX, out neighbourY);

                        // here we do not have to invert since we go along the line
                        offsetX = edge.RegistrationResult.Offset.Width + tileMatrix[neighbourX, neighbourY].Offset.Width;
                        offsetY = edge.RegistrationResult.Offset.Height + tileMatrix[neighbourX, neighbourY].Offset.Height;
                    }

                    // take only offset from left
                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Left];

                        // get neighbour
                        int neighbourX;
                        int neighbourY;
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighbourX, out neighbourY);

                        // here we do not have to invert since we go along the line
                        offsetX = edge.RegistrationResult.Offset.Width + tileMatrix[neighbourX, neighbourY].Offset.Width;
                        offsetY = edge.RegistrationResult.Offset.Height + tileMatrix[neighbourX, neighbourY].Offset.Height;
                    }

                    // assign offset
                    tile.Offset = new Size(offsetX, offsetY);
                }
        }

        #endregion
    }
}
