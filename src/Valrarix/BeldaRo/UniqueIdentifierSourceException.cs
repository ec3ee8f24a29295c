namespace Valrarix.BeldaRo
{
	/** Exception type to be used if an generic error occurs while using an eSNR

    Created June 2011 **/
	public class UniqueIdentifierSourceException : HalException
	{
		/** Constructor */
		public UniqueIdentifierSourceException(string message, ErrorCodes id)
			: base(message, null)
		{
			// This type takes no inner exception, so the underlying cause is carried only in the
			// message text.
			this.Id = (int)id;
		}

		/** Known error ids for this exception type  */
		public enum ErrorCodes
		{
			/** Initialize failed */
			InitializeFailed = 300,

			/** Reading the identifier failed */
			ReadAccessFailed,

			/** Writing the identifier (if not write protected) failed */
			WriteAccessFailed
		}

	}
}
