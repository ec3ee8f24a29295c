using System;

namespace CYVELIA.AR.Remote.Base
{
    /// <summary>
    /// Outcome of an asynchronous server operation, handed to the client's done callback.
    /// Exception is null on success.
    /// </summary>
    [Serializable]
    public class AsyncStatus
    {
        public AsyncStatus()
        { }

        public AsyncStatus(Exception exception)
        {
            Exception = exception;
        }

        public AsyncStatus(string message)
            : this(new ServerSideException(message))
        { }

        public Exception Exception { get; private set; }

        /// <summary>
        /// Empty on success.
        /// </summary>
        public string ErrorMessage
        {
            get { return Exception == null ? "" : Exception.Message; }
        }
    }
}
