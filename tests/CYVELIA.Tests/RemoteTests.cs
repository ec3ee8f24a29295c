using System;
using System.Collections.Generic;
using System.Threading;
using CYVELIA.AR.Remote.Base;
using CYVELIA.AR.Remote.Base.Interfaces;
using CYVELIA.AR.Remote.Base.Remoting;
using CYVELIA.AR.Remote.Client;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The AR remote client against a RemoteServer in another AppDomain, over TCP on loopback: what
    /// the reader's own server (ARServerTests) does not reach, a server-side error with its stack
    /// trace, a mode stopped on the server, a lost or missing server.
    /// </summary>
    [TestFixture]
    public class RemoteTests
    {
        [Test]
        public void InitErrorModeStopAndLostServerReachTheClientOverTcp()
        {
            var port = Loopback.FreePort();
            var domain = AppDomain.CreateDomain("ar remote server", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var host = (TestServerHost) domain.CreateInstanceAndUnwrap(typeof (TestServerHost).Assembly.FullName,
                    typeof (TestServerHost).FullName);
                host.Start("127.0.0.1", port);

                var shutdown = new ManualResetEvent(false);
                using (var client = ClientFactory.Connect("127.0.0.1", port, 5000, ex => { }, () => shutdown.Set()))
                {
                    // a failing init reaches the client with message and server stack trace
                    var init = (ServerSideException) Loopback.Callback(done => client.StartInit(done), 5000).Exception;
                    Assert.AreEqual("camera missing", init.Message);
                    Assert.AreEqual("at Camera.Open()", init.PreviousStacktrace);

                    // the client's StopMode stops the mode on the server
                    client.StartMode<ILibraryMode>();
                    client.StopMode();
                    Assert.IsTrue(host.LibraryStopped);

                    // the watchdog reports the server going away
                    host.Stop();
                    Assert.IsTrue(shutdown.WaitOne(5000), "lost connection not reported");
                }
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Test]
        public void ConnectToAPortWithoutServerFails()
        {
            // Mono reports the refused connection as RemotingException, .NET as SocketException
            var ex = Assert.Catch(() => ClientFactory.Connect("127.0.0.1", Loopback.FreePort(), 5000, e => { }, () => { }));
            StringAssert.Contains("refused", ex.Message);
        }
    }

    /// <summary>
    /// Runs in the server's AppDomain: a RemoteServer over a test reader and library mode.
    /// </summary>
    public class TestServerHost : MarshalByRefObject
    {
        private RemoteServer _server;
        private TestLibraryMode _library;

        public void Start(string ip, int port)
        {
            _server = new RemoteServer(new TestReader(), null, null, () => _library = new TestLibraryMode());
            _server.Start(ip, port);
        }

        public bool LibraryStopped
        {
            get { return _library != null && _library.Stopped; }
        }

        public void Stop()
        {
            _server.Stop();
        }
    }

    internal class TestReader : IArrayreaderRemote
    {
        public event Action<AsyncStatus> StartUnloadSampleDone { add { } remove { } }
        public event Action<AsyncStatus> StartLoadSampleDone { add { } remove { } }
        public event Action<AsyncStatus> StartInitDone;
        public event Action<AsyncStatus> StartShutdownDone { add { } remove { } }

        public InstrumentStatus CurInstrumentStatus { get { throw new NotSupportedException(); } }
        public Dictionary<string, string> VersionInfo { get { throw new NotSupportedException(); } }
        public Dictionary<string, string> SystemFolders { get { throw new NotSupportedException(); } }
        public string InstrumentId { get { throw new NotSupportedException(); } }
        public bool IsSampleLoaded { get { throw new NotSupportedException(); } }

        // like the reader, completion comes later on a thread of its own
        public void StartInit()
        {
            ThreadPool.QueueUserWorkItem(_ => StartInitDone(new AsyncStatus(new ServerSideException("camera missing", "at Camera.Open()"))));
        }

        public void StartShutdown() { throw new NotSupportedException(); }
        public void StartUnloadSample() { throw new NotSupportedException(); }
        public void StartLoadSample() { throw new NotSupportedException(); }

        public void Dispose()
        {
        }
    }

    internal class TestLibraryMode : ILibraryModeRemote
    {
        public bool Stopped;

        public void Start()
        {
        }

        public void Stop()
        {
            Stopped = true;
        }

        public void Dispose()
        {
        }

        public IEnumerable<string> QueryScanjobResultIds { get { throw new NotSupportedException(); } }
        public void DeleteScanjobResult(string resultId) { throw new NotSupportedException(); }
        public ScanResult GetScanjobResult(string resultId) { throw new NotSupportedException(); }
        public ImageInfo OpenImage(string resultId, string imageId) { throw new NotSupportedException(); }
        public void CloseImage() { throw new NotSupportedException(); }
        public byte[] GetImageData() { throw new NotSupportedException(); }
        public byte[] GetImageData(int x, int y, int width, int height) { throw new NotSupportedException(); }
        public void StartReAnalyzeResult(string resultId, string assayName, Action<ReanalyzeResult> progressAction) { throw new NotSupportedException(); }
        public void AbortReAnalysis() { throw new NotSupportedException(); }
    }
}
