using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Modes.Scan;
using CYVELIA.SVReader.Utils;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The scan (issue 11): the data layer over the shipped example data, a scan job through
    /// SVScanJob2 on the virtual reader, and the result XML read back.
    /// </summary>
    [TestFixture]
    public class ScanTests
    {
        private string _root;

        [SetUp]
        public void SetUp()
        {
            _root = Path.Combine(Path.GetTempPath(), "scantests_" + Guid.NewGuid().ToString("N"));
            string shipped = Path.Combine(TestContext.CurrentContext.TestDirectory, "_CommonAppData");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string dest = Path.Combine(_root, file.Substring(shipped.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(file, dest);
            }
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_root, true);
        }

        private DataLayer2 StdDataLayer()
        {
            string p(string name) => Path.Combine(_root, name);
            return new DataLayer2(p("Experiments"), p("Racks"), p("PlateHolders"), p("ScanJobs"), p("TeachIn"), p("Results"));
        }

        [Test]
        public void DataLayer_CopiesAssayIntoAJobsParametersAndDeletesIt()
        {
            DataLayer2 std = StdDataLayer();
            Assert.That(std.AssayGetAll().Select(a => a.Name), Is.EqualTo(new[] { "Example" }));
            Assert.That(std.RackGetAll().Select(r => r.Name), Is.EqualTo(new[] { "ExampleSlide" }));

            var parameters = new DataLayer2(Path.Combine(_root, "Results", "Job1", "Parameters"), Path.Combine(_root, "Results"));
            Assert.IsFalse(parameters.AssayExists("Example"));
            parameters.AssayCopyToDatalayer(std.AssayGet("Example"));

            // the copy is complete: its configuration reads the micro array and algorithm files
            DataLayer2.Assay copy = parameters.AssayGet("Example");
            Assert.IsTrue(parameters.AssayExists("Example"));
            var config = copy.GetExperimentConfig();
            Assert.AreEqual(24, config.MicroArray.Layout.NofSpotsX * config.MicroArray.Layout.NofSpotsY);
            Assert.IsTrue(copy.GetAlgoSpotFindingConfig().Active);
            Assert.AreEqual(1, config.Channels.Count);

            // the teach-in's copy under a new name, and a name taken refused
            std.AssayCopy("Example", "Example2");
            Assert.That(std.AssayGetAll().Select(a => a.Name), Is.EqualTo(new[] { "Example", "Example2" }));
            Assert.Throws<CYVELIA.SVLib.SVException>(() => std.AssayCopy("Example", "Example2"));

            parameters.AssayDelete("Example");
            Assert.IsFalse(parameters.AssayExists("Example"));
            Assert.IsTrue(std.AssayExists("Example"));
        }
    
        /// <summary>
        /// The virtual camera serves the shipped generated slide (named in the device config):
        /// one area of the example rack scanned with the example assay gives an experiment result
        /// in which every spot of the slide is found at its place.
        /// </summary>
        [Test]
        public void ScanJob_OnVirtualReader_FindsTheGeneratedSlidesSpots()
        {
            string devices = Path.Combine(_root, "LorrolioDevices.xml");
            File.WriteAllText(devices, "<Devices><Device Label=\"VirtualCamera1\" Type=\"VIRTUAL\" ID=\"VIRTUAL_VirtualCamera1\" ScanAddress=\"" +
                Path.Combine(_root, "Slides", "ExampleSlide.png") + "\" Desc=\"Virtual camera\" Scanner=\"VIRTUAL\" CCM=\"VIRTUAL\" " +
                "CCMAddress=\"VirtualCamera1\" IAM=\"VIRTUAL\" IAMAddress=\"VirtualCamera1\" FirmwareVersion=\"1.0.0\"/></Devices>");
            Environment.SetEnvironmentVariable("LORROLIO_DEVICE_CONFIG", devices);
            IArrayReader reader = ArrayReaderFactory.Create(_root, null, (step, info, done, result) => { }, EArrayReaderHALMode.Virtual);
            try
            {
                Globals.HalArrayReader = reader;
                Globals.ShadingCorrectionCoeffs = new Dictionary<string, CSVImage>();
                Globals.RemapProperties = new Dictionary<string, SVRemap.Properties>();
                Globals.SysConfig = new SystemConfig(_root, _root);

                string dest = Path.Combine(_root, "Results", "Job1");
                var job = new SVScanJob2();
                var errors = new List<Exception>();
                SVScanJobResult jobResult = null;
                var done = new ManualResetEvent(false);
                job.OnScanJobError += (id, ex) => { errors.Add(ex); done.Set(); };
                job.OnScanJobFinished += (id, result) => { jobResult = result; done.Set(); };
                job.Init(StdDataLayer(), "Job1", "ExampleSlide", new[] { "A1" }, 1, new Dictionary<string, string> { { "*", "Example" } }, dest);
                job.Start();

                Assert.IsTrue(done.WaitOne(120000), "scan job did not end");
                Assert.That(errors, Is.Empty);
                var experiment = (SVExperimentResult)jobResult.ExperimentResults.Single();
                Assert.AreEqual("A1", experiment.ExperimentID);
                Assert.IsTrue(experiment.Succeeded(), experiment[0].ErrorMessage);

                // the experiment's result XML (as the assay asks) with all 24 spots found at the slide's places
                var doc = new XmlDocument();
                doc.Load(Path.Combine(dest, "Job1_A1.xml"));
                XmlNodeList items = doc.SelectNodes("/AssayResult/ChannelConfig1/Item");
                Assert.AreEqual(24, items.Count);
                for (int k = 0; k < 24; k++)
                {
                    var item = (XmlElement)items[k];
                    Assert.AreEqual("True", item.GetAttribute(SVExperimentChannelResult.FOUND), "spot " + k);
                    Assert.AreEqual(350 + 100 * (k % 6), double.Parse(item.GetAttribute(SVExperimentChannelResult.POS_X)), 3, "spot " + k);
                    Assert.AreEqual(280 + 100 * (k / 6), double.Parse(item.GetAttribute(SVExperimentChannelResult.POS_Y)), 3, "spot " + k);
                }
                Assert.IsTrue(File.Exists(Path.Combine(dest, "Job1_A1_ChannelConfig1.csv")));
                Assert.IsTrue(File.Exists(Path.Combine(dest, experiment[0].StoredImageFileName)));
            }
            finally
            {
                Globals.HalArrayReader = null;
                reader.Dispose();
                Environment.SetEnvironmentVariable("LORROLIO_DEVICE_CONFIG", null);
            }
        }
    }
}
