using System;
using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching.Optimizer
{
	/// <summary>
	/// This optimizer calculates the average offset value for each tile by using
	/// offset values of the top and left edges of a tile.
	/// 
	/// Usage:
	/// 
	/// ITilePositionOptimization tileOptimizer = new AverageOffsetOptimization();
	/// tileOptimizer.Optimize(tileMatrix);
	/// </summary>
	public class AverageOffsetOptimization : ITilePositionOptimization
	{
		public void Init(Size maxOffset)
		{
		}

		/// <summary>
		/// Tiles are visited row by row, left to right, so the top and left neighbours already hold
		/// their new offsets when a tile reads them; reordering the loops would average against
		/// stale values.
		/// </summary>
		public void Optimize(Tile[,] tileMatrix)
		{
			int columns = tileMatrix.GetLength(0);
			int rows = tileMatrix.GetLength(1);

			for (int row = 0; row < rows; row++)
			{
				for (int column = 0; column < columns; column++)
				{
					Tile myTile = tileMatrix[column, row];

					Edge edge = null;
					int offsetXsum = 0;
					int offsetYsum = 0;
					int offsetCount = 0;

					int col;
					int r;
					if (myTile.Edges.ContainsKey(Tile.eTileNeighbor.Top))
					{
						edge = myTile.Edges[Tile.eTileNeighbor.Top];
						Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out col, out r);
						offsetXsum += edge.RegistrationResult.Offset.Width + tileMatrix[col, r].Offset.Width;
						// The top edge fixes the position relative to the tile above, so both the
						// X and Y terms add that neighbour's offset.
						offsetYsum += edge.RegistrationResult.Offset.Height + tileMatrix[col, r].Offset.Height;
						offsetCount++;
					}

					if (myTile.Edges.ContainsKey(Tile.eTileNeighbor.Left))
					{
						edge = myTile.Edges[Tile.eTileNeighbor.Left];
						Tile.TileXYFromId(edge.ImageId, tileMatrix.GetLength(0), out col, out r);
						offsetXsum += edge.RegistrationResult.Offset.Width + tileMatrix[col, r].Offset.Width;
						offsetYsum += edge.RegistrationResult.Offset.Height + tileMatrix[col, r].Offset.Height;
						offsetCount++;
					}
					int x = 0;
					int y = 0;
					// A tile with neither a top nor a left edge, such as the first tile, gets
					// offset (0, 0) and anchors the grid.
					if (offsetCount > 0)
					{
						// Example: X candidates 3 and 6 give 4.5, which Math.Round rounds to 4
						// because it rounds halves to even.
						x = (int)Math.Round((double)offsetXsum / (double)offsetCount);
						y = (int)Math.Round((double)offsetYsum / (double)offsetCount);
					}
					myTile.Offset = new Size(x, y);
				}
			}
		}


	}
}
