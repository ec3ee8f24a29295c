/*
 * Names three trigger modes; free running is zero, the default value.
 */
namespace CYVELIA.LORROLIO
{
	public enum eSVTriggerMode
	{
		TRIGGER_SOFTWARE = 2,
		TRIGGER_EXTERN = 1,
		TRIGGER_FREE_RUNNING = 0
	}
}
