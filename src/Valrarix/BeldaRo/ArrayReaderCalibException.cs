namespace Valrarix.BeldaRo
{
	/** Exception type to be used if an error occurs while applying the calibration

    Created July 2011 **/
	public class ArrayReaderCalibException : HalException
	{
		/** Constructor */
		public ArrayReaderCalibException(string message, ErrorCodes id, System.Exception innerExc = null)
			: base(message, innerExc)
		{
			this.Id = (int)id;
		}

		/** Known error ids for this exception type  */
		public enum ErrorCodes
		{
			/// <summary>
			/// Ids start at 400; CalibParameterMissing follows as 401.
			/// </summary>
			CalibFileMissing = 400, //!< This error is returned if no calibration could be found in the eeprom

			/** Some calibration parameter is missing */
			CalibParameterMissing 
		}

	}
}
