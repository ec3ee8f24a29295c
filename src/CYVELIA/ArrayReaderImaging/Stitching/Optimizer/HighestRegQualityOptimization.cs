/*
 * Sets each tile's Offset from one neighbour: whichever of its top or left edges has the higher
 * registration quality. The chosen edge's offset is added to that neighbour tile's current Offset,
 * so offsets build up across the grid.
 */
namespace CYVELIA.ArrayReaderImaging.Stitching.Optimizer
{
    using System.Drawing;

    public class HighestRegQualityOptimization : ITilePositionOptimization
    {
        public void Init(Size maxOffset)
        {
        }

        public void Optimize(Tile[,] tileMatrix)
        {
            int length = tileMatrix.GetLength(0);
            int num2 = tileMatrix.GetLength(1);
            // The outer loop runs over the second matrix index and the inner loop over the first;
            // each neighbour's Offset is read as it stands at the moment this tile is visited.
            for (int i = 0; i < num2; i++)
            {
                for (int j = 0; j < length; j++)
                {
                    Tile tile = tileMatrix[j, i];
                    Edge edge = null;
                    int width = 0;
                    int height = 0;
                    double num6 = 0.0;
                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Top))
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Top];
                        num6 = edge.RegistrationResult.Quality;
                        // Maps the edge's ImageId back to a matrix cell to fetch the neighbour
                        // tile.
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out int num8, out int num9);
                        width = edge.RegistrationResult.Offset.Width + tileMatrix[num8, num9].Offset.Width;
                        height = edge.RegistrationResult.Offset.Height + tileMatrix[num8, num9].Offset.Height;
                    }
                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Left];
                        // The left edge wins only on strictly higher quality, so a tie keeps the
                        // top edge.
                        if (edge.RegistrationResult.Quality > num6)
                        {
                            Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out int num10, out int num11);
                            width = edge.RegistrationResult.Offset.Width + tileMatrix[num10, num11].Offset.Width;
                            height = edge.RegistrationResult.Offset.Height + tileMatrix[num10, num11].Offset.Height;
                        }
                    }
                    // A tile with neither edge gets offset (0, 0).
                    tile.Offset = new Size(width, height);
                }
            }
        }
    }
}
