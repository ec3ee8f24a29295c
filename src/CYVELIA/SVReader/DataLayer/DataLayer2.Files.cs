using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.Lib.SevenZipSharp;
using CYVELIA.SVLib;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.PlateHolderClasses;
using CYVELIA.SVReader.RackClasses;

namespace CYVELIA.SVReader.DataLayer
{
    /// <summary>
    /// The file kinds of the data layer: assays (one folder per assay with its .svexp, micro array
    /// and algorithm files), racks (.svmpd), plate holders (.svph), scan jobs (.svsjd) and teach-in
    /// settings (.ticfg), over 041's DataLayerFiles.
    /// </summary>
    public partial class DataLayer2
    {
        /// <summary>Extension of an assay's settings file.</summary>
        public const string AssayExtension = ".svexp";
        /// <summary>Extension of the micro array file an assay names (Components/MicroArray).</summary>
        public const string MicroArrayExtension = ".svma";
        /// <summary>Extension of the algorithm file an assay names (Components/AlgoConfig).</summary>
        public const string AlgoExtension = ".svalg";

        /// <summary>Ids such as A1: one column digit.</summary>
        private const int ColDigits = 1;

        #region nested types

        /// <summary>
        /// An assay: the folder &lt;ExperimentPath&gt;/&lt;Name&gt; with &lt;Name&gt;.svexp, the
        /// micro array file and the algorithm file.
        /// </summary>
        public class Assay
        {
            private string _arrayName;
            private string _algoName;
            private SVXMLConfigFile _algoFile;

            public Assay(string name, string folder)
            {
                Name = name;
                Folder = folder;
                var xml = new SVXMLConfigFile(ExperimentFilePath, "Assay");
                try
                {
                    xml.XmlPath = "Components";
                    _arrayName = xml.Read<string>("MicroArray");
                    _algoName = xml.Read<string>("AlgoConfig");
                }
                catch (Exception)
                {
                    // a new assay names no files yet
                }
                _arrayName = string.IsNullOrEmpty(_arrayName) ? name : _arrayName;
                _algoName = string.IsNullOrEmpty(_algoName) ? "Algorithm" : _algoName;
            }

            public string Name { get; private set; }
            public string Folder { get; private set; }
            public string ExperimentFilePath { get { return Path.Combine(Folder, Name + AssayExtension); } }
            public string ArrayName { get { return _arrayName; } set { _arrayName = value; } }
            public string AlgoName { get { return _algoName; } set { _algoName = value; } }
            public string ArrayFilePath { get { return Path.Combine(Folder, _arrayName + MicroArrayExtension); } }
            public string AlgoFilePath { get { return Path.Combine(Folder, _algoName + AlgoExtension); } }

            public DateTime LastWriteTime
            {
                get { return File.Exists(ExperimentFilePath) ? File.GetLastWriteTime(ExperimentFilePath) : Directory.GetLastWriteTime(Folder); }
            }

            public SVExperimentConfig GetExperimentConfig()
            {
                return new SVExperimentConfig(this, false);
            }

            /// <summary>
            /// The algorithm file, one for all of this assay's algorithm configs, so a config's save
            /// does not write back a stale copy of the others' sections.
            /// </summary>
            private SVXMLConfigFile AlgoFile()
            {
                return _algoFile ?? (_algoFile = new SVXMLConfigFile(AlgoFilePath, "Algorithm"));
            }

            public AlgoOrientationDetectionConfig GetAlgoOrientationDetectionConfig() { return new AlgoOrientationDetectionConfig(AlgoFile()); }
            public AlgoBrightnessCheckConfig GetAlgoBrightnessCheckConfig() { return new AlgoBrightnessCheckConfig(AlgoFile()); }
            public AlgoArrayAnalysisConfig GetAlgoArrayAnalysisConfig() { return new AlgoArrayAnalysisConfig(AlgoFile()); }
            public AlgoSpotFindingConfig GetAlgoSpotFindingConfig() { return new AlgoSpotFindingConfig(AlgoFile()); }
            public AlgoShadingCorrectionConfig GetAlgoShadingCorrectionConfig() { return new AlgoShadingCorrectionConfig(AlgoFile()); }
            public AlgoFlipConfig GetAlgoFlipConfig() { return new AlgoFlipConfig(AlgoFile()); }
            public AlgoRegistrationConfig GetAlgoRegistrationConfig() { return new AlgoRegistrationConfig(AlgoFile()); }
        }

        public class AssayInfo
        {
            public AssayInfo(string name, DateTime lastWriteTime)
            {
                Name = name;
                LastWriteTime = lastWriteTime;
            }

            public string Name { get; private set; }
            public DateTime LastWriteTime { get; private set; }
        }

        public class RackInfo
        {
            public RackInfo(string name, DateTime lastWriteTime)
            {
                Name = name;
                LastWriteTime = lastWriteTime;
            }

            public string Name { get; private set; }
            public DateTime LastWriteTime { get; private set; }
        }

        /// <summary>
        /// A stored scan job (.svsjd, root ScanJob): rack, positions ("A1;B2"), plate holder mounts
        /// ("1;2") and the assay of each well ("*" for all).
        /// </summary>
        public class ScanJobConfig
        {
            private readonly string _filePath;

            public ScanJobConfig(string filePath)
            {
                _filePath = filePath;
                Experiments = new Dictionary<string, string>();
                if (!File.Exists(filePath))
                {
                    return;
                }
                var xml = new SVXMLConfigFile(filePath, "ScanJob");
                RackName = xml.Read("RackName", "");
                ScanPositions = xml.Read("ScanPositions", "");
                if (ScanPositions.Length == 0) ScanPositions = null;
                PlateHolderMounts = xml.Read("PlateHolderMounts", "1");
                xml.XmlPath = "Experiments";
                foreach (string node in xml.GetChildNodeNames())
                {
                    xml.XmlPath = "Experiments/" + node;
                    Experiments[xml.Read("Well", "*")] = xml.Read("Assay", "");
                }
            }

            public string RackName { get; set; }
            public string ScanPositions { get; set; }
            public string PlateHolderMounts { get; set; }
            public Dictionary<string, string> Experiments { get; private set; }

            public string[] ScanPositionList
            {
                get { return (ScanPositions ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray(); }
            }

            public int[] PlateHolderMountList
            {
                get { return (PlateHolderMounts ?? "1").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim())).ToArray(); }
            }

            public void Save()
            {
                var xml = new SVXMLConfigFile(_filePath, "ScanJob", true);
                xml.Write("RackName", RackName ?? "");
                xml.Write("ScanPositions", ScanPositions ?? "");
                xml.Write("PlateHolderMounts", PlateHolderMounts ?? "1");
                int i = 1;
                foreach (var pair in Experiments)
                {
                    xml.XmlPath = "Experiments/Experiment" + i++;
                    xml.Write("Well", pair.Key);
                    xml.Write("Assay", pair.Value);
                }
            }
        }

        /// <summary>
        /// The teach-in's last place (.ticfg, root TeachIn): rack, area and plate holder mount.
        /// </summary>
        public class TeachInConfig
        {
            private readonly string _filePath;

            public TeachInConfig(string filePath)
            {
                _filePath = filePath;
                var xml = new SVXMLConfigFile(filePath, "TeachIn");
                RackName = xml.Read("RackName", "");
                AreaId = xml.Read("AreaId", "A1");
                PlateHolderMount = xml.Read("PlateHolderMount", 1);
            }

            public string RackName { get; set; }
            public string AreaId { get; set; }
            public int PlateHolderMount { get; set; }

            public void Save()
            {
                var xml = new SVXMLConfigFile(_filePath, "TeachIn", true);
                xml.Write("RackName", RackName ?? "");
                xml.Write("AreaId", AreaId ?? "A1");
                xml.Write("PlateHolderMount", PlateHolderMount);
            }
        }

        #endregion

        #region assays

        public Assay AssayGet(string name)
        {
            return new Assay(name, Path.Combine(ExperimentPath, name));
        }

        /// <summary>
        /// The assays that can be scanned (settings and micro array file present).
        /// </summary>
        public List<AssayInfo> AssayGetAll()
        {
            return AssayGetAll(false);
        }

        /// <summary>
        /// With all, every assay folder that holds its settings file, also one whose micro array
        /// file is not made yet (the teach-in lists those).
        /// </summary>
        public List<AssayInfo> AssayGetAll(bool all)
        {
            var list = new List<AssayInfo>();
            if (!Directory.Exists(ExperimentPath))
            {
                return list;
            }
            foreach (string folder in Directory.GetDirectories(ExperimentPath).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                var assay = AssayGet(Path.GetFileName(folder));
                if (File.Exists(assay.ExperimentFilePath) && (all || File.Exists(assay.ArrayFilePath)))
                {
                    list.Add(new AssayInfo(assay.Name, assay.LastWriteTime));
                }
            }
            return list;
        }

        public bool AssayExists(string assayName)
        {
            return File.Exists(AssayGet(assayName).ExperimentFilePath);
        }

        public void AssayDelete(string name)
        {
            string folder = AssayGet(name).Folder;
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Copies the assay (its whole folder) into this data layer, replacing one of that name.
        /// </summary>
        public void AssayCopyToDatalayer(Assay assay)
        {
            AssayDelete(assay.Name);
            CopyFolder(assay.Folder, AssayGet(assay.Name).Folder, null, null);
        }

        /// <summary>
        /// Copies an assay of this data layer under a new name (the teach-in's copy).
        /// </summary>
        public void AssayCopy(string name, string newName)
        {
            if (AssayExists(newName))
            {
                throw new SVException("An assay named '" + newName + "' exists already.");
            }
            Assay source = AssayGet(name);
            CopyFolder(source.Folder, AssayGet(newName).Folder, name + AssayExtension, newName + AssayExtension);
        }

        /// <summary>
        /// Copies a folder with its subfolders; a file named renameFrom (top level only) is copied
        /// as renameTo.
        /// </summary>
        internal static void CopyFolder(string source, string dest, string renameFrom, string renameTo)
        {
            Directory.CreateDirectory(dest);
            foreach (string file in Directory.GetFiles(source))
            {
                string name = Path.GetFileName(file);
                File.Copy(file, Path.Combine(dest, name == renameFrom ? renameTo : name), true);
            }
            foreach (string dir in Directory.GetDirectories(source))
            {
                CopyFolder(dir, Path.Combine(dest, Path.GetFileName(dir)), null, null);
            }
        }

        #endregion

        #region racks, plate holders, scan jobs, teach-in

        public Rack RackGet(string name)
        {
            return RackGet(name, false);
        }

        /// <summary>
        /// The rack of the rack file with its plate holder from the plate holder folder.
        /// calculateCategorySubstrate: the rack's areas are computed by the rack itself.
        /// </summary>
        public Rack RackGet(string name, bool calculateCategorySubstrate)
        {
            return new Rack(name, new DataLayerFiles.RackFile(RackPath, name).FilePath, PlateHolderPath, ColDigits);
        }

        public List<RackInfo> RackGetAll()
        {
            var list = new List<RackInfo>();
            if (Directory.Exists(RackPath))
            {
                foreach (string file in Directory.GetFiles(RackPath, "*" + DataLayerFiles.RackFile.Extension).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    list.Add(new RackInfo(Path.GetFileNameWithoutExtension(file), File.GetLastWriteTime(file)));
                }
            }
            return list;
        }

        public PlateHolder PlateHolderGet(string name)
        {
            var file = new DataLayerFiles.PlateHolderFile(PlateHolderPath, name);
            if (!file.Exists)
            {
                throw new FileNotFoundException("Plate holder '" + name + "' not found.", file.FilePath);
            }
            return new PlateHolder(name, file.FilePath);
        }

        public ScanJobConfig ScanJobConfigGet(string name)
        {
            var file = new DataLayerFiles.ScanJobConfigFile(ScanJobPath, name);
            if (!file.Exists)
            {
                throw new FileNotFoundException("Scan job '" + name + "' not found.", file.FilePath);
            }
            return new ScanJobConfig(file.FilePath);
        }

        public TeachInConfig TeachInConfigGet(string name)
        {
            return new TeachInConfig(new DataLayerFiles.TeachInConfigFile(TeachInPath, name).FilePath);
        }

        /// <summary>
        /// Imports a method (the zip the scan configuration exports: Racks/, PlateHolders/,
        /// Experiments/&lt;assay&gt;/, ScanJobs/): racks into rackPath, assays into experimentPath,
        /// plate holders into this data layer's folder, and its scan job as the remote control's
        /// scan job (RemoteScanJobName). What it adds (files and folders that were not there) is
        /// listed in experimentPath's RemoteMethodListName for CleanupRemoteMethod.
        /// </summary>
        public void ImportRemoteMethod(string rackPath, string experimentPath, byte[] zip)
        {
            string[] targets = { rackPath, PlateHolderPath, ScanJobPath, experimentPath };
            var existing = new HashSet<string>(FolderEntries(targets));
            string folder = Path.Combine(Path.GetTempPath(), "SVReaderImport_" + Guid.NewGuid().ToString("N"));
            string zipFile = folder + ".zip";
            try
            {
                File.WriteAllBytes(zipFile, zip);
                SVZipFile.ExtractFile(zipFile, folder, "", null);
                DataLayer2 method = MethodLayout(folder);
                var target = new DataLayer2(experimentPath, rackPath, PlateHolderPath, ScanJobPath, TeachInPath, ResultsDestPath);
                CopyFiles(method.RackPath, "*" + DataLayerFiles.RackFile.Extension, rackPath, null);
                CopyFiles(method.PlateHolderPath, "*" + DataLayerFiles.PlateHolderFile.Extension, PlateHolderPath, null);
                CopyFiles(method.ScanJobPath, "*" + DataLayerFiles.ScanJobConfigFile.Extension, ScanJobPath, RemoteScanJobName + DataLayerFiles.ScanJobConfigFile.Extension);
                foreach (AssayInfo assay in method.AssayGetAll(true))
                {
                    target.AssayCopyToDatalayer(method.AssayGet(assay.Name));
                }
            }
            finally
            {
                RemoveDirectoryRecursive(folder);
                if (File.Exists(zipFile)) File.Delete(zipFile);
                File.WriteAllLines(Path.Combine(experimentPath, RemoteMethodListName), FolderEntries(targets).Where(e => !existing.Contains(e)).ToArray());
            }
        }

        /// <summary>
        /// Copies the rack, its plate holder and the assays into target (a method's or a scan job's
        /// parameters); what is there already is replaced.
        /// </summary>
        public void CopyMethodTo(DataLayer2 target, string rackName, string plateHolderName, IEnumerable<string> assays)
        {
            Directory.CreateDirectory(target.RackPath);
            Directory.CreateDirectory(target.PlateHolderPath);
            File.Copy(new DataLayerFiles.RackFile(RackPath, rackName).FilePath,
                      new DataLayerFiles.RackFile(target.RackPath, rackName).FilePath, true);
            File.Copy(new DataLayerFiles.PlateHolderFile(PlateHolderPath, plateHolderName).FilePath,
                      new DataLayerFiles.PlateHolderFile(target.PlateHolderPath, plateHolderName).FilePath, true);
            foreach (string assay in assays)
            {
                target.AssayCopyToDatalayer(AssayGet(assay));
            }
        }

        /// <summary>
        /// The folders of a method zip unpacked in folder (Experiments/, Racks/, PlateHolders/,
        /// ScanJobs/, TeachIn/): the layout the scan configuration exports and ImportRemoteMethod reads.
        /// </summary>
        public static DataLayer2 MethodLayout(string folder)
        {
            return new DataLayer2(Path.Combine(folder, "Experiments"), Path.Combine(folder, "Racks"), Path.Combine(folder, "PlateHolders"),
                                  Path.Combine(folder, "ScanJobs"), Path.Combine(folder, "TeachIn"), folder);
        }

        private static IEnumerable<string> FolderEntries(string[] folders)
        {
            return folders.Where(Directory.Exists).SelectMany(Directory.GetFileSystemEntries);
        }

        /// <summary>The scan job the remote control's methods run (004 and 032 RemoteJob).</summary>
        public const string RemoteScanJobName = "Remote";

        private static void CopyFiles(string source, string pattern, string dest, string destName)
        {
            if (!Directory.Exists(source)) return;
            Directory.CreateDirectory(dest);
            foreach (string file in Directory.GetFiles(source, pattern))
            {
                File.Copy(file, Path.Combine(dest, destName ?? Path.GetFileName(file)), true);
            }
        }

        #endregion
    }
}
