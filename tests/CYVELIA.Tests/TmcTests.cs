using System;
using System.Diagnostics;
using System.IO;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVLib;
using NUnit.Framework;
using Valrarix.BeldaRo;
using Valrarix.Devices.Components;
using Valrarix.Devices.Components.TMC;

namespace CYVELIA.Tests
{
    /// <summary>
    /// Runs one stand-in device of stubs/DeviceStandIns on a loopback port and hands out TCP
    /// transports to it.
    /// </summary>
    sealed class StandInDevice : IDisposable
    {
        private readonly Process m_process;
        private readonly string m_configFile = Path.GetTempFileName();

        public StandInDevice(string args)
        {
            string exe = Path.Combine(TestContext.CurrentContext.TestDirectory, "DeviceStandIns.exe");
            m_process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + args + " --tcp 0")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            string line = m_process.StandardOutput.ReadLine();
            Assert.That(line, Does.StartWith("listening "), "stand-in did not start");
            File.WriteAllText(m_configFile, "<TCP HostName=\"127.0.0.1\" Port=\"" + line.Substring(10) + "\"/>");
        }

        public ITransportLayer Transport()
        {
            return new Pc.TransportLayerTcp(new Pc.TransportLayerTcpConfig(new SVXMLConfigFile(m_configFile, "TCP")));
        }

        public void Dispose()
        {
            m_process.Kill();
            m_process.WaitForExit();
            File.Delete(m_configFile);
        }
    }

    [TestFixture]
    public class TmcTests
    {
        [Test]
        public void AxesControlReferencesOnOpenAndMovesAbsolute()
        {
            string configFile = Path.GetTempFileName();
            File.WriteAllText(configFile, "<SystemConfig><TMCAxesConfig FineReferencingWaitMs=\"600\"/></SystemConfig>");
            AxesControlConfig.AxisConfig axis = new AxesControlConfig.AxisConfig(0.005, 0, 100);
            var axes = new CYVELIA.Hal.ArrayReader.SVTMCAxesControl();
            try
            {
                using (StandInDevice device = new StandInDevice("tmc --ref-ms 300"))
                {
                    axes.Open(device.Transport(), null, new SVTMCAxesControlConfig(new[] { axis, axis, axis }, configFile));
                    Assert.AreEqual(AxesControl.eMotorControlStatus.READY, axes.GetStatus());

                    axes.MovePosAbs(new double[] { 10, 60, 2 });
                    Assert.AreEqual(10, axes.GetCurPos(AxesControl.eAxis.X), 1e-9);
                    Assert.AreEqual(60, axes.GetCurPos(AxesControl.eAxis.Y), 1e-9);
                    Assert.AreEqual(2, axes.GetCurPos(AxesControl.eAxis.Z), 1e-9);
                    axes.Close();
                }
            }
            finally
            {
                File.Delete(configFile);
            }
        }

        [Test]
        public void EepromValueAndUdiAreReadBackFromTheEeprom()
        {
            using (StandInDevice device = new StandInDevice("tmc"))
            {
                ITransportLayer transport = device.Transport();
                using (TmcController tmc = new TmcController(transport, 1))
                {
                    tmc.WriteDataToEEProm((byte)TmcEepromMap.EepromReg.XOPEN, -20500);
                    // The working copy differs from the stored value; the read takes the stored one.
                    tmc.Execute(new SVTMCTelegram((byte)TmcController.eInstruction.SGP, (byte)TmcEepromMap.EepromReg.XOPEN, 2, 7));
                    Assert.AreEqual(-20500, tmc.ReadDataFromEEProm((byte)TmcEepromMap.EepromReg.RR_TrayOpenPos_X));
                }

                // The identifier reopens the transport the controller above closed.
                byte[] udi = { 0x80, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 0xFF };
                new TMCUniqueIdentifier(transport, 1).WriteUDI(udi);
                CollectionAssert.AreEqual(udi, new TMCUniqueIdentifier(transport, 1).ReadUDI());
            }
        }

        [Test]
        public void NoAnswerGivesATimeout()
        {
            // The stand-in is module 1; a telegram to module 2 gets no answer.
            using (StandInDevice device = new StandInDevice("tmc"))
            using (TmcController tmc = new TmcController(device.Transport(), 2))
                Assert.Throws<TimeoutException>(() => tmc.TryConnection());
        }

        [Test]
        public void LedControllerReadsItsEepromAndWritesAConfig()
        {
            using (StandInDevice device = new StandInDevice("led"))
            {
                ITransportLayer transport = device.Transport();
                using (LedController led = new LedController(transport))
                {
                    Assert.AreEqual(LedController.ModuleType.FITC, led.IllumType);
                    Assert.AreEqual(2, led.Version);
                    Assert.AreEqual(7, led.GetFirmwareVersion());
                    Assert.AreEqual(651, led.GetManufacturerTolerance(1));
                }

                LedController.LedControllerConfig config = new LedController.LedControllerConfig { ModuleType = LedController.ModuleType.Alexa, Version = 1 };
                config.ManufacturerTolerances.AddRange(new ushort[] { 300, 301, 302 });
                new LedController(transport, config).Dispose();
                using (LedController led = new LedController(transport))
                {
                    Assert.AreEqual(LedController.ModuleType.Alexa, led.IllumType);
                    Assert.AreEqual(1, led.Version);
                    byte[] eeprom = new byte[2];
                    led.NonVolatileMemory.Read(8, eeprom, 0, 2);
                    CollectionAssert.AreEqual(new byte[] { 1, 46 }, eeprom);
                }
            }
        }

        [Test]
        public void LedControllerRejectsAnUnknownEepromVersion()
        {
            using (StandInDevice device = new StandInDevice("led --eeprom 0007"))
            {
                LedControllerException e = Assert.Throws<LedControllerException>(() => new LedController(device.Transport()));
                Assert.AreEqual(LedControllerException.InvalidVersion, e.Id);
            }
        }
    }
}
