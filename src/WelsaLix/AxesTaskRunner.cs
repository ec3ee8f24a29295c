/*
 * Runs background jobs against the axes, with every job sharing one context and one abort event.
 * Start first aborts any previous job, clears the event, and launches the new job on a
 * long-running task. The caller gets an AsyncWait that is set when the job ends, marked canceled
 * if the abort event was signaled. Abort signals the event and waits a bounded time for the task
 * to finish. Exceptions from a job go into its AsyncWait and then to the context's error callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace WelsaLix
{
    //
    // This class handles one (and only one) asynchronous task that works with the axes
    //
    internal class AxesTaskRunner : IDisposable
    {
        /// <summary>
        /// Upper bound on how long Abort blocks; a task still running after this time is dropped
        /// without further waiting.
        /// </summary>
        private const int CancelTaskTimeoutMs = 2000;

        private bool _disposed = false;
        private readonly AxesTaskContext _context;
        private Task _task;
        private readonly ManualResetEvent _abortEvent;  // for aborting our task

        public AxesTaskRunner(IProtocol protocol, int axesTimeoutMs, Action<Exception> onError, Status status)
        {
            // Created unsignaled and passed into the context, so the running work can observe it.
            _abortEvent = new ManualResetEvent(false);
            _context = new AxesTaskContext(protocol, axesTimeoutMs, onError, status, _abortEvent);
        }

        ~AxesTaskRunner()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;

            if (disposing)
            {
                Abort();
            }
        }

        //
        // Send abort event to the task and wait to shutdown.
        //
        public void Abort()
        {
            // With no task, or one already completed, only the reference is cleared, so Abort may
            // be called repeatedly, as Dispose does after Start.
            if (_task != null && !_task.IsCompleted)
            {
                _abortEvent.Set();
                _task.Wait(CancelTaskTimeoutMs);
            }

            _task = null;
        }

        //
        // Start an async task to run in background
        //
        public AsyncWait Start(AxesTask work)
        {
            Abort();
            
            // Without this reset, a new job would still see the previous abort, and DoWork would
            // report it as canceled.
            _abortEvent.Reset();
            var taskParams = new TaskParams(_context, work);
            _task = Task.Factory.StartNew(DoWork, taskParams, TaskCreationOptions.LongRunning);

            return taskParams.AsyncWait;
        }

        public bool IsATaskAlreadyRunning
        {
            get { return false; }
        }

        private void DoWork(object data)
        {
            TaskParams taskParams = (TaskParams)data;

            try
            {
                taskParams.Work.Run(taskParams.Context);
                // Run returns quietly after an abort, so the abort event tells an aborted task
                // from a finished one.
                taskParams.AsyncWait.Set(canceled: _abortEvent.WaitOne(0));
            }
            catch (Exception ex)
            {
                // The AsyncWait is completed with the error before the error callback is invoked.
                taskParams.AsyncWait.Set(canceled: false, error: ex);
                taskParams.Context.OnError(ex);
            }
        }

        private class TaskParams
        {
            public TaskParams(AxesTaskContext context, AxesTask work)
            {
                AsyncWait = new AsyncWait(null);
                Work = work;
                Context = context;
            }

            public AsyncWait AsyncWait { get; private set; }
            public AxesTask Work { get; private set; }
            public AxesTaskContext Context { get; private set; }
        }
    }
}
