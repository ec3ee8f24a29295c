/*
 * Exception type for brightness-check failures; it passes its error ID and message unchanged to
 * SVException.
 */
using System;
using CYVELIA.SVLib;

namespace CYVELIA.ArrayReaderImaging
{
    public class AlgoBrightnessCheckException : SVException
    {
        public AlgoBrightnessCheckException(int errorID, String errorMsg)
            : base(errorID, errorMsg)
        { }
    }
}
