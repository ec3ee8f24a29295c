/*
 * Names four image file formats; BMP is zero, the default value.
 */
namespace CYVELIA.LORROLIO
{
	public enum eSVImageFileFormat
	{
		CSV = 3,
		TIFF = 2,
		RAW = 1,
		BMP = 0
	}
}
