/*
 * Holds the int error code and the message string from the control's Exception event, both stored
 * as public fields by the constructor.
 */
namespace AxSVImageDispXLib
{
    public class _DSVImageDispXEvents_ExceptionEvent
    {
        public int lErrorCode;
        public string strErrorString;

        public _DSVImageDispXEvents_ExceptionEvent(int lErrorCode, string strErrorString)
        {
            this.lErrorCode = lErrorCode;
            this.strErrorString = strErrorString;
        }
    }
}
