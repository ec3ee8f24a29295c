/*
 * Finds gaps at the corner where four tiles' cut rectangles meet and records, as a Hole, a patch
 * of a nearby tile's image that covers each gap. Fill tests two gap patterns for each tile with
 * Top and Left edges and turns each gap into a global rectangle. FindSourceTile then checks the
 * full placed extent of this tile, [x - 1, y], [x, y - 1] and [x - 1, y - 1], in that order, for
 * one that contains the gap. The hole is stored in the first match's Holes list with both local
 * and global coordinates. If no tile matches, only a log entry is written.
 */
using System;
using CYVELIA.Lib.Logging;
using System.Drawing;
using System.Linq;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    class FillHoles
    {
        public void Fill(CutterResult[,] results, Tile[,] tileMatrix)
        {
            int xDim = tileMatrix.GetLength(0);
            int yDim = tileMatrix.GetLength(1);

            for (int y = 0; y < yDim; y++)
                for (int x = 0; x < xDim; x++)
                {
                    Tile tile = tileMatrix[x, y];

                    // Any tile passing this test must have x and y of at least 1, since results
                    // and tiles at x - 1 and y - 1 are read.
                    if (!(tile.Edges.ContainsKey(Tile.eTileNeighbor.Top) && tile.Edges.ContainsKey(Tile.eTileNeighbor.Left)))
                        continue;

                    // look for hole in top-left corner 
                    if (results[x - 1, y].GlobalRoi.Top - results[x, y].GlobalRoi.Top > 0 && results[x, y].GlobalRoi.Left - results[x - 1, y - 1].GlobalRoi.Right > 0)
                    {
                        // The hole's width is the gap between the diagonal result's right edge and
                        // this tile's left edge. Its height is how far results[x - 1, y] starts
                        // below this tile. For example, Right 100, Left 104 and tops 210 and 200
                        // give a 4 x 10 hole at (100, results[x, y - 1].Bottom).
                        int localX = results[x, y].GlobalRoi.Left - results[x - 1, y - 1].GlobalRoi.Right;
                        int localY = results[x - 1, y].GlobalRoi.Top - results[x, y].GlobalRoi.Top;

                        int hx = results[x - 1, y - 1].GlobalRoi.Right;
                        int hy = results[x, y - 1].GlobalRoi.Bottom;

                        var holeRoi = new Rectangle(hx, hy, localX, localY);

                        FindSourceTile(results, tileMatrix, x, y, holeRoi);
                    }

                    // look for hole in bottom-right corner
                    if (results[x - 1, y - 1].GlobalRoi.Right - results[x, y].GlobalRoi.Left > 0 && results[x, y].GlobalRoi.Top - results[x - 1, y - 1].GlobalRoi.Bottom > 0)
                    {
                        // Here localX holds the vertical gap and localY the horizontal overlap, so
                        // the rectangle below takes width localY and height localX. Its origin is
                        // the right edge of results[x - 1, y] and the bottom of the diagonal
                        // result.
                        int localX = results[x, y].GlobalRoi.Top - results[x - 1, y - 1].GlobalRoi.Bottom;
                        int localY = results[x - 1, y - 1].GlobalRoi.Right - results[x, y].GlobalRoi.Left;

                        int hx = results[x - 1, y].GlobalRoi.Right;
                        int hy = results[x - 1, y - 1].GlobalRoi.Bottom;

                        var holeRoi = new Rectangle(hx, hy, localY, localX);

                        FindSourceTile(results, tileMatrix, x, y, holeRoi);
                    }

                }
        }

        private static void FindSourceTile(CutterResult[,] results, Tile[,] tileMatrix, int x, int y, Rectangle globalHoleRoi)
        {
            // Each extent is the tile's whole image placed at Position plus Offset, not its cut
            // rectangle, so a hole can be filled with pixels that the cut removed.
            var globalRoiCurrentTile =  new Rectangle(tileMatrix[x,y].Position + tileMatrix[x,y].Offset, tileMatrix[x,y].Size);
            var globalRoiTopTile = new Rectangle(tileMatrix[x-1, y].Position + tileMatrix[x-1, y].Offset, tileMatrix[x-1, y].Size);
            var globalRoiLeftTile = new Rectangle(tileMatrix[x, y-1].Position + tileMatrix[x, y-1].Offset, tileMatrix[x, y-1].Size);
            var globalRoiTopLeftTile = new Rectangle(tileMatrix[x-1, y-1].Position + tileMatrix[x-1, y-1].Offset, tileMatrix[x-1, y-1].Size);

            // Contains requires the hole to lie entirely inside the extent. The current tile is
            // checked first, and a hole covered only partly by each of two tiles is not split.
            if ( globalRoiCurrentTile.Contains(globalHoleRoi) )
            {
                // Local coordinates are the hole's origin minus the tile's placed origin, e.g. a
                // hole at (100, 300) in a tile placed at (90, 250) gives (10, 50).
                var localHoleRoi = new Point(globalHoleRoi.X - globalRoiCurrentTile.X, globalHoleRoi.Y - globalRoiCurrentTile.Y);
                var holeRegion = new Rectangle(localHoleRoi, globalHoleRoi.Size);

                var hole = new Hole(holeRegion, globalHoleRoi);
                results[x, y].Holes.Add(hole);
                return;
            }
            else if (globalRoiTopTile.Contains(globalHoleRoi))
            {
                var localHoleRoi = new Point(globalHoleRoi.X - globalRoiTopTile.X, globalHoleRoi.Y - globalRoiTopTile.Y);
                var holeRegion = new Rectangle(localHoleRoi, globalHoleRoi.Size);

                var hole = new Hole(holeRegion, globalHoleRoi);
                results[x-1, y].Holes.Add(hole);
                return;
            }
            else if (globalRoiLeftTile.Contains(globalHoleRoi))
            {
                var localHoleRoi = new Point(globalHoleRoi.X - globalRoiLeftTile.X, globalHoleRoi.Y - globalRoiLeftTile.Y);
                var holeRegion = new Rectangle(localHoleRoi, globalHoleRoi.Size);

                var hole = new Hole(holeRegion, globalHoleRoi);
                results[x, y-1].Holes.Add(hole);
                return;
            }
            else if (globalRoiTopLeftTile.Contains(globalHoleRoi))
            {
                var localHoleRoi = new Point(globalHoleRoi.X - globalRoiTopLeftTile.X, globalHoleRoi.Y - globalRoiTopLeftTile.Y);
                var holeRegion = new Rectangle(localHoleRoi, globalHoleRoi.Size);

                var hole = new Hole(holeRegion, globalHoleRoi);
                results[x-1, y-1].Holes.Add(hole);
                return;
            }

            // When no candidate contains the whole hole, no Hole is added anywhere.
            SVLogger.Info(string.Format("Stitching > Cutter: No image content found to fill the hole! Tile grid position: ({0},{1})", x, y) );
        }
    }
}
