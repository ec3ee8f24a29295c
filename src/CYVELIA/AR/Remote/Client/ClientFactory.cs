using System;
using System.Net;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading.Tasks;
using CYVELIA.AR.Remote.Base.Remoting;

namespace CYVELIA.AR.Remote.Client
{
    /// <summary>
    /// Connects to the remote server over .NET Remoting (tcp://ip:port/ArrayreaderRemote).
    /// </summary>
    public static class ClientFactory
    {
        private static readonly object ChannelLock = new object();
        private static TcpChannel _channel;

        /// <summary>
        /// Throws when the server does not answer within timeoutMs (0: no limit).
        /// onAsyncException gets errors that arise outside a call (server errors of a mode, failed
        /// callbacks); onShutdown is called once when the connection is lost.
        /// </summary>
        public static IClientProxy Connect(string ip, int port, int timeoutMs, Action<Exception> onAsyncException,
            Action onShutdown)
        {
            EnsureChannel(ip, timeoutMs);
            var url = string.Format("tcp://{0}:{1}/{2}", ip, port, RemoteServer.ObjectUri);
            var server = (IRemoteServer) Activator.GetObject(typeof (IRemoteServer), url);
            var ping = Task.Run(() => server.Ping());
            try
            {
                if (!ping.Wait(timeoutMs > 0 ? timeoutMs : -1))
                    throw new TimeoutException(string.Format("No answer from {0} within {1} ms.", url, timeoutMs));
            }
            catch (AggregateException ae)
            {
                throw ae.InnerException;
            }
            return new ClientProxy(server, timeoutMs, onAsyncException, onShutdown);
        }

        /// <summary>
        /// One channel per process, listening on a free port for the server's callbacks. Towards a
        /// server on loopback it listens on loopback too.
        /// </summary>
        private static void EnsureChannel(string ip, int timeoutMs)
        {
            lock (ChannelLock)
            {
                if (_channel != null)
                    return;
                IPAddress address;
                var bindTo = IPAddress.TryParse(ip, out address) && IPAddress.IsLoopback(address) ? ip : null;
                _channel = RemoteServer.RegisterChannel("ar_remote_client", bindTo, 0, timeoutMs);
            }
        }
    }
}
