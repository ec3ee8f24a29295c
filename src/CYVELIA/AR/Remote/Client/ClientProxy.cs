/*
 * Wraps a Remoting proxy to the server as an IClientProxy. Four callback sinks are subscribed to
 * the server's done events in the constructor, and each forwards to whatever callback the matching
 * Start* call stored last. A one-shot timer pings the server, re-arms only after a successful
 * ping, and reports the first failure through onShutdown. _mode holds at most one ModeClient,
 * replaced by StartMode and cleared by StopMode. Dispose runs once: it stops the watchdog,
 * detaches the mode's and the proxy's callbacks, and disconnects the sinks, but leaves the
 * server's state as it is.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Threading;
using CYVELIA.AR.Remote.Base;
using CYVELIA.AR.Remote.Base.Interfaces;
using CYVELIA.AR.Remote.Base.Remoting;

namespace CYVELIA.AR.Remote.Client
{
    /// <summary>
    /// IClientProxy over a RemoteServer reached by Remoting. The server's done events come to
    /// callback sinks of this client and go on to the callback of the latest Start* call. A
    /// watchdog pings the server once a second and reports a lost connection through onShutdown.
    /// </summary>
    internal sealed class ClientProxy : IClientProxy
    {
        private const int PingIntervalMs = 1000;

        private readonly IRemoteServer _server;
        private readonly Action<Exception> _onAsyncException;
        private readonly Action _onShutdown;
        /// <summary>
        /// Each sink gets a getter rather than a delegate, so it reaches whatever callback the
        /// field holds when the getter runs; the Start* methods only swap the field and never
        /// resubscribe.
        /// </summary>
        private readonly CallbackSink<AsyncStatus> _initSink, _shutdownSink, _unloadSink, _loadSink;
        private readonly Timer _watchdog;
        private Action<AsyncStatus> _initDone, _shutdownDone, _unloadDone, _loadDone;
        private ModeClient _mode;
        /// <summary>
        /// 0/1 flags set through Interlocked.Exchange: _disposed makes Dispose run once and
        /// silences the watchdog, and _lost lets onShutdown fire at most once.
        /// </summary>
        private int _disposed, _lost;

        public ClientProxy(IRemoteServer server, int timeoutMs, Action<Exception> onAsyncException, Action onShutdown)
        {
            _server = server;
            _onAsyncException = onAsyncException;
            _onShutdown = onShutdown;
            _initSink = new CallbackSink<AsyncStatus>(() => _initDone, onAsyncException);
            _shutdownSink = new CallbackSink<AsyncStatus>(() => _shutdownDone, onAsyncException);
            _unloadSink = new CallbackSink<AsyncStatus>(() => _unloadDone, onAsyncException);
            _loadSink = new CallbackSink<AsyncStatus>(() => _loadDone, onAsyncException);
            _server.StartInitDone += _initSink.Invoke;
            _server.StartShutdownDone += _shutdownSink.Invoke;
            _server.StartUnloadSampleDone += _unloadSink.Invoke;
            _server.StartLoadSampleDone += _loadSink.Invoke;
            // A period of Timeout.Infinite makes the timer fire once; Watch re-arms it after each
            // successful ping, so pings never overlap even when one takes longer than a second.
            _watchdog = new Timer(Watch, null, PingIntervalMs, Timeout.Infinite);
        }

        private void Watch(object state)
        {
            if (_disposed != 0)
                return;
            try
            {
                // A failed ping skips the Change call, so the timer is not re-armed and watching
                // ends after the first loss.
                _server.Ping();
                _watchdog.Change(PingIntervalMs, Timeout.Infinite);
            }
            catch (Exception)
            {
                // A Dispose racing with a failing ping suppresses the report; the exchange returns
                // 0 only for the first caller.
                if (_disposed == 0 && Interlocked.Exchange(ref _lost, 1) == 0 && _onShutdown != null)
                    _onShutdown();
            }
        }

        public void StartInit(Action<AsyncStatus> done)
        {
            // The callback is stored before the server call so an immediate done event finds it; a
            // second StartInit replaces it, and any pending completion then goes to the newer
            // callback.
            _initDone = done;
            _server.StartInit();
        }

        public void StartShutdown(Action<AsyncStatus> done)
        {
            _shutdownDone = done;
            _server.StartShutdown();
        }

        public void StartUnloadSample(Action<AsyncStatus> done)
        {
            _unloadDone = done;
            _server.StartUnloadSample();
        }

        public void StartLoadSample(Action<AsyncStatus> done)
        {
            _loadDone = done;
            _server.StartLoadSample();
        }

        public InstrumentStatus CurInstrumentStatus
        {
            get { return _server.CurInstrumentStatus; }
        }

        public string InstrumentId
        {
            get { return _server.InstrumentId; }
        }

        public Dictionary<string, string> VersionInfo
        {
            get { return _server.VersionInfo; }
        }

        public Dictionary<string, string> SystemFolders
        {
            get { return _server.SystemFolders; }
        }

        public T StartMode<T>() where T : IMode
        {
            // The server's StopMode is called even when no mode runs; if the server's StartMode
            // then throws, _mode stays null.
            StopMode();
            ModeClient mode;
            // T is matched by exact type, so only the three interfaces themselves work; any other
            // T throws, after the previous mode has already been stopped.
            if (typeof (T) == typeof (IScanMode))
                mode = new ScanModeClient((IScanModeRemote) _server.StartMode(typeof (IScanModeRemote)), _onAsyncException);
            else if (typeof (T) == typeof (ISetupMode))
                mode = new SetupModeClient((ISetupModeRemote) _server.StartMode(typeof (ISetupModeRemote)), _onAsyncException);
            else if (typeof (T) == typeof (ILibraryMode))
                mode = new LibraryModeClient((ILibraryModeRemote) _server.StartMode(typeof (ILibraryModeRemote)), _onAsyncException);
            else
                throw new NotSupportedException("Unknown mode " + typeof (T).Name);
            _mode = mode;
            // The cast passes through IMode, the constraint of T, because ModeClient cannot be
            // cast to T directly.
            return (T) (IMode) mode;
        }

        /// <summary>
        /// Detaches the mode's callbacks, then stops the mode on the server.
        /// </summary>
        public void StopMode()
        {
            // The field is cleared first, so a throw from Dispose or from the server's StopMode
            // leaves no stale mode behind.
            var mode = _mode;
            _mode = null;
            if (mode != null)
                mode.Dispose();
            _server.StopMode();
        }

        /// <summary>
        /// Leaves the server and its mode running; never throws, so it also serves after the
        /// connection is lost.
        /// </summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) != 0)
                return;
            _watchdog.Dispose();
            // The mode's callbacks are detached, but _mode is kept and the server's StopMode is
            // not called.
            if (_mode != null)
                _mode.Dispose();
            try
            {
                _server.StartInitDone -= _initSink.Invoke;
                _server.StartShutdownDone -= _shutdownSink.Invoke;
                _server.StartUnloadSampleDone -= _unloadSink.Invoke;
                _server.StartLoadSampleDone -= _loadSink.Invoke;
            }
            catch (Exception)
            {
                // connection lost: the server drops these callbacks on their first failure
            }
            // Disconnect unpublishes each sink from Remoting, so callbacks the server still holds
            // can no longer reach this client.
            RemotingServices.Disconnect(_initSink);
            RemotingServices.Disconnect(_shutdownSink);
            RemotingServices.Disconnect(_unloadSink);
            RemotingServices.Disconnect(_loadSink);
        }
    }
}
