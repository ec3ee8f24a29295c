/*
 * Carries a numeric TIFF error code and message, passed unchanged to SVException.
 */
using CYVELIA.SVLib;
using System.Runtime.CompilerServices;

namespace CYVELIA.Imaging
{
    public class SVTIFFWriterException : SVException
    {
        public SVTIFFWriterException(int ErrNo, string ErrMsg)
            : base(ErrNo, ErrMsg)
        {
        }
    }
}
