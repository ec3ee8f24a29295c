/*
 * Trims each tile by splitting every overlap in half. It uses only the edge image size and the two
 * tiles' offsets, not pixel values. Tiles are processed row by row. Each one gets a local Roi and
 * a GlobalRoi shifted by its Position and Offset, and the result image size grows to cover every
 * global rectangle. AdaptToHoles then adjusts the finished set of cuts.
 */
using System;
using System.Drawing;
using CYVELIA.ArrayReaderImaging.Stitching.Optimizer;

namespace CYVELIA.ArrayReaderImaging.Stitching.Cutter
{
	public class DefaultCutter : ICutter
	{
		private readonly AdaptToHoles CuttingOptimization = new AdaptToHoles();

		/// <summary>
		/// cutterAreaSize and BackgroundIsDark are taken to match the cutter interface.
		/// </summary>
		public CutterResult[,] Cut(Size cutterAreaSize, Tile[,] tileMatrix, out Size resultImageSize, bool BackgroundIsDark)
		{
			CutterResult[,] results = new CutterResult[tileMatrix.GetLength(0), tileMatrix.GetLength(1)];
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
					Size cutterAreaSizeLocal = myTile.Size;

					// Get edges
					Edge edge;
					int col;
					int r;

					if (myTile.Edges.ContainsKey(Tile.eTileNeighbor.Top))
					{
						edge = myTile.Edges[Tile.eTileNeighbor.Top];
						Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out col, out r);
						// The top row kept is floor((edge height - own offset + neighbour offset)
						// / 2). Example: an edge height of 40, own offset 4 and neighbour offset
						// -2 give 17.
						cutterAreaPosition.Y = (int)Math.Floor(((edge.Image.GetHeight() - myTile.Offset.Height) + tileMatrix[col, r].Offset.Height) / 2.0);
						cutterAreaSizeLocal.Height = cutterAreaSizeLocal.Height - cutterAreaPosition.Y;
					}

					if (myTile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
					{
						edge = myTile.Edges[Tile.eTileNeighbor.Left];
						Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out col, out r);
						// Works like the Top case with widths, so the left half of the overlap is
						// dropped.
						cutterAreaPosition.X = (int)Math.Floor(((edge.Image.GetWidth() - myTile.Offset.Width) + tileMatrix[col, r].Offset.Width) / 2.0);
						cutterAreaSizeLocal.Width = cutterAreaSizeLocal.Width - cutterAreaPosition.X;
					}

					if (myTile.Edges.ContainsKey(Tile.eTileNeighbor.Bottom))
					{
						edge = myTile.Edges[Tile.eTileNeighbor.Bottom];
						Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out col, out r);
						// The upper tile drops the ceiling of the same half that the lower tile
						// drops the floor of. An overlap of 35 rows is therefore split 18 and 17,
						// which leaves no gap and no double row.
						cutterAreaSizeLocal.Height = cutterAreaSizeLocal.Height - (int)Math.Ceiling((edge.Image.GetHeight() + myTile.Offset.Height - tileMatrix[col, r].Offset.Height) / 2.0);
					}

					if (myTile.Edges.ContainsKey(Tile.eTileNeighbor.Right))
					{
						edge = myTile.Edges[Tile.eTileNeighbor.Right];
						Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out col, out r);
						// Rounds up to match the floor on the neighbour's Left side, so the
						// columns of the overlap are fully shared out.
						cutterAreaSizeLocal.Width = cutterAreaSizeLocal.Width - (int)Math.Ceiling((edge.Image.GetWidth() + myTile.Offset.Width - tileMatrix[col, r].Offset.Width) / 2.0);
					}

					// Global ROI of my currently cutted tile
					Point pos = cutterAreaPosition + new Size(myTile.Position) + myTile.Offset;

					// ROI for the current image
					cutterResult.Roi = new Rectangle(cutterAreaPosition, cutterAreaSizeLocal);
					cutterResult.GlobalRoi = new Rectangle(pos, cutterAreaSizeLocal);

					results[column, row] = cutterResult;

					// Calculate size of stitching result
					resultImageSize.Width = Math.Max(resultImageSize.Width, cutterResult.GlobalRoi.Right);
					// Grows the result to the furthest right and bottom edges reached so far.
					resultImageSize.Height = Math.Max(resultImageSize.Height, cutterResult.GlobalRoi.Bottom);
				}
			}

			// Adjusts the cuts only after every tile has its result.
			CuttingOptimization.AdaptCuttingEdgeToHoles(results, tileMatrix);
			return results;
		}
	}
}
