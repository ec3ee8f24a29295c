/*
 * Names three interpolation modes valued 1, 2 and 4; none is zero, so a default value matches
 * none.
 */
namespace CYVELIA.LORROLIO
{
	public enum eSVIPInterpModes
	{
		BICUBIC = 4,
		LINEAR = 2,
		NN = 1
	}
}
