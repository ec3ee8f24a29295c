using System;
using System.Threading;

namespace CYVELIA.SVLib
{
    /// <summary>
    /// A worker thread that handles queued SVActions one after the other in DoWork. The queue is
    /// CYVELIA.Lib.Core.SVQueuedThread's.
    /// </summary>
    public abstract class SVQueuedThread
    {
        private CYVELIA.Lib.Core.SVQueuedThread m_queue;

        protected abstract void DoWork(SVAction action);

        public void Start(ThreadPriority prio)
        {
            m_queue = new CYVELIA.Lib.Core.SVQueuedThread(prio, Run, GetType().Name);
        }

        /// <summary>
        /// Queues SVActionThreadStop ahead of the waiting actions and ends the thread after it.
        /// </summary>
        public void Stop(int timeoutMs)
        {
            if (m_queue == null)
            {
                return;
            }
            m_queue.Trigger(CYVELIA.Lib.Core.SVQueuedThread.ePriority.HIGH, new SVActionThreadStop());
            m_queue.Stop(timeoutMs);
            m_queue = null;
        }

        public void Trigger(SVAction action)
        {
            Queue.Trigger(action);
        }

        /// <summary>
        /// Queues the action, waits until it has been handled, and rethrows its ResponseError.
        /// </summary>
        public void TriggerAndWait(SVAction action)
        {
            action.Blocking = true;
            Queue.TriggerAndWait(action);
            if (action.ResponseError != null)
            {
                throw action.ResponseError;
            }
        }

        private CYVELIA.Lib.Core.SVQueuedThread Queue
        {
            get
            {
                if (m_queue == null)
                {
                    throw new SVLibException(GetType().Name + ": thread not started");
                }
                return m_queue;
            }
        }

        private object Run(object data)
        {
            SVAction action = data as SVAction;
            if (action != null)
            {
                DoWork(action);
            }
            return null;
        }
    }
}
