/*
 * Defines the project's exception base and a subclass for the library's own errors. ErrorID is set
 * only by the (errorID, message) constructor and is zero after the others.
 */
using System;

namespace CYVELIA.SVLib
{
    /// <summary>
    /// Base of the project's exceptions, with an optional numeric error id.
    /// </summary>
    [Serializable]
    public class SVException : Exception, IDisposable
    {
        public SVException()
        {
        }

        public SVException(string message)
            : base(message)
        {
        }

        public SVException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public SVException(int errorID, string message)
            : base(message)
        {
            ErrorID = errorID;
        }

        protected SVException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public int ErrorID { get; private set; }

        /// <summary>
        /// Does nothing here; being virtual, it lets subclasses release resources in an override,
        /// and any SVException can be used in a using block.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    /// <summary>
    /// Errors of the SVLib classes themselves.
    /// </summary>
    [Serializable]
    public class SVLibException : SVException
    {
        public SVLibException(string message)
            : base(message)
        {
        }
    }
}
