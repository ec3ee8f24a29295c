/*
 * Tests the scan path on a fresh copy of the shipped example data per test. The data layer copies,
 * imports and deletes assays. SVScanJob2 runs area A1 of the example rack on the virtual reader,
 * through OnVirtualReader. ExperimentExecution processes channels, result XML is written and read
 * back, and a scan job's results are backed up. OnVirtualReader sets the shared Globals and the
 * virtual camera before the job is made, and restores them afterwards. The scan-job tests
 * therefore depend on that setup and teardown order.
 */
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
    /// The scan: the data layer over the shipped example data, a scan job through
    /// SVScanJob2 on the virtual reader, and the result XML read back.
    /// </summary>
    [TestFixture]
    public class ScanTests
    {
        /// <summary>
        /// The per-test copy of the shipped data, removed in TearDown.
        /// </summary>
        private string _root;

        [SetUp]
        public void SetUp()
        {
            // A GUID-named root keeps each test's copy apart.
            _root = Path.Combine(Path.GetTempPath(), "scantests_" + Guid.NewGuid().ToString("N"));
            ShippedData.CopyTo(_root);
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_root, true);
        }

        [Test]
        public void DataLayer_CopiesAssayIntoAJobsParametersAndDeletesIt()
        {
            // The shipped data holds exactly one assay, Example, and one rack, ExampleSlide.
            DataLayer2 std = ShippedData.StdDataLayer(_root);
            Assert.That(std.AssayGetAll().Select(a => a.Name), Is.EqualTo(new[] { "Example" }));
            Assert.That(std.RackGetAll().Select(r => r.Name), Is.EqualTo(new[] { "ExampleSlide" }));

            // A second data layer rooted at a job's Parameters folder, as a scan job keeps the
            // assays it used.
            var parameters = new DataLayer2(Path.Combine(_root, "Results", "Job1", "Parameters"), Path.Combine(_root, "Results"));
            Assert.IsFalse(parameters.AssayExists("Example"));
            // Copies the std layer's Example into the Parameters folder; the checks that follow
            // confirm it is complete.
            parameters.AssayCopyToDatalayer(std.AssayGet("Example"));

            // the copy is complete: its configuration reads the micro array and algorithm files
            DataLayer2.Assay copy = parameters.AssayGet("Example");
            Assert.IsTrue(parameters.AssayExists("Example"));
            var config = copy.GetExperimentConfig();
            // 24 spots in all, as NofSpotsX × NofSpotsY; the upload test below finds 6 × 4.
            Assert.AreEqual(24, config.MicroArray.Layout.NofSpotsX * config.MicroArray.Layout.NofSpotsY);
            Assert.IsTrue(copy.GetAlgoSpotFindingConfig().Active);
            Assert.AreEqual(1, config.Channels.Count);

            // the teach-in's copy under a new name, and a name taken refused
            std.AssayCopy("Example", "Example2");
            Assert.That(std.AssayGetAll().Select(a => a.Name), Is.EqualTo(new[] { "Example", "Example2" }));
            Assert.Throws<CYVELIA.SVLib.SVException>(() => std.AssayCopy("Example", "Example2"));

            // Deleting the copy in Parameters leaves the std layer's Example untouched.
            parameters.AssayDelete("Example");
            Assert.IsFalse(parameters.AssayExists("Example"));
            Assert.IsTrue(std.AssayExists("Example"));
        }

        /// <summary>
        /// A method (the zip the scan configuration exports) uploaded by the remote control: its
        /// rack, plate holder and assay are stored, its scan job becomes the remote scan job.
        /// </summary>
        [Test]
        public void DataLayer_ImportsAnUploadedMethod()
        {
            // Mirrors Racks, PlateHolders and Experiments under Method with Example renamed to
            // Uploaded. Racks/ExampleSlide.svmpd becomes Method/Racks/UploadedSlide.svmpd, and
            // Experiments/Example/Example.svexp becomes
            // Method/Experiments/Uploaded/Uploaded.svexp.
            string method = Path.Combine(_root, "Method");
            foreach (string kind in new[] { "Racks", "PlateHolders", "Experiments" })
                foreach (string file in Directory.GetFiles(Path.Combine(_root, kind), "*", SearchOption.AllDirectories))
                {
                    // The +1 drops the directory separator after the kind folder, leaving the path
                    // relative to it.
                    string dest = Path.Combine(method, kind, file.Substring(Path.Combine(_root, kind).Length + 1)
                        .Replace("ExampleSlide", "UploadedSlide").Replace("Example.svexp", "Uploaded.svexp").Replace("Example" + Path.DirectorySeparatorChar, "Uploaded" + Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(dest));
                    File.Copy(file, dest);
                }
            Directory.CreateDirectory(Path.Combine(method, "ScanJobs"));
            // A scan job on UploadedSlide at positions A1 and B2, with every well ("*") analysed
            // by the Uploaded assay.
            File.WriteAllText(Path.Combine(method, "ScanJobs", "Method.svsjd"),
                "<ScanJob RackName=\"UploadedSlide\" ScanPositions=\"A1;B2\" PlateHolderMounts=\"1\"><Experiments><Experiment1 Well=\"*\" Assay=\"Uploaded\" /></Experiments></ScanJob>");
            string zip = Path.Combine(_root, "Method.zip");
            CYVELIA.Lib.SevenZipSharp.SVZipFile.CompressFile(method, zip, CYVELIA.Lib.SevenZipSharp.SVZipFile.EArchiveFormat.Zip, "", null, true);

            DataLayer2 std = ShippedData.StdDataLayer(_root);
            // Imports into the std layer's own rack and experiment folders.
            std.ImportRemoteMethod(std.RackPath, std.ExperimentPath, File.ReadAllBytes(zip));

            // The scan job is stored as "Remote", not under its file name Method.svsjd.
            DataLayer2.ScanJobConfig job = std.ScanJobConfigGet("Remote");
            // "A1;B2" is split at ';' into two positions.
            Assert.AreEqual(new[] { "A1", "B2" }, job.ScanPositionList);
            Assert.AreEqual("Uploaded", job.Experiments["*"]);
            // The rack keeps its areas under the new name: six for "*".
            Assert.AreEqual(6, std.RackGet(job.RackName).GetAreaIds("*").Length);
            // 24 spots over 4 rows means 6 spots per row, the same layout as the shipped Example.
            Assert.AreEqual(24, std.AssayGet("Uploaded").GetExperimentConfig().MicroArray.Layout.NofSpotsX * 4);
        }

        /// <summary>
        /// The virtual camera serves the shipped generated slide (named in the device config):
        /// one area of the example rack scanned with the example assay gives an experiment result
        /// in which every spot of the slide is found at its place.
        /// </summary>
        [Test]
        public void ScanJob_OnVirtualReader_FindsTheGeneratedSlidesSpots()
        {
            OnVirtualReader((job, dest) =>
            {
                var errors = new List<Exception>();
                SVScanJobResult jobResult = null;
                var done = new ManualResetEvent(false);
                // Both ends set the same handle, so an error ends the wait as a finished job does.
                job.OnScanJobError += (id, ex) => { errors.Add(ex); done.Set(); };
                job.OnScanJobFinished += (id, result) => { jobResult = result; done.Set(); };
                // The listener disposes the intermediate images itself.
                job.OnScanJobIntermediateResult += (id, progress, result, images) => SVExperiment2.DisposeImages(images);
                job.Start();

                Assert.IsTrue(done.WaitOne(120000), "scan job did not end");
                Assert.That(errors, Is.Empty);
                var experiment = (SVExperimentResult)jobResult.ExperimentResults.Single();
                Assert.AreEqual("A1", experiment.ExperimentID);
                // On failure, the first channel's error message is shown.
                Assert.IsTrue(experiment.Succeeded(), experiment[0].ErrorMessage);

                // the experiment's result XML (as the assay asks) with all 24 spots found at the slide's places
                var doc = new XmlDocument();
                // The result file is named after the job id and the area: Job1_A1.xml.
                doc.Load(Path.Combine(dest, "Job1_A1.xml"));
                XmlNodeList items = doc.SelectNodes("/AssayResult/ChannelConfig1/Item");
                Assert.AreEqual(24, items.Count);
                for (int k = 0; k < 24; k++)
                {
                    var item = (XmlElement)items[k];
                    Assert.AreEqual("True", item.GetAttribute(SVExperimentChannelResult.FOUND), "spot " + k);
                    // Spots lie in 6 columns and 4 rows, 100 px apart. Spot k is at column k % 6
                    // and row k / 6, so k = 7 is expected at x = 450 and y = 380, within 3 px.
                    Assert.AreEqual(350 + 100 * (k % 6), double.Parse(item.GetAttribute(SVExperimentChannelResult.POS_X)), 3, "spot " + k);
                    Assert.AreEqual(280 + 100 * (k / 6), double.Parse(item.GetAttribute(SVExperimentChannelResult.POS_Y)), 3, "spot " + k);
                }
                // Besides the XML, the channel's CSV and the stored image must exist in the
                // destination folder.
                Assert.IsTrue(File.Exists(Path.Combine(dest, "Job1_A1_ChannelConfig1.csv")));
                Assert.IsTrue(File.Exists(Path.Combine(dest, experiment[0].StoredImageFileName)));
            });
        }

        /// <summary>
        /// A scan job of area A1 of the example rack on the virtual reader, handed to the test before
        /// it is started.
        /// </summary>
        private void OnVirtualReader(Action<SVScanJob2, string> test)
        {
            // The virtual camera serves the generated example slide; the device config is reloaded
            // so the reader picks it up.
            ShippedData.UseVirtualCamera(_root, Path.Combine(_root, "Slides", "ExampleSlide.png"));
            ShippedData.LoadDeviceConfig();
            // A reader HAL in virtual mode; its progress callback is ignored.
            IArrayReader reader = ArrayReaderFactory.Create(_root, null, (step, info, done, result) => { }, EArrayReaderHALMode.Virtual);
            try
            {
                // The shared state the job runs with: the HAL, empty shading-correction and remap
                // tables, and a system config on the temp root.
                Globals.HalArrayReader = reader;
                Globals.ShadingCorrectionCoeffs = new Dictionary<string, CSVImage>();
                Globals.RemapProperties = new Dictionary<string, SVRemap.Properties>();
                Globals.SysConfig = new SystemConfig(_root, _root);
                string dest = Path.Combine(_root, "Results", "Job1");
                var job = new SVScanJob2();
                // Job1 on rack ExampleSlide, area A1, with every well mapped to the Example assay;
                // results go to Results/Job1.
                job.Init(ShippedData.StdDataLayer(_root), "Job1", "ExampleSlide", new[] { "A1" }, 1, new Dictionary<string, string> { { "*", "Example" } }, dest);
                test(job, dest);
            }
            finally
            {
                // Restores the shared state: the HAL reference is cleared and the reader disposed.
                // The environment variable is reset and the device config reloaded, so later tests
                // do not see the virtual-camera setup.
                Globals.HalArrayReader = null;
                reader.Dispose();
                Environment.SetEnvironmentVariable("LORROLIO_DEVICE_CONFIG", null);
                ShippedData.LoadDeviceConfig();
            }
        }

        /// <summary>
        /// A listener failing on an experiment's result ends the job with that error; the job does
        /// not stay running.
        /// </summary>
        [Test]
        public void ScanJob_ReportsAFailingResultListenerAsItsError()
        {
            OnVirtualReader((job, dest) =>
            {
                var errors = new List<Exception>();
                var done = new ManualResetEvent(false);
                // Either end sets the handle; only errors are collected for the check.
                job.OnScanJobError += (id, ex) => { errors.Add(ex); done.Set(); };
                job.OnScanJobFinished += (id, result) => done.Set();
                job.OnScanJobIntermediateResult += (id, progress, result, images) =>
                {
                    SVExperiment2.DisposeImages(images);
                    // Thrown after the images are disposed, so the failure does not leak them.
                    throw new IOException("listener failed");
                };
                job.Start();

                Assert.IsTrue(done.WaitOne(60000), "scan job did not end");
                // Exactly one error, the listener's own, and the job ends instead of staying
                // running.
                Assert.That(errors.Select(e => e.Message), Is.EqualTo(new[] { "listener failed" }));
            });
        }

        /// <summary>
        /// A job stopped while it scans ends after its running area, and its next start scans
        /// again.
        /// </summary>
        [Test]
        public void ScanJob_StartsAgainAfterAStop()
        {
            OnVirtualReader((job, dest) =>
            {
                var errors = new List<Exception>();
                var results = new List<SVScanJobResult>();
                // An AutoResetEvent resets on each wait, so the second WaitOne needs a new end of
                // the job.
                var done = new AutoResetEvent(false);
                job.OnScanJobError += (id, ex) => { errors.Add(ex); done.Set(); };
                job.OnScanJobFinished += (id, result) => { results.Add(result); done.Set(); };
                job.OnScanJobIntermediateResult += (id, progress, result, images) => SVExperiment2.DisposeImages(images);
                job.Start();
                // Stopped right after start; the job ends after its running area.
                job.Stop();
                Assert.IsTrue(done.WaitOne(60000), "stopped scan job did not end");

                job.Start();
                Assert.IsTrue(done.WaitOne(60000), "scan job started again did not end");
                Assert.That(errors, Is.Empty);
                // No errors means the stopped run also ended through OnScanJobFinished. results[0]
                // is that run and results[1] the second one, which scanned A1 again.
                Assert.AreEqual("A1", results[1].ExperimentResults.Single().ExperimentID);
            });
        }

        /// <summary>
        /// Two channels analysed without orientation detection: each keeps its own image.
        /// </summary>
        [Test]
        public void ExperimentExecution_KeepsEachChannelsImage()
        {
            Globals.SysConfig = new SystemConfig(_root, _root);
            var config = ShippedData.StdDataLayer(_root).AssayGet("Example").GetExperimentConfig();
            // Orientation detection is off, the case in which each channel must keep its own
            // image.
            config.AlgoOrientationDetectionConfig.Active = false;
            var result = new SVExperimentResult("A1", "Example");
            var channelDatas = new List<ChannelData>();
            var images = new List<CSVImage>();
            for (int ch = 0; ch < 2; ch++)
            {
                // A small blank image per channel, kept in images for the identity checks and
                // disposal.
                var img = new CSVImage();
                img.Create(40, 30, 16, 1, true);
                images.Add(img);
                channelDatas.Add(new ChannelData { PreProcImg = new ImagePlus(img, 100) });
                result.Add(new SVExperimentChannelResult("A1", "Example", (ch + 1).ToString()));
            }
            try
            {
                // 200 is the resolution the second channel's result must report.
                new ExperimentExecution(config).ProcessChannels(channelDatas, result, 200);

                // AreSame checks identity: each channel still holds the very image instance it was
                // given.
                Assert.AreSame(images[0], channelDatas[0].PreProcImg.Image);
                Assert.AreSame(images[1], channelDatas[1].PreProcImg.Image);
                Assert.AreEqual(200, result[1].ImageResolutionPixPerMm);
            }
            finally
            {
                // The test owns the images and disposes them even if an assertion fails.
                images.ForEach(img => img.Dispose());
            }
        }

        /// <summary>
        /// A scan job's result XML as the reader writes it, read back as the remote control and
        /// the re-analysis read it: header, experiments, channel attributes and each feature in
        /// the analysis' type.
        /// </summary>
        [Test]
        public void ScanJobResult_XmlIsReadBack()
        {
            // A channel with an error set, so the experiment read back must not count as
            // succeeded.
            var channel = new SVExperimentChannelResult("B2", "Example", "1")
            {
                ChannelDescription = "FITCTrueGreen", ImageResolutionPixPerMm = 200, SystemImageResolutionPixPerMm = 200,
                StoredImageFileName = "Job1_B2_ChannelConfig1.tif", ErrorID = 1, ErrorMessage = "Pattern not found"
            };
            channel.StoredImageFileNames["Original"] = new Dictionary<string, string> { { "Image_1", "Job1_B2_ChannelConfig1.tif" } };
            // One header per feature kind. The item's features below follow the same order: 351
            // for POS_X, 0.125 as the mean, 4000u as the sum, true for FOUND, "Control" as the
            // name, a Rectangle, and an ArrayList of Points as the contour.
            foreach (string header in new[] { SVExperimentChannelResult.POS_X, SVExperimentChannelResult.SPOT_MEAN, SVExperimentChannelResult.SPOT_SUM,
                                              SVExperimentChannelResult.FOUND, SVExperimentChannelResult.SPOT_NAME, SVExperimentChannelResult.RECT,
                                              SVExperimentChannelResult.CONTOUR })
                channel.AddResultItemsHeader(header);
            var item = new SVExperimentResultItem("7");
            item.Features.AddRange(new object[] { 351, 0.125, 4000u, true, "Control", new System.Drawing.Rectangle(340, 270, 21, 22),
                                                  new System.Collections.ArrayList { new System.Drawing.Point(340, 280), new System.Drawing.Point(350, 270) } });
            channel.AddResultItem(item);
            var experiment = new SVExperimentResult("B2", "Example");
            experiment.Add(channel);
            // Start and finish times are set; only the finish time is compared after reading.
            var written = new SVScanJobResult("Job1", "ExampleSlide", new DateTime(2026, 12, 14, 1, 2, 3)) { FinishTime = new DateTime(2026, 12, 14, 1, 3, 4) };
            written.ExperimentResults.Add(experiment);
            string file = Path.Combine(_root, "Job1.xml");
            written.SaveToXmlFile(file);

            // An empty result filled from the file: header first, then experiments.
            var read = new SVScanJobResult("", "", default(DateTime));
            read.ReadHeaderFromXML(file);
            read.ReadExperimentsFromXML(file);

            Assert.AreEqual("Job1", read.ScanJobID);
            Assert.AreEqual("ExampleSlide", read.RackName);
            Assert.AreEqual(written.FinishTime, read.FinishTime);
            var readExperiment = (SVExperimentResult)read.ExperimentResults.Single();
            Assert.AreEqual("B2", readExperiment.ExperimentID);
            Assert.AreEqual("Example", readExperiment.ExperimentName);
            // The channel's ErrorID makes the experiment read back as not succeeded.
            Assert.IsFalse(readExperiment.Succeeded());
            SVExperimentChannelResult readChannel = readExperiment[0];
            Assert.AreEqual("1", readChannel.ChannelID);
            Assert.AreEqual("Pattern not found", readChannel.ErrorMessage);
            Assert.AreEqual(200, readChannel.ImageResolutionPixPerMm);
            Assert.AreEqual("Job1_B2_ChannelConfig1.tif", readChannel.StoredImageFileNames["Original"]["Image_1"]);
            Assert.AreEqual(channel.ItemsHeader, readChannel.ItemsHeader);
            Assert.AreEqual("7", readChannel.Items.Single().ID);
            // The feature lists compare equal, so each value returns in its written type: int,
            // double, uint, bool, string, Rectangle and point list.
            Assert.AreEqual(item.Features, readChannel.Items.Single().Features);
        }

        /// <summary>
        /// The backup of a scan job zips its result files and its parameters (not its
        /// images) into &lt;job&gt;/.BACKUP.
        /// </summary>
        [Test]
        public void BackupScanjob_ZipsResultsAndParameters()
        {
            // The backup finds the job under Globals.SysConfig.ResultsDestPath, so the config must
            // point at the temp root first.
            Globals.SysConfig = new SystemConfig(_root, _root);
            // A job folder with its XML, CSV, TIFF image and one parameter file.
            string job = Path.Combine(Globals.SysConfig.ResultsDestPath, "Job2");
            Directory.CreateDirectory(Path.Combine(job, "Parameters", "Example"));
            File.WriteAllText(Path.Combine(job, "Job2.xml"), "<ScanJobResult/>");
            File.WriteAllText(Path.Combine(job, "Job2_A1_ChannelConfig1.csv"), "ID");
            File.WriteAllText(Path.Combine(job, "Job2_A1_ChannelConfig1.tif"), "image");
            File.WriteAllText(Path.Combine(job, "Parameters", "Example", "Example.svexp"), "<Assay/>");

            // The backup is called with the job name only.
            BackupScanjob.Backup("Job2");

            // Exactly one zip named Job2.#…#.zip in the job's .BACKUP folder.
            string zip = Directory.GetFiles(Path.Combine(job, ".BACKUP"), "Job2.#*#.zip").Single();
            using (var archive = new ICSharpCode.SharpZipLib.Zip.ZipFile(zip))
            {
                // Entry names are normalised to '/' and sorted, so the comparison ignores
                // separator style and order.
                var names = archive.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Where(e => e.IsFile).Select(e => e.Name.Replace('\\', '/')).OrderBy(n => n);
                // The TIFF image is absent: the backup holds the result files and parameters only.
                Assert.That(names, Is.EqualTo(new[] { "Job2.xml", "Job2_A1_ChannelConfig1.csv", "Parameters/Example/Example.svexp" }));
            }
        }
    }
}
