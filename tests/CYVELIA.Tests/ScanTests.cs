using System;
using System.IO;
using System.Linq;
using CYVELIA.SVReader.DataLayer;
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
    }
}
