namespace CYVELIA.ArrayReaderImaging
{
	/// <summary>
	/// Throw in any Imaging-related exception.
	/// </summary>
	public class DigitalSlideException : SVLib.SVException
	{
		/// <summary>
		/// Adds no state of its own; both values pass unchanged to the base.
		/// </summary>
		public DigitalSlideException(int errorID, string errorMsg) : base(errorID, errorMsg) {}
	}	
	
}
