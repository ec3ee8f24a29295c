/*
 * Copies the kept part of every tile, plus any hole patches, into the result image sink. Tiles are
 * visited row by row. Each one is loaded from the image source by its ImageId. Its local Roi is
 * copied out and placed at the location of its GlobalRoi, and then each hole's local rectangle is
 * placed at its global rectangle's location. The sizes placed always come from the source
 * rectangles; only the location of each destination rectangle is used.
 */
using System.Drawing;
using CYVELIA.Lib;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using CYVELIA.ArrayReaderImaging.Stitching.Cutter;
using CYVELIA.ArrayReaderImaging.ImageSource;
using CYVELIA.ArrayReaderImaging.ImageSink;

namespace CYVELIA.ArrayReaderImaging.Stitching.Composer
{
	public class DefaultComposer : IComposer
	{
		#region IComposer Members

		public void Compose(CutterResult[,] cutterResults, Tile[,] tileMatrix, IImageSource tileImageSource, IImageSink resultImageSink)
		{
			int columns = tileMatrix.GetLength(0);
			int rows = tileMatrix.GetLength(1);

			// Iterate over each tile to cut and add into the stitching result image
			for (int row = 0; row < rows; row++)
			{
				for (int column = 0; column < columns; column++)
				{
					Tile myTile = tileMatrix[column, row];
					// Load source image
					using (CSVImage tileImage = tileImageSource.GetImage(myTile.ImageId, new Point(), columns))
					{
						CutterResult result = cutterResults[column, row];

						// Add cutted piece into the final result image (with global ROI)
						AddToImageSink(resultImageSink, result.Roi, result.GlobalRoi, tileImage);

						// Holes are optional, and a null list just means the tile has no extra
						// patches.
						if (result.Holes != null)
						{
							foreach (Hole hole in result.Holes)
							{
								AddToImageSink(resultImageSink, hole.LocalHoleRoi, hole.GlobalHoleRoi, tileImage);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies the srcRect region of the tile into its own image, because the sink takes a
		/// CSVImage, not an ROI.
		/// </summary>
		private static void AddToImageSink(IImageSink resultImageSink, Rectangle srcRect, Rectangle dstRect, CSVImage tileImage)
		{
			using (CSVImageROI Roi = tileImage.GetROI((uint)srcRect.X, (uint)srcRect.Y, (uint)srcRect.Width, (uint)srcRect.Height))
			using (CSVImage Image = CSVImageFactory.Create())
			{
				Image.Create(Roi);
				// The sink is given id 0 and tileWidth 0.
				resultImageSink.AddImage(0, Image, dstRect.Location, 0);
			}
		}
		#endregion
	}
}
