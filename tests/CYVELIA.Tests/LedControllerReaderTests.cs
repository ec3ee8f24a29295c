/*
 * Runs LedControllerReader.exe under mono in its own process twice against one temp folder: first
 * with nothing at ./COM3, expecting exit code -1 and no output file, then after DeviceStandIns.exe
 * has opened a pseudo-terminal at ./COM3, expecting exit code 0 and an LED_4711.svcal XML file
 * holding the device's values. RunReader supplies the working directory, preloaded library and
 * device-config variable that both runs share. The device process, COM3 and the folder are removed
 * in finally whether or not the assertions pass.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    /// <summary>
    /// LedControllerReader (017) as it is run: its serial port is the LED stand-in on a
    /// pseudo-terminal linked as COM3 in the working directory. Mono's SerialPort needs the pty
    /// ioctl shim preloaded for that, so the program runs in its own process.
    /// </summary>
    [TestFixture]
    public class LedControllerReaderTests
    {
        /// <summary>
        /// The test output directory, where the reader, DeviceStandIns.exe and libptyioctl.so are
        /// looked up.
        /// </summary>
        private static string Bin { get { return TestContext.CurrentContext.TestDirectory; } }

        private static int RunReader(string workDir, string outDir)
        {
            // The paths are quoted so that a directory with spaces stays one argument; outDir is
            // the only argument the reader gets.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "LedControllerReader.exe") + "\" \"" + outDir + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = workDir,
            };
            // LD_PRELOAD loads the shim into the mono process, which the class comment names as
            // the condition for SerialPort to open the pty.
            psi.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(Bin, "libptyioctl.so");
            // Points the reader at the registry file the test writes into workDir, so each run
            // reads its own copy.
            psi.EnvironmentVariables["LORROLIO_DEVICE_CONFIG"] = Path.Combine(workDir, "LorrolioDevices.xml");
            using (Process p = Process.Start(psi))
            {
                // A hung reader fails the test after 30 seconds instead of blocking the whole run.
                Assert.IsTrue(p.WaitForExit(30000), "LedControllerReader did not end");
                // Unix reports an exit status as 0 to 255, so exit(-1) arrives as 255; the
                // unchecked sbyte cast turns 255 back into -1 and leaves 0 as 0.
                return (sbyte)p.ExitCode;
            }
        }

        [Test]
        public void ReadsTheModuleOnCom3IntoItsCalibrationFileOrFailsWithoutOne()
        {
            // A GUID-named folder keeps repeated or parallel runs from sharing COM3 or output
            // files.
            string workDir = Path.Combine(Path.GetTempPath(), "LedControllerReader-" + Guid.NewGuid().ToString("N"));
            string outDir = Path.Combine(workDir, "out");
            Directory.CreateDirectory(outDir);
            // A FLAIR2 camera (SVLM02) in the camera SDK's device registry gives the file's id.
            File.WriteAllText(Path.Combine(workDir, "LorrolioDevices.xml"), "<Devices><Device Type=\"SVLM02\" ID=\"SVLM02_4711\" CCMAddress=\"4711\"/></Devices>");
            Process device = null;
            try
            {
                // No device process exists yet, so nothing answers on COM3.
                Assert.AreEqual(-1, RunReader(workDir, outDir), "no port answers");
                Assert.IsEmpty(Directory.GetFiles(outDir));

                // The stand-in's module: FITC, EEPROM version 2, firmware 7, tolerances 650/651/652,
                // drifts 3000/1000/1000.
                device = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "DeviceStandIns.exe") + "\" led --pty ./COM3")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    WorkingDirectory = workDir,
                });
                // ReadLine blocks until the device process prints its first line, so the reader is
                // not started before ./COM3 exists.
                Assert.That(device.StandardOutput.ReadLine(), Does.StartWith("listening "), "stand-in did not start");

                Assert.AreEqual(0, RunReader(workDir, outDir));
                // The number in the file name is the CCMAddress from the registry entry written
                // above.
                XElement led = XDocument.Load(Path.Combine(outDir, "LED_4711.svcal")).Root;
                Assert.AreEqual("LED", led.Name.LocalName);
                Assert.AreEqual(new[] { "3", "2", "7" }, new[] { (string)led.Attribute("ModuleType"), (string)led.Attribute("Version"), (string)led.Attribute("FirmwareVersion") });
                XElement tol = led.Element("ManufacturerTolerance"), drift = led.Element("TemperatureDrift");
                Assert.AreEqual(new[] { "650", "651", "652" }, new[] { (string)tol.Attribute("LED1"), (string)tol.Attribute("LED2"), (string)tol.Attribute("LED3") });
                Assert.AreEqual(new[] { "3000", "1000", "1000" }, new[] { (string)drift.Attribute("LED1"), (string)drift.Attribute("LED2"), (string)drift.Attribute("LED3") });
            }
            finally
            {
                // device is still null if the first run's assertions failed, and then only the
                // files are cleaned up.
                if (device != null)
                {
                    if (!device.HasExited)
                        device.Kill();
                    // Waiting lets the killed process let go of the pty before COM3 and the folder
                    // are deleted.
                    device.WaitForExit(5000);
                    device.Dispose();
                }
                // COM3 is deleted on its own before the recursive delete; File.Delete does not
                // throw when the file is absent.
                File.Delete(Path.Combine(workDir, "COM3"));
                Directory.Delete(workDir, true);
            }
        }
    }
}
