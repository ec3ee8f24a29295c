using System;
using System.Threading;
using static CYVELIA.Hal.Interfaces.AxesControl;
using CYVELIA.SVLib;

namespace WelsaLix
{
    /// <summary>
    /// Holds context to be passed to an axes task
    /// </summary>
    internal class AxesTaskContext
    {
        public AxesTaskContext(IProtocol protocol, int axesTimeoutMs, Action<Exception> onError, Status status, WaitHandle evAbortTask)
        {
            Protocol = protocol;
            AxesTimeoutMs = axesTimeoutMs;
            OnError = onError;
            Status = status;
            EvAbortTask = evAbortTask;
        }

        #region Properties

        /// <summary>
        /// Protocol used by the axes task to communicate with the axes.
        /// The axes task uses it but it doesn't destroy it.
        /// </summary>
        public IProtocol Protocol { get; private set; }

        /// <summary>
        /// Called by the axes task when an error occurs.
        /// </summary>
        public Action<Exception> OnError { get; private set; }

        /// <summary>
        /// Status shared with the owner; tasks set it on progress and set it to Error on any
        /// failure other than an abort.
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// Upper bound in milliseconds for one status wait; a single poll step may push the actual
        /// wait past it.
        /// </summary>
        public int AxesTimeoutMs { get; private set; }

        /// <summary>
        /// Signalled by the owner to stop a running task; it is polled, not waited on, between
        /// status checks.
        /// </summary>
        public WaitHandle EvAbortTask { get; private set; }

        #endregion
    }
}
