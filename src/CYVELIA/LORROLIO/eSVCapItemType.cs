/*
 * Names three capability item value types; DOUBLE is zero, the default value.
 */
namespace CYVELIA.LORROLIO
{
	public enum eSVCapItemType
	{
		STRING = 2,
		INT32 = 1,
		DOUBLE = 0
	}
}
