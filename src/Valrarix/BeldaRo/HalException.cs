/*
 * Abstract base exception holding an integer Id that only derived exception classes can set.
 */
using System;

namespace Valrarix.BeldaRo
{
    public abstract class HalException: Exception
    {
        public int Id { get; protected set; }

        /// <summary>
        /// Passing no inner exception leaves InnerException null.
        /// </summary>
        protected HalException(string message, Exception innerExc = null) : base(message,innerExc) { }
    }
}
