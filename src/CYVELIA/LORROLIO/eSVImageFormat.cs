/*
 * Names image pixel formats; NOTDEF is zero, so an unset value reads as not defined.
 */
namespace CYVELIA.LORROLIO
{
	public enum eSVImageFormat
	{
		RGB = 2,
		MONO = 1,
		NOTDEF = 0
	}
}
