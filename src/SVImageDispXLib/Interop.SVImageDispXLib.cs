/*
 * Connects .NET event handlers to a COM object's outgoing event interface through the standard
 * connection-point mechanism. The provider holds the object as an IConnectionPointContainer and
 * looks up the connection point lazily, when a handler is added and none is held. Each add_ method
 * advises a new sink helper carrying one delegate and its cookie. Each remove_ method unadvises
 * the first helper with an equal delegate and releases the connection point once the last helper
 * goes. Dispose unadvises every remaining helper, and all methods lock on the provider instance,
 * so concurrent registrations are serialized.
 */
namespace SVImageDispXLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    // Runtime Callable Wrapper for _DSVImageDispXEvents
    internal sealed class _DSVImageDispXEvents_EventProvider:
        _DSVImageDispXEvents_Event, IDisposable
    {
        #region  Event provider management 

        /// <summary>
        /// Set once by the constructor and never cleared, so Init can look up the connection point
        /// again after the last handler is removed or after Dispose.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// Holds the sink helpers of all registered event handlers.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// The connection point, used to test whether this container has been
        /// initialized.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Looks up the connection point of the event interface in the
        /// container.
        /// </summary>
        private void Init()
        {
            // FindConnectionPoint returns through an out parameter, so the result lands in a local
            // before it is stored in the field.
            IConnectionPoint tempConnectionPoint = null;
            // Interface identifier of the event interface whose connection point is requested,
            // built from its 16 raw bytes.
            Guid ifaceGuid = new Guid(new byte[] {
                0x68, 0x4B, 0x2F, 0xF2, 0x23, 0x1A, 0xBA, 0x4E, 0xB4, 0xB2, 0xD4, 0x94, 0x91, 0x1D, 0xFA, 0xEA });
            // The ComTypes signature returns void, so a failing HRESULT surfaces as an exception;
            // m_ConnectionPoint then stays null and the next add retries Init.
            m_ConnectionPointContainer.FindConnectionPoint(
                ref ifaceGuid, out tempConnectionPoint);
            m_ConnectionPoint = tempConnectionPoint;

            // A fresh list is created together with the connection point, and both are set to null
            // together, so the list exists exactly while a connection point is held.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        /// <summary>
        /// Each call makes its own sink and its own Advise, so the COM object keeps one connection
        /// per registered handler; adding the same delegate twice yields two sinks that must be
        /// removed separately.
        /// </summary>
        public void add_Exception(_DSVImageDispXEvents_ExceptionEventHandler handler)
        {
            // Monitor.Enter is paired with Exit in the finally block, so the lock is released even
            // when Init or Advise throws.
            System.Threading.Monitor.Enter(this);
            try
            {
                // Null both before the first registration and after the last removal or Dispose,
                // so adding a handler later reconnects.
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                // Only one delegate field of the helper is set; the others stay null, which is why
                // the remove methods for other events skip this helper.
                _DSVImageDispXEvents_SinkHelper sinkHelper = new _DSVImageDispXEvents_SinkHelper();

                int cookie = 0;
                // Advise runs before the helper is stored; if it throws, the helper never enters
                // the list, so every listed helper has a live cookie.
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                // The cookie identifies this single connection and is the only thing Unadvise
                // needs later.
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_ExceptionDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Does nothing when the list is null (no handlers) or when no helper holds an equal
        /// delegate.
        /// </summary>
        public void remove_Exception(_DSVImageDispXEvents_ExceptionEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    // Count is read before any removal; the loop breaks right after RemoveAt, so
                    // the stale count is never used to index the shrunk list.
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _DSVImageDispXEvents_SinkHelper sinkHelper =
                            (_DSVImageDispXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Delegate equality compares target and method, so a newly created
                        // delegate for the same method and target still matches; only the first
                        // matching helper is removed.
                        if (sinkHelper.m_ExceptionDelegate != null &&
                            sinkHelper.m_ExceptionDelegate.Equals(handler))
                        {
                            // The helper leaves the list before Unadvise, so if Unadvise throws it
                            // is already gone and Dispose will not try it again.
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // count is the size before removal, so 1 means the list is now empty;
                            // with one handler registered, count is 1, it is removed, and the
                            // connection point is released and both fields reset.
                            if (count == 1)
                            {
                                // Drops the runtime wrapper's reference to the connection point
                                // before the field is cleared.
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same steps as add_Exception, with the delegate stored in the mouse-click slot of the new
        /// helper.
        /// </summary>
        public void add_MouseClick(_DSVImageDispXEvents_MouseClickEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _DSVImageDispXEvents_SinkHelper sinkHelper = new _DSVImageDispXEvents_SinkHelper();

                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_MouseClickDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same search and teardown as remove_Exception, matching only helpers whose mouse-click
        /// delegate is set.
        /// </summary>
        public void remove_MouseClick(_DSVImageDispXEvents_MouseClickEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _DSVImageDispXEvents_SinkHelper sinkHelper =
                            (_DSVImageDispXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sinkHelper.m_MouseClickDelegate != null &&
                            sinkHelper.m_MouseClickDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // Here too count is the pre-removal size, so this tears down the
                            // connection only when the removed helper was the last of any event
                            // type.
                            if (count == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same steps as add_Exception, with the delegate stored in the IGOOInteraction slot.
        /// </summary>
        public void add_IGOOInteraction(_DSVImageDispXEvents_IGOOInteractionEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _DSVImageDispXEvents_SinkHelper sinkHelper = new _DSVImageDispXEvents_SinkHelper();

                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_IGOOInteractionDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same search and teardown as remove_Exception, matching on the IGOOInteraction delegate.
        /// </summary>
        public void remove_IGOOInteraction(_DSVImageDispXEvents_IGOOInteractionEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _DSVImageDispXEvents_SinkHelper sinkHelper =
                            (_DSVImageDispXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sinkHelper.m_IGOOInteractionDelegate != null &&
                            sinkHelper.m_IGOOInteractionDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // The shared list holds helpers for all event types, so the connection
                            // point survives while handlers of any other event remain.
                            if (count == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same steps as add_Exception, with the delegate stored in the UserIGOODraw slot.
        /// </summary>
        public void add_UserIGOODraw(_DSVImageDispXEvents_UserIGOODrawEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _DSVImageDispXEvents_SinkHelper sinkHelper = new _DSVImageDispXEvents_SinkHelper();

                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_UserIGOODrawDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same search and teardown as remove_Exception, matching on the UserIGOODraw delegate.
        /// </summary>
        public void remove_UserIGOODraw(_DSVImageDispXEvents_UserIGOODrawEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _DSVImageDispXEvents_SinkHelper sinkHelper =
                            (_DSVImageDispXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sinkHelper.m_UserIGOODrawDelegate != null &&
                            sinkHelper.m_UserIGOODrawDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if (count == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same steps as add_Exception, with the delegate stored in the UserIGOOMove slot.
        /// </summary>
        public void add_UserIGOOMove(_DSVImageDispXEvents_UserIGOOMoveEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _DSVImageDispXEvents_SinkHelper sinkHelper = new _DSVImageDispXEvents_SinkHelper();

                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_UserIGOOMoveDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same search and teardown as remove_Exception, matching on the UserIGOOMove delegate.
        /// </summary>
        public void remove_UserIGOOMove(_DSVImageDispXEvents_UserIGOOMoveEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _DSVImageDispXEvents_SinkHelper sinkHelper =
                            (_DSVImageDispXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sinkHelper.m_UserIGOOMoveDelegate != null &&
                            sinkHelper.m_UserIGOOMoveDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if (count == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        #endregion

        /// <summary>
        /// No connection is made here; the cast throws InvalidCastException if the object does not
        /// implement IConnectionPointContainer.
        /// </summary>
        public _DSVImageDispXEvents_EventProvider(Object container)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)container;
        }

        /// <summary>
        /// Can be called more than once: after the first call the connection point is null, and
        /// later calls only suppress finalization again.
        /// </summary>
        public void Dispose()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // The list is non-null whenever the connection point is, so it can be read without
                // its own null check.
                if (m_ConnectionPoint != null)
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _DSVImageDispXEvents_SinkHelper sinkHelper =
                            (_DSVImageDispXEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Every helper is unadvised by its cookie; the list is then dropped whole
                        // rather than emptied item by item.
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
            // Called after the lock is released; handlers added after Dispose reconnect through
            // Init.
            System.GC.SuppressFinalize(this);
        }
    }
}
