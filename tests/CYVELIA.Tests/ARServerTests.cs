using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using CYVELIA.AR.Remote.Base;
using CYVELIA.AR.Remote.Base.Remoting;
using CYVELIA.AR.Remote.Client;
using CYVELIA.SVReader;
using CYVELIA.SVReader.Utils;
using NUnit.Framework;
using ReaderCore = CYVELIA.SVReader.Controller.SVReader;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The AR remote server (032) as the SVReader program hosts it, over the reader core on the
    /// virtual reader, driven by the client library over TCP on loopback.
    /// </summary>
    [TestFixture]
    public class ARServerTests
    {
        private string _root;

        private AppDomain _domain;
        private ReaderHost _host;
        private int _port;
        private string _serialNo;

        /// <summary>
        /// The reader core and the server in their own AppDomain, as in their own program (the
        /// test runner's agent has Remoting channels of its own in this one).
        /// </summary>
        [OneTimeSetUp]
        public void SetUp()
        {
            _root = Path.Combine(Path.GetTempPath(), "arservertests_" + Guid.NewGuid().ToString("N"));
            ShippedData.CopyTo(_root);
            // the virtual camera serves the shipped example slide
            ShippedData.UseVirtualCamera(_root, Path.Combine(_root, "Slides", "ExampleSlide.png"));
            _port = Loopback.FreePort();
            _domain = AppDomain.CreateDomain("SVReader", null, AppDomain.CurrentDomain.SetupInformation);
            _host = (ReaderHost)_domain.CreateInstanceAndUnwrap(typeof(ReaderHost).Assembly.FullName, typeof(ReaderHost).FullName);
            _serialNo = _host.Start(_root, _port);
        }

        [OneTimeTearDown]
        public void TearDown()
        {
            try
            {
                _host.Stop();
            }
            finally
            {
                AppDomain.Unload(_domain);
                Environment.SetEnvironmentVariable("LORROLIO_DEVICE_CONFIG", null);
                Directory.Delete(_root, true);
            }
        }

        [Test]
        public void ClientReadsStatusMovesTheTrayScansAndListsTheResult()
        {
            WithServer((client, serialNo) =>
            {
                Assert.AreEqual(InstrumentStatus.Idle, client.CurInstrumentStatus);
                Assert.AreEqual(serialNo, client.InstrumentId);
                Assert.That(client.VersionInfo.Keys, Does.Contain("SVReader").And.Contain("ProductId"));
                // the server's IsSampleLoaded follows the tray (the client library does not offer it)
                var server = (IRemoteServer)Activator.GetObject(typeof(IRemoteServer), "tcp://127.0.0.1:" + _port + "/" + RemoteServer.ObjectUri);
                Assert.IsNull(Loopback.Callback(done => client.StartLoadSample(done)).Exception);
                Assert.IsTrue(server.IsSampleLoaded);
                Assert.IsNull(Loopback.Callback(done => client.StartUnloadSample(done)).Exception);
                Assert.IsFalse(server.IsSampleLoaded);
                Assert.IsNull(Loopback.Callback(done => client.StartLoadSample(done)).Exception);

                // a scan of one area of the example rack with the example assay
                var scan = client.StartMode<IScanMode>();
                var positions = new List<ScanPositionResult>();
                ScanFinishedResult finished = null;
                var scanDone = new ManualResetEvent(false);
                scan.StartScan("RJ", "ExampleSlide", 1, new Dictionary<string, string> { { "A1", "Example" } },
                    p => positions.Add(p), f => { finished = f; scanDone.Set(); });
                Assert.IsTrue(scanDone.WaitOne(120000), "scan not finished");
                Assert.IsNull(finished.Status.Exception, finished.Status.ErrorMessage);
                Assert.AreEqual("RJ_1", finished.ResultId);
                Assert.AreEqual("A1", positions.Single().ScanPosId);
                var result = scan.GetScanResult(finished.ResultId);
                Assert.AreEqual("RJ_1", result.ScanJobId);
                string image = result.ScanImageIds["A1"].Values.SelectMany(c => c.Values).SelectMany(files => files.Values).First();
                var info = scan.OpenImage(image);
                Assert.AreEqual(info.Width * info.Height * 2, scan.GetImageData().Length);
                client.StopMode();

                var library = client.StartMode<ILibraryMode>();
                CollectionAssert.Contains(library.QueryScanjobResultIds.ToArray(), "RJ_1");
                library.DeleteScanjobResult("RJ_1");
                CollectionAssert.DoesNotContain(library.QueryScanjobResultIds.ToArray(), "RJ_1");
                client.StopMode();
            });
        }

        /// <summary>
        /// Setup mode over the SetupController: the example rack's mounts and areas, a move to an
        /// area and within it, and a single image of the virtual camera.
        /// </summary>
        [Test]
        public void SetupModeMovesTheStageAndTakesAnImage()
        {
            WithServer((client, serialNo) =>
            {
                var setup = client.StartMode<ISetupMode>();
                setup.Init("ExampleSlide");
                CollectionAssert.AreEqual(new[] { 1 }, setup.AvailableMounts);
                CollectionAssert.AreEquivalent(new[] { "A1", "A2", "A3", "B1", "B2", "B3" }, setup.AvailableScanAreas);
                Assert.IsNull(Loopback.Callback(done => setup.StartMoveToScanArea(1, "B2", done)).Exception);
                var area = setup.ScanAreaMm;
                Assert.IsNull(Loopback.Callback(done => setup.StartMoveWithinScanArea(new PointF(area.X + area.Width / 2, area.Y + area.Height / 2), done)).Exception);

                setup.SetExposureTime(10);
                var image = setup.SingleImageAcquisiton(TimeSpan.FromSeconds(5));
                Assert.AreEqual(image.ImageInfo.Width * image.ImageInfo.Height * 2, image.ImageData.Length);
                Assert.That(image.ImageData.Any(b => b != 0), "black image");
                client.StopMode();
            });
        }

        private void WithServer(Action<IClientProxy, string> test)
        {
            using (var client = ClientFactory.Connect("127.0.0.1", _port, 10000, ex => { }, () => { }))
            {
                test(client, _serialNo);
            }
        }

        /// <summary>
        /// The reader core and the AR remote server as the SVReader program's Main starts them.
        /// </summary>
        public class ReaderHost : MarshalByRefObject
        {
            private ReaderCore _reader;
            private RemoteServer _server;

            public string Start(string root, int port)
            {
                ShippedData.LoadDeviceConfig();
                var systemConfig = new SystemConfig(root, root);
                _reader = new ReaderCore(systemConfig);
                Globals.Reader = _reader;
                Globals.SysConfig = systemConfig;
                _server = Program.StartARRemote("127.0.0.1", port, systemConfig, _reader);
                if (_server == null)
                    throw new Exception("server not started");
                _reader.Start(true);
                return _reader.GetSerialNo();
            }

            public void Stop()
            {
                if (_server != null) _server.Stop();
                _reader.DeInit(true);
                Environment.SetEnvironmentVariable("LORROLIO_DEVICE_CONFIG", null);
                ShippedData.LoadDeviceConfig();
            }
        }
    }
}
