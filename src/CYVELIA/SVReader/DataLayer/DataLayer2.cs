using System.IO;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader.DataLayer
{
    /// <summary>
    /// The reader's files: assays (experiments), racks, plate holders, scan jobs, teach-in data and
    /// results, each kind in its folder. This part holds the folders and the directory helpers;
    /// DataLayer2.Files.cs the file kinds.
    /// </summary>
    public partial class DataLayer2
    {
        public DataLayer2(string experimentPath, string rackPath, string plateHolderPath, string scanJobPath, string teachInPath, string resultsDestPath)
        {
            ExperimentPath = experimentPath;
            RackPath = rackPath;
            PlateHolderPath = plateHolderPath;
            ScanJobPath = scanJobPath;
            TeachInPath = teachInPath;
            ResultsDestPath = resultsDestPath;
        }

        /// <summary>
        /// All kinds in one folder, e.g. the Parameters folder stored with a scan job's results.
        /// </summary>
        public DataLayer2(string parametersFolder, string resultsDestPath)
            : this(parametersFolder, parametersFolder, parametersFolder, parametersFolder, parametersFolder, resultsDestPath)
        {
        }

        public string ExperimentPath { get; private set; }
        public string RackPath { get; private set; }
        public string PlateHolderPath { get; private set; }
        public string ScanJobPath { get; private set; }
        public string TeachInPath { get; private set; }
        public string ResultsDestPath { get; private set; }

        /// <summary>
        /// The list of what the last ImportRemoteMethod added, one path a line, in the assay folder.
        /// </summary>
        public const string RemoteMethodListName = "RemoteMethod.lst";

        /// <summary>
        /// Removes what the last ImportRemoteMethod added (the files and folders of its list); the
        /// stored files it replaced stay as imported.
        /// </summary>
        public void CleanupRemoteMethod(string experimentPath)
        {
            string list = Path.Combine(experimentPath, RemoteMethodListName);
            if (!File.Exists(list))
            {
                return;
            }
            foreach (string entry in File.ReadAllLines(list))
            {
                DeleteEntry(entry);
            }
            File.Delete(list);
        }

        /// <summary>
        /// Creates the directory, or deletes everything in it.
        /// </summary>
        public static void SetupEmptyDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                foreach (string entry in Directory.GetFileSystemEntries(path))
                {
                    DeleteEntry(entry);
                }
            }
            else
            {
                Directory.CreateDirectory(path);
            }
        }

        public static void RemoveDirectoryRecursive(string path)
        {
            RemoveDirectoryRecursive(path, null);
        }

        /// <summary>
        /// Deletes the directory with all it holds; with keep, the entry of that name stays (and so
        /// the directory).
        /// </summary>
        public static void RemoveDirectoryRecursive(string path, string keep)
        {
            if (!Directory.Exists(path))
            {
                return;
            }
            foreach (string entry in Directory.GetFileSystemEntries(path))
            {
                if (keep != null && Path.GetFileName(entry) == keep)
                {
                    continue;
                }
                DeleteEntry(entry);
            }
            if (keep == null)
            {
                Directory.Delete(path, false);
            }
        }

        /// <summary>
        /// Deletes the folder with all it holds, or else the file; an entry that is not there is left.
        /// </summary>
        private static void DeleteEntry(string entry)
        {
            if (Directory.Exists(entry))
            {
                Directory.Delete(entry, true);
            }
            else if (File.Exists(entry))
            {
                File.Delete(entry);
            }
        }
    }
}
