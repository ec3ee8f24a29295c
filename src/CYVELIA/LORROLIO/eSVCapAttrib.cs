/*
 * Names two capability attributes; no member is zero, so a default value matches neither name.
 */
namespace CYVELIA.LORROLIO
{
	public enum eSVCapAttrib
	{
		HIDDEN = 2,
		READ_ONLY = 1
	}
}
