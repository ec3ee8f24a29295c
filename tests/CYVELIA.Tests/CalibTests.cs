using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using CYVELIA.AR.CalibDataLoader;
using CYVELIA.AR.CalibDataValidator;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Lib.SevenZipSharp;
using CYVELIA.SVLib;
using CYVELIA.SVReader;
using CYVELIA.SVReader.CalibDataHandling.Interfaces;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    [TestFixture]
    public class CalibDataTests
    {
        private class MemoryUdiSource : IUniqueDataIdentifierSource
        {
            public byte[] Udi = new byte[0];
            public byte[] ReadUDI() { return Udi; }
            public void WriteUDI(byte[] udi) { Udi = udi; }
        }

        private string m_root, m_src, m_calib;
        private MemoryUdiSource m_udi;

        [SetUp]
        public void SetUp()
        {
            m_root = Path.Combine(Path.GetTempPath(), "calibtests_" + Guid.NewGuid().ToString("N"));
            m_src = Path.Combine(m_root, "src");
            m_calib = Path.Combine(m_root, "Calibration");
            Directory.CreateDirectory(Path.Combine(m_src, "Shading"));
            Directory.CreateDirectory(m_calib);
            File.WriteAllText(Path.Combine(m_src, "calib.xml"), "<Calibration/>");
            File.WriteAllText(Path.Combine(m_src, "Shading", "ch1.csv"), "1;2;3");
            m_udi = new MemoryUdiSource();
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(m_root, true);
        }

        // Packs the source folder the way DataContainerCreator.Create does: password zip, MD5 as
        // UDI, the hash in the archive's name.
        private string CreatePackage()
        {
            string zip = SVZipFile.CompressFile(m_src, Path.Combine(m_calib, "SVAR05_000001.zip"),
                SVZipFile.EArchiveFormat.Zip, CalibDataLoader.ArchivePassword, null, true);
            using (var fs = File.OpenRead(zip))
                m_udi.WriteUDI(HashFromObjectUtil.GetHash<MD5CryptoServiceProvider>(fs));
            string named = Path.Combine(m_calib, "SVAR05_000001_" + SVBinaryCoder.GetString(m_udi.ReadUDI()) + ".zip");
            File.Move(zip, named);
            return named;
        }

        private ICalibDataResult Load()
        {
            return new CalibDataLoader(new CalibDataValidator<IEnumerable<string>>(m_udi)).Load(m_calib);
        }

        [Test]
        public void CreatedPackageLoadsWithValidationAndGivesBackTheFiles()
        {
            string package = CreatePackage();

            ICalibDataResult result = Load();

            Assert.IsInstanceOf<ValidationResultSuccess>(result.Validation);
            Assert.AreEqual(Path.Combine(m_calib, "Extracted", Path.GetFileNameWithoutExtension(package)), result.ResourcePath);
            Assert.AreEqual("<Calibration/>", File.ReadAllText(Path.Combine(result.ResourcePath, "calib.xml")));
            Assert.AreEqual("1;2;3", File.ReadAllText(Path.Combine(result.ResourcePath, "Shading", "ch1.csv")));
        }

        [Test]
        public void ChangedArchiveFailsTheChecksumAndIsNotUnpacked()
        {
            string package = CreatePackage();
            using (var fs = new FileStream(package, FileMode.Append))
                fs.WriteByte(0);

            ICalibDataResult result = Load();

            Assert.IsInstanceOf<ValidationResultChecksumFailed>(result.Validation);
            Assert.AreEqual("", result.ResourcePath);
            Assert.IsFalse(Directory.Exists(Path.Combine(m_calib, "Extracted")));
        }

        [Test]
        public void NoArchiveWithTheDeviceUdiIsDataNotFound()
        {
            CreatePackage();
            m_udi.WriteUDI(new byte[] { 0xAB, 0xCD });

            ICalibDataResult result = Load();

            Assert.IsInstanceOf<ValidationResultDataNotFound>(result.Validation);
            Assert.AreEqual("ABCD", result.Validation.Hash);
        }
    }
}
