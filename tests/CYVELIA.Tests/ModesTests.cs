/*
 * Drives SVReader modes against copies of the program's shipped data in a GUID-named temp root: a
 * self-test on a virtual HAL array reader, and GAL import through ImportStart into a DataLayer2
 * built over a copied Experiments folder. The self-test reports its end through OnFinished or
 * OnError, which the test turns into a wait on one event. Globals.HalArrayReader and
 * Globals.SelfTestConfig are static state the tests set, and TearDown clears both before deleting
 * the root so that no later test sees them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.Hal.Interfaces;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.SVLib.Import;
using CYVELIA.SVReader;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Modes.Import;
using CYVELIA.SVReader.Modes.SelfTest;
using CYVELIA.SVReader.Utils.Mode;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The SVReader program's self-test, global settings and GAL import runs.
    /// </summary>
    [TestFixture]
    public class ModesTests
    {
        private string m_root;

        [SetUp]
        public void SetUp()
        {
            m_root = Path.Combine(Path.GetTempPath(), "modestests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_root);
        }

        [TearDown]
        public void TearDown()
        {
            Globals.HalArrayReader = null;
            Globals.SelfTestConfig = null;
            Directory.Delete(m_root, true);
        }

        /// <summary>
        /// A copy of the program's shipped data folder (reader, HAL and self-test config).
        /// </summary>
        private string DataFolder()
        {
            // Only the Config and Calibration folders are copied; tests that need Experiments copy
            // it themselves.
            string data = Path.Combine(m_root, "data");
            ShippedData.CopyTo(data, "Config");
            ShippedData.CopyTo(data, "Calibration");
            return data;
        }

        [Test]
        public void SelfTestStoresItsImageAndResultInTheDestinationFolder()
        {
            string data = DataFolder();
            Globals.SelfTestConfig = SelfTestConfig.Load(data);
            // Virtual mode runs without hardware, and the progress callback is ignored.
            using (IArrayReader reader = ArrayReaderFactory.Create(data, null, (step, info, done, result) => { }, EArrayReaderHALMode.Virtual))
            {
                // The self-test gets its reader only through Globals, so this must be set before
                // Start.
                Globals.HalArrayReader = reader;
                string dest = Path.Combine(m_root, "Results", "SelfTest");
                var selfTest = new SelfTest();
                selfTest.Init("ST1", dest);
                var ended = new ManualResetEvent(false);
                ModeFinishedEventArgs finished = null;
                Exception error = null;
                // Both handlers set the same event, so the wait ends on success or on failure, and
                // error is checked before the result is read.
                selfTest.OnFinished += (s, e) => { finished = e; ended.Set(); };
                selfTest.OnError += (s, e) => { error = e.Error; ended.Set(); };

                selfTest.Start(new ModeParams(null), null);

                // The mode finishes asynchronously, and a run that never ends fails after 30
                // seconds.
                Assert.That(ended.WaitOne(30000), "self-test did not end");
                Assert.That(error, Is.Null);
                selfTest.DeInit();
                var result = (SelfTestResult)finished.Result;
                Assert.That(result.JobID, Is.EqualTo("ST1"));
                var xml = new XmlDocument();
                xml.Load(Path.Combine(dest, "ST1.xml"));
                Assert.That(xml.DocumentElement.GetAttribute("JobID"), Is.EqualTo("ST1"));
                // The stored channel must be the ID of the first channel of the first image
                // sensor.
                Assert.That(xml.SelectSingleNode("SelfTestResult/Acquisition/@Channel").Value, Is.EqualTo(reader.ImageSensors[0].Channels[0].ID));
                // The Image attribute holds a path relative to dest.
                string image = Path.Combine(dest, xml.SelectSingleNode("SelfTestResult/Acquisition/@Image").Value);
                Assert.That(new FileInfo(image).Length, Is.GreaterThan(0));
            }
        }

        /// <summary>
        /// A GAL file of two blocks (3 x 2 spots each, 200 um apart); block 2 names its spots B*.
        /// </summary>
        private const string GalFile =
            "ATF\t1.0\n" +
            "5\t5\n" +
            "\"Type=GenePix ArrayList V1.0\"\n" +
            "\"BlockCount=2\"\n" +
            "\"BlockType=0\"\n" +
            "\"Block1= 1000, 1000, 100, 3, 200, 2, 200\"\n" +
            "\"Block2= 5000, 1000, 100, 3, 200, 2, 200\"\n" +
            "\"Block\"\t\"Column\"\t\"Row\"\t\"ID\"\t\"Name\"\n" +
            "1\t1\t1\tA1\tIgG\n1\t2\t1\tA2\tIgM\n1\t3\t1\tA3\tIgA\n" +
            "1\t1\t2\tA4\tIgE\n1\t2\t2\tA5\tBSA\n1\t3\t2\tA6\tEMPTY\n" +
            "2\t1\t1\tB1\tX1\n2\t3\t2\tB6\tX6\n";

        /// <summary>
        /// Copies Experiments into m_root, builds a DataLayer2 with experiments as its first path
        /// and m_root for the other five, and calls Init and Start before the caller uses ReadFile
        /// or Import.
        /// </summary>
        private ImportStart StartImport(out DataLayer2 dataLayer)
        {
            string experiments = Path.Combine(m_root, "Experiments");
            ShippedData.CopyTo(m_root, "Experiments");
            dataLayer = new DataLayer2(experiments, m_root, m_root, m_root, m_root, m_root);
            var import = new ImportStart();
            import.Init();
            import.Start(new ModeParams(dataLayer), null);
            return import;
        }

        [Test]
        public void GalImportMakesTheChosenBlockAnAssayWithItsSpots()
        {
            DataLayer2 dataLayer;
            ImportStart import = StartImport(out dataLayer);
            string gal = Path.Combine(m_root, "Panel.gal");
            File.WriteAllText(gal, GalFile);

            // ReadFile parses the file, moves Step to GAL_PARAMETER and pre-fills the parameters:
            // the assay name comes from the file name, "Example" is the template, and the 200 um
            // spot pitch becomes 0.2 mm.
            GalImportParameters parameters = import.ReadFile(gal);
            Assert.That(import.Step, Is.EqualTo(eImportSteps.GAL_PARAMETER));
            Assert.That(parameters.AssayName, Is.EqualTo("Panel"));
            Assert.That(parameters.TemplateAssay, Is.EqualTo("Example"));
            Assert.That(parameters.SpotDistMmX, Is.EqualTo(0.2));
            // Block 2 has only two listed spots, at column 1 row 1 and column 3 row 2; with 3
            // columns, the second is spot (2 - 1) * 3 + 3 = 6.
            parameters.Block = 2;
            import.Import(parameters);

            Assert.That(import.Step, Is.EqualTo(eImportSteps.FINISHED));
            Assert.That(dataLayer.AssayGetAll().Select(a => a.Name), Is.EquivalentTo(new[] { "Example", "Panel" }));
            var microArray = new MicroArray(dataLayer.AssayGet("Panel").ArrayFilePath);
            Assert.That(microArray.Layout.NofSpotsX, Is.EqualTo(3));
            Assert.That(microArray.Layout.NofSpotsY, Is.EqualTo(2));
            Assert.That(microArray.Spots.List.Select(sp => sp.Number + ":" + sp.Id + ":" + sp.Name), Is.EqualTo(new[] { "1:B1:X1", "6:B6:X6" }));
            // the template keeps its own spots
            Assert.That(new MicroArray(dataLayer.AssayGet("Example").ArrayFilePath).Spots.List.Select(sp => sp.Id), Is.EqualTo(new[] { "C1", "C2" }));
        }

        [Test]
        public void MalformedGalFileIsRefusedWithTheParsersMessage()
        {
            DataLayer2 dataLayer;
            ImportStart import = StartImport(out dataLayer);
            string gal = Path.Combine(m_root, "Bad.gal");
            // Only the version in the first line changes, so the header check is the first thing
            // to fail.
            File.WriteAllText(gal, GalFile.Replace("ATF\t1.0", "ATF\t2.0"));

            // Catch accepts any exception type; the parser's ImportException is expected as its
            // inner exception.
            Exception error = Assert.Catch(() => import.ReadFile(gal));

            Assert.That(error.InnerException, Is.InstanceOf<ImportException>());
            Assert.That(ImportStart.ErrorText(error), Does.Contain("Required header line (ATF) not found or invalid: ATF"));
            // A refused file leaves Step at NONE and adds no assay beside the template.
            Assert.That(import.Step, Is.EqualTo(eImportSteps.NONE));
            Assert.That(dataLayer.AssayGetAll().Select(a => a.Name), Is.EqualTo(new[] { "Example" }));
        }
    }
}
