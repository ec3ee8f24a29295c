/*
 * Builds array reader HALs in the virtual modes from a temporary copy of the shipped config
 * folder. The tests check the model and sensor channels chosen by the calibration's product id,
 * the refusal of an unknown illumination channel, stage and tray movement, and the refusal of a
 * calibration archive whose content no longer matches its name. ConfigFolder prepares the folder.
 * CreateVirtual calls the factory with a progress callback that ignores its arguments. Wait turns
 * the callback-based movement calls into blocking ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using CYVELIA.AR.CalibDataManager;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVLib;
using CYVELIA.SVReader;
using NUnit.Framework;
using Valrarix.BeldaRo;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The array reader HAL as the reader program creates it: ArrayReaderFactory.Create on a
    /// config folder (Config/ArrayReaderHal.svcfg, Calibration/local.udi and the archive).
    /// </summary>
    [TestFixture]
    public class HalTests
    {
        /// <summary>
        /// The folder is unique per test and deleted in TearDown, so copies of the shipped data
        /// never leak between tests.
        /// </summary>
        private string m_root;

        [SetUp]
        public void SetUp()
        {
            m_root = Path.Combine(Path.GetTempPath(), "haltests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_root);
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(m_root, true);
        }

        /// <summary>
        /// A copy of the shipped config folder; with a product id, its calibration archive is
        /// replaced by one of that product, packed as the calibration data manager does.
        /// </summary>
        private string ConfigFolder(int? productId = null)
        {
            ShippedData.CopyTo(m_root);
            string calib = Path.Combine(m_root, "Calibration");
            // The shipped archives are deleted first, so the new archive is the only zip file. The
            // factory test relies on that when it calls Single().
            if (productId != null)
            {
                foreach (string zip in Directory.GetFiles(calib, "*.zip"))
                    File.Delete(zip);
                string src = Path.Combine(m_root, "src");
                Directory.CreateDirectory(src);
                // The calibration file is minimal, and only ProductID changes between cases. The
                // factory is expected to pick the model from it.
                File.WriteAllText(Path.Combine(src, "default.svcal"),
                    "<Calibration SerialNo=\"000007\" ProductID=\"" + productId + "\" ProductVersion=\"1\" ProductionDate=\"2026-01-01\">" +
                    "<Camera SysResPixPerMm=\"200\" LightIntensityCorr=\"1.0\" ExposureTimeCorr=\"1.0\">" +
                    "<ROI StartX=\"0\" StartY=\"0\" Width=\"1392\" Height=\"1040\" /></Camera></Calibration>");
                // The archive's base name is P followed by the product id. The creator adds the
                // stored identifier to the name.
                DataContainerCreator.Create(src, Path.Combine(calib, "P" + productId), eUDISource.LOCAL_FILE);
            }
            return m_root;
        }

        private static IArrayReader CreateVirtual(string configFolder, EArrayReaderHALMode mode = EArrayReaderHALMode.Virtual)
        {
            // The second argument is null, and the progress callback ignores all four of its
            // arguments.
            return ArrayReaderFactory.Create(configFolder, null, (step, info, done, result) => { }, mode);
        }

        /// <summary>
        /// Each case gives a product id, the model the factory should report for it and the channel
        /// IDs of the first image sensor.
        /// </summary>
        [TestCase(2, Model.Clair, new[] { "0" })]
        [TestCase(5, Model.Flair, new[] { "5", "6", "7" })]
        [TestCase(6, Model.ClairReflex, new[] { "8" })]
        public void FactoryCreatesEachVirtualModelFromItsCalibration(int productId, Model model, string[] channels)
        {
            string folder = ConfigFolder(productId);
            string archive = Directory.GetFiles(Path.Combine(folder, "Calibration"), "*.zip").Single();

            using (IArrayReader reader = CreateVirtual(folder))
            {
                Assert.That(reader.IsVirtual);
                Assert.That(reader.Model, Is.EqualTo(model));
                Assert.That(reader.ImageSensors[0].Channels.Select(c => c.ID), Is.EqualTo(channels));
                // The product id comes back as a string entry of VersionInfo.
                Assert.That(reader.VersionInfo.Single(v => v.Component == "ProductId").Version, Is.EqualTo(productId.ToString()));
            }
            // Disposing deletes the unpacked working copy, never the archive.
            Assert.That(File.Exists(archive));
        }

        [Test]
        public void UnknownChannelIsRefused()
        {
            using (IArrayReader reader = CreateVirtual(ConfigFolder()))
            {
                // "42" is not among the sensor's channel IDs, so StartSnap itself must throw. The
                // result callback is never needed.
                Assert.Throws<SVException>(() => reader.ImageSensors[0].StartSnap(10,
                    new List<Illumination> { new Illumination { Id = "42", Intensity = 1 } }, ImageQuality.Standard, null, (id, r) => { }));
            }
        }

        /// <summary>
        /// Blocks until the MoveDone callback fires, or fails the test after 10 s. res is assigned
        /// before Set, so it holds the callback's result once WaitOne returns.
        /// </summary>
        private static OperationResult Wait(Action<MoveDone> start)
        {
            var done = new ManualResetEvent(false);
            OperationResult res = null;
            start(r => { res = r; done.Set(); });
            Assert.That(done.WaitOne(10000), "movement not done");
            return res;
        }

        /// <summary>
        /// Runs in both modes, so the movement control is checked with and without external axes.
        /// </summary>
        [TestCase(EArrayReaderHALMode.Virtual)]
        [TestCase(EArrayReaderHALMode.VirtualCamAndExternalAxes)]
        public void AxesMoveAndTrayOpenCloseThroughMovementControl(EArrayReaderHALMode mode)
        {
            using (IArrayReader reader = CreateVirtual(ConfigFolder(), mode))
            {
                IMovementControl stage = reader.MovementControl;

                // XY goes to (20, 30) mm and Z to 2 mm in one call, and each coordinate is then
                // read back within 0.01 mm.
                Assert.That(Wait(done => stage.StartMoveXYZ(new PointF(20f, 30f), 2f, done)).Ok);
                Assert.That(stage.PositionXYMm.X, Is.EqualTo(20f).Within(0.01));
                Assert.That(stage.PositionXYMm.Y, Is.EqualTo(30f).Within(0.01));
                Assert.That(stage.PositionZMm, Is.EqualTo(2f).Within(0.01));

                // Unload opens the tray and Load closes it again, each through the same blocking
                // wrapper.
                Assert.That(Wait(done => stage.StartUnload(done)).Ok, "tray open");
                Assert.That(Wait(done => stage.StartLoad(done)).Ok, "tray close");
            }
        }

        [Test]
        public void CalibrationArchiveWhoseChecksumDoesNotMatchItsDataIdIsRefused()
        {
            string folder = ConfigFolder();
            string zip = Directory.GetFiles(Path.Combine(folder, "Calibration"), "*.zip").Single();
            // Appending one zero byte changes the archive's content but not its name, which
            // carries the data id. The checksum no longer matches.
            using (var fs = File.Open(zip, FileMode.Append))
                fs.WriteByte(0);

            var ex = Assert.Throws<ArrayReaderDetectionException>(() => CreateVirtual(folder));
            Assert.That(ex.Id, Is.EqualTo((int)ArrayReaderDetectionException.ErrorCodes.CalibrationDataInvalidChecksum));
            // The archive is refused before anything is unpacked: no Extracted folder appears.
            Assert.That(Directory.Exists(Path.Combine(folder, "Calibration", "Extracted")), Is.False);
        }
    }
}
