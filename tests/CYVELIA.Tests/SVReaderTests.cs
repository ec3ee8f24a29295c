/*
 * Tests the SVReader program on copies of the shipped calibration and config data, kept in a fresh
 * temporary root for each test. The licence notice is answered by a Forms timer that clicks the
 * dialog while the test waits in AcceptLicense. The application controller is driven through tray
 * open and close on the reader core. The remote control protocol is exercised twice: over loopback
 * TCP through ArrayReaderService against the core, and on its own over a connected socket pair.
 * Globals.Reader is set by CreateReader and cleared in TearDown. The service port is static,
 * because the service started by ServicePort stays up for the rest of the process.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using ArrayReaderRemoteControl;
using CYVELIA.Misc;
using CYVELIA.SVReader;
using CYVELIA.SVReader.Controller;
using CYVELIA.SVReader.Utils;
using NUnit.Framework;
using Valrarix.ArrayReader.RemoteControl;
using ReaderCore = CYVELIA.SVReader.Controller.SVReader;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The SVReader program: its licence gate, the application controller on the reader core over
    /// the virtual HAL, and the remote control protocol of 004 against that core.
    /// </summary>
    [TestFixture]
    public class SVReaderTests
    {
        /// <summary>
        /// The per-test data root, deleted again in TearDown.
        /// </summary>
        private string m_root;

        [SetUp]
        public void SetUp()
        {
            // A GUID-named folder per test, so no test sees another's calibration or config
            // changes.
            m_root = Path.Combine(Path.GetTempPath(), "svreadertests_" + Guid.NewGuid().ToString("N"));
            string shipped = Path.Combine(TestContext.CurrentContext.TestDirectory, "_CommonAppData");
            foreach (string dir in new[] { "Calibration", "Config" })
            {
                // App.svcfg is left out. The licence test works on the App.svcfg at AppConfig's
                // own ConfigPath instead, and restores it afterwards.
                foreach (string file in Directory.GetFiles(Path.Combine(shipped, dir)).Where(f => !f.EndsWith("App.svcfg")))
                {
                    string dest = Path.Combine(m_root, dir, Path.GetFileName(file));
                    Directory.CreateDirectory(Path.GetDirectoryName(dest));
                    File.Copy(file, dest);
                }
            }
            // Clears any GUI reference a previous test left in the shared Globals.
            Globals.GUI = null;
        }

        [TearDown]
        public void TearDown()
        {
            // The shared reference is dropped before the folder it reads from is deleted.
            Globals.Reader = null;
            Directory.Delete(m_root, true);
        }

        private ReaderCore CreateReader()
        {
            // The same root is given for both SystemConfig arguments, so everything the core reads
            // and writes stays under m_root.
            var reader = new ReaderCore(new SystemConfig(m_root, m_root));
            // Tests rely on Globals.Reader pointing at this core; TearDown resets it to null.
            Globals.Reader = reader;
            return reader;
        }

        /// <summary>
        /// Shows the notice as Main does, answering it with the named button (and the check box).
        /// </summary>
        private static bool AnswerNotice(AppConfig config, string button, bool autoAccept)
        {
            // A Forms timer fires on this thread's message loop, which runs while AcceptLicense
            // shows the notice. The timer polls every 200 ms until a LicenseForm is open.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.OfType<LicenseForm>().FirstOrDefault();
                if (form == null) return;
                // Stopped first, so the form is answered once even if another tick is already
                // queued.
                timer.Stop();
                // Single throws unless the form has exactly one check box and exactly one button
                // with that text.
                form.Controls.OfType<CheckBox>().Single().Checked = autoAccept;
                form.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            };
            timer.Start();
            try
            {
                return Program.AcceptLicense(config);
            }
            finally
            {
                // Disposed even if AcceptLicense throws, so no timer outlives the call.
                timer.Dispose();
            }
        }

        /// <summary>
        /// WinForms dialogs need a single-threaded apartment.
        /// </summary>
        [Test, Apartment(ApartmentState.STA)]
        public void LicenceNoticeDeclineEndsAndAcceptStoresTheBox()
        {
            var appConfig = new AppConfig();
            // This is the real App.svcfg, outside m_root. Its text is kept so the finally block
            // can write it back.
            string file = Path.Combine(appConfig.ConfigPath, "App.svcfg");
            string shipped = File.ReadAllText(file);
            try
            {
                // A precondition: if the shipped file already passed the notice, no dialog would
                // appear for the timer to answer.
                Assert.That(appConfig.AutoCloseLicense, Is.False, "the shipped App.svcfg must not pass the notice");
                // Decline returns false. Even with the box ticked, nothing is stored, as a fresh
                // AppConfig still reads false.
                Assert.That(AnswerNotice(appConfig, "Decline", true), Is.False);
                Assert.That(new AppConfig().AutoCloseLicense, Is.False);

                // Accept with the box ticked returns true, and a fresh AppConfig read from disk
                // shows the box persisted.
                Assert.That(AnswerNotice(appConfig, "Accept", true), Is.True);
                var reread = new AppConfig();
                Assert.That(reread.AutoCloseLicense, Is.True, "the box is stored in App.svcfg");
                // Accepted for good: the notice is no longer shown.
                Assert.That(Program.AcceptLicense(reread), Is.True);
                Assert.That(Application.OpenForms.OfType<LicenseForm>(), Is.Empty);
            }
            finally
            {
                // Restores the shipped text, whatever the outcome, so later runs start from the
                // same notice state.
                File.WriteAllText(file, shipped);
            }
        }

        [Test]
        public void AppControllerStartsTheStartPageAndMovesTheTray()
        {
            // The core is started before the controller that works on it is created. The
            // controller gets its own SystemConfig on the same root.
            ReaderCore reader = CreateReader();
            reader.Start(true);
            var controller = new AppController(reader, new SystemConfig(m_root, m_root));
            try
            {
                // The tray events are raised asynchronously. These handles let the test wait for
                // each one, with a timeout.
                var opened = new ManualResetEvent(false);
                var closed = new ManualResetEvent(false);
                controller.OnTrayOpened += () => opened.Set();
                controller.OnTrayClosed += () => closed.Set();

                // Startup(true) must leave the system in READY before any tray command.
                controller.Startup(true);
                Assert.That(SystemStatus.Current, Is.EqualTo(SystemStatus.eStatus.READY));

                // OpenTray returns before the tray moves. Status and device state are checked only
                // after OnTrayOpened.
                controller.OpenTray();
                Assert.That(opened.WaitOne(10000), "tray opened not reported");
                Assert.That(SystemStatus.Current, Is.EqualTo(SystemStatus.eStatus.TRAY_IS_OPEN));
                Assert.That(reader.CurrentDeviceState, Is.EqualTo(DeviceController.DeviceState.TrayOpen));

                controller.CloseTray();
                Assert.That(closed.WaitOne(10000), "tray closed not reported");
                Assert.That(SystemStatus.Current, Is.EqualTo(SystemStatus.eStatus.READY));
                Assert.That(reader.CurrentDeviceState, Is.EqualTo(DeviceController.DeviceState.Ready));
            }
            finally
            {
                // The controller is stopped before the core it drives is de-initialised.
                controller.Stop(1000);
                reader.DeInit(true);
            }
        }

        /// <summary>
        /// Zero means the service has not been started in this process yet.
        /// </summary>
        private static int s_port;

        /// <summary>
        /// The remote control service is started once per process (it has no Stop).
        /// </summary>
        private static int ServicePort(IReader reader, SystemConfig config)
        {
            // Only the first call starts the service, with that call's reader and config. Later
            // calls just return the stored port.
            if (s_port == 0)
            {
                s_port = Loopback.FreePort();
                ArrayReaderService.Start(config, reader, "127.0.0.1", s_port, 5000);
            }
            return s_port;
        }

        /// <summary>
        /// Deserialises count values in order and keeps those of type T. For example, a
        /// GetInstrumentState answer holds two values, one of them an int, so Read&lt;int&gt;(…,
        /// 2).Single() picks that int.
        /// </summary>
        private static T[] Read<T>(Telegram telegram, int count)
        {
            using (var rcd = new RemoteControlDeserializer(telegram.Data))
                return Enumerable.Range(0, count).Select(i => rcd.Deserialize<object>()).OfType<T>().ToArray();
        }

        [Test]
        public void RemoteClientDrivesTheReaderAndUnknownCommandsAreRefused()
        {
            // Shipped racks and experiments give the upload checks a known baseline to compare
            // against.
            ShippedData.CopyTo(m_root, "Racks");
            ShippedData.CopyTo(m_root, "Experiments");
            ReaderCore reader = CreateReader();
            int port = ServicePort(reader, new SystemConfig(m_root, m_root));
            // Collects telegrams the service sends on its own. The handler acknowledges each with
            // an ACQ so the service is not left waiting.
            var events = new BlockingCollection<Telegram>();
            var tcp = new TcpClient();
            tcp.Connect(IPAddress.Loopback, port);
            var transport = new TransportLayerTcp(tcp);
            try
            {
                // The version handshake runs on the bare transport, before a Protocol is put on
                // top of it.
                Assert.That(ProtocolBootstrap.Client(transport, 5000), Is.EqualTo(ProtocolBootstrap.ProtocolVersion.V1));
                var client = new Protocol(transport, (t, send) => { events.Add(t); send(Telegram.GetACQ(t)); }, 100, 200, "client");
                try
                {
                    client.ExecuteTimeoutMs = 5000;
                    // Takes the next unsolicited telegram within 10 s and checks its command id,
                    // so events must arrive in the order the test asserts them.
                    Func<Protocol.CmdId, Telegram> next = cmd =>
                    {
                        Telegram ev;
                        Assert.That(events.TryTake(out ev, 10000), cmd + " not raised");
                        Assert.That(ev.CmdID, Is.EqualTo((byte)cmd));
                        return ev;
                    };

                    // Before StartInit the core reports NotInitialized. Control is requested next,
                    // before the commands that drive the reader.
                    Assert.That(Read<int>(client.Execute(Protocol.CmdId.GetInstrumentState), 2).Single(),
                        Is.EqualTo((int)ReaderCore.InstrumentState.NotInitialized));
                    Assert.That(Read<bool>(client.Execute(Protocol.CmdId.RequestControl), 1).Single(), Is.True);

                    // StartInit answers at once; its outcome arrives later as the InitDone event.
                    client.Execute(Protocol.CmdId.StartInit);
                    // Success is a plain exception without a cause (004 sends new Exception()).
                    Assert.That(Read<Exception>(next(Protocol.CmdId.InitDone), 1).Single(), Is.TypeOf<Exception>().And.Property("InnerException").Null);
                    Assert.That(Read<int>(client.Execute(Protocol.CmdId.GetInstrumentState), 2).Single(),
                        Is.EqualTo((int)ReaderCore.InstrumentState.Idle));
                    // The instrument id the service reports is the serial number of the HAL the
                    // core runs on.
                    Assert.That(Read<string>(client.Execute(Protocol.CmdId.GetInstrumentId), 2).Single(),
                        Is.EqualTo(reader.HalDeviceControl.ReaderHal.SerialNo));
                    // Version info arrives as name/value string arrays; only the names at index 0
                    // are checked.
                    var versions = Read<List<string[]>>(client.Execute(Protocol.CmdId.GetVersionInfo), 2).Single();
                    Assert.That(versions.Select(v => v[0]), Does.Contain("SVReader").And.Contain("ProductId"));

                    // Each sample command is confirmed by its own completion event, in the order
                    // sent.
                    client.Execute(Protocol.CmdId.UnloadSample);
                    next(Protocol.CmdId.SampleUnloaded);
                    client.Execute(Protocol.CmdId.LoadSample);
                    next(Protocol.CmdId.SampleLoaded);

                    // A method whose scan job was never uploaded ends at once with its error
                    // (MethodDone with an exception, after the error event).
                    client.Execute(Protocol.CmdId.StartMethod, Serialize("m1", false));
                    // The Error event comes first. MethodDone follows with two values, one of them
                    // the exception whose message is checked.
                    next(Protocol.CmdId.Error);
                    Assert.That(Read<Exception>(next(Protocol.CmdId.MethodDone), 2).Single().Message, Does.Contain("Scan job 'Remote' not found"));

                    // Both are refused with NAK, which Execute throws as an exception with the
                    // message "NAK": ProtocolVersion once the handshake is done, and id 0x50,
                    // which the service does not handle.
                    Assert.That(() => client.Execute(Protocol.CmdId.ProtocolVersion), Throws.Exception.With.Message.EqualTo("NAK"));
                    Assert.That(() => client.Execute((Protocol.CmdId)0x50), Throws.Exception.With.Message.EqualTo("NAK"));

                    // An upload replaces what the one before added; releasing control removes it.
                    var config = new SystemConfig(m_root, m_root);
                    // Lists stored racks by file name and experiments by folder name, to compare
                    // before and after uploads.
                    Func<string[]> stored = () => Directory.GetFiles(config.RackPath).Concat(Directory.GetDirectories(config.ExperimentPath)).Select(Path.GetFileName).ToArray();
                    string[] shipped = stored();
                    // An upload answers with empty data. After M1 and then M2, only M2.svmpd and
                    // M2 are added to the shipped set, so M2 replaced M1.
                    Assert.That(client.Execute(Protocol.CmdId.UploadMethod, MethodZip("M1")).Data, Is.Empty);
                    Assert.That(client.Execute(Protocol.CmdId.UploadMethod, MethodZip("M2")).Data, Is.Empty);
                    Assert.That(stored(), Is.EquivalentTo(shipped.Concat(new[] { "M2.svmpd", "M2" })));

                    // The completion event of shutdown carries an Exception, as InitDone did.
                    client.Execute(Protocol.CmdId.StartShutdown);
                    Assert.That(Read<Exception>(next(Protocol.CmdId.ShutdownDownDone), 1).Single(), Is.TypeOf<Exception>());
                    // Releasing control removes the uploaded method, leaving exactly the shipped
                    // racks and experiments.
                    client.Execute(Protocol.CmdId.ReleaseControl);
                    Assert.That(stored(), Is.EquivalentTo(shipped));
                }
                finally
                {
                    // The protocol is disposed before the transport it runs on.
                    client.Dispose();
                }
            }
            finally
            {
                transport.Dispose();
                // DeInit runs only while the core still has a HAL.
                if (reader.HalDeviceControl.ReaderHal != null) reader.DeInit(true);
            }
        }

        [Test]
        public void RemoteServiceServesTheNextClientAfterAFailedHandshake()
        {
            ReaderCore reader = CreateReader();
            int port = Loopback.FreePort();
            // A service of its own on a fresh port, not the shared one from ServicePort.
            ArrayReaderService.Start(new SystemConfig(m_root, m_root), reader, "127.0.0.1", port, 5000);
            // A client that connects and leaves without the handshake.
            using (var probe = new TcpClient())
                probe.Connect(IPAddress.Loopback, port);

            // The handshake of the next client still succeeds, so a client that left without a
            // handshake does not stop the service from accepting.
            var tcp = new TcpClient();
            tcp.Connect(IPAddress.Loopback, port);
            var transport = new TransportLayerTcp(tcp);
            try
            {
                Assert.That(ProtocolBootstrap.Client(transport, 5000), Is.EqualTo(ProtocolBootstrap.ProtocolVersion.V1));
            }
            finally
            {
                transport.Dispose();
            }
        }

        /// <summary>
        /// Two ends of one loopback TCP connection.
        /// </summary>
        private static TransportLayerTcp[] ConnectedPair()
        {
            // Port 0 lets the system pick a free port, read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var tcp = new TcpClient();
                // The connect completes into the listener's backlog, so one thread can connect and
                // then accept without blocking.
                tcp.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                // Index 0 is the accepted, server-side end; index 1 is the client's end.
                return new[] { new TransportLayerTcp(listener.AcceptTcpClient()), new TransportLayerTcp(tcp) };
            }
            finally
            {
                // Stopping the listener closes only the listening socket; both connected ends stay
                // open.
                listener.Stop();
            }
        }

        [Test]
        public void ARequestWhoseHandlerFailsIsAnsweredWithNak()
        {
            TransportLayerTcp[] ends = ConnectedPair();
            // The server's handler throws on every telegram it receives.
            var server = new Protocol(ends[0], (t, send) => { throw new InvalidOperationException("handler failed"); }, 1, 99, "server");
            var client = new Protocol(ends[1], (t, send) => send(Telegram.GetACQ(t)), 100, 200, "client");
            try
            {
                client.ExecuteTimeoutMs = 5000;
                // The handler's exception reaches the client as a NAK answer, which Execute throws
                // with the message "NAK".
                Assert.That(() => client.Execute(Protocol.CmdId.GetInstrumentState), Throws.Exception.With.Message.EqualTo("NAK"));
            }
            finally
            {
                client.Dispose();
                server.Dispose();
            }
        }

        [Test]
        public void DisposingTheProtocolReleasesARequestAwaitingItsResponse()
        {
            TransportLayerTcp[] ends = ConnectedPair();
            var received = new ManualResetEvent(false);
            // The server signals receipt but never answers, so the client's Execute stays waiting.
            var server = new Protocol(ends[0], (t, send) => received.Set(), 1, 99, "server");
            var client = new Protocol(ends[1], (t, send) => send(Telegram.GetACQ(t)), 100, 200, "client");
            try
            {
                client.ExecuteTimeoutMs = 5000;
                // Execute runs on a pool thread, so this thread is free to dispose the client
                // while the call waits.
                var call = System.Threading.Tasks.Task.Run(() => client.Execute(Protocol.CmdId.GetInstrumentState));
                Assert.That(received.WaitOne(5000), "request not received");
                // Disposing the protocol while a request waits ends that request with "COM layer
                // closed", not with the 5 s execute timeout.
                client.Dispose();
                // Task.Wait wraps the exception from Execute in an AggregateException.
                Assert.That(() => call.Wait(10000), Throws.InstanceOf<AggregateException>()
                    .With.InnerException.Message.EqualTo("COM layer closed"));
            }
            finally
            {
                // The client is disposed a second time here, after the one inside the test.
                client.Dispose();
                server.Dispose();
            }
        }

        /// <summary>
        /// A method as the scan configuration exports it: the shipped rack and assay under the name.
        /// </summary>
        private byte[] MethodZip(string name)
        {
            // Builds Method<name> with Racks/<name>.svmpd and Experiments/<name>. For "M1", that
            // gives Racks/M1.svmpd and Experiments/M1/M1.svexp, copied from the shipped
            // ExampleSlide and Example.
            string shipped = Path.Combine(TestContext.CurrentContext.TestDirectory, "_CommonAppData");
            string method = Path.Combine(m_root, "Method" + name);
            Directory.CreateDirectory(Path.Combine(method, "Racks"));
            File.Copy(Path.Combine(shipped, "Racks", "ExampleSlide.svmpd"), Path.Combine(method, "Racks", name + ".svmpd"));
            Directory.CreateDirectory(Path.Combine(method, "Experiments", name));
            foreach (string file in Directory.GetFiles(Path.Combine(shipped, "Experiments", "Example")))
                File.Copy(file, Path.Combine(method, "Experiments", name, Path.GetFileName(file).Replace("Example.svexp", name + ".svexp")));
            string zip = method + ".zip";
            // The folder is zipped next to itself as Method<name>.zip, and the bytes of that zip
            // are the upload.
            CYVELIA.Lib.SevenZipSharp.SVZipFile.CompressFile(method, zip, CYVELIA.Lib.SevenZipSharp.SVZipFile.EArchiveFormat.Zip, "", null, true);
            return File.ReadAllBytes(zip);
        }

        /// <summary>
        /// StartMethod's parameters: a string and a bool, serialised in that order into one byte
        /// block.
        /// </summary>
        private static byte[] Serialize(string s, bool b)
        {
            using (var rcs = new RemoteControlSerializer())
            {
                rcs.Serialize(s);
                rcs.Serialize(b);
                return rcs.GetData();
            }
        }
    }
}
