using System.Drawing;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;

namespace CYVELIA.ArrayReaderImaging.ImageSink
{
	/// <summary>
	/// Image sink for CSVImage.
	/// </summary>
	public class CSVImageSink : IImageSink
	{
		private readonly CSVImage _resultImage;
		private Size _offsetForUserSize;

		public CSVImageSink(CSVImage image)
		{
			_resultImage = image;
		}

		public CSVImage ResultImage
		{
			get
			{
				return _resultImage;
			}
		}

		public bool IsDebug { get; set; }

		public void CreateResultImage(Size sizeAfterStitching, Size userDefinedROIsize, int bitsPerChannel)
		{
			// Create ROI for one channel (we use CSVImageROI for easy copy of one channel to another)
			_offsetForUserSize = new Size((sizeAfterStitching.Width - userDefinedROIsize.Width) / 2,
				(sizeAfterStitching.Height - userDefinedROIsize.Height) / 2);

			// The image is created without zero fill, so pixels that no tile covers keep undefined
			// values.
			_resultImage.Create((uint)userDefinedROIsize.Width, (uint)userDefinedROIsize.Height, (uint)bitsPerChannel, 1, false); // Bpc, nChannels, bFillZero
		}

		// Add Image to result image at positions
		public void AddImage(int id, CSVImage image, Point pos, int tileWidth)
		{
			// Moves from stitched coordinates into the cropped result frame.
			pos.Offset(-_offsetForUserSize.Width, -_offsetForUserSize.Height);

			int subX = pos.X;
			int subY = pos.Y;
			int cutLeft = 0;
			int cutTop = 0;

			int cutRight = (int)image.GetWidth();
			int cutBottom = (int)image.GetHeight();

			// If this cutter does not influence the cut we get
			if (pos.X + image.GetWidth() <= 0 || pos.X >= _resultImage.GetWidth() ||
				pos.Y + image.GetHeight() <= 0 || pos.Y >= _resultImage.GetHeight())
			{
				return;
			}

			// Check for cutter in the left out of bounds
			if (pos.X < 0)
			{
				cutLeft = -pos.X;
				subX = 0;
			}

			// Check for cutter in the top out of bounds
			if (pos.Y < 0)
			{
				cutTop = -pos.Y;
				subY = 0;
			}

			// Check for cutter in the right out of bounds
			if (pos.X + image.GetWidth() > _resultImage.GetWidth())
			{
				cutRight = (int)_resultImage.GetWidth() - pos.X;
			}

			// Check for cutter in the bottom out of bounds
			if (pos.Y + image.GetHeight() > _resultImage.GetHeight())
			{
				cutBottom = (int)_resultImage.GetHeight() - pos.Y;
			}

			// The source is shifted by the clipped margins and the destination starts at the
			// clamped position, so both regions have the same size.
			CSVImageROI src = new CSVImageROI(new Point(cutLeft, cutTop),
				(uint)(cutRight - cutLeft), (uint)(cutBottom - cutTop), image);

			CSVImageROI dest = new CSVImageROI(new Point(subX, subY),
				(uint)(cutRight - cutLeft), (uint)(cutBottom - cutTop), _resultImage);

			CSVImageROI.Copy(dest, src);
			if (IsDebug)
			{
				dest.AddGOORect(new Rectangle(subX, subY, cutRight - cutLeft, cutBottom - cutTop),
					Color.Gold, 1, Color.Transparent);
			}
			DisposeUtils.DisposeIfNotNull(src);
			DisposeUtils.DisposeIfNotNull(dest);
		}
	}
}
