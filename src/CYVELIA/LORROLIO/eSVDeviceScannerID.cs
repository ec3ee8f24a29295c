/*
 * Names seven device scanner IDs; 0 and 5 are unassigned, so a default value matches no name.
 */
namespace CYVELIA.LORROLIO
{
	public enum eSVDeviceScannerID
	{
		VEYE = 8,
		PGR_FLY = 7,
		FX_IEEE1394 = 6,
		ELROVEL_USB2 = 4,
		SV_IMAQ_RS232 = 3,
		SV_RS232 = 2,
		SV_UDP = 1
	}
}
