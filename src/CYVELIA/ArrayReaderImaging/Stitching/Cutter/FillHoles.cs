/*
 * Finds the same two corner-gap shapes as AdaptToHoles and records each gap as a Hole on a tile
 * whose uncropped image covers it, leaving the crop rectangles unchanged. Fill scans the grid row
 * by row, builds each gap rectangle in global coordinates and passes it to FindSourceTile.
 * FindSourceTile tries this tile, then its left, top and top-left neighbours, and adds the hole to
 * the first one that fully contains it. Every CutterResult it reaches needs a non-null Holes list.
 */
using CYVELIA.ArrayReaderImaging.ImageSource;
using System.Drawing;
using CYVELIA.Lib.Logging;

namespace CYVELIA.ArrayReaderImaging.Stitching.Cutter
{
    public class FillHoles
    {
        /// <param name="results">the results</param>
        /// <param name="tileMatrix">the tile matrix</param>
        public void Fill(CutterResult[,] results, Tile[,] tileMatrix)
        {
            int maxX = tileMatrix.GetLength(0);
            int maxY = tileMatrix.GetLength(1);

            for (int y = 0; y < maxY; y++)
            {
                for (int x = 0; x < maxX; x++)
                {
                    Tile tile = tileMatrix[x, y];

                    // Only tiles holding both Top and Left edge keys are checked; border tiles are
                    // expected to lack one, which keeps x - 1 and y - 1 in range.
                    if (!tile.Edges.ContainsKey(Tile.eTileNeighbor.Top) ||
                        !tile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
                    {
                        continue;
                    }

                    // Gap where the left neighbour starts below this tile's top and this tile
                    // starts right of the top-left neighbour: it spans from that neighbour's right
                    // edge to this tile's left edge and starts at the top neighbour's bottom.
                    if ((results[x - 1, y].GlobalRoi.Top - results[x, y].GlobalRoi.Top) > 0)
                    {
                        if ((results[x, y].GlobalRoi.Left - results[x - 1, y - 1].GlobalRoi.Right) > 0)
                        {
                            int holeWidth = results[x, y].GlobalRoi.Left - results[x - 1, y - 1].GlobalRoi.Right;

                            int holeHeight = results[x - 1, y].GlobalRoi.Top - results[x, y].GlobalRoi.Top;
                            
                            int xLeft = results[x - 1, y - 1].GlobalRoi.Right;
                            int yTop = results[x, y - 1].GlobalRoi.Bottom;
                            var globalRoi = new Rectangle(xLeft, yTop, holeWidth, holeHeight);

                            FindSourceTile(results, tileMatrix, x, y, globalRoi);
                        }
                    }

                    // Gap where the top-left neighbour reaches past this tile's left edge and ends
                    // above this tile's top: its width is that overlap, and it starts at the left
                    // neighbour's right edge and the top-left neighbour's bottom.
                    if ((results[x - 1, y - 1].GlobalRoi.Right - results[x, y].GlobalRoi.Left) > 0)
                    {
                        if ((results[x, y].GlobalRoi.Top - results[x - 1, y - 1].GlobalRoi.Bottom) > 0)
                        {
                            int holeHeight = results[x, y].GlobalRoi.Top - results[x - 1, y - 1].GlobalRoi.Bottom;
                            
                            int holeWidth = results[x - 1, y - 1].GlobalRoi.Right - results[x, y].GlobalRoi.Left;

                            int xLeft = results[x - 1, y].GlobalRoi.Right;
                            int yTop = results[x - 1, y - 1].GlobalRoi.Bottom;
                            var globalRoi = new Rectangle(xLeft, yTop, holeWidth, holeHeight);

                            FindSourceTile(results, tileMatrix, x, y, globalRoi);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// find the source tile of the hole
        /// </summary>
        /// <param name="results">cutter results to search in</param>
        /// <param name="tileMatrix">the set of tiles</param>
        /// <param name="x">tile x pos</param>
        /// <param name="y">tile y pos</param>
        /// <param name="globalHoleRoi">hole ROI in global coordinate system</param> 
        private static void FindSourceTile(CutterResult[,] results, Tile[,] tileMatrix, int x, int y, Rectangle globalHoleRoi)
        {
            // location and size of tiles in the framework of the final image result
            var roiTile1 = new Rectangle(tileMatrix[x, y].Position + tileMatrix[x, y].Offset, tileMatrix[x, y].Size);
            var roiTile2 = new Rectangle(tileMatrix[x - 1, y].Position + tileMatrix[x - 1, y].Offset, tileMatrix[x - 1, y].Size);
            var roiTile3 = new Rectangle(tileMatrix[x, y - 1].Position + tileMatrix[x, y - 1].Offset,  tileMatrix[x, y - 1].Size);
            var roiTile4 = new Rectangle(tileMatrix[x - 1, y - 1].Position + tileMatrix[x - 1, y - 1].Offset, tileMatrix[x - 1, y - 1].Size);

            // Contains needs the whole hole inside the tile's full, uncropped rectangle, so
            // content cut away as border can fill it; the first tile tried that matches wins.
            if (roiTile1.Contains(globalHoleRoi))
            {
                // The hole is turned into tile-local coordinates by subtracting the tile origin;
                // e.g. a tile at (1880, 40) and a hole at (1900, 700, 5, 6) give a local ROI of
                // (20, 660, 5, 6).
                var localPos = new Point(globalHoleRoi.X - roiTile1.X, globalHoleRoi.Y - roiTile1.Y);
                var localRoi = new Rectangle(localPos, globalHoleRoi.Size);
                var hole = new Hole(localRoi, globalHoleRoi);
                
                results[x, y].Holes.Add(hole);

                return;
            }

            if (roiTile2.Contains(globalHoleRoi))
            {
                var localPos = new Point(globalHoleRoi.X - roiTile2.X, globalHoleRoi.Y - roiTile2.Y);
                var localRoi = new Rectangle(localPos, globalHoleRoi.Size);
                var hole = new Hole(localRoi, globalHoleRoi);

                results[x - 1, y].Holes.Add(hole);
                
                return;
            }


            if (roiTile3.Contains(globalHoleRoi))
            {
                var localPos = new Point(globalHoleRoi.X - roiTile3.X, globalHoleRoi.Y - roiTile3.Y);
                var localRoi = new Rectangle(localPos, globalHoleRoi.Size);
                var hole = new Hole(localRoi, globalHoleRoi);

                results[x, y - 1].Holes.Add(hole);

                return;
            }

            if (roiTile4.Contains(globalHoleRoi))
            {
                var localPos = new Point(globalHoleRoi.X - roiTile4.X, globalHoleRoi.Y - roiTile4.Y);
                var localRoi = new Rectangle(localPos, globalHoleRoi.Size);
                var hole = new Hole(localRoi, globalHoleRoi);

                results[x - 1, y - 1].Holes.Add(hole);

                return;
            }
            // When none of the four tiles covers the gap, it is only logged and stays unfilled.
            SVLogger.Info(string.Format(@"Stitching > Cutter: No image content found to fill the hole! Tile grid position: ({0},{1})", x, y), null);
        }
    }
}
