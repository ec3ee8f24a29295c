/*
 * Adjusts the cut rectangles of a tile grid so that gaps at the corner where neighbouring results
 * meet are closed by moving a shared cut line. For each tile with both a Top and a Left edge it
 * tests two gap patterns against the results at [x - 1, y], [x, y - 1] and [x - 1, y - 1]. When it
 * finds a gap it grows one rectangle and shrinks a neighbour by the same amount. Roi and GlobalRoi
 * are changed together in each case, so a result's local and global rectangles keep the same size.
 * The results array is edited in place, and later tiles see the edits made for earlier ones.
 */
using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    class AdaptToHoles
    {
        /// <summary>
        /// Walks the grid row by row, with y outer and x inner. The loop bounds come from
        /// tileMatrix alone, so results must have at least the same dimensions.
        /// </summary>
        public void AdaptCuttingEdgeToHoles(CutterResult[,] results, Tile[,] tileMatrix)
        {
            int xDim = tileMatrix.GetLength(0);
            int yDim = tileMatrix.GetLength(1);

            for (int y = 0; y < yDim; y++)
                for (int x = 0; x < xDim; x++)
                {
                    Tile tile = tileMatrix[x, y];
                    
                    // Only tiles with both a Top and a Left edge go on. For any tile that passes,
                    // x and y must both be at least 1, or the x - 1 and y - 1 indexing below
                    // throws.
                    if (!(tile.Edges.ContainsKey(Tile.eTileNeighbor.Top) && tile.Edges.ContainsKey(Tile.eTileNeighbor.Left)))
                        continue;

                    // move lower/right edge to match image above/left, if hole exists
                    if (results[x - 1, y].GlobalRoi.Top - results[x, y].GlobalRoi.Top > 0 && results[x, y].GlobalRoi.Left - results[x - 1, y - 1].GlobalRoi.Right > 0)
                    {
                        // dx is the horizontal gap between the diagonal result's right edge and
                        // this tile's left edge, e.g. Right 100 and Left 104 give dx = 4. dy is
                        // how far the top of results[x - 1, y] lies below this tile's top. Both
                        // are positive inside this branch.
                        int dx = results[x, y].GlobalRoi.Left - results[x - 1, y - 1].GlobalRoi.Right;
                        int dy = results[x - 1, y].GlobalRoi.Top - results[x, y].GlobalRoi.Top;

                        // Mode 0 leaves everything unchanged, mode 1 shifts by dx and mode 2 by
                        // dy. The first test checks two things: that this tile's Roi can move left
                        // by dx with X staying above 0, and that results[x, y - 1] can grow down
                        // by dy and stay inside its tile height. When both fit, the smaller shift
                        // wins, e.g. dx = 4 and dy = 10 give mode 1. A tie gives mode 2.
                        int mode = 0;

                        if (results[x, y].Roi.X - dx > 0 && results[x, y - 1].Roi.Y + results[x, y - 1].Roi.Height + dy < tileMatrix[x, y - 1].Size.Height )
                            mode = dy > dx ? 1 : 2;
                        else if (results[x, y].Roi.X - dx > 0)
                            mode = 1;
                        else if (results[x, y - 1].Roi.Y + results[x, y - 1].Roi.Height + dy < tileMatrix[x, y - 1].Size.Height)
                            mode = 2; 

                        switch (mode)
                        {
                            case 1: // expand right edge left
                                // This tile's left edge moves left by dx while its right edge
                                // stays put, and results[x - 1, y] gives up the same dx of width
                                // on its right side.
                                results[x, y].Roi = new Rectangle(results[x, y].Roi.X - dx, results[x, y].Roi.Y, results[x, y].Roi.Width + dx, results[x, y].Roi.Height);
                                results[x, y].GlobalRoi = new Rectangle(results[x, y].GlobalRoi.X - dx, results[x, y].GlobalRoi.Y, results[x, y].GlobalRoi.Width + dx, results[x, y].GlobalRoi.Height);

                                results[x - 1, y].Roi = new Rectangle(results[x - 1, y].Roi.X, results[x - 1, y].Roi.Y, results[x - 1, y].Roi.Width - dx, results[x - 1, y].Roi.Height);
                                results[x - 1, y].GlobalRoi = new Rectangle(results[x - 1, y].GlobalRoi.X, results[x - 1, y].GlobalRoi.Y, results[x - 1, y].GlobalRoi.Width - dx, results[x - 1, y].GlobalRoi.Height);
                                break;
                            case 2: // expand bottom edge up
                                // This tile's top moves down by dy and results[x, y - 1] gains dy
                                // at its bottom, so the pair's combined height is unchanged.
                                results[x, y].Roi = new Rectangle(results[x, y].Roi.X, results[x, y].Roi.Y + dy, results[x, y].Roi.Width, results[x, y].Roi.Height - dy);
                                results[x, y].GlobalRoi = new Rectangle(results[x, y].GlobalRoi.X, results[x, y].GlobalRoi.Y + dy, results[x, y].GlobalRoi.Width, results[x, y].GlobalRoi.Height - dy);

                                results[x, y - 1].Roi = new Rectangle(results[x, y - 1].Roi.X, results[x, y - 1].Roi.Y, results[x, y - 1].Roi.Width, results[x, y - 1].Roi.Height + dy);
                                results[x, y - 1].GlobalRoi = new Rectangle(results[x, y - 1].GlobalRoi.X, results[x, y - 1].GlobalRoi.Y, results[x, y - 1].GlobalRoi.Width, results[x, y - 1].GlobalRoi.Height + dy);
                                break;
                            default:
                                break;
                        }
                    }

                    // move left/top edge to match image left/above, if hole exists
                    if (results[x - 1, y - 1].GlobalRoi.Right - results[x, y].GlobalRoi.Left > 0 && results[x, y].GlobalRoi.Top - results[x - 1, y - 1].GlobalRoi.Bottom > 0)
                    {
                        // Here dy is the vertical gap between the diagonal result's bottom and
                        // this tile's top. dx is how far the diagonal result's right edge reaches
                        // past this tile's left edge.
                        int dy = results[x, y].GlobalRoi.Top - results[x - 1, y - 1].GlobalRoi.Bottom;
                        int dx = results[x - 1, y - 1].GlobalRoi.Right - results[x, y].GlobalRoi.Left;
                        
                        // Mode 1 needs this tile's Roi.Y to stay above 0 after moving up by dy.
                        // Mode 2 needs results[x - 1, y] to stay inside its tile width after
                        // widening by dx. When both are possible the smaller shift is chosen, e.g.
                        // dy = 3 and dx = 7 give mode 1. Equal values give mode 2.
                        int mode = 0;

                        if (results[x, y].Roi.Y - dy > 0 && results[x - 1, y].Roi.X + results[x - 1, y].Roi.Width + dx < tileMatrix[x - 1, y].Size.Width)
                            mode = dy < dx ? 1 : 2;
                        else if (results[x, y].Roi.Y - dy > 0)
                            mode = 1;
                        else if (results[x - 1, y].Roi.X + results[x - 1, y].Roi.Width + dx < tileMatrix[x - 1, y].Size.Width)
                            mode = 2;

                        switch (mode)
                        {
                            case 1: // expand left edge up
                                // The top moves up by dy and the height grows by dy, while
                                // results[x, y - 1] loses the same dy from its height.
                                results[x, y].Roi = new Rectangle(results[x, y].Roi.X, results[x, y].Roi.Y - dy, results[x, y].Roi.Width, results[x, y].Roi.Height + dy);
                                results[x, y].GlobalRoi = new Rectangle(results[x, y].GlobalRoi.X, results[x, y].GlobalRoi.Y - dy, results[x, y].GlobalRoi.Width, results[x, y].GlobalRoi.Height + dy);

                                results[x, y - 1].Roi = new Rectangle(results[x, y - 1].Roi.X, results[x, y - 1].Roi.Y, results[x, y - 1].Roi.Width, results[x, y - 1].Roi.Height - dy);
                                results[x, y - 1].GlobalRoi = new Rectangle(results[x, y - 1].GlobalRoi.X, results[x, y - 1].GlobalRoi.Y, results[x, y - 1].GlobalRoi.Width, results[x, y - 1].GlobalRoi.Height - dy);
                                break;
                            case 2: // expand right edge to the right
                                // The left edge moves right by dx and the width shrinks by dx,
                                // while results[x - 1, y] widens by dx.
                                results[x, y].Roi = new Rectangle(results[x, y].Roi.X + dx, results[x, y].Roi.Y, results[x, y].Roi.Width - dx, results[x, y].Roi.Height);
                                results[x, y].GlobalRoi = new Rectangle(results[x, y].GlobalRoi.X + dx, results[x, y].GlobalRoi.Y, results[x, y].GlobalRoi.Width - dx, results[x, y].GlobalRoi.Height );

                                results[x - 1, y].Roi = new Rectangle(results[x - 1, y].Roi.X, results[x - 1, y].Roi.Y, results[x - 1, y].Roi.Width + dx, results[x - 1, y].Roi.Height);
                                results[x - 1, y].GlobalRoi = new Rectangle(results[x - 1, y].GlobalRoi.X, results[x - 1, y].GlobalRoi.Y, results[x - 1, y].GlobalRoi.Width + dx, results[x - 1, y].GlobalRoi.Height);
                                break;
                            default:
                                break;
                        }
                    }
                    
                }


        }
    }
}
