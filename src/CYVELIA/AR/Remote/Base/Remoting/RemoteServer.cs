using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using CYVELIA.AR.Remote.Base.Interfaces;

namespace CYVELIA.AR.Remote.Base.Remoting
{
    /// <summary>
    /// What a client reaches at tcp://ip:port/ArrayreaderRemote: the instrument, and one mode at a
    /// time. StartMode takes the remote interface of the mode (typeof(IScanModeRemote), ...).
    /// </summary>
    public interface IRemoteServer : IArrayreaderRemote
    {
        IModeRemote StartMode(Type modeInterface);
        void StopMode();
        /// <summary>
        /// Returns at once; the client calls it to see that the connection stands.
        /// </summary>
        void Ping();
    }

    /// <summary>
    /// Hosts the remote server over .NET Remoting: publishes the instrument on a TCP port and
    /// creates the modes on demand, one at a time (Start, then Stop and Dispose when the next one
    /// comes or the client stops it). Events reach the clients through one EventRelay.
    /// </summary>
    public sealed class RemoteServer : MarshalByRefObject, IRemoteServer
    {
        public const string ObjectUri = "ArrayreaderRemote";

        private readonly IArrayreaderRemote _reader;
        private readonly Dictionary<Type, Func<IModeRemote>> _modeFactories;
        private readonly EventRelay _relay = new EventRelay();
        private readonly RemoteEvent<Action<AsyncStatus>> _unloadDone, _loadDone, _initDone, _shutdownDone;
        private readonly object _modeLock = new object();
        private IModeRemote _mode;
        private ModeFacade _modeFacade;
        private TcpChannel _channel;

        public RemoteServer(IArrayreaderRemote reader, Func<IScanModeRemote> scanMode,
            Func<ISetupModeRemote> setupMode, Func<ILibraryModeRemote> libraryMode)
        {
            _reader = reader;
            _modeFactories = new Dictionary<Type, Func<IModeRemote>>
                                 {
                                     {typeof (IScanModeRemote), scanMode},
                                     {typeof (ISetupModeRemote), setupMode},
                                     {typeof (ILibraryModeRemote), libraryMode}
                                 };
            _unloadDone = new RemoteEvent<Action<AsyncStatus>>(_relay);
            _loadDone = new RemoteEvent<Action<AsyncStatus>>(_relay);
            _initDone = new RemoteEvent<Action<AsyncStatus>>(_relay);
            _shutdownDone = new RemoteEvent<Action<AsyncStatus>>(_relay);
            _reader.StartUnloadSampleDone += OnUnloadDone;
            _reader.StartLoadSampleDone += OnLoadDone;
            _reader.StartInitDone += OnInitDone;
            _reader.StartShutdownDone += OnShutdownDone;
        }

        /// <summary>
        /// Listens on ip:port (an IP literal of this machine) and publishes this object.
        /// </summary>
        public void Start(string ip, int port)
        {
            _channel = RegisterChannel("ar_remote_server", ip, port, 0);
            RemotingServices.Marshal(this, ObjectUri, typeof (IRemoteServer));
        }

        /// <summary>
        /// Stops the running mode, withdraws this object and closes the port. The reader itself is
        /// left to its owner.
        /// </summary>
        public void Stop()
        {
            try
            {
                StopMode();
            }
            finally
            {
                _reader.StartUnloadSampleDone -= OnUnloadDone;
                _reader.StartLoadSampleDone -= OnLoadDone;
                _reader.StartInitDone -= OnInitDone;
                _reader.StartShutdownDone -= OnShutdownDone;
                RemotingServices.Disconnect(this);
                if (_channel != null)
                {
                    _channel.StopListening(null);
                    ChannelServices.UnregisterChannel(_channel);
                    _channel = null;
                }
                _relay.Dispose();
            }
        }

        /// <summary>
        /// A TCP channel that sends and receives objects of any type (TypeFilterLevel.Full), as
        /// events and callbacks need. Port 0 takes a free port (a client's callback channel).
        /// With an IP it listens there and names itself by it, so a loopback peer can call back.
        /// </summary>
        public static TcpChannel RegisterChannel(string name, string ip, int port, int timeoutMs)
        {
            IDictionary props = new Hashtable();
            props["name"] = name;
            props["port"] = port;
            if (!string.IsNullOrEmpty(ip))
            {
                props["bindTo"] = ip;
                props["machineName"] = ip;
            }
            if (timeoutMs > 0)
                props["timeout"] = timeoutMs;
            var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            var clientProvider = new BinaryClientFormatterSinkProvider();
            var channel = new TcpChannel(props, clientProvider, serverProvider);
            ChannelServices.RegisterChannel(channel, false);
            return channel;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        #region IRemoteServer

        public IModeRemote StartMode(Type modeInterface)
        {
            Func<IModeRemote> factory;
            if (modeInterface == null || !_modeFactories.TryGetValue(modeInterface, out factory) || factory == null)
                throw new ServerSideException("Mode not supported: " + modeInterface);
            lock (_modeLock)
            {
                StopMode();
                var mode = factory();
                mode.Start();
                _mode = mode;
                if (mode is IScanModeRemote)
                    _modeFacade = new ScanModeFacade((IScanModeRemote) mode, _relay);
                else if (mode is ISetupModeRemote)
                    _modeFacade = new SetupModeFacade((ISetupModeRemote) mode, _relay);
                else
                    _modeFacade = new LibraryModeFacade((ILibraryModeRemote) mode, _relay);
                return _modeFacade;
            }
        }

        public void StopMode()
        {
            lock (_modeLock)
            {
                if (_mode == null)
                    return;
                var mode = _mode;
                var facade = _modeFacade;
                _mode = null;
                _modeFacade = null;
                try
                {
                    facade.Dispose();
                    RemotingServices.Disconnect(facade);
                    mode.Stop();
                }
                finally
                {
                    mode.Dispose();
                }
            }
        }

        public void Ping()
        {
        }

        #endregion

        #region IArrayreaderRemote

        public event Action<AsyncStatus> StartUnloadSampleDone
        {
            add { _unloadDone.Add(value); }
            remove { _unloadDone.Remove(value); }
        }

        public event Action<AsyncStatus> StartLoadSampleDone
        {
            add { _loadDone.Add(value); }
            remove { _loadDone.Remove(value); }
        }

        public event Action<AsyncStatus> StartInitDone
        {
            add { _initDone.Add(value); }
            remove { _initDone.Remove(value); }
        }

        public event Action<AsyncStatus> StartShutdownDone
        {
            add { _shutdownDone.Add(value); }
            remove { _shutdownDone.Remove(value); }
        }

        public InstrumentStatus CurInstrumentStatus
        {
            get { return _reader.CurInstrumentStatus; }
        }

        public Dictionary<string, string> VersionInfo
        {
            get { return _reader.VersionInfo; }
        }

        public Dictionary<string, string> SystemFolders
        {
            get { return _reader.SystemFolders; }
        }

        public string InstrumentId
        {
            get { return _reader.InstrumentId; }
        }

        public bool IsSampleLoaded
        {
            get { return _reader.IsSampleLoaded; }
        }

        public void StartInit()
        {
            _reader.StartInit();
        }

        public void StartShutdown()
        {
            _reader.StartShutdown();
        }

        public void StartUnloadSample()
        {
            _reader.StartUnloadSample();
        }

        public void StartLoadSample()
        {
            _reader.StartLoadSample();
        }

        /// <summary>
        /// A client does not close the instrument; the host's owner calls Stop.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        #endregion

        private void OnUnloadDone(AsyncStatus status)
        {
            _unloadDone.Raise(h => h(status));
        }

        private void OnLoadDone(AsyncStatus status)
        {
            _loadDone.Raise(h => h(status));
        }

        private void OnInitDone(AsyncStatus status)
        {
            _initDone.Raise(h => h(status));
        }

        private void OnShutdownDone(AsyncStatus status)
        {
            _shutdownDone.Raise(h => h(status));
        }
    }
}
