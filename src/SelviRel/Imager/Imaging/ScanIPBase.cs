/*
 * Runs image-processing work on a queued worker thread, with subclasses supplying the init, work
 * and de-init handlers. StartWorkerThread sets up an SVStateMachine that maps action types to
 * handlers, then starts the thread. Trigger and TriggerAndWait queue actions, and DoWork passes
 * each one to the state machine for its current status. Exceptions from a handler are stored on
 * the action, and non-blocking callers also get them through the error callback.
 */
using System;
using System.Threading;
using CYVELIA.SVLib;
using CYVELIA.Lib.Logging;

namespace SelviRel.Imager.Imaging
{
    public class SelviRelIPException : SVException
    {
        public SelviRelIPException(int errorID, string errorMsg) : base(errorID, errorMsg) { }

        public SelviRelIPException(string errorMsg, Exception innerErr) : base (errorMsg, innerErr) { }
    }

    internal abstract class ScanIPBase : SVQueuedThread, IDisposable
    {        
        #region [Internal Action Types]
        /// <summary>
        /// Handlers are registered by type, so actions that subclasses derive from these bases are
        /// routed to the matching Do…Handler.
        /// </summary>
        protected abstract class ActionInitBase : SVAction
        {
            protected ActionInitBase() { }
        }
        protected abstract class ActionDeInitBase : SVAction
        {
            protected ActionDeInitBase() { }
        }
        protected abstract class ActionDoWorkBase : SVAction
        {
            protected ActionDoWorkBase() { }
        }
        #endregion [Internal Action Types]

        #region [Instance members]
        /// <summary>
        /// DoWork checks this first, so while it is true, queued actions are dropped without
        /// running any handler or reporting an error.
        /// </summary>
        public bool Abort { get; set; }

        SVStateMachine mStateMachine;
        Action<Object, Exception> mErrorHandler;
        bool mbInitialized;
        #endregion [Instance members]

        #region [Constructor / Destructor]
        protected ScanIPBase(Action<Object, Exception> errorHandler)
        {
            mbInitialized = false;
            mErrorHandler = errorHandler;
        }
        public abstract void Dispose();
        #endregion [Constructor / Destructor]

        #region [Worker thread lifecycle methods]
        protected void StartWorkerThread(ThreadPriority prio = ThreadPriority.Normal)
        {
            StartWorkerThread(prio, 0, null);
        }

        /// <summary>
        /// The order matters: the status is set, the dispatcher is chosen or built, the stop
        /// handler is added and the status is copied, all before Start, so the first queued action
        /// already finds its handlers. The default machine registers its handlers under status 0,
        /// which matches the default startupStatus of 0. A supplied dispatcher also gets the
        /// thread-stop handler added.
        /// </summary>
        protected void StartWorkerThread(ThreadPriority prio, int startupStatus, SVStateMachine actionDispatcher)
        {
            this.CurStatus = startupStatus;

            if (actionDispatcher != null)
            {
                mStateMachine = actionDispatcher;
            }
            else
            {
                // default action
                mStateMachine = new SVStateMachine(1);
                mStateMachine.AddHandler(0, typeof(ActionInitBase), DoInitHandler);
                mStateMachine.AddHandler(0, typeof(ActionDoWorkBase), DoDoWorkHandler);
                mStateMachine.AddHandler(0, typeof(ActionDeInitBase), DoDeInitHandler);
            }

            // common action
            mStateMachine.AddHandler(typeof(SVActionThreadStop), DoOnThreadStop);

            // DoWork reads the status from the state machine rather than from CurStatus, so the
            // two must agree before the thread runs.
            mStateMachine.CurStatus = this.CurStatus;

            mbInitialized = true;

            Start(prio);
        }

        protected void StopWorkerThread(int waitTimeoutMs)
        {
            Stop(waitTimeoutMs);
        }

        protected bool IsAlive
        {
            get { return mbInitialized; }
        }

        protected int CurStatus { get; set; }
        
        protected void Trigger(SVAction data)
        {
            base.Trigger(data); // non-blocking
        }

        protected void TriggerAndWait(SVAction data)
        {
            base.TriggerAndWait(data); // Blocking
        }

        protected virtual Boolean DoOnThreadStop(Object data)
        {
            // default doWork : return true( that means stop )
            return true;
        }
        #endregion [Worker thread lifecycle methods]


        #region [Wprker Thread actions]
        protected abstract Boolean DoInitHandler(Object data);

        protected abstract Boolean DoDoWorkHandler(Object data);  // template method

        protected abstract Boolean DoDeInitHandler(Object data);
        #endregion [Wprker Thread actions]


        #region [inherited methods]
        protected override void DoWork(SVAction action)
        {
            if (Abort)
                return;

            Int32 curStatus = mStateMachine.CurStatus;
            try
            {
                mStateMachine.DoWork(curStatus, action);
            }
            catch (ThreadAbortException err)    // Handling Target cancelation exception
            {
                SVLogger.Warning(err.ToString());
                // The exception is rethrown so that thread cancellation is not swallowed by the
                // general catch below.
                throw;
            }
            catch (Exception err)
            {
                SVLogger.Warning(err.ToString());
                // A blocking caller waiting in TriggerAndWait can read the error from
                // ResponseError. So the callback is used only for non-blocking triggers, where no
                // caller is waiting for the result.
                action.ResponseError = err;
                if (!action.IsBlocking())
                    CallErrorHandler(this, err);
            }
        }
        #endregion [inherited methods]

        #region [internal utilities]
        /// <summary>
        /// BeginInvoke runs the handler asynchronously, so the worker thread does not wait for it.
        /// Any failure while starting the call is ignored, which keeps the worker loop running.
        /// </summary>
        void CallErrorHandler(Object sender, Exception error)
        {
            try
            {
                if (mErrorHandler != null)
                    mErrorHandler.BeginInvoke(this, error, null, null);
            }
            catch (Exception)
            {
            }
        }
        #endregion [internal utilities]
    }
}
