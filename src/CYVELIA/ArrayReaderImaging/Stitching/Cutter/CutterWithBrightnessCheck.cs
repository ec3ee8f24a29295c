/*
 * Finds where neighbouring tiles should be cut, using the brightness of the pixels where they
 * overlap. CreateEdgeSumImages averages the two tiles' overlap pixels and squeezes the result into
 * a one-pixel profile across the seam. It then takes the darkest or brightest point in a window
 * centred on that profile as the cut, and stores it together with the overlap geometry in each
 * edge's RegistrationResult. Cut runs that step first, so each tile's Offset must already be set.
 * It then reads the stored cutlines back to trim every tile, adds up the size of the result image,
 * and hands all results to FillHoles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CYVELIA.LORROLIO;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.SVReader;
using ImagingProxy = CYVELIA.SVReader.ImagingProxy;
using CYVELIA.Lib.Logging;
using CYVELIA.ArrayReaderImaging.Stitching.Optimizer;
using CYVELIA.ArrayReaderImaging.ImageSource;

namespace CYVELIA.ArrayReaderImaging.Stitching.Cutter
{
	public class CutterWithBrightnessCheck : ICutter
	{
		private readonly FillHoles CuttingOptimization = new FillHoles();
		/// <summary>
		/// For every tile, measures its Top and Left seams. Bottom and Right seams are reached as
		/// the matching edges of those neighbours.
		/// </summary>
		public void CreateEdgeSumImages(Tile[,] tileMatrix, bool BackgroundIsDark, Size cutterAreaSize)
		{
			int columns = tileMatrix.GetLength(0);
			int rows = tileMatrix.GetLength(1);

			// Calculate rcommended cutline and dimensions of all overlapping areas
			for (int row = 0; row < rows; row++)
			{
				for (int column = 0; column < columns; column++)
				{
					Tile myTile = tileMatrix[column, row];

					/* Check the upper edge between two tiles by setting "imageUpper" to pixels
					 * of the bottom edge of the Tile on the top line together with "imageLower"
					 */
					Edge edge;
					int col;
					int r;
					// Tiles in the first row have no Top edge, so this step is skipped for them.
					if (myTile.Edges.ContainsKey(Tile.eTileNeighbor.Top))
					{
						edge = myTile.Edges[Tile.eTileNeighbor.Top];
						// Turns the edge's ImageId into the neighbour's column and row, using the
						// column count of the matrix.
						Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out col, out r);
						Tile lowerNeighbor = tileMatrix[col, r];

						// If there is an overlap area
						{
							// Gives the neighbour's offset relative to this tile. Example: this
							// tile has offset (3,-2) and the neighbour has (5,4), giving (2,6);
							// with a 100x40 edge image the overlap is then 98x34.
							Point offset_near_pos 
								= new Point(-myTile.Offset.Width + lowerNeighbor.Offset.Width,
								-myTile.Offset.Height + lowerNeighbor.Offset.Height);

							Size overlapDimensions = new Size(
								// overlap width
								(int)(edge.Image.GetWidth() - Math.Abs(offset_near_pos.X)),
								// overlap height
								(int)(edge.Image.GetHeight() - Math.Abs(offset_near_pos.Y)));

							// Positive parts of the shift move the start of this tile's ROI, and
							// negative parts move the start of the neighbour's ROI. Both ROIs then
							// cover the same overlap. In the example, the top-left shift is (2,6)
							// and the right-bottom shift is (0,0).
							Size OverlapShiftTopLeft = new Size(
								offset_near_pos.X > 0 ? offset_near_pos.X : 0,
								offset_near_pos.Y > 0 ? offset_near_pos.Y : 0);
							Size OverlapShiftRightBottom = new Size(
								offset_near_pos.X < 0 ? Math.Abs(offset_near_pos.X) : 0,
								offset_near_pos.Y < 0 ? Math.Abs(offset_near_pos.Y) : 0);

							// The maximum possible overlap dimension (see computation of cutter position below)
							Size maxOverlapDimension = new Size(
								Math.Min(overlapDimensions.Width, cutterAreaSize.Width),
								Math.Min(overlapDimensions.Height, cutterAreaSize.Height));

							// Calculate overlap areas
							if (overlapDimensions.Width >= 0 && overlapDimensions.Height >= 0)
							{
								// A negative width or height means the shifts leave no shared
								// pixels, which is handled by the else branch below.
								using (CSVImage sourceROI = CSVImageFactory.Create())
								using (CSVImage destinationROI = CSVImageFactory.Create())
								using (CSVImage SumImage = CSVImageFactory.Create()) {
									// Takes the neighbour's Bottom edge image, which covers the
									// same strip seen from the other tile. The code assumes that
									// edge exists.
									Edge lowerEdge = lowerNeighbor.Edges[Tile.eTileNeighbor.Bottom];
									// Keeps a second reference so that, if AddWeighted hands back
									// a different image through its out parameter, only that new
									// image is disposed below. SumImage itself is disposed by its
									// using block.
									CSVImage tmpSum = SumImage;

									// The two ROIs have the same size, so the weighted add can
									// pair them pixel by pixel.
									CSVImageROI imgROIA = edge.Image.GetROI((uint)OverlapShiftTopLeft.Width, (uint)OverlapShiftTopLeft.Height, (uint)overlapDimensions.Width, (uint)overlapDimensions.Height);
									CSVImageROI imgROIB = lowerEdge.Image.GetROI((uint)OverlapShiftRightBottom.Width, (uint)OverlapShiftRightBottom.Height, (uint)overlapDimensions.Width, (uint)overlapDimensions.Height);
									sourceROI.Create(imgROIA);
									destinationROI.Create(imgROIB);

									using (CSVImage tmpSumHeight = CSVImageFactory.Create())
									{
										// The 16-bit profile is one pixel wide and as tall as the
										// overlap, with one value for each row of the seam.
										tmpSumHeight.Create(1, (uint)overlapDimensions.Height, 16, 1, true);  // Bpc, bFillZero
										tmpSum.Create((uint)overlapDimensions.Width, (uint)overlapDimensions.Height, 16, 1, true);  // Bpc, bFillZero
										// Weights of 0.5 and 0.5 give the mean of the two tiles at
										// each pixel.
										ImagingProxy.SVArithmetic.AddWeighted(sourceROI.GetROI(), 0.5, destinationROI.GetROI(), 0.5, 0, out tmpSum);
										// A bilinear resize down to width 1 turns each averaged
										// row into a single value.
										SVGeometry.Resize(tmpSum.GetROI(), tmpSumHeight.GetROI(), SVGeometry.eInterpolationMode.eIM_BILINEAR);
										if (tmpSum != null && !ReferenceEquals(tmpSum, SumImage)) tmpSum.Dispose();

										// Find the edge of the single tiles in the overlap area
										uint ySumChannelBorigin = (uint)((tmpSumHeight.GetHeight() - maxOverlapDimension.Height) / 2.0 + 0.5);

										// The search window is maxOverlapDimension.Height rows,
										// centred in the profile with its start rounded. Example:
										// an overlap of 34 rows with a cutter height of 20 starts
										// at (34-20)/2+0.5 = 7.5, so at row 7. When the cutter
										// area is at least as tall as the overlap, the start is 0.
										double minVal;
										double maxVal;
										int minX;
										int minY;
										int maxX;
										int maxY;

										// Only the centred window is searched, so the cut cannot
										// fall in the outer parts of the overlap.
										SVStatistics.MinMax(tmpSumHeight.GetROI((uint)0, ySumChannelBorigin, tmpSumHeight.GetWidth(), (uint)maxOverlapDimension.Height),
											out minVal, out maxVal, out minX, out minY, out maxX, out maxY);

										// A dark background takes the darkest row and a light one
										// takes the brightest. The window start is added back, so
										// a minimum at window row 5 gives a cut at overlap row 12.
										// X comes from a one-pixel-wide profile.
										edge.RegistrationResult.RecommendedCut = new Size(BackgroundIsDark ? minX : maxX,
											BackgroundIsDark ? (int)ySumChannelBorigin + minY : (int)ySumChannelBorigin + maxY);

										// Calc width and height overlap areas
										edge.RegistrationResult.OverlapDimensions = overlapDimensions;
										// Cut reads these shifts back later through
										// GetRecommendedCutlineX/Y.
										edge.RegistrationResult.OverlapShiftTopLeft = OverlapShiftTopLeft;
										edge.RegistrationResult.OverlapShiftRightBottom = OverlapShiftRightBottom;
									}
								}
							}
							else
							{
								// With no overlap the cut is (0,0). The overlap size and shift
								// fields are not written here, so they keep whatever they held
								// before.
								edge.RegistrationResult.RecommendedCut =
								new Size(0, 0);
								SVLogger.Info(string.Format("Stitching > cutter: No overlap near tile  ({0} {1}) Top-Bottom", column, row));
							}
						}
					}

					// Check the left edge between two tiles by setting "imageLeft" to pixels
					// of the right edge of the Tile on the left together with "imageRight"
					if (myTile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
					{
						// Works like the Top case with the axes swapped: it uses the neighbour's
						// Right edge, a profile one pixel high, and a horizontal window.
						edge = myTile.Edges[Tile.eTileNeighbor.Left];
						Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out col, out r);
						Tile rightNeighbor = tileMatrix[col, r];

						// If there is an overlap area
						{
							Point offset_near_pos
							= new Point(-myTile.Offset.Width + rightNeighbor.Offset.Width,
							-myTile.Offset.Height + rightNeighbor.Offset.Height);

							Size overlapDimensions = new Size(
								// overlap width
								(int)(edge.Image.GetWidth() - Math.Abs(offset_near_pos.X)),
								// overlap height
								(int)(edge.Image.GetHeight() - Math.Abs(offset_near_pos.Y)));

							Size OverlapShiftTopLeft = new Size(
								offset_near_pos.X > 0 ? offset_near_pos.X : 0,
								offset_near_pos.Y > 0 ? offset_near_pos.Y : 0);
							Size OverlapShiftRightBottom = new Size(
								offset_near_pos.X < 0 ? Math.Abs(offset_near_pos.X) : 0,
								offset_near_pos.Y < 0 ? Math.Abs(offset_near_pos.Y) : 0);

							// The maximum possible overlap dimension (see computation of cutter position below)
							Size maxOverlapDimension = new Size(
								Math.Min(overlapDimensions.Width, cutterAreaSize.Width),
								Math.Min(overlapDimensions.Height, cutterAreaSize.Height));

							// Calculate overlap areas
							if (overlapDimensions.Width >= 0 && overlapDimensions.Height >= 0)
							{
								using (CSVImage sourceROI = CSVImageFactory.Create())
								using (CSVImage destinationROI = CSVImageFactory.Create())
								using (CSVImage SumImage = CSVImageFactory.Create()) {

									Edge rightEdge = rightNeighbor.Edges[Tile.eTileNeighbor.Right];
									CSVImage tmpSum = SumImage;

									CSVImageROI imgROIA = edge.Image.GetROI((uint)OverlapShiftTopLeft.Width, (uint)OverlapShiftTopLeft.Height, (uint)overlapDimensions.Width, (uint)overlapDimensions.Height);
									CSVImageROI imgROIB = rightEdge.Image.GetROI((uint)OverlapShiftRightBottom.Width, (uint)OverlapShiftRightBottom.Height, (uint)overlapDimensions.Width, (uint)overlapDimensions.Height);
									sourceROI.Create(imgROIA);
									destinationROI.Create(imgROIB);

									using (CSVImage tmpSumWidth = CSVImageFactory.Create())
									{
										// The profile is as wide as the overlap and one pixel
										// high, with one value for each column.
										tmpSumWidth.Create((uint)overlapDimensions.Width, 1, 16, 1, true);  // Bpc, bFillZero
										tmpSum.Create((uint)overlapDimensions.Width, (uint)overlapDimensions.Height, 16, 1, true);  // Bpc, bFillZero
										ImagingProxy.SVArithmetic.AddWeighted(sourceROI.GetROI(), 0.5, destinationROI.GetROI(), 0.5, 0, out tmpSum);
										SVGeometry.Resize(tmpSum.GetROI(), tmpSumWidth.GetROI(), SVGeometry.eInterpolationMode.eIM_BILINEAR);
										if (tmpSum != null && !ReferenceEquals(tmpSum, SumImage)) tmpSum.Dispose();

										// Find the edge of the single tiles in the overlap area
										uint xSumChannelBorigin = (uint)((tmpSumWidth.GetWidth() - maxOverlapDimension.Width) / 2.0 + 0.5);

										double minVal;
										double maxVal;
										int minX;
										int minY;
										int maxX;
										int maxY;

										// The window covers maxOverlapDimension.Width columns,
										// starting at the rounded centre offset.
										SVStatistics.MinMax(tmpSumWidth.GetROI((uint)xSumChannelBorigin, (uint)0, (uint)maxOverlapDimension.Width, tmpSumWidth.GetHeight()),
											out minVal, out maxVal, out minX, out minY, out maxX, out maxY);

										// This time the window start is added to X. Y comes from a
										// profile one row high.
										edge.RegistrationResult.RecommendedCut = new Size(BackgroundIsDark ? minX + (int)xSumChannelBorigin
											 : maxX + (int)xSumChannelBorigin, BackgroundIsDark ? minY : maxY);

										// Calc width and height overlap areas
										edge.RegistrationResult.OverlapDimensions = overlapDimensions;
										edge.RegistrationResult.OverlapShiftTopLeft = OverlapShiftTopLeft;
										edge.RegistrationResult.OverlapShiftRightBottom = OverlapShiftRightBottom;
									}
								}
							}
							else
							{
								// With no left-right overlap the cut is (0,0), and the other
								// fields are left as they were.
								edge.RegistrationResult.RecommendedCut =
									new Size(0, 0);
								SVLogger.Info(string.Format("Stitching > cutter: No overlap near tile  ({0} {1}) Left-Right", column, row));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Must run the edge measuring step first, because every cutline read below comes from the
		/// RegistrationResult it writes.
		/// </summary>
		public CutterResult[,] Cut(Size cutterAreaSize, Tile[,] tileMatrix, out Size resultImageSize, bool BackgroundIsDark)
		{
			// Calc edge images
			CreateEdgeSumImages(tileMatrix, BackgroundIsDark, cutterAreaSize);
			CutterResult[,] results = new CutterResult[tileMatrix.GetLength(0), tileMatrix.GetLength(1)];
			// Starts empty and grows to the largest right and bottom edge among all the global
			// rectangles.
			resultImageSize = new Size();

			int columns = tileMatrix.GetLength(0);
			int rows = tileMatrix.GetLength(1);

			// Compute tile cutting
			for (int row = 0; row < rows; row++)
			{
				for (int column = 0; column < columns; column++)
				{
					Tile myTile = tileMatrix[column, row];

					// Initialize tile information for this ROI
					CutterResult cutterResult = new CutterResult();

					// Initial cuttng area
					Point cutterAreaPosition = new Point(0, 0);
					// Each tile starts out whole. Each seam that is present then moves its
					// top-left corner or shrinks its size.
					Size cutterAreaSizeLocal = myTile.Size;

					// Get edges
					Edge edge;
					int col;
					int r;

					// The top cutline becomes the first row kept, and the rows above it are
					// dropped from the height.
					if (myTile.Edges.ContainsKey(Tile.eTileNeighbor.Top))
					{
						edge = myTile.Edges[Tile.eTileNeighbor.Top];
						Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out col, out r);
						cutterAreaPosition.Y = edge.GetRecommendedCutlineY(edge.RegistrationResult.OverlapShiftTopLeft);
						cutterAreaSizeLocal.Height -= cutterAreaPosition.Y;
					}

					if (myTile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
					{
						edge = myTile.Edges[Tile.eTileNeighbor.Left];
						Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out col, out r);
						cutterAreaPosition.X = edge.GetRecommendedCutlineX(edge.RegistrationResult.OverlapShiftTopLeft);
						cutterAreaSizeLocal.Width -= cutterAreaPosition.X;
					}

					// Drops the rows of the bottom edge image that lie below that edge's cutline.
					// Example: an edge height of 40 with a cutline at 15 removes 25 rows.
					if (myTile.Edges.ContainsKey(Tile.eTileNeighbor.Bottom))
					{
						edge = myTile.Edges[Tile.eTileNeighbor.Bottom];
						Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out col, out r);
						cutterAreaSizeLocal.Height -= (int)edge.Image.GetHeight() - edge.GetRecommendedCutlineY(edge.RegistrationResult.OverlapShiftRightBottom);
					}

					// Does the same as the Bottom case for the columns right of the right-hand
					// cutline.
					if (myTile.Edges.ContainsKey(Tile.eTileNeighbor.Right))
					{
						edge = myTile.Edges[Tile.eTileNeighbor.Right];
						Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out col, out r);
						cutterAreaSizeLocal.Width -= (int)edge.Image.GetWidth() - edge.GetRecommendedCutlineX(edge.RegistrationResult.OverlapShiftRightBottom);
					}

					// Global ROI of my currently cutted tile
					Point pos = cutterAreaPosition + new Size(myTile.Position) + myTile.Offset;

					// ROI for the current image
					cutterResult.Roi = new Rectangle(cutterAreaPosition, cutterAreaSizeLocal);
					// The global position is the local cut corner plus the tile's Position and its
					// Offset. Example: a cut at (10,12), Position (500,0) and Offset (3,-2) give
					// (513,10).
					cutterResult.GlobalRoi = new Rectangle(pos, cutterAreaSizeLocal);
					// Starts empty here and is filled by FillHoles.
					cutterResult.Holes = new List<Hole>();

					results[column, row] = cutterResult;

					// Calculate size of stitching result
					resultImageSize.Width = Math.Max(resultImageSize.Width, cutterResult.GlobalRoi.Right);
					resultImageSize.Height = Math.Max(resultImageSize.Height, cutterResult.GlobalRoi.Bottom);
				}
			}

			// Runs only after every tile has a result, so it can see all the cut rectangles at
			// once.
			CuttingOptimization.Fill(results, tileMatrix);
			return results;
		}

	}
}
