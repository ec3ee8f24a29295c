using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace CYVELIA.AR.Remote.Base.Remoting
{
    /// <summary>
    /// Delivers server events to remote clients on one worker thread, in the order raised, so that
    /// neither the reader's threads nor a client's call wait for a client's callback.
    /// </summary>
    public sealed class EventRelay : IDisposable
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _worker;

        public EventRelay()
        {
            _worker = new Thread(Run) { IsBackground = true, Name = "AR remote event relay" };
            _worker.Start();
        }

        public void Post(Action action)
        {
            try
            {
                _queue.Add(action);
            }
            catch (InvalidOperationException)
            {
                // disposed: the server is closing, nothing to deliver
            }
        }

        private void Run()
        {
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("AR remote event relay: " + ex.Message);
                }
            }
        }

        public void Dispose()
        {
            _queue.CompleteAdding();
        }
    }

    /// <summary>
    /// The subscribers of one server event. A subscriber whose call fails (its client is gone) is
    /// dropped.
    /// </summary>
    public sealed class RemoteEvent<TDelegate> where TDelegate : class
    {
        private readonly List<TDelegate> _handlers = new List<TDelegate>();
        private readonly EventRelay _relay;

        public RemoteEvent(EventRelay relay)
        {
            _relay = relay;
        }

        public void Add(TDelegate handler)
        {
            lock (_handlers)
                _handlers.Add(handler);
        }

        public void Remove(TDelegate handler)
        {
            lock (_handlers)
                _handlers.Remove(handler);
        }

        public void Clear()
        {
            lock (_handlers)
                _handlers.Clear();
        }

        /// <summary>
        /// Queues the call of every subscriber; returns at once.
        /// </summary>
        public void Raise(Action<TDelegate> call)
        {
            TDelegate[] handlers;
            lock (_handlers)
                handlers = _handlers.ToArray();
            if (handlers.Length == 0)
                return;
            _relay.Post(() =>
            {
                foreach (var handler in handlers)
                {
                    try
                    {
                        call(handler);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("AR remote: client callback failed, dropped: " + ex.Message);
                        Remove(handler);
                    }
                }
            });
        }
    }
}
