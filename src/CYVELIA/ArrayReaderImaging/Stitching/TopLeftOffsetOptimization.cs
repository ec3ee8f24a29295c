using System.Drawing;
namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// Try to position all matched tiles far left and top.
    /// </summary>
    public class TopLeftOffsetOptimization : ITilePositionOptimization
    {
        /// <summary>
        /// We do nothing here.
        /// </summary>
        public void Init(Size maxOffset)
        {
            return;
        }
        
        /// <summary>
        /// Every tile gets the offset of its left neighbor plus the registration offset of the left edge.
        /// Tiles of the first column take it from their top neighbor.
        /// </summary>
        /// <param name="tileMatrix">two dimensional tile representation.</param>
        public void Optimize(Tile[,] tileMatrix)
        {
            // Tiles are walked row by row, so the left and top neighbours already have their final
            // offsets when a tile is reached.
            int xCount = tileMatrix.GetLength(0);
            int yCount = tileMatrix.GetLength(1);

            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    var current = tileMatrix[x, y];
                    Edge edge = null;

                    int offsetX = 0;
                    int offsetY = 0;

                    // The top neighbour is used only in the first column. In every other column
                    // the left edge below replaces it.
                    if(current.Edges.ContainsKey(Tile.eTileNeighbor.Top) && x == 0)
                    {     
                        edge = current.Edges[Tile.eTileNeighbor.Top];
                        int neighborX, neighborY;
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighborX, out neighborY);
                    
                        // The neighbour's offset plus the edge offset: a left tile at (3,1) with
                        // an edge offset of (2,-1) gives (5,0). Every edge used needs a
                        // registration result.
                        offsetX = edge.RegistrationResult.Offset.Width + tileMatrix[neighborX, neighborY].Offset.Width;
                        offsetY = edge.RegistrationResult.Offset.Height + tileMatrix[neighborX, neighborY].Offset.Height;
                    }
                    if(current.Edges.ContainsKey(Tile.eTileNeighbor.Left))
                    {
                        edge = current.Edges[Tile.eTileNeighbor.Left];
                        int neighborX, neighborY;
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighborX, out neighborY);
                    
                        offsetX = edge.RegistrationResult.Offset.Width + tileMatrix[neighborX, neighborY].Offset.Width;
                        offsetY = edge.RegistrationResult.Offset.Height + tileMatrix[neighborX, neighborY].Offset.Height;
                    }

                    // The tile at (0,0) has neither neighbour, so it stays at (0,0) and anchors
                    // all other tiles.
                    current.Offset = new Size(offsetX, offsetY);
                }
            }
        }
    }
}
