/*
 * An exception with an optional message, built like CSVInvalidChecksumException. Dispose(bool)
 * does nothing, so calling Dispose only suppresses finalization.
 */
using System;

namespace CYVELIA.SVCARHAL
{
    public class CSVUnsupportedDataFormatException : Exception, IDisposable
    {
        public CSVUnsupportedDataFormatException(string message)
            : base(message)
        {
        }
        public CSVUnsupportedDataFormatException()
        {
        }
        protected virtual void Dispose(bool t)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
