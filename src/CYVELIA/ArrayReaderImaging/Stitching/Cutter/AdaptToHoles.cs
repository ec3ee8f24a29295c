/*
 * Moves the cut lines of the cutter results so that gaps at tile corners are covered by image
 * content instead of staying empty. For each tile with a top and a left neighbour, it compares the
 * global rectangles of this tile and its left, top and top-left neighbours. When a gap shows, it
 * either grows this tile's crop and shrinks a neighbour's by the same amount, or shrinks this
 * tile's crop and grows the neighbour's. Roi and GlobalRoi change together, in place, and later
 * tiles in the row-major scan see changes already made for earlier ones.
 */
using CYVELIA.ArrayReaderImaging.ImageSource;
using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching.Cutter
{
    internal class  AdaptToHoles 
    {
        #region Public methods
        /// <param name="results">the results</param>
        /// <param name="tileMatrix">the tile matrix</param>
        public void AdaptCuttingEdgeToHoles(CutterResult[,] results, Tile[,] tileMatrix)
        {
            int maxX = tileMatrix.GetLength(0);
            int maxY = tileMatrix.GetLength(1);

            for (int y = 0; y < maxY; y++)
            {
                for (int x = 0; x < maxX; x++)
                {
                    Tile tile = tileMatrix[x, y];

                    // Tiles missing a Top or Left edge key are skipped; the x - 1 and y - 1
                    // indexing below relies on tiles in the first row and column lacking one of
                    // these keys.
                    if (!tile.Edges.ContainsKey(Tile.eTileNeighbor.Top) ||
                        !tile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
                    {
                        continue;
                    }

                    // First gap shape: the left neighbour starts lower than this tile, and this
                    // tile starts right of the top-left neighbour's right edge, which leaves an
                    // uncovered corner of holeWidth by holeHeight.
                    if ((results[x - 1, y].GlobalRoi.Top - results[x, y].GlobalRoi.Top) > 0)
                    {
                        if ((results[x, y].GlobalRoi.Left - results[x - 1, y - 1].GlobalRoi.Right) > 0)
                        {
                            int holeWidth = results[x, y].GlobalRoi.Left - results[x - 1, y - 1].GlobalRoi.Right;
                            int holeHeight = results[x - 1, y].GlobalRoi.Top - results[x, y].GlobalRoi.Top;
                            int xIm = 0;

                            // Option 1 grows this tile's crop leftward and needs Roi.X to stay
                            // above zero; option 2 grows the top neighbour's crop downward and
                            // needs its bottom to stay inside that tile's height. When both fit,
                            // the smaller gap size wins, e.g. holeWidth 3 and holeHeight 8 give
                            // option 1, and ties give option 2. If neither fits, xIm stays 0 and
                            // nothing changes.
                            if (((results[x, y].Roi.X - holeWidth > 0) &&
                                    ((results[x, y - 1].Roi.Y + results[x, y - 1].Roi.Height + holeHeight) < tileMatrix[x, y - 1].Size.Height)))
                            {
                                xIm = holeHeight > holeWidth ? 1 : 2;
                            }
                            else if (((results[x, y].Roi.X - holeWidth) > 0))
                            {
                                xIm = 1;
                            }
                            else if (((results[x, y - 1].Roi.Y + results[x, y - 1].Roi.Height + holeHeight) < tileMatrix[x, y - 1].Size.Height))
                            {
                                xIm = 2;
                            }

                            switch (xIm)
                            {
                                case 1:
                                    // Option 1: this tile's crop moves left by holeWidth and
                                    // widens by it, while the left neighbour's crop narrows by the
                                    // same amount; e.g. Roi.X 20 and width 960 with holeWidth 3
                                    // become X 17 and width 963.
                                    results[x, y].Roi = new Rectangle(results[x, y].Roi.X - holeWidth, results[x, y].Roi.Y, results[x, y].Roi.Width + holeWidth, results[x, y].Roi.Height);
                                    results[x, y].GlobalRoi = new Rectangle(results[x, y].GlobalRoi.X - holeWidth, results[x, y].GlobalRoi.Y, results[x, y].GlobalRoi.Width + holeWidth, results[x, y].GlobalRoi.Height);
                                    results[x - 1, y].Roi = new Rectangle(results[x - 1, y].Roi.X, results[x - 1, y].Roi.Y, results[x - 1, y].Roi.Width - holeWidth, results[x - 1, y].Roi.Height);
                                    results[x - 1, y].GlobalRoi = new Rectangle(results[x - 1, y].GlobalRoi.X, results[x - 1, y].GlobalRoi.Y, results[x - 1, y].GlobalRoi.Width - holeWidth, results[x - 1, y].GlobalRoi.Height);
                                    break;
                                case 2:
                                    // Option 2: this tile's crop starts holeHeight lower and loses
                                    // that much height, while the top neighbour's crop extends
                                    // down by holeHeight.
                                    results[x, y].Roi = new Rectangle(results[x, y].Roi.X, results[x, y].Roi.Y + holeHeight, results[x, y].Roi.Width, results[x, y].Roi.Height - holeHeight);
                                    results[x, y].GlobalRoi = new Rectangle(results[x, y].GlobalRoi.X, results[x, y].GlobalRoi.Y + holeHeight, results[x, y].GlobalRoi.Width, results[x, y].GlobalRoi.Height - holeHeight);

                                    results[x, y - 1].Roi = new Rectangle(results[x, y - 1].Roi.X, results[x, y - 1].Roi.Y, results[x, y - 1].Roi.Width, results[x, y - 1].Roi.Height + holeHeight);
                                    results[x, y - 1].GlobalRoi = new Rectangle(results[x, y - 1].GlobalRoi.X, results[x, y - 1].GlobalRoi.Y, results[x, y - 1].GlobalRoi.Width, results[x, y - 1].GlobalRoi.Height + holeHeight);
                                    break;
                            }
                        }
                    }
                    // Second gap shape: the top-left neighbour reaches past this tile's left edge
                    // while this tile starts below that neighbour's bottom. Here holeWidth holds
                    // the vertical gap and holeHeight the horizontal overlap.
                    if (results[x - 1, y - 1].GlobalRoi.Right - results[x, y].GlobalRoi.Left > 0)
                    {
                        if (results[x, y].GlobalRoi.Top - results[x - 1, y - 1].GlobalRoi.Bottom > 0)
                        {
                            int holeWidth = results[x, y].GlobalRoi.Top - results[x - 1, y - 1].GlobalRoi.Bottom;
                            int holeHeight = results[x - 1, y - 1].GlobalRoi.Right - results[x, y].GlobalRoi.Left; ;
                            int xIm = 0;

                            // Option 1 grows this tile's crop upward by holeWidth and needs Roi.Y
                            // to stay above zero; option 2 grows the left neighbour's crop
                            // rightward by holeHeight and needs it to stay inside that tile's
                            // width. When both fit, the smaller value wins, e.g. holeWidth 4 and
                            // holeHeight 10 give option 1, and ties give option 2.
                            if (((results[x, y].Roi.Y - holeWidth > 0) &&
                                    ((results[x - 1, y].Roi.X + results[x - 1, y].Roi.Width + holeHeight) < tileMatrix[x - 1, y].Size.Width)))
                            {
                                xIm = holeWidth < holeHeight ? 1 : 2;
                            }
                            else if (((results[x, y].Roi.Y - holeWidth) > 0))
                            {
                                xIm = 1;
                            }
                            else if (((results[x - 1, y].Roi.X + results[x - 1, y].Roi.Width + holeHeight) < tileMatrix[x - 1, y].Size.Width))
                            {
                                xIm = 2;
                            }

                            switch (xIm)
                            {
                                case 1:
                                    // Option 1: this tile's crop starts holeWidth higher and gains
                                    // that height, and the top neighbour's crop loses the same
                                    // height at its bottom.
                                    results[x, y].Roi = new Rectangle(results[x, y].Roi.X, results[x, y].Roi.Y - holeWidth, results[x, y].Roi.Width, results[x, y].Roi.Height + holeWidth);
                                    results[x, y].GlobalRoi = new Rectangle(results[x, y].GlobalRoi.X, results[x, y].GlobalRoi.Y - holeWidth, results[x, y].GlobalRoi.Width, results[x, y].GlobalRoi.Height + holeWidth);
                                    results[x, y - 1].Roi = new Rectangle(results[x, y - 1].Roi.X, results[x, y - 1].Roi.Y, results[x, y - 1].Roi.Width, results[x, y - 1].Roi.Height - holeWidth);
                                    results[x, y - 1].GlobalRoi = new Rectangle(results[x, y - 1].GlobalRoi.X, results[x, y - 1].GlobalRoi.Y, results[x, y - 1].GlobalRoi.Width, results[x, y - 1].GlobalRoi.Height - holeWidth);
                                    break;
                                case 2:
                                    // Option 2: this tile's crop starts holeHeight further right
                                    // and narrows by it, and the left neighbour's crop widens by
                                    // holeHeight.
                                    results[x, y].Roi = new Rectangle(results[x, y].Roi.X + holeHeight, results[x, y].Roi.Y, results[x, y].Roi.Width - holeHeight, results[x, y].Roi.Height);
                                    results[x, y].GlobalRoi = new Rectangle(results[x, y].GlobalRoi.X + holeHeight, results[x, y].GlobalRoi.Y, results[x, y].GlobalRoi.Width - holeHeight, results[x, y].GlobalRoi.Height);

                                    results[x - 1, y].Roi = new Rectangle(results[x - 1, y].Roi.X, results[x - 1, y].Roi.Y, results[x - 1, y].Roi.Width + holeHeight, results[x - 1, y].Roi.Height);
                                    results[x - 1, y].GlobalRoi = new Rectangle(results[x - 1, y].GlobalRoi.X, results[x - 1, y].GlobalRoi.Y, results[x - 1, y].GlobalRoi.Width + holeHeight, results[x - 1, y].GlobalRoi.Height);
                                    break;
                            }
                        }
                    }
                }
            }
        }
        #endregion Public methods
    }
}
