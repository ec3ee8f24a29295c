/*
 * Declares an exception type whose error ID and message go to SVLib.SVException.
 */
namespace CYVELIA.ArrayReaderImaging.Algo
{
    public class AlgoBrightnessCheckException : SVLib.SVException
    {
        /// <summary>
        /// Adds no fields; both arguments pass unchanged to the base constructor.
        /// </summary>
        public AlgoBrightnessCheckException(int errorID, string errorMsg)
            : base(errorID, errorMsg)
        {
        }
    }
}
