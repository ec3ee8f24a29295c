namespace Valrarix.BeldaRo
{
	/** Exception type to be used if an error occurs while using the axis controller.
	    (Tmc = Schrittmotortreiber der Firma TMC - stepper motor driver)

    Created June 2011 **/
	public class TmcAxisControlException : HalException
	{
		/** Constructor */
		public TmcAxisControlException(string message, ErrorCodes id)
			: base(message, null)
		{
			// Ids run from 200 in declaration order; inserting a new member before OtherError
			// would renumber it.
			this.Id = (int)id;
		}

		/** Known error ids for this exception type  */
		public enum ErrorCodes
		{
			/** Initialize failed */
			InitializeFailed = 200,
		
			/** Invalid version */
			InvalidVersion,

			/** Invalid CRC */
			WrongCRC,

			/** A generic error occured. Use Error Description for details */
			OtherError,
		
		}

	}
}
