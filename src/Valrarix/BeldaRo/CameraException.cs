namespace Valrarix.BeldaRo
{
	/** Exception type to be used if an error occures while using the camera.

    Created June 2011 **/
	public class CameraException : HalException
	{
		/** Constructor */
		public CameraException(string message, ErrorCodes id, System.Exception innerExc = null)
			: base(message, innerExc)
		{
			// The id range starts at 50; new codes go after ImageTransmissionError so existing ids
			// keep their values.
			this.Id = (int)id;
		}

		/** Known error ids for this exception type  */
		public enum ErrorCodes
		{
			/** Image transmission error occurred */
			ImageTransmissionError = 50,
		}

	}
}
