/*
 * Holds the reader's settings as properties that are read from and written to one XML file in the
 * data folder's Config directory. The constructor stores the data folder and the results root,
 * then calls Reload. Reload reads each value by section and key and turns each folder name into a
 * full path, creating the folder. Save writes the properties back, storing folders below their
 * root as relative names, then calls Reload so the properties again hold full paths. The
 * attributes control how a PropertyGrid shows and groups the properties.
 */
using System;
using System.ComponentModel;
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
    /// taken below the data folder, the results folder below the results root. The global
    /// settings page edits them (PropertyGrid) and saves them with Save; Reload drops the edits.
    /// </summary>
    public class SystemConfig
    {
        private const string PathsCategory = "Folders";
        private readonly string _dataPath;
        private readonly string _resultsRootPath;

        public SystemConfig(string dataPath, string resultsRootPath)
        {
            _dataPath = dataPath;
            _resultsRootPath = resultsRootPath;
            // HalConfigPath is simply the data folder. It is neither read from nor saved to the
            // file.
            HalConfigPath = dataPath;
            Reload();
        }

        /// <summary>
        /// Reads the settings from the file again.
        /// </summary>
        public void Reload()
        {
            // Each Reload opens the file afresh, so property edits made since the last Save are
            // replaced by what is on disk.
            var file = OpenFile();

            file.XmlPath = "Hal";
            HalMode = file.Read("Mode", EArrayReaderHALMode.Normal);

            file.XmlPath = "Paths";
            // Path.Combine returns the second part as is when it is rooted. An absolute folder
            // such as D:\Exp therefore stays D:\Exp, while Experiments becomes the data folder
            // plus Experiments.
            ExperimentPath = Folder(_dataPath, file.Read("Experiments", "Experiments"));
            RackPath = Folder(_dataPath, file.Read("Racks", "Racks"));
            PlateHolderPath = Folder(_dataPath, file.Read("PlateHolders", "PlateHolders"));
            ScanJobPath = Folder(_dataPath, file.Read("ScanJobs", "ScanJobs"));
            TeachInPath = Folder(_dataPath, file.Read("TeachIn", "TeachIn"));
            // Results and SelfTest resolve against the results root, not the data folder, and Save
            // must relativize them against the same root.
            ResultsDestPath = Folder(_resultsRootPath, file.Read("Results", "Results"));
            SelftestDestinationPath = Folder(_resultsRootPath, file.Read("SelfTest", "SelfTest"));
            WorkbooksPath = Folder(_dataPath, file.Read("Workbooks", "Workbooks"));

            file.XmlPath = "ScanJob";
            ScanjobDefaultName = file.Read("DefaultName", "ScanJob_");
            ScanjobNameIncrement = file.Read("NameIncrement", eActive.Yes);
            ImageFileFormat = file.Read("ImageFileFormat", eSVImageFileFormat.TIFF);

            file.XmlPath = "User";
            UserRights = file.Read("Rights", eUserRights.NORMAL_USER);

            file.XmlPath = "Processing";
            // The default is the host's processor count, so a file without this entry follows the
            // machine it runs on.
            NofCPUCores = file.Read("NofCPUCores", Environment.ProcessorCount);

            file.XmlPath = "RemoteControl";
            RemoteControlDeleteScanJobs = file.Read("DeleteScanJobs", false);
        }

        /// <summary>
        /// Writes the settings to the file (folders below the data folder or the results root as
        /// relative names, as shipped) and creates the folders.
        /// </summary>
        public void Save()
        {
            var file = OpenFile();

            // Save must use the same sections and keys that Reload reads; a key renamed in only
            // one of them makes the value fall back to its default on the next Reload.
            file.XmlPath = "Hal";
            file.Write("Mode", HalMode);

            file.XmlPath = "Paths";
            file.Write("Experiments", Relative(_dataPath, ExperimentPath));
            file.Write("Racks", Relative(_dataPath, RackPath));
            file.Write("PlateHolders", Relative(_dataPath, PlateHolderPath));
            file.Write("ScanJobs", Relative(_dataPath, ScanJobPath));
            file.Write("TeachIn", Relative(_dataPath, TeachInPath));
            file.Write("Results", Relative(_resultsRootPath, ResultsDestPath));
            file.Write("SelfTest", Relative(_resultsRootPath, SelftestDestinationPath));
            file.Write("Workbooks", Relative(_dataPath, WorkbooksPath));

            file.XmlPath = "ScanJob";
            file.Write("DefaultName", ScanjobDefaultName);
            file.Write("NameIncrement", ScanjobNameIncrement);
            file.Write("ImageFileFormat", ImageFileFormat);

            file.XmlPath = "User";
            file.Write("Rights", UserRights);

            file.XmlPath = "Processing";
            file.Write("NofCPUCores", NofCPUCores);

            file.XmlPath = "RemoteControl";
            file.Write("DeleteScanJobs", RemoteControlDeleteScanJobs);

            // Reloading turns the written relative names back into full paths and creates any
            // folder newly typed into the grid.
            Reload();
        }

        [Browsable(false)]
        public string HalConfigPath { get; private set; }

        [Category("Instrument")]
        [DisplayName("HAL mode")]
        [Description("How the instrument is driven (Normal: the hardware; Virtual: the virtual reader). Used at the next start.")]
        public EArrayReaderHALMode HalMode { get; set; }

        [Category(PathsCategory)]
        [DisplayName("Assays")]
        public string ExperimentPath { get; set; }

        [Category(PathsCategory)]
        [DisplayName("Racks")]
        public string RackPath { get; set; }

        [Category(PathsCategory)]
        [DisplayName("Plate holders")]
        public string PlateHolderPath { get; set; }

        [Category(PathsCategory)]
        [DisplayName("Scan jobs")]
        public string ScanJobPath { get; set; }

        [Category(PathsCategory)]
        [DisplayName("Teach-in")]
        public string TeachInPath { get; set; }

        [Category(PathsCategory)]
        [DisplayName("Results")]
        public string ResultsDestPath { get; set; }

        [Category(PathsCategory)]
        [DisplayName("Self-test results")]
        public string SelftestDestinationPath { get; set; }

        [Category("Processing")]
        [DisplayName("Number of CPU cores")]
        [Description("The number of cores the image analysis uses.")]
        public int NofCPUCores { get; set; }

        [Category("Remote control")]
        [DisplayName("Delete scan jobs")]
        [Description("Whether the scan jobs that the remote control uploads are deleted after the scan.")]
        public bool RemoteControlDeleteScanJobs { get; set; }

        [Category(PathsCategory)]
        [DisplayName("Workbooks")]
        public string WorkbooksPath { get; set; }

        [Category("Scan job")]
        [DisplayName("Default name")]
        [Description("The name a new scan job starts with.")]
        public string ScanjobDefaultName { get; set; }

        [Category("Scan job")]
        [DisplayName("Name increment")]
        [Description("Whether a new scan job's name gets a running number.")]
        public eActive ScanjobNameIncrement { get; set; }

        [Category("Scan job")]
        [DisplayName("Image file format")]
        [Description("The format the scan's images are stored in.")]
        public eSVImageFileFormat ImageFileFormat { get; set; }

        /// <summary>
        /// ReadOnly only keeps the grid from editing this value; Save still writes the current
        /// value back.
        /// </summary>
        [Category("User")]
        [DisplayName("User rights")]
        [ReadOnly(true)]
        public eUserRights UserRights { get; set; }

        /// <summary>
        /// A new scan job id: the prefix and the time to the millisecond, e.g. Remote_20261213_235959_123.
        /// </summary>
        public string GenerateScanJobId(string prefix)
        {
            // Ids are unique only to the millisecond in local time. For example, 13:05:07.042
            // gives the time part 130507_042, so two calls in the same millisecond with one prefix
            // give the same id.
            return prefix + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
        }

        private SVXMLConfigFile OpenFile()
        {
            return new SVXMLConfigFile(Path.Combine(_dataPath, "Config", "SystemConfig.svcfg"), "SystemConfig");
        }

        private static string Folder(string root, string folder)
        {
            string path = Path.Combine(root, folder);
            // CreateDirectory does nothing for an existing folder. It throws for an invalid or
            // inaccessible path, which stops Reload, and so the constructor, partway through.
            Directory.CreateDirectory(path);
            return path;
        }

        private static string Relative(string root, string path)
        {
            // Both paths are normalized, and the root gets exactly one trailing separator.
            // C:\Data\Racks thus matches the prefix C:\Data\, but C:\DataX\Racks does not.
            string prefix = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            // With root C:\Data, C:\Data\Racks is saved as Racks, while D:\Racks stays absolute.
            // The check is ordinal, so a path differing only in letter case stays absolute; Reload
            // still reads it correctly because rooted paths survive Path.Combine.
            return full.StartsWith(prefix, StringComparison.Ordinal) ? full.Substring(prefix.Length) : full;
        }
    }
}
