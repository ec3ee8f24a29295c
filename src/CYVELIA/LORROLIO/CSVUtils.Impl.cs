/*
 * Maps the library's numeric status codes to English messages for CSVException. Code 1 means
 * success; the -1000xx codes cover image and file errors, -5000xx device and camera errors, and
 * -5200xx capability errors.
 */
namespace CYVELIA.LORROLIO
{
	public partial class CSVUtils
	{
		/// <summary>Text of a library error code; unknown codes are named by their number.</summary>
		public static string FormatErrorString(int lErrorCode)
		{
			switch (lErrorCode)
			{
				case 1: return "No error";
				case -100001: return "Invalid handle";
				case -100002: return "Invalid parameter";
				case -100003: return "Out of memory";
				case -100004: return "File could not be read or written";
				case -100005: return "Unsupported image or file format";
				case -100006: return "Invalid item type";
				case -100007: return "Image is empty";
				case -100008: return "Region of interest lies outside the image or does not match";
				case -500001: return "Device not found";
				case -500002: return "Device already exists";
				case -500003: return "Camera is busy acquiring";
				case -500004: return "Frame not available";
				case -500005: return "Library not initialised";
				case -500012: return "Camera not opened";
				case -520001: return "Invalid camera capability type";
				case -520002: return "Camera capability not supported";
				case -520003: return "Value out of range";
				case -520006: return "Invalid cast of item type";
				case -520007: return "Value not in enumeration";
				// Codes not listed, including other positive values, get a message with their
				// number; for example, -7 gives "Unknown error (-7)".
				default: return string.Format("Unknown error ({0})", lErrorCode);
			}
		}
	}
}
