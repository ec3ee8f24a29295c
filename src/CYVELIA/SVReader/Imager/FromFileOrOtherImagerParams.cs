/*
 * Carries the wrapped imager and the folder that caches its scans; RecommendedTempPath lies under
 * the application's user data path and is computed once, at type initialization.
 */
using System.IO;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Imager
{
	public class FromFileOrOtherImagerParams : IImagerParams
	{
		public FromFileOrOtherImagerParams(IImager otherImager, string pathToFolderForSavingScans)
		{
			OtherImager = otherImager;
			PathToFolderForSavingScans = pathToFolderForSavingScans;
		}

		public ImagerType Type
		{
			get { return ImagerType.FromFileOrOtherImager; }
		}

		public IImager OtherImager { get; private set; }

		public string PathToFolderForSavingScans { get; private set; }

		public static string RecommendedTempPath = Path.Combine(System.Windows.Forms.Application.UserAppDataPath, "FromFileOrOtherImagerParams");

	}
}
