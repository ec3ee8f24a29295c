using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CYVELIA.AR.CalibDataManager;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.Hal.Interfaces;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.SVReader;
using AxesControl = CYVELIA.Hal.Interfaces.AxesControl;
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
        /// <summary>
        /// Temp file for the TCP config that Transport reads; GetTempFileName creates it empty and
        /// the constructor overwrites it once the port is known.
        /// </summary>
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
            // The port is the rest of the line after the 10 characters of "listening "; a
            // non-number throws FormatException.
            Port = int.Parse(line.Substring(10));
            File.WriteAllText(m_configFile, "<TCP HostName=\"127.0.0.1\" Port=\"" + Port + "\"/>");
        }

        public int Port { get; private set; }

        public ITransportLayer Transport()
        {
            // Each call reads the config file again and returns a new transport.
            return new Pc.TransportLayerTcp(new Pc.TransportLayerTcpConfig(new SVXMLConfigFile(m_configFile, "TCP")));
        }

        public void Dispose()
        {
            // Kill, then WaitForExit, so the process is gone before the config file is deleted.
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
            // The same axis settings serve X, Y and Z.
            AxesControlConfig.AxisConfig axis = new AxesControlConfig.AxisConfig(0.005, 0, 100);
            var axes = new CYVELIA.Hal.ArrayReader.SVTMCAxesControl();
            try
            {
                using (StandInDevice device = new StandInDevice("tmc --ref-ms 300"))
                {
                    // Opened without calibration; READY is asserted right after Open returns.
                    axes.Open(device.Transport(), null, new SVTMCAxesControlConfig(new[] { axis, axis, axis }, configFile));
                    Assert.AreEqual(AxesControl.eMotorControlStatus.READY, axes.GetStatus());

                    // Positions are X, Y and Z in that order and read back within 1e-9.
                    axes.MovePosAbs(new double[] { 10, 60, 2 });
                    Assert.AreEqual(10, axes.GetCurPos(AxesControl.eAxis.X), 1e-9);
                    Assert.AreEqual(60, axes.GetCurPos(AxesControl.eAxis.Y), 1e-9);
                    Assert.AreEqual(2, axes.GetCurPos(AxesControl.eAxis.Z), 1e-9);

                    // one axis alone: the others stay where they are
                    axes.MovePosAbs(AxesControl.eAxis.Y, 30);
                    Assert.AreEqual(10, axes.GetCurPos(AxesControl.eAxis.X), 1e-9);
                    Assert.AreEqual(30, axes.GetCurPos(AxesControl.eAxis.Y), 1e-9);
                    Assert.AreEqual(2, axes.GetCurPos(AxesControl.eAxis.Z), 1e-9);
                    axes.Close();
                }
            }
            finally
            {
                // Runs even when an assert fails, so no temp config is left behind.
                File.Delete(configFile);
            }
        }

        [Test]
        public void AxesControlStoresTheCorrectedReferenceTargetOfItsCalibration()
        {
            string configFile = Path.GetTempFileName();
            File.WriteAllText(configFile, "<SystemConfig><TMCAxesConfig FineReferencingWaitMs=\"600\"/></SystemConfig>");
            AxesControlConfig.AxisConfig axis = new AxesControlConfig.AxisConfig(0.005, 0, 100);
            // reference offsets 1, 2 and 0.5 mm; the target at 20/30/3 mm lies at 21/32/3.5 mm on the stage
            var calibration = new AxesControlCalibration(new[] { 1.0, 2.0, 0.5 }, new[] { 0.005, 0.005, 0.005 }, 0,
                new[] { 100.0, 150.0, 5.0 }, new[] { 20.0, 30.0, 3.0 }, new System.Drawing.RectangleF(0, 0, 100, 100));
            var axes = new CYVELIA.Hal.ArrayReader.SVTMCAxesControl();
            try
            {
                using (StandInDevice device = new StandInDevice("tmc --ref-ms 300"))
                {
                    // Open with the calibration is expected to store the reference target. Close
                    // comes before a second controller opens on a fresh transport to read the
                    // EEPROM.
                    axes.Open(device.Transport(), calibration, new SVTMCAxesControlConfig(new[] { axis, axis, axis }, configFile));
                    axes.Close();
                    using (TmcController tmc = new TmcController(device.Transport(), 1))
                    {
                        // The expected values equal the stage positions 21, 32 and 3.5 mm divided
                        // by the 0.005 step in the calibration: 4200, 6400 and 700.
                        Assert.AreEqual(4200, tmc.ReadDataFromEEProm((byte)TmcEepromMap.EepromReg.RR_RefTargetPos_X_Low));
                        Assert.AreEqual(6400, tmc.ReadDataFromEEProm((byte)TmcEepromMap.EepromReg.RR_RefTargetPos_Y_Low));
                        Assert.AreEqual(700, tmc.ReadDataFromEEProm((byte)TmcEepromMap.EepromReg.RR_RefTargetPos_Z));
                    }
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
                    // Stores -20500 under XOPEN in the EEPROM.
                    tmc.WriteDataToEEProm((byte)TmcEepromMap.EepromReg.XOPEN, -20500);
                    // The working copy differs from the stored value; the read takes the stored one.
                    tmc.Execute(new SVTMCTelegram((byte)TmcController.eInstruction.SGP, (byte)TmcEepromMap.EepromReg.XOPEN, 2, 7));
                    // The assert needs the EEPROM read under RR_TrayOpenPos_X to return -20500
                    // even after the SGP telegram sent following the write.
                    Assert.AreEqual(-20500, tmc.ReadDataFromEEProm((byte)TmcEepromMap.EepromReg.RR_TrayOpenPos_X));
                }

                // The identifier reopens the transport the controller above closed.
                byte[] udi = { 0x80, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 0xFF };
                // One identifier writes the 16 bytes and a fresh one reads them, so the read does
                // not go through the writing object.
                new TMCUniqueIdentifier(transport, 1).WriteUDI(udi);
                CollectionAssert.AreEqual(udi, new TMCUniqueIdentifier(transport, 1).ReadUDI());
            }
        }

        /// <summary>
        /// TryConnection to module 2 must end in a TimeoutException.
        /// </summary>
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

                // An Alexa module, version 1, with the three tolerances 300 to 302.
                LedController.LedControllerConfig config = new LedController.LedControllerConfig { ModuleType = LedController.ModuleType.Alexa, Version = 1 };
                config.ManufacturerTolerances.AddRange(new ushort[] { 300, 301, 302 });
                // The test relies on construction with a config writing it. That controller is
                // disposed at once, and a new one built without a config reads the values back.
                new LedController(transport, config).Dispose();
                using (LedController led = new LedController(transport))
                {
                    Assert.AreEqual(LedController.ModuleType.Alexa, led.IllumType);
                    Assert.AreEqual(1, led.Version);
                    byte[] eeprom = new byte[2];
                    // Two bytes from offset 8 of the non-volatile memory must match the pair
                    // below.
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

        /// <summary>
        /// A real reader as the factory makes it in Normal mode: its camera (the camera SDK
        /// stand-in), the TMC controller found by the port scanner through the camera's serial
        /// link (the USB board stand-in, bridged to the TMC stand-in); the Clair with its user
        /// EEPROM and LEDs on the camera's FPGA, the ClairReflex with its LEDs on TMC outputs.
        /// Referenced on open, one snap, tray open and close.
        /// </summary>
        [TestCase("SVLM01", 2, Model.Clair, 1040u, 1392u)]
        [TestCase("SVLM02", 6, Model.ClairReflex, 1392u, 1040u)]
        public void RealReaderIsCreatedAndSnapsOnTheStandIns(string cameraType, int productId, Model model, uint width, uint height)
        {
            // One name used for the camera's device ID, its CCM fields, the calibration file name
            // and the serial port variable.
            const string ccm = "TMCTEST01";
            // Fresh temp root with its own copy of the shipped data, deleted in finally.
            string root = Path.Combine(Path.GetTempPath(), "tmctests_" + Guid.NewGuid().ToString("N"));
            ShippedData.CopyTo(root);
            string halConfig = Path.Combine(root, "Config", "ArrayReaderHal.svcfg");
            // Shortens the fine-referencing wait from 3000 to 600 ms; if the shipped file holds
            // other text, Replace leaves it unchanged.
            File.WriteAllText(halConfig, File.ReadAllText(halConfig).Replace("FineReferencingWaitMs=\"3000\"", "FineReferencingWaitMs=\"600\""));
            string calib = Path.Combine(root, "Calibration");
            // Removes the shipped calibration archives before the container is built below from
            // the .svcal file.
            foreach (string zip in Directory.GetFiles(calib, "*.zip"))
                File.Delete(zip);
            Directory.CreateDirectory(Path.Combine(root, "src"));
            // The file name joins camera type and CCM name; ProductID comes from the test case,
            // which pairs it with the expected model.
            File.WriteAllText(Path.Combine(root, "src", cameraType + "_" + ccm + ".svcal"),
                "<Calibration SerialNo=\"000011\" ProductID=\"" + productId + "\" ProductVersion=\"1\" ProductionDate=\"2026-01-01\">" +
                "<Camera SysResPixPerMm=\"200\" LightIntensityCorr=\"1.0\" ExposureTimeCorr=\"1.0\">" +
                "<ROI StartX=\"0\" StartY=\"0\" Width=\"1392\" Height=\"1040\" /></Camera></Calibration>");
            // Builds the calibration container from the src folder into Calibration/reader, with
            // the UDI source LOCAL_FILE.
            DataContainerCreator.Create(Path.Combine(root, "src"), Path.Combine(calib, "reader"), eUDISource.LOCAL_FILE);

            // Sets InstallDir under the SDK key in HKLM to the test directory.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Valrarix\SVSDK 2"))
                key.SetValue("InstallDir", TestContext.CurrentContext.TestDirectory);
            // The camera is registered with ccm in four of its fields and removed again in
            // finally.
            CSVDeviceManager devices = new CSVDeviceManager();
            CSVDeviceInfo camera = new CSVDeviceInfo("camera", "stand-in", cameraType, cameraType + "_" + ccm, "USB2", "", ccm, ccm, ccm, ccm, "1.0");
            devices.AddDevice(camera);
            try
            {
                using (StandInDevice tmc = new StandInDevice("tmc --ref-ms 300"))
                {
                    Environment.SetEnvironmentVariable("SVUSB2_RS232_PORT_" + ccm, tmc.Port.ToString());
                    using (IArrayReader reader = ArrayReaderFactory.Create(root, null, (step, info, done, result) => { }, EArrayReaderHALMode.Normal))
                    {
                        Assert.AreEqual(model, reader.Model);
                        IImageSensor sensor = reader.ImageSensors[0];
                        ManualResetEvent snapped = new ManualResetEvent(false);
                        long imageId = 0;
                        OperationResult snapResult = null;
                        // One snap with one illumination, the sensor's first channel at intensity
                        // 0.5. The callback stores the id and result before setting the event the
                        // test waits on.
                        sensor.StartSnap(10, new System.Collections.Generic.List<Illumination> { new Illumination { Id = sensor.Channels[0].ID, Intensity = 0.5 } },
                            ImageQuality.Standard, null, (id, result) => { imageId = id; snapResult = result; snapped.Set(); });
                        // Waits up to 10 s for the callback; snapResult is read only after the
                        // event is set.
                        Assert.IsTrue(snapped.WaitOne(10000), "no image");
                        Assert.IsTrue(snapResult.Ok);
                        CSVImage image = sensor.GetImage(imageId);
                        // Width and height come from the test case, so the two cases expect
                        // swapped dimensions.
                        Assert.AreEqual(width, image.GetWidth());
                        Assert.AreEqual(height, image.GetHeight());

                        // tray open and closed again by the TMC application's routines
                        foreach (Action<MoveDone> start in new Action<MoveDone>[] { reader.MovementControl.StartUnload, reader.MovementControl.StartLoad })
                        {
                            // A fresh event and result per move, so the load waits for its own
                            // completion rather than the unload's.
                            ManualResetEvent moved = new ManualResetEvent(false);
                            OperationResult moveResult = null;
                            start(r => { moveResult = r; moved.Set(); });
                            Assert.IsTrue(moved.WaitOne(10000), "tray did not move");
                            // StartUnload runs before StartLoad, and each must report Ok within 10
                            // s.
                            Assert.IsTrue(moveResult.Ok);
                        }
                    }
                }
            }
            finally
            {
                // Runs even when the test fails: removes the registered camera, disposes the
                // manager, clears the variable and deletes the root.
                devices.RemoveDevice(camera.DeviceID);
                devices.Dispose();
                Environment.SetEnvironmentVariable("SVUSB2_RS232_PORT_" + ccm, null);
                Directory.Delete(root, true);
            }
        }
    }
}
