/*
 * Names five capability shapes; ONEVALUE is zero, so it is the default.
 */
namespace CYVELIA.LORROLIO
{
	public enum eSVCapType
	{
		ROI = 4,
		ENUM = 3,
		RANGE = 2,
		ARRAY = 1,
		ONEVALUE = 0
	}
}
