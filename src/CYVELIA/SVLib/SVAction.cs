using System;

namespace CYVELIA.SVLib
{
    /// <summary>
    /// A unit of work queued to an SVQueuedThread. A handler that fails stores its exception in
    /// ResponseError; TriggerAndWait rethrows it to the waiting caller.
    /// </summary>
    public class SVAction
    {
        internal bool Blocking { get; set; }

        public Exception ResponseError { get; set; }

        /// <summary>True when a caller waits for this action (TriggerAndWait).</summary>
        public bool IsBlocking()
        {
            return Blocking;
        }
    }

    /// <summary>
    /// Queued by SVQueuedThread.Stop; the thread ends after it has been handled.
    /// </summary>
    public class SVActionThreadStop : SVAction
    {
    }
}
