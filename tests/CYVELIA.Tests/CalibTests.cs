/*
 * Packs a small calibration source folder into an archive with DataContainerCreator and loads it
 * back through CalibDataLoader, whose validator checks the archive against the unique device
 * identifier stored in the calibration folder. Each test gets a fresh temporary tree with a
 * calib.xml and a Shading/ch1.csv under src. One test loads the package and compares the extracted
 * files. The other overwrites the stored identifier so that no archive matches it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CYVELIA.AR.CalibDataLoader;
using CYVELIA.AR.CalibDataManager;
using CYVELIA.AR.CalibDataValidator;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.SVReader.CalibDataHandling.Interfaces;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    [TestFixture]
    public class CalibDataTests
    {
        /// <summary>
        /// m_src holds the files to pack. m_calib is only the destination path: SetUp does not
        /// create it, so CreatePackage runs against a missing calibration folder.
        /// </summary>
        private string m_root, m_src, m_calib;

        [SetUp]
        public void SetUp()
        {
            // A new GUID per test keeps parallel or repeated runs apart. TearDown removes the
            // whole tree.
            m_root = Path.Combine(Path.GetTempPath(), "calibtests_" + Guid.NewGuid().ToString("N"));
            m_src = Path.Combine(m_root, "src");
            m_calib = Path.Combine(m_root, "Calibration");
            Directory.CreateDirectory(Path.Combine(m_src, "Shading"));
            File.WriteAllText(Path.Combine(m_src, "calib.xml"), "<Calibration/>");
            File.WriteAllText(Path.Combine(m_src, "Shading", "ch1.csv"), "1;2;3");
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(m_root, true);
        }

        // As the manager's Create Package button with destination "local file"; the calibration
        // folder does not exist yet.
        private string CreatePackage()
        {
            return DataContainerCreator.Create(m_src, Path.Combine(m_calib, "SVAR05_000001"), eUDISource.LOCAL_FILE);
        }

        private ICalibDataResult Load()
        {
            // The validator and the loader both look in m_calib, so a new identifier written there
            // changes which archive Load accepts.
            return new CalibDataLoader(new CalibDataValidator<IEnumerable<string>>(new LocalUniqueIdentifier(m_calib))).Load(m_calib);
        }

        [Test]
        public void CreatedPackageLoadsWithValidationAndGivesBackTheFiles()
        {
            string package = CreatePackage();

            // The package name is the given base name, an underscore, the stored identifier and
            // .zip.
            string udi = DataContainerCreator.GetUDIFromStorage(m_calib, eUDISource.LOCAL_FILE);
            Assert.AreEqual(Path.Combine(m_calib, "SVAR05_000001_" + udi + ".zip"), package);
            ICalibDataResult result = Load();

            Assert.IsInstanceOf<ValidationResultSuccess>(result.Validation);
            // The archive is unpacked to Calibration/Extracted/ followed by the archive name
            // without .zip.
            Assert.AreEqual(Path.Combine(m_calib, "Extracted", Path.GetFileNameWithoutExtension(package)), result.ResourcePath);
            Assert.AreEqual("<Calibration/>", File.ReadAllText(Path.Combine(result.ResourcePath, "calib.xml")));
            Assert.AreEqual("1;2;3", File.ReadAllText(Path.Combine(result.ResourcePath, "Shading", "ch1.csv")));
        }

        [Test]
        public void NoArchiveWithTheDeviceUdiIsDataNotFound()
        {
            CreatePackage();
            // This replaces the stored identifier while the archive keeps its old name. The hash
            // reported on failure is the new identifier in upper-case hex: the bytes AB and CD
            // give "ABCD".
            new LocalUniqueIdentifier(m_calib).WriteUDI(new byte[] { 0xAB, 0xCD });

            ICalibDataResult result = Load();

            Assert.IsInstanceOf<ValidationResultDataNotFound>(result.Validation);
            Assert.AreEqual("ABCD", result.Validation.Hash);
        }
    }
}
