using System;
using System.IO;
using System.Threading;
using System.Xml;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVReader;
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
            string shipped = Path.Combine(TestContext.CurrentContext.TestDirectory, "_CommonAppData");
            string data = Path.Combine(m_root, "data");
            foreach (string file in Directory.GetFiles(Path.Combine(shipped, "Config")))
            {
                Directory.CreateDirectory(Path.Combine(data, "Config"));
                File.Copy(file, Path.Combine(data, "Config", Path.GetFileName(file)));
            }
            foreach (string file in Directory.GetFiles(Path.Combine(shipped, "Calibration")))
            {
                Directory.CreateDirectory(Path.Combine(data, "Calibration"));
                File.Copy(file, Path.Combine(data, "Calibration", Path.GetFileName(file)));
            }
            return data;
        }

        [Test]
        public void SelfTestStoresItsImageAndResultInTheDestinationFolder()
        {
            string data = DataFolder();
            Globals.SelfTestConfig = SelfTestConfig.Load(data);
            using (IArrayReader reader = ArrayReaderFactory.Create(data, null, (step, info, done, result) => { }, EArrayReaderHALMode.Virtual))
            {
                Globals.HalArrayReader = reader;
                string dest = Path.Combine(m_root, "Results", "SelfTest");
                var selfTest = new SelfTest();
                selfTest.Init("ST1", dest);
                var ended = new ManualResetEvent(false);
                ModeFinishedEventArgs finished = null;
                Exception error = null;
                selfTest.OnFinished += (s, e) => { finished = e; ended.Set(); };
                selfTest.OnError += (s, e) => { error = e.Error; ended.Set(); };

                selfTest.Start(new ModeParams(null), null);

                Assert.That(ended.WaitOne(30000), "self-test did not end");
                Assert.That(error, Is.Null);
                selfTest.DeInit();
                var result = (SelfTestResult)finished.Result;
                Assert.That(result.JobID, Is.EqualTo("ST1"));
                var xml = new XmlDocument();
                xml.Load(Path.Combine(dest, "ST1.xml"));
                Assert.That(xml.DocumentElement.GetAttribute("JobID"), Is.EqualTo("ST1"));
                Assert.That(xml.SelectSingleNode("SelfTestResult/Acquisition/@Channel").Value, Is.EqualTo(reader.ImageSensors[0].Channels[0].ID));
                string image = Path.Combine(dest, xml.SelectSingleNode("SelfTestResult/Acquisition/@Image").Value);
                Assert.That(new FileInfo(image).Length, Is.GreaterThan(0));
            }
        }
    }
}
