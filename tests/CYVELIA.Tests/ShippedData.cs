using System;
using System.IO;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.DataLayer;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The program's shipped data folder (_CommonAppData beside it in the portable layout), which
    /// the tests copy into a folder of their own before a run changes it.
    /// </summary>
    internal static class ShippedData
    {
        /// <summary>
        /// Copies the shipped data, or one folder of it (e.g. "Experiments"), to the same place
        /// under root.
        /// </summary>
        public static void CopyTo(string root, string folder = "")
        {
            string shipped = Path.Combine(TestContext.CurrentContext.TestDirectory, "_CommonAppData", folder);
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string dest = Path.Combine(root, folder, file.Substring(shipped.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(file, dest);
            }
        }

        /// <summary>
        /// The data layer over the standard folders under root, results in root/Results.
        /// </summary>
        public static DataLayer2 StdDataLayer(string root)
        {
            string p(string name) => Path.Combine(root, name);
            return new DataLayer2(p("Experiments"), p("Racks"), p("PlateHolders"), p("ScanJobs"), p("TeachIn"), p("Results"));
        }

        /// <summary>
        /// The virtual camera serves the given image: root/LorrolioDevices.xml names it as the one
        /// device, and LORROLIO_DEVICE_CONFIG names that file (read at the next LoadDeviceConfig).
        /// </summary>
        public static void UseVirtualCamera(string root, string image)
        {
            string devices = Path.Combine(root, "LorrolioDevices.xml");
            File.WriteAllText(devices, "<Devices><Device Label=\"VirtualCamera1\" Type=\"VIRTUAL\" ID=\"VIRTUAL_VirtualCamera1\" ScanAddress=\"" +
                image + "\" Desc=\"Virtual camera\" Scanner=\"VIRTUAL\" CCM=\"VIRTUAL\" " +
                "CCMAddress=\"VirtualCamera1\" IAM=\"VIRTUAL\" IAMAddress=\"VirtualCamera1\" FirmwareVersion=\"1.0.0\"/></Devices>");
            Environment.SetEnvironmentVariable("LORROLIO_DEVICE_CONFIG", devices);
        }

        /// <summary>
        /// The device registry reads its config when it is first used; this reads it again (the
        /// file that LORROLIO_DEVICE_CONFIG names, else the program's), in the calling AppDomain.
        /// </summary>
        public static void LoadDeviceConfig()
        {
            using (var devices = new CSVDeviceManager())
            {
                devices.LoadDeviceConfig();
            }
        }
    }
}
