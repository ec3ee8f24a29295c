/*
 * Completion signal for one asynchronous operation: the worker calls Set to record success,
 * cancellation or an error and to signal the wait event, while callers block in Wait or poll
 * IsFinished and IsCanceled. Wait also returns early when the abort event is set, and that event
 * may be shared with other instances when it is passed in.
 */
using CYVELIA.SVLib;
using System;
using System.Threading;

namespace WelsaLix
{
    internal class AsyncWait
    {
        #region Constructor

        internal AsyncWait(ManualResetEvent abortEvent)
        {
            _abortWait = (abortEvent != null) ? abortEvent : new ManualResetEvent(false);
            _sync = new object();
            _evWait = new ManualResetEvent(false);
            _error = null;
        }

        #endregion

        public bool IsFinished
        {
            get
            {
                lock (_sync)
                {
                    // Before Set, both IsFinished and IsCanceled are false. Afterwards exactly one
                    // of them is true, and a stored error counts as canceled.
                    bool stat = _evWait.WaitOne(0) && !_canceled && _error == null;
                    return stat;
                }
            }
        }

        public bool IsCanceled
        {
            get
            {
                lock (_sync)
                {
                    bool stat = _evWait.WaitOne(0) && (_canceled || _error != null);
                    return stat;
                }
            }
        }

        public Exception Error
        {
            get { lock (_sync) { var err = _error; return err; } }
        }

        public WaitHandle WaitHandle
        {
            get { return _evWait; }
        }

        public void Abort()
        {
            lock (_sync) { _abortWait.Set(); }
        }

        /// <summary>
        /// The default of int.MaxValue ms is about 24.8 days, not Timeout.Infinite. An abort
        /// returns without throwing unless an error was already stored.
        /// </summary>
        public void Wait(int timeoutMs = int.MaxValue)
        {
            WaitHandle[] waitHandles = { _evWait, _abortWait };
            var stat = WaitHandle.WaitAny(waitHandles, timeoutMs);
            if (stat == WaitHandle.WaitTimeout) throw new SVException("Wait timeout during async operation");

            lock (_sync) { if (_error != null) throw _error; }
        }

        internal void Set(bool canceled = false, Exception error = null)
        {
            lock (_sync)
            {
                _error = error;
                _canceled = canceled;
                _evWait.Set();
            }
        }

        #region Fields
        private readonly ManualResetEvent _evWait;
        private readonly ManualResetEvent _abortWait;
        private Exception _error;
        private bool _canceled;
        private readonly object _sync;
        #endregion
    }
}
