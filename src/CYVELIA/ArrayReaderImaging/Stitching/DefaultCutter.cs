/*
 * Computes, for every tile in a stitched grid, the rectangle to keep from the tile and where that
 * rectangle lands in the output image. Each side that has a registered neighbor is trimmed by
 * about half of the overlap, adjusted by the two tiles' Offset values. Tiles without a neighbor on
 * a side keep that side whole. The global rectangle adds the tile's Position and Offset, and the
 * largest right and bottom values give the output size. The finished grid is then passed with the
 * tiles to an AdaptToHoles step before it is returned.
 */
using System;
using System.Drawing;
using System.Linq;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// Algorithm cuts tile based on tile neighborhood.
    /// </summary>
    public class DefaultCutter: ICutter
    {
        /// <summary>
        /// Post-processing step run once on the complete result grid at the end of Cut, after every
        /// rectangle has been computed.
        /// </summary>
        AdaptToHoles CuttingOptimization = new AdaptToHoles();

        /// <summary>
        /// Cut algorithm
        /// </summary>
        public CutterResult[,] Cut(CutterParameters cutterParams, Tile[,] tileMatrix, out Size resultImageSize, bool BackgroundIsDark)
        {
            // The matrix is indexed [x, y]: dimension 0 is the number of columns and dimension 1
            // the number of rows, so the result grid has the same layout.
            CutterResult[,] result = new CutterResult[tileMatrix.GetLength(0), tileMatrix.GetLength(1)];
            resultImageSize = new Size(0, 0);

            int matrixWidth = tileMatrix.GetLength(0);
            int matrixHeight = tileMatrix.GetLength(1);


            // Cut every tile by its neighborhood
            for (int y = 0; y < matrixHeight; y++)
            {
                for (int x = 0; x < matrixWidth; x++)
                {
                    Tile currentTile = tileMatrix[x, y];

                    CutterResult cutterResult = new CutterResult();
                    
                    Point cutOffset = new Point(0, 0);
                    // Each tile starts from its full size at offset (0, 0), and each edge that is
                    // present trims one side.
                    Size cutedSize = currentTile.Size;

                    Edge edge = null;

                    int neighborTileX;
                    int neighborTileY;
                    //----------------------
                    if (currentTile.Edges.ContainsKey(Tile.eTileNeighbor.Top))
                    {
                        edge = currentTile.Edges[Tile.eTileNeighbor.Top];
                        // Converts the edge's ImageId into the neighbor's column and row, using
                        // the column count, so that the neighbor's Offset can be read.
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighborTileX, out neighborTileY);

                        // The arithmetic is done in long, so a negative difference stays negative
                        // before the halving. Example: an edge height of 100, a current
                        // Offset.Height of 4 and a neighbor Offset.Height of 0 give floor(96 / 2)
                        // = 48 rows removed at the top.
                        cutOffset.Y = (int)Math.Floor(((long)edge.Image.GetHeight() - currentTile.Offset.Height + tileMatrix[neighborTileX, neighborTileY].Offset.Height) / 2.0);
                        cutedSize.Height -= cutOffset.Y;
                    }
                    //----------------------
                    if (currentTile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
                    {
                        edge = currentTile.Edges[Tile.eTileNeighbor.Left];
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighborTileX, out neighborTileY);

                        cutOffset.X = (int)Math.Floor(((long)edge.Image.GetWidth() - currentTile.Offset.Width + tileMatrix[neighborTileX, neighborTileY].Offset.Width) / 2.0);
                        cutedSize.Width -= cutOffset.X;
                    }
                    //----------------------
                    if (currentTile.Edges.ContainsKey(Tile.eTileNeighbor.Bottom))
                    {
                        edge = currentTile.Edges[Tile.eTileNeighbor.Bottom];
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighborTileX, out neighborTileY);

                        // Uses ceil where the top cut uses floor, with the same value. Example: if
                        // the tile above uses 101 for this value, it drops ceil(101 / 2) = 51 rows
                        // at its bottom and the tile below drops floor(101 / 2) = 50 rows at its
                        // top, so the two cuts add up to 101.
                        cutedSize.Height -= (int)Math.Ceiling(((long)edge.Image.GetHeight() + currentTile.Offset.Height - tileMatrix[neighborTileX, neighborTileY].Offset.Height) / 2.0);
                    }
                    //----------------------
                    if (currentTile.Edges.ContainsKey(Tile.eTileNeighbor.Right))
                    {
                        edge = currentTile.Edges[Tile.eTileNeighbor.Right];
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighborTileX, out neighborTileY);

                        cutedSize.Width -= (int)Math.Ceiling(((long)edge.Image.GetWidth() + currentTile.Offset.Width - tileMatrix[neighborTileX, neighborTileY].Offset.Width) / 2.0);
                    }
                    //----------------------
                    Point globalOffset = cutOffset;
                    // The global origin is the local cut offset plus the tile's grid Position and
                    // its optimized Offset.
                    globalOffset.Offset(currentTile.Position);
                    globalOffset.Offset(currentTile.Offset.Width, currentTile.Offset.Height);

                    //----------------------
                    cutterResult.Roi = new Rectangle(cutOffset, cutedSize);
                    cutterResult.GlobalRoi = new Rectangle(globalOffset, cutedSize);

                    result[x, y] = cutterResult;

                    // The output size is the farthest right and bottom edge of any global
                    // rectangle, so tiles that extend past the last column or row still fit.
                    resultImageSize.Width = Math.Max(resultImageSize.Width, cutterResult.GlobalRoi.Right);
                    resultImageSize.Height = Math.Max(resultImageSize.Height, cutterResult.GlobalRoi.Bottom);
                }
            }


            // Runs after resultImageSize is fixed, so any change this step makes to the rectangles
            // does not change the reported size.
            CuttingOptimization.AdaptCuttingEdgeToHoles(result, tileMatrix);

            return result;
        }


    }
}
