namespace Valrarix.BeldaRo
{
	/** Exception type to be used if detection of the array reader system fails

    Created July 2011 **/
	public class ArrayReaderDetectionException : HalException
	{
		/** Constructor */
		public ArrayReaderDetectionException(string message, ErrorCodes id, System.Exception innerExc = null)
			: base(message, innerExc)
		{
			// Ids start at 10 and follow on in declaration order, so the enum value, cast to int,
			// is what the caller sees as the error id.
			this.Id = (int)id;
		}

		/** Known error ids for this exception type  */
		public enum ErrorCodes
		{
			/** Initialize failed */
			InitializeFailed = 10, 

			/** Model detection failed */
			ModelDetectionFailed,

			/** CalibrationDataInvalidChecksum */
			CalibrationDataInvalidChecksum, 

			/** CalibrationDataNotFound */
			CalibrationDataNotFound, 

			/** CameraNotFound */
			CameraNotFound, 
		}

	}
}
