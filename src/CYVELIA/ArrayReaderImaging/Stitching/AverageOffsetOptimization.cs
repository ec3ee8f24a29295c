/*
 * Replaces each tile's Offset with the rounded mean of the positions implied by its Top and Left
 * neighbours. Each such position is the neighbour's current Offset plus the registration offset
 * stored on the shared edge. Tiles are visited row by row and each new Offset is written back at
 * once, so a neighbour visited earlier in the same pass contributes its already updated value.
 */
using System;
using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    public class AverageOffsetOptimization : ITilePositionOptimization
    {
        public void Init(Size maxOffset)
        {
        }

        public void Optimize(Tile[,] tileMatrix)
        {
            int xDim = tileMatrix.GetLength(0);
            int yDim = tileMatrix.GetLength(1);

            for (int y = 0; y < yDim; ++y)
                for (int x = 0; x < xDim; ++x)
                {
                    var tile = tileMatrix[x,y];
                    Edge edge = null;

                    int totalWidth = 0;
                    int totalHeight = 0;
                    int neighbourCount = 0;
                    int neighbourX, neighbourY;

                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Top))
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Top];
                        // The neighbour's grid indices are derived from the edge's ImageId and the
                        // grid's x dimension.
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighbourX, out neighbourY);
                        totalWidth += edge.RegistrationResult.Offset.Width + tileMatrix[neighbourX, neighbourY].Offset.Width;
                        // Along the Top edge, the neighbour's own Offset is added on both axes,
                        // as it is for the Left edge below.
                        totalHeight += edge.RegistrationResult.Offset.Height + tileMatrix[neighbourX, neighbourY].Offset.Height;
                        neighbourCount++;
                    }

                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Left];
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighbourX, out neighbourY);
                        totalWidth += edge.RegistrationResult.Offset.Width + tileMatrix[neighbourX, neighbourY].Offset.Width;
                        totalHeight += edge.RegistrationResult.Offset.Height + tileMatrix[neighbourX, neighbourY].Offset.Height;
                        neighbourCount++;
                    }


                    int actualWidth = 0;
                    int actualHeight = 0;

                    if (neighbourCount > 0)
                    {
                        // Math.Round uses banker's rounding by default, so a mean of 8.5 becomes 8
                        // and 9.5 becomes 10. For example, Top giving (14, -1) and Left giving (3,
                        // 5) sum to (17, 4) and average to (8, 2).
                        actualWidth = (int) Math.Round(totalWidth/(double)neighbourCount);
                        actualHeight = (int) Math.Round(totalHeight/(double)neighbourCount);
                    }

                    // A tile with neither edge gets Offset (0, 0), which later tiles that
                    // reference it build on.
                    tile.Offset = new Size(actualWidth, actualHeight);
                }
        }
    }
}
