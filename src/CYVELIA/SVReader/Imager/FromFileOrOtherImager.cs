/*
 * Serves scans either from a folder cache or from a wrapped imager. DoScanArea compares the SHA1
 * hash of the wrapped imager's parameters with the text of a .hash file in the save folder. On a
 * match, with no abort flagged, it loads the saved TIFF files through a FromFileImager. Otherwise
 * it runs the wrapped imager, forwarding its tile events, and refills the folder with the new
 * images and hash. Abort state and abort requests are delegated to the wrapped imager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.Interfaces;
using SelviRel.Imager;

namespace CYVELIA.SVReader.Imager
{
	public class FromFileOrOtherImager : IImager
	{
		private readonly FromFileOrOtherImagerParams _thisImagerParams;
		private readonly FromFileImagerParams _fileImagerParams;
		private Action<Exception> _onError;

		/// <summary>
		/// Throws ImagerException for null arguments, parameters of another type or a missing
		/// wrapped imager; the file imager parameters are built from the same save folder.
		/// </summary>
		public FromFileOrOtherImager(IImagerParams imagerParams, Action<Exception> errorHandler)
		{
			if (imagerParams == null)
			{
				throw new ImagerException("FromFileOrOtherImager: imagerParams is null!");
			}

			if (errorHandler == null)
			{
				throw new ImagerException("FromFileOrOtherImager: errorHandler is null!");
			}

			_thisImagerParams = imagerParams as FromFileOrOtherImagerParams;
			if (_thisImagerParams == null)
			{
				throw new ImagerException("FromFileOrOtherImager: Parameters not of correct type!");
			}

			if (_thisImagerParams.OtherImager == null)
			{
				throw new ImagerException("FromFileOrOtherImager: Other imager is null!");
			}

			ImagerParams = imagerParams;
			_onError = errorHandler;
			_fileImagerParams = new FromFileImagerParams(_thisImagerParams.PathToFolderForSavingScans);
		}

		public void DeleteTemporaryFilesInstance()
		{
			DeleteTemporaryFiles(_thisImagerParams.PathToFolderForSavingScans);
		}

		/// <summary>
		/// A null or empty path falls back to RecommendedTempPath, and a missing folder is ignored.
		/// Every file directly in the folder is deleted; subfolders are left alone.
		/// </summary>
		public static void DeleteTemporaryFiles(string pathToTempFolder = null)
		{
			string fullPath = string.IsNullOrEmpty(pathToTempFolder)
				? FromFileOrOtherImagerParams.RecommendedTempPath
				: pathToTempFolder;

			DirectoryInfo di = new DirectoryInfo(fullPath);
			if (!di.Exists)
			{
				return;
			}
			IEnumerable<FileInfo> fileInfos = di.EnumerateFiles();
			foreach (FileInfo fi in fileInfos)
			{
				fi.Delete();
				Lib.Logging.SVLogger.Debug(string.Format("FromFileOrOtherImager.DeleteTemporaryFiles, Filename={0}", fi.Name));
			}
		}

		/// <summary>
		/// Called only after UseSavedImages found a hash file; it strips the extension from that
		/// name, e.g. "abc.hash" gives "abc", the prefix Save gives the TIFF files.
		/// </summary>
		private string GetBaseName(string path)
		{
			string fullPath;
			GetHashFileName(path, out fullPath);
			int index = fullPath.LastIndexOf(".hash");
			return fullPath.Substring(0, index);
		}

		// Scans the specified area (rectangle) of the sample carrier, using default parameter settings.
		public ImagerScanResult DoScanArea(DebugImagePathTemplate debugImagePathTemplate = null)
		{
			IEnumerable<CSVImage> images = new List<CSVImage>();
			try
			{
				// Saved images are bypassed while the wrapped imager reports an abort.
				if (UseSavedImages() && !ScanAborted)
				{
					_fileImagerParams.BaseName = GetBaseName(_fileImagerParams.PathToImageFolder);
					FromFileImager imager = new FromFileImager(_fileImagerParams, _onError);
					images = imager.DoScanArea().ScannedImages;
				}
				else
				{
					// Clears any earlier abort before the fresh scan. The handler is subscribed
					// for this scan only, and the finally removes it even when the scan throws.
					ScanAborted = false;
					_thisImagerParams.OtherImager.OnTileScanned += ImagerOnTileScanned;

					try
					{
						images = _thisImagerParams.OtherImager.DoScanArea().ScannedImages;
					}
					finally
					{
						_thisImagerParams.OtherImager.OnTileScanned -= ImagerOnTileScanned;
					}

					// Only a non-null result refreshes the cache.
					if (images != null)
					{
						Save(images);
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are logged and passed to the error handler, not rethrown, so the result
				// may still hold the initial empty list.
				Lib.Logging.SVLogger.Error(ex.Message);
				_onError(ex);
			}

			// Raised after both success and failure.
			if (OnImagerImageAcqFinished != null) OnImagerImageAcqFinished();

			return new ImagerScanResult { ScannedImages = images };
		}

		private void ImagerOnTileScanned(object sender, TileScanEventArgs e)
		{
			if (OnTileScanned != null) OnTileScanned(sender, e);
		}


		#region IImager-Members

		public IImagerParams ImagerParams { get; private set; }

		public event ImagerAcquisitionFinishedHandler OnImagerImageAcqFinished;

		public event EventHandler<TileScanEventArgs> OnTileScanned;

		// Used to abort scanning for collecting images
		public void AbortScan()
		{
			if (_thisImagerParams != null && _thisImagerParams.OtherImager != null)
			{
				_thisImagerParams.OtherImager.AbortScan();
			}
		}

		// Indicating if the scan has been aborted before it completed
		public bool ScanAborted
		{
			get
			{
				if (_thisImagerParams != null && _thisImagerParams.OtherImager != null)
				{
					return _thisImagerParams.OtherImager.ScanAborted;
				}
				return false;
			}
			set
			{
				if (_thisImagerParams != null && _thisImagerParams.OtherImager != null)
				{
					_thisImagerParams.OtherImager.ScanAborted = value;
				}
			}
		}

		/// <summary>
		/// When a wrapped imager exists, the setter forwards to it and leaves the local handler
		/// used by DoScanArea as it was; only without one does it replace _onError.
		/// </summary>
		public Action<Exception> OnError
		{
			get { return _onError; }
			set
			{
				if (_thisImagerParams != null && _thisImagerParams.OtherImager != null)
				{
					_thisImagerParams.OtherImager.OnError = value;
				}
				else
				{
					_onError = value;
				}
			}
		}

		#endregion

		/// <summary>
		/// Empties the folder first, logging but not stopping on deletion errors. It then writes
		/// each image as "&lt;guid&gt;_NN.tif", followed by "&lt;guid&gt;.hash" holding the
		/// parameter hash; a write error is logged, and files written so far remain.
		/// </summary>
		private void Save(IEnumerable<CSVImage> images)
		{
			FromFileOrOtherImagerParams iip = ImagerParams as FromFileOrOtherImagerParams;
			if (iip == null)
			{
				return;
			}
			try
			{
				if (Directory.Exists(iip.PathToFolderForSavingScans))
				{
					DeleteTemporaryFilesInstance();
				}
			}
			catch (Exception ex)
			{
				Lib.Logging.SVLogger.Error(String.Format("Problem while deleting temp folder: {0}", ex));
			}
			try
			{
				var baseName = Guid.NewGuid().ToString();
				Directory.CreateDirectory(iip.PathToFolderForSavingScans);
				int index = 0;
				foreach (var image in images)
				{
					// D2 pads the index: 0 gives "_00.tif", 12 gives "_12.tif", and 123 stays
					// "_123.tif".
					var pathname = Path.Combine(iip.PathToFolderForSavingScans, String.Format("{1}_{0,0:D2}.tif", index, baseName));
					image.SaveToFile(pathname);
					Lib.Logging.SVLogger.Debug(String.Format("FromFileOrOtherImager.Save, Filename={0}", pathname));
					index++;
				}

				string hash = CalculateHash();
				using (TextWriter writer = new StreamWriter(Path.Combine(iip.PathToFolderForSavingScans, baseName + ".hash")))
				{
					writer.Write(hash);
					writer.Close();
				}
			}
			catch (Exception ex)
			{
				Lib.Logging.SVLogger.Error("Exception", ex);
			}
		}

		/// <summary>
		/// True only when the folder has a .hash file and at least one .tif, and the hash text
		/// equals the current parameter hash; any exception yields false.
		/// </summary>
		private bool UseSavedImages()
		{
			string filename;
			try
			{
				var iip = ImagerParams as FromFileOrOtherImagerParams;
				var path = iip.PathToFolderForSavingScans;
				string hashFilename;
				if (GetHashFileName(path, out hashFilename))
				{
					filename = File.ReadAllText(Path.Combine(path, hashFilename)); // read calculated image params hash
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				Lib.Logging.SVLogger.Error("Exception", ex);
				return false;
			}
			var hashedPath = CalculateHash();
			return hashedPath == filename;
		}

		/// <summary>
		/// Returns the name, not the path, of the first .hash file enumerated; a hash with no TIFF
		/// files counts as no cache.
		/// </summary>
		private bool GetHashFileName(string path, out string hashFilename)
		{
			hashFilename = string.Empty;
			var info = new DirectoryInfo(path);
			if (info.Exists)
			{
				var hashFile = info.EnumerateFiles("*.hash").ToList();
				if (hashFile.Any())
				{
					var imageFiles = info.EnumerateFiles("*.tif").ToList();
					if (!imageFiles.Any())
					{
						return false;
					}
					hashFilename = hashFile.ElementAt(0).Name;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Hashes the wrapped imager's parameters, so changing a hashed setting makes the saved
		/// images stale.
		/// </summary>
		private string CalculateHash()
		{
			string hash = "";
			var iip = ImagerParams as FromFileOrOtherImagerParams;
			if (iip != null)
			{
				hash = HashFromObjectUtil.GetHash<SHA1CryptoServiceProvider>(iip.OtherImager.ImagerParams);
			}
			return hash;
		}
	}
}
