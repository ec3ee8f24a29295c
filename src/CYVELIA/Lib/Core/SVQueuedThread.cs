/*
 * Runs one background worker thread that hands queued data objects, one at a time, to the handler
 * given at construction. Callers enqueue with Trigger, which does not wait and can choose a
 * priority, or with TriggerAndWait, which blocks until the handler returns and rethrows its
 * exception. The queues sit in an array indexed by priority and are guarded by a lock on the
 * shared m_sync object. A manual-reset event tells the worker that work may be pending. Stop
 * enqueues an ActionThreadStop marker at HIGH priority, joins with a timeout, aborts if the join
 * fails, then fails any callers still waiting.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CYVELIA.Lib.Logging;

namespace CYVELIA.Lib.Core {

    public sealed class SVQueuedThread : IDisposable {

        /// <summary>
        /// Values double as indexes into m_aQueues, and Run scans in ascending index, so HIGH (0)
        /// is served before NORMAL (1).
        /// </summary>
        public enum ePriority {
            HIGH = 0,
            NORMAL
        };

        /// <summary>
        /// Marker data: the worker still passes it to the handler, then leaves its loop after that
        /// item.
        /// </summary>
        public class ActionThreadStop {
            public ActionThreadStop() { }
        }

        /// <summary>
        /// One queued request; EvWait exists only for blocking callers, and Error and ReturnData
        /// carry the outcome back to them.
        /// </summary>
        private class ActionItem {
            public ManualResetEvent EvWait { get; private set; }

            public Exception Error {
                get;
                set;
            }

            public bool IsWaiting {
                get {
                    return EvWait != null;
                }
            }

            public object Data { get; private set; }

            public object ReturnData { get; set; }

            public ActionItem(object data, bool wait) {
                Data = data;
                // Manual-reset, so WaitOne still returns if the worker sets the event before the
                // caller starts waiting.
                EvWait = wait ? new ManualResetEvent(false) : null;
                Error = null;
            }
        }


        public delegate object DoWorkHandler(object data);

        private Thread m_thread;

        private Queue<ActionItem>[] m_aQueues;


        /// <summary>
        /// Set by every enqueue and reset by Run only when all queues are empty, so the worker
        /// blocks while idle and keeps looping while work remains.
        /// </summary>
        private ManualResetEvent m_EvNewWork;

        private System.Threading.WaitHandle m_sync;

        public SVQueuedThread(ThreadPriority prio, DoWorkHandler workHandler, string name) {
            m_EvNewWork = new ManualResetEvent(false);
            m_sync = new Mutex(false);
            // One queue per enum member: two members give two queues.
            m_aQueues = new Queue<ActionItem>[Enum.GetNames(typeof(ePriority)).Length];
            for (int i = 0; i < m_aQueues.Length; i++) {
                m_aQueues[i] = new Queue<ActionItem>();
            }

            // The thread starts inside the constructor, so every field must already be built by
            // this point.
            Start(prio, workHandler, name);
        }

        ~SVQueuedThread() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not read, so Dispose() and the finalizer both stop the thread with
        /// an Int32.MaxValue join timeout before closing the handles.
        /// </summary>
        private void Dispose(bool disposing) {
            Stop(Int32.MaxValue);
            m_thread = null;
            m_EvNewWork.Close();
            m_EvNewWork = null;
            m_sync.Close();
            m_sync = null;
            m_aQueues = null;
        }

        /// <summary>
        /// Handler exceptions for items that nobody waits on are only logged by Run.
        /// </summary>
        public void Trigger(ePriority prio, object data) {
            lock (m_sync) {
                m_aQueues[(int)prio].Enqueue(new ActionItem(data, false));
                m_EvNewWork.Set();
            }
        }


        public void Trigger(object data) {
            lock (m_sync) {
                m_aQueues[(int)ePriority.NORMAL].Enqueue(new ActionItem(data, false));
                m_EvNewWork.Set();
            }
        }

        /// <summary>
        /// The as cast yields null when the handler's result is not a TReturn.
        /// </summary>
        public TReturn TriggerAndWait<TReturn>(object data) where TReturn : class {
            object res = TriggerAndWait(data);
            return (res as TReturn);
        }

        /// <summary>
        /// Always enqueues at NORMAL priority and blocks until the worker finishes the item or
        /// ClearQueues fails it.
        /// </summary>
        public object TriggerAndWait(object data) {
            // Called on the worker itself, the wait would be on an item only this thread could
            // process, so it throws instead.
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == m_thread.ManagedThreadId) {
                throw new Exception("THREAD_DEAD_LOCK");
            }

            ActionItem it = new ActionItem(data, true);


            lock (m_sync) {
                m_aQueues[(int)ePriority.NORMAL].Enqueue(it);
                m_EvNewWork.Set();
            }

            // No timeout: returns only when Run's finally block or ClearQueues sets the event.
            it.EvWait.WaitOne();

            if (it.Error != null) {
                throw it.Error;
            }

            return it.ReturnData;
        }


        /// <summary>
        /// The marker goes ahead of pending NORMAL items but behind earlier HIGH ones; Abort runs
        /// only if Join times out.
        /// </summary>
        public void Stop(int timeoutMs) {
            if (m_thread == null || m_thread.IsAlive == false) {
                return;
            }
            Trigger(ePriority.HIGH, new ActionThreadStop());
            if (m_thread.Join(timeoutMs) == false) {
                m_thread.Abort();
            }
            m_thread = null;
            ClearQueues();
        }

        private void Start(ThreadPriority prio, DoWorkHandler workHandler, string name) {
            if (workHandler == null) {
                throw new Exception("eSVLibErrorCodes.INVALID_PARAM");
            }
            // A background thread does not keep the process alive.
            m_thread = new Thread(Run) {
                Name = name,
                Priority = prio,
                IsBackground = true
            };
            // The handler is passed as the start argument, and Run casts it back.
            m_thread.Start(workHandler);
        }

        private void ClearQueues() {
            lock (m_sync) {
                foreach (Queue<ActionItem> myQueue in m_aQueues) {
                    foreach (ActionItem act in myQueue) {
                        if (act.IsWaiting) {
                            // Waiting callers are released with this error rather than left
                            // blocked on items that will never run.
                            act.Error = new Exception("eSVLibErrorCodes.THREAD_QUEUE_RESET");
                            act.EvWait.Set();
                        }
                    }
                    myQueue.Clear();
                }
                m_EvNewWork.Reset();

            }
        }

        private void Run(object data) {
            DoWorkHandler workHandler = (DoWorkHandler)data;
            bool bEnd = false;
            while (bEnd == false) {
                ActionItem act = null;
                try {

                    // Waits outside the lock; the event stays set while any queue has items.
                    m_EvNewWork.WaitOne();

                    lock (m_sync) {
                        // The first non-empty queue in index order wins; items within a queue are
                        // taken FIFO.
                        foreach (Queue<ActionItem> myQueue in m_aQueues) {
                            if (myQueue.Count > 0) {
                                act = myQueue.Dequeue();
                                break;
                            }
                        }
                        // Trigger enqueues and sets the event under this same lock, so the reset
                        // here cannot discard a signal for an item it has not seen.
                        bool bContinue = false;
                        foreach (Queue<ActionItem> myQueue in m_aQueues) {
                            if (myQueue.Count > 0) {
                                bContinue = true;
                                break;
                            }
                        }
                        if (bContinue == false) {
                            m_EvNewWork.Reset();
                        }
                    }


                    act.ReturnData = workHandler(act.Data);
                } catch (ThreadAbortException) {
                    SVLogger.Warning(String.Format("!!!! ThreadAbortException SVQueuedThread [{0}] ManagedTID: {1}", System.Threading.Thread.CurrentThread.Name, System.Threading.Thread.CurrentThread.ManagedThreadId), null);
                    bEnd = true;
                } catch (Exception exc) {
                    // A blocking caller gets the exception rethrown; for items nobody waits on it
                    // is only logged.
                    if (act != null && act.IsWaiting) {
                        act.Error = exc;
                    } else {
                        SVLogger.Warning(String.Format("!!!! Exception SVQueuedThread [{0}] ManagedTID: {1} ", System.Threading.Thread.CurrentThread.Name, System.Threading.Thread.CurrentThread.ManagedThreadId), exc);
                    }
                } finally {
                    // Releases the waiting caller on every outcome, and the stop marker ends the
                    // loop even if the handler threw on it.
                    if (act != null) {
                        if (act.IsWaiting) {
                            act.EvWait.Set();
                        }
                        if (act.Data is ActionThreadStop) {
                            bEnd = true;
                        }
                    }
                    act = null;
                }
            }
        }
    }
}
