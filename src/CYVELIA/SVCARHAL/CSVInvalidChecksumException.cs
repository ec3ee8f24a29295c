/*
 * An exception that carries an optional message. Its Dispose(bool) is empty, so Dispose only
 * suppresses finalization of the instance.
 */
using System;

namespace CYVELIA.SVCARHAL
{
    public class CSVInvalidChecksumException : Exception, IDisposable
    {
        public CSVInvalidChecksumException(string message)
            : base(message)
        {
        }
        public CSVInvalidChecksumException()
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
