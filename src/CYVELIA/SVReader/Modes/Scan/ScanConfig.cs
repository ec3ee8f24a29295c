/*
 * Runs the scan configuration page. Start loads the stored last choices into the page, and the
 * page's save event writes its choices back into that same stored scan job. The save-file event
 * zips the stored choices together with the rack, plate holder and assays they name. Both handlers
 * read the stored config from disk, so the zip holds what was last saved, not unsaved choices
 * still on the page. Dispose unhooks the three page events that Start hooked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CYVELIA.Lib.Logging;
using CYVELIA.Lib.SevenZipSharp;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.Scan
{
    /// <summary>
    /// The scan configuration run (ScanConfigGUI): starts the page with the last choices, which
    /// it keeps as the scan job LastScanConfig in the scan job folder, and exports the chosen
    /// method (rack, plate holder, assay and scan job) as a zip. The page's Start triggers the
    /// scan at the application controller itself; Cancel ends the run.
    /// </summary>
    public class ScanConfig : IMode
    {
        /// <summary>
        /// Name of the scan job file in the scan job folder that holds the last choices; the saved
        /// method zip gets a copy of it under the zip's own name.
        /// </summary>
        public const string LastScanConfigName = "LastScanConfig";

        private ScanConfigGUI _gui;
        private DataLayer2 _dataLayer;

        public event EventHandler<ModeAbortedEventArgs> OnAborted;
        public event EventHandler<ModeFinishedEventArgs> OnFinished;
        public event EventHandler<ModeErrorEventArgs> OnError;

        public Type GUIType
        {
            get { return typeof(ScanConfigGUI); }
        }

        public void Start(ModeParams modeParams, Control gui)
        {
            _dataLayer = modeParams.DataLayer;
            _gui = gui as ScanConfigGUI;
            // A page of another type cannot be driven, so the run ends at once through OnAborted.
            if (_gui == null)
            {
                Abort();
                return;
            }
            _gui.OnSave += Gui_OnSave;
            _gui.OnSaveFile += Gui_OnSaveFile;
            _gui.OnAborted += Gui_OnAborted;

            DataLayer2.ScanJobConfig last = LastScanConfig();
            string assay;
            // The assay is kept under the wildcard key "*", one assay for all wells; when the key
            // is missing, assay stays null.
            last.Experiments.TryGetValue("*", out assay);
            // With no stored scan positions, the page starts at well A1.
            _gui.OnScanConfigStarted(_dataLayer, last.RackName, assay, last.ScanPositions ?? "A1", last.PlateHolderMountList);
        }

        public void Abort()
        {
            var handler = OnAborted;
            if (handler != null) handler(this, new ModeAbortedEventArgs());
        }

        public void Dispose()
        {
            if (_gui != null)
            {
                _gui.OnSave -= Gui_OnSave;
                _gui.OnSaveFile -= Gui_OnSaveFile;
                _gui.OnAborted -= Gui_OnAborted;
                _gui = null;
            }
        }

        /// <summary>
        /// The last choices (empty before the first scan).
        /// </summary>
        private DataLayer2.ScanJobConfig LastScanConfig()
        {
            return new DataLayer2.ScanJobConfig(new DataLayerFiles.ScanJobConfigFile(_dataLayer.ScanJobPath, LastScanConfigName).FilePath);
        }

        private void Gui_OnAborted(object sender, ModeAbortedEventArgs e)
        {
            Abort();
        }

        private void Gui_OnSave(string rackName, string assayName, string scanPositionText, string selectedMountsText)
        {
            try
            {
                // The config file lives in the scan job folder, which may not exist before the
                // first save.
                Directory.CreateDirectory(_dataLayer.ScanJobPath);
                DataLayer2.ScanJobConfig config = LastScanConfig();
                config.RackName = rackName;
                config.ScanPositions = scanPositionText;
                config.PlateHolderMounts = selectedMountsText;
                // Clearing first leaves the wildcard entry as the only assay and drops any other
                // entries the file held.
                config.Experiments.Clear();
                config.Experiments["*"] = assayName;
                config.Save();
            }
            catch (Exception ex)
            {
                // A failed save is only logged; the page stays open and no error reaches the user.
                SVLogger.Warn("ScanConfig: the last scan configuration is not kept", ex);
            }
        }

        /// <summary>
        /// The method as a zip: Racks/, PlateHolders/, Experiments/&lt;assay&gt;/ and
        /// ScanJobs/&lt;name&gt;.svsjd (the last saved configuration, named after the zip).
        /// </summary>
        private void Gui_OnSaveFile(string fileName)
        {
            // A fresh GUID-named folder per export keeps exports apart; the finally block removes
            // it on success and on failure.
            string folder = Path.Combine(Path.GetTempPath(), "SVReaderMethod_" + Guid.NewGuid().ToString("N"));
            try
            {
                DataLayer2 method = DataLayer2.MethodLayout(folder);
                DataLayer2.ScanJobConfig config = LastScanConfig();
                Directory.CreateDirectory(method.ScanJobPath);
                var rack = _dataLayer.RackGet(config.RackName);
                // The plate holder is the one the stored rack names; the set removes duplicate
                // assay names.
                _dataLayer.CopyMethodTo(method, config.RackName, rack.PlateHolderName, new HashSet<string>(config.Experiments.Values));
                // The scan job is copied under the zip's base name, so exporting to Foo.zip yields
                // a scan job Foo inside the method.
                File.Copy(new DataLayerFiles.ScanJobConfigFile(_dataLayer.ScanJobPath, LastScanConfigName).FilePath,
                          new DataLayerFiles.ScanJobConfigFile(method.ScanJobPath, Path.GetFileNameWithoutExtension(fileName)).FilePath);
                // An existing file at the target path is deleted first, so the archive is written
                // to a path with no file on it.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                SVZipFile.CompressFile(folder, fileName, SVZipFile.EArchiveFormat.Zip, "", null, true);
            }
            catch (Exception ex)
            {
                // Any failure of the copy or the compression is logged and shown to the user; the
                // partly built temporary folder is still removed.
                SVLogger.Error("ScanConfig: saving the method failed", ex);
                MessageBox.Show("The method could not be saved: " + ex.Message, "Save method", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DataLayer2.RemoveDirectoryRecursive(folder);
            }
        }
    }
}
