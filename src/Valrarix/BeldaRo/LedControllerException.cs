namespace Valrarix.BeldaRo
{
	/** Exception type to be used if an error occurs while using the LED controller. */
	public class LedControllerException : HalException
	{

		/** Constructor */
		public LedControllerException(string message, int id, System.Exception innerExc = null)
			: base(message, innerExc)
		{
			// The id is a plain int here, so callers should pass one of the constants below; no
			// range check is made.
			this.Id = id;
		}

		/** Known error id for this exception type. */
		public const int UnknownModuleType = 100;

		public const int InvalidVersion = 101;

		/** Eeprom Access Error */
		public const int EepromError = 102;

		/// <summary>
		/// Ids 100 to 104 form this type's range and must not overlap the other HAL exception
		/// ranges.
		/// </summary>
		public const int ConnectError = 103;

		public const int CreationError = 104;
	}
}
