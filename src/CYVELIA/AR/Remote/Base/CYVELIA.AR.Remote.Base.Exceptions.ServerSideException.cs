/*
 * Exception that carries a separately supplied stack trace string alongside its message. It keeps
 * that string across serialization by writing it in GetObjectData and reading it back in the
 * serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace CYVELIA.AR.Remote.Base
{
    [Serializable]
    public class ServerSideException : Exception
    {
        public ServerSideException()
            : base()
        { }

        /// <summary>
        /// Set only by the message-and-stackTrace constructor or by deserialization, so it is null
        /// after the other constructors.
        /// </summary>
        public string PreviousStacktrace
        {
            get;
            private set;
        }

        public ServerSideException(String msg, String stackTrace)
            : base(msg)
        {
            this.PreviousStacktrace = stackTrace;
        }

        public ServerSideException(String msg)
            : base(msg)
        { }

        public ServerSideException(String message, Exception inner)
            : base(message, inner)
        { }

        protected ServerSideException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key must match the one written in GetObjectData, or GetString throws while
            // deserializing.
            PreviousStacktrace = info.GetString("PreviousStacktrace");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stores the base exception's own fields, such as the message and inner exception,
            // before the extra value is added.
            base.GetObjectData(info, context);
            info.AddValue("PreviousStacktrace", PreviousStacktrace);
        }
    }

}
