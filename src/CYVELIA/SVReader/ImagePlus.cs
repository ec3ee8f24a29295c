/*
 * Wraps an image with its resolution and source file, so the pixel data can be released under
 * memory pressure and reloaded from disk on the next access. DisposeIfLowOnMemory frees the image
 * only when a filename exists and the process's private memory reaches a threshold. The Image
 * getter then sees IsDisposed, reloads the file and widens 8-bit data to 16 bit. Dispose clears
 * the filename, which stops any later reload.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using CYVELIA.SVReader.ImagingProxy;
using svc = CYVELIA.Lib.Logging;

namespace CYVELIA.SVReader
{
	public class ImagePlus : IDisposable
	{
		private CYVELIA.LORROLIO.CSVImage _image;

		// We need additional fields from image params as properties available for low level image processing, 
		// e.g. to calculate correct scaling. PixelRes should not be accessed directly in the image (CSVImage) by design anymore.
		public CYVELIA.LORROLIO.CSVImage Image
		{
			get
			{
				// Here "disposed" means released but reloadable from Filename, not the state left
				// by Dispose.
				if (IsDisposed)
				{
					if (!File.Exists(Filename))
					{
						throw new FileNotFoundException(string.Format("ImagePlus could not be reloaded from disk: {0}", Filename));
					}
					_image = CSVImageFactory.Create();
					_image.Create(Filename);
					svc.SVLogger.Debug(String.Format("Disposed image loaded from disk: Filename: {0}", Filename));
					if (svc.SVLogger.IsDebugEnabled)
					{
						svc.SVLogger.Debug(string.Format("ImagePlus.Get: Called from {0}", GetCallerInfo()));
					}
					// Reloaded 8-bit files are converted, so callers get 16-bit data; the 8-bit
					// image is disposed once the converted copy exists.
					if (_image.GetImageHeader().NofBitsPerPixel == 8)
					{
						CYVELIA.LORROLIO.CSVImage conv = SVConversion.Grey8To16(_image);
						_image.Dispose();
						_image = conv;
						svc.SVLogger.Debug("Image converted from 8 to 16 bit.");
					}
				}

				// An empty image is only logged, so callers may receive null or an image with a
				// zero handle.
				if ((_image == null) || (_image.GetHandle() == 0))
				{
					svc.SVLogger.Warn(string.Format("ImagePlus.Get: Image still empty. Filename={0}", Filename));
				}

				return _image;
			}
			set { _image = value; }
		}

		public string Filename { get; set; }

		public double ResolutionPixPerMm { get; set; }

		public bool IsDisposed
		{
			get
			{
				// True only when the image is empty and a filename is present; after Dispose the
				// filename is empty, so this stays false.
				return (_image == null || _image.GetHandle() == 0)
					&& !String.IsNullOrWhiteSpace(Filename);
			}
		}

		public ImagePlus(CYVELIA.LORROLIO.CSVImage image, double resolutionPixPerMm, string filename = null)
		{
			Image = image;
			ResolutionPixPerMm = resolutionPixPerMm;
			Filename = filename;
		}

		/// <summary>
		/// Disposes used resources immediately when low on memory.
		/// </summary>
		public void DisposeIfLowOnMemory()
		{
			// Already freed, or no file to reload from, so nothing is released.
			if (IsDisposed || String.IsNullOrWhiteSpace(Filename))
			{
				// An empty image with a filename here means IsDisposed held; every other case
				// reaching this block has a blank filename.
				if (_image == null || _image.GetHandle() == 0)
				{
					if (!String.IsNullOrWhiteSpace(Filename))
					{
						svc.SVLogger.Debug(string.Format("ImagePlus.DisposeIfLowOnMemory: Image already disposed. Called from {0}",
							GetCallerInfo()));
						return;
					}
				}
				svc.SVLogger.Debug(string.Format("ImagePlus.DisposeIfLowOnMemory: No filename. Called from {0}",
					GetCallerInfo()));
				return;
			}
			Process currentProcess = Process.GetCurrentProcess();
			// Below the threshold, the image is kept.
			if ((ulong)currentProcess.PrivateMemorySize64 < 786432000U)
			{
				return;
			}
			ulong imageSize = _image.GetImageHeader().ImageSizeBytes;
			_image.Dispose();
			_image = null;
			GC.Collect();
			svc.SVLogger.Debug(String.Format("ImagePlus.DisposeIfLowOnMemory: Image temporarily disposed, size was: {0}, Filename: {1}",
				imageSize, Filename));
			if (svc.SVLogger.IsDebugEnabled)
			{
				svc.SVLogger.Debug(string.Format("ImagePlus.DisposeIfLowOnMemory: Called from {0}", GetCallerInfo()));
			}
		}

		private string GetCallerInfo()
		{
			// Skips frame 0 (this method) and frame 1 (the ImagePlus member calling it), so the
			// result names that member's caller.
			StackFrame frame = new StackFrame(2, true);
			return String.Format("{0}({1}):{2}",
				frame.GetFileName(),
				frame.GetFileLineNumber(),
				frame.GetMethod());
		}

		public void Dispose()
		{
			if (_image != null)
			{
				_image.Dispose();
			}
			Filename = string.Empty;
		}
	}
}
