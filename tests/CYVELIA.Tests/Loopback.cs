using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CYVELIA.AR.Remote.Base;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    /// <summary>
    /// What the remote tests share: a free port on 127.0.0.1 and the wait for an asynchronous
    /// call's callback.
    /// </summary>
    internal static class Loopback
    {
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts the call and waits for the status that its callback hands on.
        /// </summary>
        public static AsyncStatus Callback(Action<Action<AsyncStatus>> start, int timeoutMs = 10000)
        {
            AsyncStatus status = null;
            var done = new ManualResetEvent(false);
            start(s =>
            {
                status = s;
                done.Set();
            });
            Assert.IsTrue(done.WaitOne(timeoutMs), "no callback from the server");
            return status;
        }
    }
}
