namespace Valrarix.BeldaRo
{
	/** Exception type to be used if an error occurs while using the axis controller.

    Created June 2011 **/
	public class MovementControlException : HalException
	{
		/** Constructor */
		public MovementControlException(string message, int id = -1)
			: base(message, null)
		{
			// The default of -1 marks an error without a known code; pass a value from ErrorCodes,
			// 500 or 501, when one applies.
			this.Id = id;
		}

		/** Known error ids for this exception type  */
		public enum ErrorCodes
		{
			/** Timeout */
			Timeout = 500,

            /** This exception occurs when , for example, a collision between X and Y or Y and Z
                is detected. Access: T_AxesError. */
            AxesError = 501
		}

	}
}
