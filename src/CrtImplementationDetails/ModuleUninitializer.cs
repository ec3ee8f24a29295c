/*
 * Keeps a process-wide stack of EventHandler callbacks and runs them when the application domain
 * unloads or the process exits. The static constructor creates the shared lock and the single
 * instance, and that instance's constructor subscribes SingletonDomainUnload to both events.
 * AddHandler pushes handlers under the lock. At unload, the stack is walked under the same lock
 * and each handler is invoked, most recently added first, because Stack enumerates from the top.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;

namespace CrtImplementationDetails
{
    internal class ModuleUninitializer : Stack
    {
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // lockTaken becomes true only once the monitor is actually held, so the finally
                // block releases the lock only if it was entered.
                System.Threading.Monitor.Enter(@lock, ref lockTaken);
                // Preparing the delegate ahead of time lets it run inside the constrained region
                // at unload without being compiled at that point.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(@lock);
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
			@lock = new object();
			_ModuleUninitializer = new ModuleUninitializer();
        }

		internal static ModuleUninitializer _ModuleUninitializer;
		private static object @lock;

		[SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handler = SingletonDomainUnload;
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [PrePrepareMethod]
        [SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                System.Threading.Monitor.Enter(@lock, ref lockTaken);
                var enumerator = GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ((EventHandler)enumerator.Current).Invoke(source, arguments);
                    }
                }
                finally
                {
                    // Stack's non-generic enumerator may not implement IDisposable, so the
                    // enumerator is disposed only when the cast succeeds.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(@lock);
            }
        }
    }
}
