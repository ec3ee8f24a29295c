/*
 * Chooses where neighbouring tiles are cut apart by finding the darkest or brightest line across
 * their overlap, then turns those cut lines into a source and a destination rectangle for every
 * tile. Cut first runs CreateEdgeSumImages, which stores a recommended cut, the overlap size and
 * two shifts in the RegistrationResult of each Top and Left edge. Cut then reads these back
 * through the edges' cutline helpers to trim each tile on every side. Rectangles are placed by
 * Position plus Offset, and the result image size is the furthest right and bottom extent.
 * FillHoles finally attaches patches for corner gaps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CYVELIA.LORROLIO;
using CYVELIA.Lib.Logging;
using CYVELIA.Imaging.OpenCV;
using System.Drawing;
using System.Linq;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    public class CutterWithBrightnessCheck : ICutter
    {
        /// <summary>
        /// Used at the end of Cut to assign each corner gap to a tile whose image can supply the
        /// pixels.
        /// </summary>
        private FillHoles CuttingOptimization = new FillHoles();

        /// <summary>
        /// For each Top and Left edge, averages the overlapping parts of the two strips that face
        /// each other across the seam. It then collapses that average into a one-dimensional
        /// brightness profile and picks the cut position from it. Only Top and Left edges are
        /// written. The neighbour's Bottom or Right strip is only read.
        /// </summary>
        public void CreateEdgeSumImages(Tile[,] tileMatrix, bool BackgroundIsDark, CutterParameters cutterParams)
        {
            var xDim = tileMatrix.GetLength(0);
            var yDim = tileMatrix.GetLength(1);

            for (var y = 0; y < yDim; y++)
                for (var x = 0; x < xDim; x++)
                {
                    var tile = tileMatrix[x, y];

                    Edge edge = null;
                    int neighbourX;
                    int neighbourY;

                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Top))
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Top];
                        Trace.Write("Top; edge.ImageId: " + edge.ImageId);
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighbourX, out neighbourY);
                        // The dictionary indexer throws if the neighbour has no Bottom edge entry.
                        var neighborEdge = tileMatrix[neighbourX, neighbourY].Edges[Tile.eTileNeighbor.Bottom];

                        // pixelShift is the neighbour's Offset minus this tile's Offset, e.g. this
                        // tile at (5, 2) and the neighbour at (8, -1) give (3, -3).
                        var pixelShift = new Size(-tile.Offset.Width + tileMatrix[neighbourX, neighbourY].Offset.Width,
                                                    -tile.Offset.Height + tileMatrix[neighbourX, neighbourY].Offset.Height);

                        // The overlap shrinks by the absolute shift on each axis, so a 100 x 40
                        // strip with shift (3, -3) overlaps by 97 x 37.
                        var overlap = new Size((int)(edge.Image.GetWidth() - Math.Abs(pixelShift.Width)),
                                                (int)(edge.Image.GetHeight() - Math.Abs(pixelShift.Height)));

                        // A positive shift component skips that many pixels at the start of this
                        // tile's strip (shiftTopLeft). A negative one skips them at the start of
                        // the neighbour's strip (clipSize). With (3, -3), this tile's region
                        // starts at (3, 0) and the neighbour's at (0, 3).
                        var clipSize = new Size(pixelShift.Width < 0 ? Math.Abs(pixelShift.Width) : 0,
                                                 pixelShift.Height < 0 ? Math.Abs(pixelShift.Height) : 0);

                        var shiftTopLeft = new Size(pixelShift.Width > 0 ? pixelShift.Width : 0,
                                                     pixelShift.Height > 0 ? pixelShift.Height : 0);

                        // cutSize limits the search window to CutAreaSize but never lets it exceed
                        // the overlap.
                        var cutSize = new Size(Math.Min(overlap.Width, cutterParams.CutAreaSize.Width), Math.Min(overlap.Height, cutterParams.CutAreaSize.Height));

                        // A zero overlap still enters this branch. Only a negative overlap on
                        // either axis counts as no overlap.
                        if (overlap.Width >= 0 && overlap.Height >= 0)
                        {
                            using (var clippedTopTileBg = new CSVImage())
                            using (var clippedBottomTileBg = new CSVImage())
                            using (var sumImage = new CSVImage())
                            {
                                // edgeImage starts as sumImage. AddWeighted returns its result
                                // through an out parameter and may hand back another instance,
                                // which is disposed after the resize, while sumImage is left to
                                // its using block.
                                var edgeImage = sumImage;
                                clippedTopTileBg.Create(edge.Image.GetROI((uint)shiftTopLeft.Width, (uint)shiftTopLeft.Height, (uint)overlap.Width, (uint)overlap.Height));
                                clippedBottomTileBg.Create(neighborEdge.Image.GetROI((uint)clipSize.Width, (uint)clipSize.Height, (uint)overlap.Width, (uint)overlap.Height));

                                using (var resizedImage = new CSVImage())
                                {
                                    resizedImage.Create(1, (uint)overlap.Height, 16, 1, true);
                                    edgeImage.Create((uint)overlap.Width, (uint)overlap.Height, 16, 1, true);
                                    // Each pixel becomes the 50/50 mean of the two strips, so both
                                    // tiles weigh equally in the profile.
                                    SVArithmetic.AddWeighted(clippedTopTileBg.GetROI(), 0.5, clippedBottomTileBg.GetROI(), 0.5, 0, out edgeImage);
                                    // Resizing to one pixel wide reduces every row of the averaged
                                    // overlap to a single value. This gives a vertical profile
                                    // along which a horizontal cut line is searched.
                                    SVGeometry.Resize(edgeImage.GetROI(), resizedImage.GetROI(), SVGeometry.eInterpolationMode.INTER_CUBIC);
                                    if (!ReferenceEquals(edgeImage, sumImage)) edgeImage.Dispose();

                                    // Centres the search window in the profile, rounding half up:
                                    // height 40 with cutSize.Height 20 gives 10, and height 41
                                    // gives 11.
                                    uint cropOffset = (uint)(((double)resizedImage.GetHeight() - cutSize.Height) / 2.0 + 0.5);

                                    double brightest;
                                    double darkest;
                                    int maxX, maxY, minX, minY;

                                    SVStatistics.MinMax(resizedImage.GetROI(0, cropOffset, resizedImage.GetWidth(), (uint)cutSize.Height), out darkest, out brightest,
                                                        out minX, out minY, out maxX, out maxY);

                                    // With a dark background the darkest row is chosen, otherwise
                                    // the brightest. MinMax reports positions relative to the
                                    // window, so cropOffset is added back to Y.
                                    edge.RegistrationResult.RecomendedCut = new Size(BackgroundIsDark ? minX : maxX,
                                                                                      BackgroundIsDark ? (int)cropOffset + minY : (int)cropOffset + maxY);

                                    edge.RegistrationResult.OverlapDimensions = overlap;

                                    // These two shifts are what Cut later hands to the cutline
                                    // helpers for the top or left and for the bottom or right
                                    // side.
                                    edge.RegistrationResult.OverlapShiftTopLeft = shiftTopLeft;
                                    edge.RegistrationResult.OverlapShiftRightBottom = clipSize;
                                }
                            }
                        }
                        else
                        {
                            // With no overlap the cut falls back to (0, 0), and the seam is logged
                            // with the tile's grid position.
                            edge.RegistrationResult.RecomendedCut = new Size(0, 0);
                            SVLogger.Info(string.Format("Stitching > cutter: No overlap near tile  ({0} {1}) Top-Bottom", x, y) );
                        }
                    }

                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Left];
                        Trace.Write("Left; edge.ImageId: " + edge.ImageId);
                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighbourX, out neighbourY);
                        // Follows the Top edge procedure with the axes swapped: this tile's Left
                        // strip is paired with the neighbour's Right strip.
                        var neighborEdge = tileMatrix[neighbourX, neighbourY].Edges[Tile.eTileNeighbor.Right];

                        var pixelShift = new Size(-tile.Offset.Width + tileMatrix[neighbourX, neighbourY].Offset.Width,
                                                    -tile.Offset.Height + tileMatrix[neighbourX, neighbourY].Offset.Height);

                        var overlap = new Size((int)(edge.Image.GetWidth() - Math.Abs(pixelShift.Width)),
                                                (int)(edge.Image.GetHeight() - Math.Abs(pixelShift.Height)));

                        var clipSize = new Size(pixelShift.Width < 0 ? Math.Abs(pixelShift.Width) : 0,
                                                    pixelShift.Height < 0 ? Math.Abs(pixelShift.Height) : 0);

                        var shiftTopLeft = new Size(pixelShift.Width > 0 ? pixelShift.Width : 0,
                                                    pixelShift.Height > 0 ? pixelShift.Height : 0);

                        var cutSize = new Size(Math.Min(overlap.Width, cutterParams.CutAreaSize.Width), Math.Min(overlap.Height, cutterParams.CutAreaSize.Height));

                        if (overlap.Width >= 0 && overlap.Height >= 0)
                        {
                            using (var clippedLeftTileBg = new CSVImage())
                            using (var clippedRightTileBg = new CSVImage())
                            using (var sumImage = new CSVImage())
                            {
                                var edgeImage = sumImage;
                                clippedLeftTileBg.Create(edge.Image.GetROI((uint)shiftTopLeft.Width, (uint)shiftTopLeft.Height, (uint)overlap.Width, (uint)overlap.Height));
                                clippedRightTileBg.Create(neighborEdge.Image.GetROI((uint)clipSize.Width, (uint)clipSize.Height, (uint)overlap.Width, (uint)overlap.Height));

                                using (var resizedImage = new CSVImage())
                                {
                                    // A one-pixel-high profile keeps one value per column, so its
                                    // minimum or maximum gives the x position of a vertical cut
                                    // line.
                                    resizedImage.Create((uint)overlap.Width, 1, 16, 1, true);
                                    edgeImage.Create((uint)overlap.Width, (uint)overlap.Height, 16, 1, true);
                                    SVArithmetic.AddWeighted(clippedLeftTileBg.GetROI(), 0.5, clippedRightTileBg.GetROI(), 0.5, 0, out edgeImage);
                                    SVGeometry.Resize(edgeImage.GetROI(), resizedImage.GetROI(), SVGeometry.eInterpolationMode.INTER_CUBIC);
                                    if (!ReferenceEquals(edgeImage, sumImage)) edgeImage.Dispose();

                                    // Centres the window horizontally with the same half-up
                                    // rounding used for the Top edge.
                                    uint cropOffset = (uint)(((double)resizedImage.GetWidth() - cutSize.Width) / 2.0 + 0.5);

                                    double brightest;
                                    double darkest;
                                    int maxX, maxY, minX, minY;

                                    SVStatistics.MinMax(resizedImage.GetROI(cropOffset, 0, (uint)cutSize.Width, resizedImage.GetHeight()), out darkest, out brightest,
                                                        out minX, out minY, out maxX, out maxY);

                                    // Here the window offset is added to X, the axis the profile
                                    // runs along.
                                    edge.RegistrationResult.RecomendedCut = new Size(BackgroundIsDark ? (int)cropOffset + minX : (int)cropOffset + maxX,
                                                                                     BackgroundIsDark ? minY : maxY);

                                    edge.RegistrationResult.OverlapDimensions = overlap;

                                    edge.RegistrationResult.OverlapShiftTopLeft = shiftTopLeft;
                                    edge.RegistrationResult.OverlapShiftRightBottom = clipSize;
                                }
                            }
                        }
                        else
                        {
                            edge.RegistrationResult.RecomendedCut = new Size(0, 0);
                            SVLogger.Info(string.Format("Stitching > cutter: No overlap near tile  ({0} {1}) Left-Right", x, y) );

                        }
                    }
                }
            return;
        }

        /// <summary>
        /// The trimming below reads the recommended cuts and shifts that CreateEdgeSumImages
        /// stores, so that call must come first. resultImageSize is built up from the global
        /// rectangles of all tiles.
        /// </summary>
        public CutterResult[,] Cut(CutterParameters cutterParams, Tile[,] tileMatrix, out Size resultImageSize, bool BackgroundIsDark)
        {
            CreateEdgeSumImages(tileMatrix, BackgroundIsDark, cutterParams);

            var cutRoi = new CutterResult[tileMatrix.GetLength(0), tileMatrix.GetLength(1)];
            resultImageSize = new Size();

            var xDim = tileMatrix.GetLength(0);
            var yDim = tileMatrix.GetLength(1);
            for (var y = 0; y < yDim; y++)
                for (var x = 0; x < xDim; x++)
                {
                    var tile = tileMatrix[x, y];
                    var newRoiTile = new CutterResult();

                    // Each tile starts as its full image at (0, 0) and is trimmed on every side
                    // that has an edge.
                    var tileRoiLeftTop = new Point(0, 0);
                    var tileRoiSize = tile.Size;

                    Edge edge = null;
                    int neighbourX;
                    int neighbourY;

                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Top))
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Top];

                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighbourX, out neighbourY);

                        // The top cut line becomes the new top of the local rectangle, and the
                        // height loses the same amount.
                        tileRoiLeftTop.Y = edge.GetRecomendedCutlineY(edge.RegistrationResult.OverlapShiftTopLeft);
                        tileRoiSize.Height -= tileRoiLeftTop.Y;
                    }

                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Left];

                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighbourX, out neighbourY);

                        tileRoiLeftTop.X = edge.GetRecomendedCutlineX(edge.RegistrationResult.OverlapShiftTopLeft);
                        tileRoiSize.Width -= tileRoiLeftTop.X;
                    }

                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Bottom))
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Bottom];

                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighbourX, out neighbourY);

                        // On the bottom side only the part of the strip below the cut line is
                        // removed: the strip height minus the cutline. For example, a 40-row strip
                        // with cutline 15 removes 25 rows.
                        tileRoiSize.Height -= ((int)edge.Image.GetHeight() - edge.GetRecomendedCutlineY(edge.RegistrationResult.OverlapShiftRightBottom));
                    }

                    if (tile.Edges.ContainsKey(Tile.eTileNeighbor.Right))
                    {
                        edge = tile.Edges[Tile.eTileNeighbor.Right];

                        Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out neighbourX, out neighbourY);

                        // The right side likewise drops the strip width minus the cutline.
                        tileRoiSize.Width -= ((int)edge.Image.GetWidth() - edge.GetRecomendedCutlineX(edge.RegistrationResult.OverlapShiftRightBottom));
                    }

                    // LocalROI for source 
                    newRoiTile.Roi = new Rectangle(tileRoiLeftTop, tileRoiSize);
                    
                    // GlobalROI for destination
                    var globalLeftTopPoint = tileRoiLeftTop;
                    // GlobalRoi has the same size as Roi. Only its origin is shifted, first by the
                    // tile's Position and then by its Offset.
                    globalLeftTopPoint.Offset(tile.Position);
                    globalLeftTopPoint.Offset(tile.Offset.Width, tile.Offset.Height);
                    newRoiTile.GlobalRoi = new Rectangle(globalLeftTopPoint, tileRoiSize);
                    // Holes must be a non-null list before FillHoles runs, because that step may
                    // add to the list of any of four tiles.
                    newRoiTile.Holes = new List<Hole>();
                    cutRoi[x, y] = newRoiTile;

                    // The output size is the largest Right and Bottom over all tiles. Negative
                    // global coordinates never enlarge it.
                    resultImageSize.Width = Math.Max(resultImageSize.Width, newRoiTile.GlobalRoi.Right);
                    resultImageSize.Height = Math.Max(resultImageSize.Height, newRoiTile.GlobalRoi.Bottom);
                }

            // Runs only once every cutRoi entry exists, since FillHoles reads neighbouring tiles'
            // rectangles and may add a hole to any of them.
            CuttingOptimization.Fill(cutRoi, tileMatrix);

            return cutRoi;
        }
    }
}
