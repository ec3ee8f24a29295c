using System.Collections.Generic;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;

namespace CYVELIA.SVReader.Interfaces
{
	/// <summary>
	/// Collected images of a scan plus optional debug image files.
	/// </summary>
	public class ImagerScanResult
	{
		public ImagerScanResult()
		{
			// Always created, so callers can add entries without a null check.
			DebugImagesFileNames = new Dictionary<eImageType, Dictionary<int, List<string>>>();
		}

		// the result
		public IEnumerable<CSVImage> ScannedImages { get; set; }

		// for debug purposes file names of intermediate images, grouped by type of image (raw, calc, etc) and then per image index
		public Dictionary<eImageType, Dictionary<int, List<string>>> DebugImagesFileNames { get; private set; }
	}
}
