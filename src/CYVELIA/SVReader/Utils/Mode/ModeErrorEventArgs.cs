/*
 * Event data for a mode that failed, carrying the exception. The exception can be set only by the
 * constructor.
 */
using System;

namespace CYVELIA.SVReader.Utils.Mode
{
    public class ModeErrorEventArgs : System.EventArgs
    {
        #region Konstruktor

        public ModeErrorEventArgs(Exception err)
        {
            Error = err;
        }
        #endregion

        #region Properties

        public Exception Error { get; private set; }
        #endregion
    }
}
