/*
 * Names three camera states; NOT_OPEN is zero, so default-initialized values read as NOT_OPEN.
 */
namespace CYVELIA.LORROLIO
{
	public enum eSVCameraStatus
	{
		ACQ = 2,
		READY = 1,
		NOT_OPEN = 0
	}
}
