using System;
using System.IO;
using CYVELIA.Hal.Interfaces;
using CYVELIA.LORROLIO;
using CYVELIA.SVCARCommon;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader.Utils
{
    /// <summary>
    /// The reader's system settings, read from Config/SystemConfig.svcfg (root SystemConfig) under
    /// the data folder; a missing entry is written back with its default. Relative folders are
    /// taken below the data folder, the results folder below the results root.
    /// </summary>
    public class SystemConfig
    {
        public SystemConfig(string dataPath, string resultsRootPath)
        {
            HalConfigPath = dataPath;
            var file = new SVXMLConfigFile(Path.Combine(dataPath, "Config", "SystemConfig.svcfg"), "SystemConfig");

            file.XmlPath = "Hal";
            HalMode = file.Read("Mode", EArrayReaderHALMode.Normal);

            file.XmlPath = "Paths";
            ExperimentPath = Folder(dataPath, file.Read("Experiments", "Experiments"));
            RackPath = Folder(dataPath, file.Read("Racks", "Racks"));
            PlateHolderPath = Folder(dataPath, file.Read("PlateHolders", "PlateHolders"));
            ScanJobPath = Folder(dataPath, file.Read("ScanJobs", "ScanJobs"));
            TeachInPath = Folder(dataPath, file.Read("TeachIn", "TeachIn"));
            ResultsDestPath = Folder(resultsRootPath, file.Read("Results", "Results"));
            SelftestDestinationPath = Folder(resultsRootPath, file.Read("SelfTest", "SelfTest"));
            WorkbooksPath = Folder(dataPath, file.Read("Workbooks", "Workbooks"));

            file.XmlPath = "ScanJob";
            ScanjobDefaultName = file.Read("DefaultName", "ScanJob_");
            ScanjobNameIncrement = file.Read("NameIncrement", eActive.Yes);
            ImageFileFormat = file.Read("ImageFileFormat", eSVImageFileFormat.TIFF);

            file.XmlPath = "User";
            UserRights = file.Read("Rights", eUserRights.NORMAL_USER);

            file.XmlPath = "Processing";
            NofCPUCores = file.Read("NofCPUCores", Environment.ProcessorCount);

            file.XmlPath = "RemoteControl";
            RemoteControlDeleteScanJobs = file.Read("DeleteScanJobs", false);
        }

        public string HalConfigPath { get; private set; }
        public EArrayReaderHALMode HalMode { get; private set; }
        public string ExperimentPath { get; private set; }
        public string RackPath { get; private set; }
        public string PlateHolderPath { get; private set; }
        public string ScanJobPath { get; private set; }
        public string TeachInPath { get; private set; }
        public string ResultsDestPath { get; private set; }
        public string SelftestDestinationPath { get; private set; }
        public string WorkbooksPath { get; private set; }
        public string ScanjobDefaultName { get; private set; }
        public eActive ScanjobNameIncrement { get; private set; }
        public eSVImageFileFormat ImageFileFormat { get; private set; }
        public eUserRights UserRights { get; private set; }
        public int NofCPUCores { get; private set; }
        public bool RemoteControlDeleteScanJobs { get; private set; }

        /// <summary>
        /// A new scan job id: the prefix and the time to the millisecond, e.g. Remote_20261213_235959_123.
        /// </summary>
        public string GenerateScanJobId(string prefix)
        {
            return prefix + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
        }

        private static string Folder(string root, string folder)
        {
            string path = Path.Combine(root, folder);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
