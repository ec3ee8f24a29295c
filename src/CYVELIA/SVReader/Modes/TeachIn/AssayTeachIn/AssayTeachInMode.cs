/*
 * Drives the assay teach-in wizard. Start reads the last rack and microarray position from the
 * teach-in config, adds the step buttons and shows the assay step. Page results arrive through the
 * wizard's Finished event and move the run forward or back. Choosing an assay opens it, either
 * backing its folder up or creating it from the default files; later steps edit that assay. The
 * reference pattern and spot analysis steps share one imager whose cache keeps the images between
 * them. Finish drops the backup so the edits stay; Abort restores the backup or deletes a newly
 * created assay.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.LORROLIO;
using CYVELIA.SVCARCommon;
using CYVELIA.SVLib;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Imager;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.Channels;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.Channels.Model;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.FileSelection;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.FileSelection.Model;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.ReferencePattern;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.ReferencePattern.Model;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.SpotAnalysis;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.SpotAnalysis.Model;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.Workbook;
using CYVELIA.SVReader.Modes.TeachIn.DialogForms;
using CYVELIA.SVReader.Modes.TeachIn.Helper;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;
using CYVELIA.Lib.Logging;
using SelviRel.Imager;
using static CYVELIA.SVReader.DataLayer.DataLayer2;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn
{
    /// <summary>
    /// The assay teach-in run. Its GUI is a TeachInWizardGUI that shows one page per step:
    /// ASSAY_FILE (choose, copy, delete, create an assay), WORKBOOK_ANALYSIS (the workbook
    /// plug-ins' settings), CHANNELS (acquisition channels, microarray position), REFERENCE_PATTERN
    /// (reference image on the reader, marks, grid) and SPOT_ANALYSIS (settings, re-analysis).
    /// Each step saves into the assay's files; the files as they were when the assay was opened
    /// are kept aside, so Cancel puts them back.
    /// </summary>
    public class AssayTeachInMode : IMode
    {
        private DataLayer2 _dataLayer;
        private TeachInWizardGUI _wizard;
        /// <summary>
        /// The page currently shown; ClosePage de-initialises and clears it before another page is
        /// shown.
        /// </summary>
        private ITeachInModeGUI _page;
        /// <summary>
        /// The step of the page shown; next and back move to the adjacent enum value, so the enum's
        /// order is the wizard's order.
        /// </summary>
        private TeachInSteps _step;

        /// <summary>
        /// The folder under Config that holds the files a new assay starts from.
        /// </summary>
        private const string NewAssayFolder = "NewAssay";

        /// <summary>
        /// The open assay, null until one is chosen; while it is null, every step but the assay
        /// step is disabled.
        /// </summary>
        private Assay _assay;
        /// <summary>
        /// Temp copy of the opened assay's folder; null for a created assay or when no assay is
        /// open.
        /// </summary>
        private string _backupFolder;
        /// <summary>
        /// True when the open assay was created in this run, so restoring it means deleting it.
        /// </summary>
        private bool _assayCreated;

        /// <summary>
        /// Rack, mount and scan area of the microarray position, read from and saved to the
        /// teach-in config.
        /// </summary>
        private string _rackName;
        private int _plateHolderMount = TeachinConstants.DefaultPlateHolderMount;
        private string _scanAreaId = TeachinConstants.DefaultScanAreaId;

        /// <summary>
        /// Exists only while the reference pattern step is shown.
        /// </summary>
        private SVReferencePattern _referencePattern;
        private FromFileOrOtherImagerParams _imagerParams;
        /// <summary>
        /// Shared by the reference pattern and spot analysis steps; dropped when the position
        /// changes or the run ends, and rebuilt on demand.
        /// </summary>
        private IImager _imager;
        private SpotAnalysisConfigSet _spotAnalysisConfig;
        /// <summary>
        /// The running spot analysis, if any; StartSpotAnalysis starts no second one while it is
        /// alive.
        /// </summary>
        private Thread _analysisThread;

        public event EventHandler<ModeAbortedEventArgs> OnAborted;
        public event EventHandler<ModeFinishedEventArgs> OnFinished;
        public event EventHandler<ModeErrorEventArgs> OnError;

        public Type GUIType
        {
            get { return typeof(TeachInWizardGUI); }
        }

        /// <summary>
        /// The folder that keeps the reference images of this run (the imager's cache).
        /// </summary>
        private static string ImageCacheFolder
        {
            // A fixed folder under the temp path, used by every run; Init and DeInit clear its
            // temporary files.
            get { return Path.Combine(Path.GetTempPath(), "SVReader.AssayTeachIn"); }
        }

        public void Init()
        {
            // Clears images left by an earlier run so the cache does not serve them to this one.
            FromFileOrOtherImager.DeleteTemporaryFiles(ImageCacheFolder);
        }

        public void DeInit()
        {
            // the controller calls this on its own thread; the pages belong to the GUI thread
            if (_wizard != null && !_wizard.IsDisposed)
            {
                _wizard.InvokeIfRequired(ClosePage);
            }
            // Any backup still left is deleted afterwards, which keeps the assay's files as they
            // are now.
            DeInitImager();
            FromFileOrOtherImager.DeleteTemporaryFiles(ImageCacheFolder);
            DeleteBackup();
        }

        public void Start(ModeParams modeParams, Control gui)
        {
            _dataLayer = modeParams.DataLayer;
            _wizard = (TeachInWizardGUI)gui;
            // The last position used in a teach-in; it is saved again whenever the channels step
            // hands on a new one.
            var teachInConfig = _dataLayer.TeachInConfigGet(TeachinConstants.TeachInCfgName);
            _rackName = teachInConfig.RackName;
            _plateHolderMount = teachInConfig.PlateHolderMount;
            _scanAreaId = teachInConfig.AreaId;
            // Without a stored rack, the first rack of the data layer is taken; with no racks, the
            // name stays empty.
            if (string.IsNullOrEmpty(_rackName))
            {
                var racks = _dataLayer.RackGetAll();
                if (racks.Count > 0)
                {
                    _rackName = racks[0].Name;
                }
            }
            // Buttons and event handlers are set up on the GUI thread, which then shows the first
            // step.
            _wizard.InvokeIfRequired(() =>
            {
                _wizard.AddStepButton(TeachInSteps.ASSAY_FILE, "Assay");
                _wizard.AddStepButton(TeachInSteps.WORKBOOK_ANALYSIS, "Workbook Analysis");
                _wizard.AddStepButton(TeachInSteps.CHANNELS, "Channels");
                _wizard.AddStepButton(TeachInSteps.REFERENCE_PATTERN, "Reference Pattern");
                _wizard.AddStepButton(TeachInSteps.SPOT_ANALYSIS, "Spot Analysis");
                _wizard.Finished += OnPageFinished;
                _wizard.Aborted += OnWizardAborted;
                _wizard.StepSelected += OnStepSelected;
                ShowStep(TeachInSteps.ASSAY_FILE);
            });
        }

        /// <summary>
        /// Ends the run without keeping the changes: the assay's files are put back as they were
        /// when it was opened (an assay created in this run is removed).
        /// </summary>
        public void Abort()
        {
            if (_wizard != null)
            {
                // The page and the imager are released on the GUI thread before the files are put
                // back.
                _wizard.InvokeIfRequired(() => { ClosePage(); DeInitImager(); });
            }
            // Restores on the calling thread; afterwards no assay is open.
            RestoreBackup();
            var handler = OnAborted;
            if (handler != null) handler(this, new ModeAbortedEventArgs());
        }

        public void Dispose()
        {
            if (_wizard != null)
            {
                // Only the wizard's events are unhooked here; pages, imager and backup are handled
                // by DeInit.
                _wizard.Finished -= OnPageFinished;
                _wizard.Aborted -= OnWizardAborted;
                _wizard.StepSelected -= OnStepSelected;
            }
        }

        #region steps

        private void ShowStep(TeachInSteps step)
        {
            // The previous page, the reference pattern and any running analysis are ended before
            // the new step starts.
            ClosePage();
            _step = step;
            foreach (TeachInSteps s in Enum.GetValues(typeof(TeachInSteps)))
            {
                // Until an assay is open, only the assay step can be chosen.
                _wizard.SetStepEnabled(s, _assay != null || s == TeachInSteps.ASSAY_FILE);
            }
            _wizard.SetCurrentStep(step);
            try
            {
                switch (step)
                {
                    case TeachInSteps.ASSAY_FILE:
                        ShowAssayFileStep();
                        break;
                    case TeachInSteps.WORKBOOK_ANALYSIS:
                        ShowWorkbookStep();
                        break;
                    case TeachInSteps.CHANNELS:
                        ShowChannelsStep();
                        break;
                    case TeachInSteps.REFERENCE_PATTERN:
                        ShowReferencePatternStep();
                        break;
                    case TeachInSteps.SPOT_ANALYSIS:
                        ShowSpotAnalysisStep();
                        break;
                }
            }
            catch (Exception ex)
            {
                // A step that fails to show is logged and reported through OnError.
                SVLogger.Error("AssayTeachInMode/ShowStep " + step, ex);
                RaiseError(ex);
            }
        }

        private void ShowAssayFileStep()
        {
            var page = new FileSelectionGUI();
            // Deleting and copying act on the data layer at once; a copy shows the step again so
            // the list includes the new assay.
            page.AssayFileDeleted = name => _dataLayer.AssayDelete(name);
            page.AssayCopied = CopyAssay;
            ShowPage(page);
            page.Init(_dataLayer);
        }

        private void ShowWorkbookStep()
        {
            var page = new WorkbookAnalysisGUI();
            ShowPage(page);
            page.Init(_assay.GetExperimentConfig());
        }

        private void ShowChannelsStep()
        {
            var page = new ChannelsGUI();
            var experimentConfig = _assay.GetExperimentConfig();
            page.NewChannel = NewChannel;
            page.PositionClicked = ChoosePosition;
            ShowPage(page);
            page.Init(experimentConfig.Channels, _rackName, _plateHolderMount, _scanAreaId);
            // ApplyResult reads this config back from the page's Tag and saves the channels into
            // it.
            page.Tag = experimentConfig;
        }

        private void ShowReferencePatternStep()
        {
            var page = new ReferencePatternGUI();
            ShowPage(page);
            // The reference pattern works through the shared imager, so the imager is created
            // before Init.
            CreateImager();
            _referencePattern = new SVReferencePattern();
            _referencePattern.Init(_assay, page, _imager);
            _referencePattern.OnError += ex => RaiseError(ex);

            page.SaveButtonClicked = () => _referencePattern.SaveReferencePattern();
            page.NewRefSpotClicked = point => _referencePattern.AddReferenceMarker(point);
            page.MicroArrayLayoutChanged = layout => _referencePattern.MicroArrayLayout = layout;
            // The slider value is rounded to a whole percent (42.6 becomes 43), and the spots are
            // searched again on a background thread.
            page.BinarizationValueChanged = value =>
            {
                _referencePattern.OrientationDetectionConfig.BinThresholdPercent = (int)Math.Round(value);
                var worker = new Thread(() => _referencePattern.RefindSpots()) { IsBackground = true };
                worker.Start();
            };
            page.SetMicroarrayInfo(_plateHolderMount, _scanAreaId);
            page.OnAssayTeachInStepStarted(_referencePattern.OrientationDetectionConfig.BinThresholdPercent,
                new MicroarrayLayoutCollection(_assay.GetExperimentConfig().MicroArray.Layout));
            // The cast expects the reader imager built in CreateImager to carry its
            // SelviRelImagerParams; the scan area is that of the current position.
            _referencePattern.Start(((SelviRelImagerParams)_imagerParams.OtherImager.ImagerParams).ScanArea);
        }

        private void ShowSpotAnalysisStep()
        {
            var page = new SpotAnalysisSetupGUI();
            ShowPage(page);
            CreateImager();
            var experimentConfig = _assay.GetExperimentConfig();
            _spotAnalysisConfig = new SpotAnalysisConfigSet(experimentConfig.MicroArray.Layout,
                experimentConfig.AlgoBrightnessCheckConfig, experimentConfig.AlgoOrientationDetectionConfig,
                experimentConfig.AlgoArrayAnalysisConfig, new AlgoSpotFindingConfigStd(experimentConfig.AlgoSpotFindingConfig));
            // Settings out of range are replaced by defaults before the page shows them.
            _spotAnalysisConfig.ValidateAndCorrectToDefaults();

            page.SaveButtonClicked = () => _spotAnalysisConfig.Save();
            page.AnalyzeClicked = () => StartSpotAnalysis(page, experimentConfig);
            // The page may change mount and area on the imager's params; they are taken over and
            // the scan area is recomputed before a new analysis.
            page.AreaClicked = () =>
            {
                var arImagerParams = (SelviRelImagerParams)_imagerParams.OtherImager.ImagerParams;
                _plateHolderMount = arImagerParams.PlateHolderMount;
                _scanAreaId = arImagerParams.ScanAreaId;
                arImagerParams.ScanArea = arImagerParams.Rack.GetScanArea(_scanAreaId, _plateHolderMount);
                StartSpotAnalysis(page, experimentConfig);
            };
            // Cancel on the page aborts the imager's scan; the analysis thread then sees
            // ScanAborted and only hides the progress.
            page.ScanCanceled += (s, e) => { if (_imager != null) _imager.AbortScan(); };
            page.Init(_dataLayer, _imagerParams, new ConfigSetProxy(_spotAnalysisConfig));
            // The analysis runs once as soon as the step opens.
            StartSpotAnalysis(page, experimentConfig);
        }

        private void ShowPage(ITeachInModeGUI page)
        {
            _page = page;
            _wizard.ShowPage(page);
        }

        private void ClosePage()
        {
            // The reference pattern is de-initialised and dropped, whichever step is being left.
            if (_referencePattern != null)
            {
                _referencePattern.DeInit();
                _referencePattern = null;
            }
            // A running analysis is stopped through the imager and waited for up to ten seconds;
            // the thread reference is dropped even if the thread still runs.
            if (_analysisThread != null && _analysisThread.IsAlive)
            {
                if (_imager != null) _imager.AbortScan();
                _analysisThread.Join(10000);
            }
            _analysisThread = null;
            if (_page != null)
            {
                // DeInit releases the page's images; the pages' Dispose would release them once
                // more, so a page that was de-initialised is only dropped
                _wizard.RemovePage();
                _page.DeInit();
                _page = null;
            }
        }

        private void OnPageFinished(object sender, ModeFinishedEventArgs e)
        {
            try
            {
                // NEXT and FINISHED apply the page's result first; NEXT on the last step finishes
                // like FINISHED.
                switch (e.NextStep)
                {
                    case eModeNextStep.NEXT:
                        if (!ApplyResult(e.Result)) return;
                        if (_step == TeachInSteps.SPOT_ANALYSIS)
                            Finish();
                        else
                            ShowStep(_step + 1);
                        break;
                    case eModeNextStep.BACK:
                        // Back on the first step ends the run as an abort, which restores the
                        // assay's files.
                        if (_step == TeachInSteps.ASSAY_FILE)
                            Abort();
                        else
                            ShowStep(_step - 1);
                        break;
                    case eModeNextStep.FINISHED:
                        if (!ApplyResult(e.Result)) return;
                        Finish();
                        break;
                }
            }
            catch (Exception ex)
            {
                SVLogger.Error("AssayTeachInMode/OnPageFinished", ex);
                RaiseError(ex);
            }
        }

        private void OnStepSelected(object sender, TeachInModeEventArgs e)
        {
            // Same rule as the enabled buttons: without an open assay, only the assay step can be
            // reached.
            if (_assay != null || e.Step == TeachInSteps.ASSAY_FILE)
            {
                ShowStep(e.Step);
            }
        }

        private void OnWizardAborted(object sender, ModeAbortedEventArgs e)
        {
            Abort();
        }

        /// <summary>
        /// Takes over what a step hands on: the chosen assay, or the channels and position.
        /// </summary>
        private bool ApplyResult(IModeResult result)
        {
            // Result types are checked in order. An assay choice opens that assay, and channels
            // with a position are saved. On the workbook page, the page saves itself; any other
            // result is passed over.
            var fileResult = result as FileResult;
            if (fileResult != null)
            {
                OpenAssay(fileResult);
                return true;
            }
            var instrumentResult = result as AssayInstrumentModeResult;
            if (instrumentResult != null)
            {
                var experimentConfig = (SVExperimentConfig)((Control)_page).Tag;
                // The config is the one the channels page was given; its channel list is replaced
                // as a whole and written.
                experimentConfig.Channels = instrumentResult.ChannelCollection.ToList();
                experimentConfig.Save();
                _rackName = instrumentResult.RackName;
                _plateHolderMount = instrumentResult.PlateHolderMount;
                _scanAreaId = instrumentResult.ScanAreaId;
                // The position is stored in the teach-in config, so the next run starts at it.
                var teachInConfig = _dataLayer.TeachInConfigGet(TeachinConstants.TeachInCfgName);
                teachInConfig.RackName = _rackName;
                teachInConfig.PlateHolderMount = _plateHolderMount;
                teachInConfig.AreaId = _scanAreaId;
                teachInConfig.Save();
                // The imager was built for the old position; dropping it makes the next imaging
                // step build a new one.
                DeInitImager();
                return true;
            }
            var workbookPage = _page as WorkbookAnalysisGUI;
            if (workbookPage != null)
            {
                workbookPage.Save();
            }
            return true;
        }

        private void Finish()
        {
            // The backup is deleted only after the page is closed, which keeps every saved edit.
            ClosePage();
            DeleteBackup();
            var handler = OnFinished;
            // No result is handed on; the assay's files hold what was taught.
            if (handler != null) handler(this, new ModeFinishedEventArgs(null, eModeNextStep.FINISHED));
        }

        private void RaiseError(Exception ex)
        {
            var handler = OnError;
            if (handler != null) handler(this, new ModeErrorEventArgs(ex));
        }

        #endregion

        #region assay files

        private void OpenAssay(FileResult fileResult)
        {
            // Choosing the open assay again keeps its backup and its edits.
            if (_assay != null && _assay.Name == fileResult.AssayName)
            {
                return;
            }
            // Choosing another assay first undoes the edits made to the previous one.
            RestoreBackup();
            var assay = _dataLayer.AssayGet(fileResult.AssayName);
            // AssayGet is used for a name with no assay yet too; its Folder is then the target of
            // the default files.
            _assayCreated = !_dataLayer.AssayExists(fileResult.AssayName);
            if (_assayCreated)
            {
                // a new assay: the default assay files of Config/NewAssay, the experiment file
                // under the new name, with the settings of the reader's default channel
                DataLayer2.CopyFolder(Path.Combine(Globals.SysConfig.HalConfigPath, "Config", NewAssayFolder), assay.Folder,
                    NewAssayFolder + AssayExtension, assay.Name + AssayExtension);
                try
                {
                    new SVExperimentConfig(assay, true).Save();
                }
                catch
                {
                    // If the experiment file cannot be written, the half-created assay is removed
                    // and the error is passed on; no assay is open then.
                    _dataLayer.AssayDelete(assay.Name);
                    throw;
                }
            }
            else
            {
                // A GUID-named temp folder per opened assay, holding a full copy of its folder.
                _backupFolder = Path.Combine(Path.GetTempPath(), "SVReader.AssayBackup." + Guid.NewGuid().ToString("N"));
                DataLayer2.CopyFolder(assay.Folder, _backupFolder, null, null);
            }
            _assay = assay;
        }

        private void CopyAssay(string sourceName, string newName)
        {
            // The copy is made at once and is not covered by any backup.
            _dataLayer.AssayCopy(sourceName, newName);
            ShowStep(TeachInSteps.ASSAY_FILE);
        }

        /// <summary>
        /// Puts the assay's folder back as it was when the assay was opened (an assay created in
        /// this run is removed).
        /// </summary>
        private void RestoreBackup()
        {
            // With no assay open, there is nothing to undo.
            if (_assay == null)
            {
                return;
            }
            if (_assayCreated)
            {
                _dataLayer.AssayDelete(_assay.Name);
            }
            else if (_backupFolder != null && Directory.Exists(_backupFolder))
            {
                // The assay is deleted before copying back, so its folder ends up as the backup
                // holds it.
                _dataLayer.AssayDelete(_assay.Name);
                DataLayer2.CopyFolder(_backupFolder, _assay.Folder, null, null);
            }
            DeleteBackup();
            // With no open assay, ShowStep again disables all steps but the first.
            _assay = null;
        }

        private void DeleteBackup()
        {
            if (_backupFolder != null && Directory.Exists(_backupFolder))
            {
                Directory.Delete(_backupFolder, true);
            }
            _backupFolder = null;
        }

        #endregion

        #region instrument

        private IChannelConfig NewChannel()
        {
            // A new channel starts from the settings of the first channel of the reader's first
            // image sensor.
            var halChannel = Globals.HalArrayReader.ImageSensors[0].Channels[0];
            return new ChannelConfig(halChannel.ID, halChannel.Intensity, halChannel.ExposureTimeMs);
        }

        private bool ChoosePosition(AssayInstrumentModeResult position)
        {
            var rack = _dataLayer.RackGet(position.RackName);
            var plateHolder = _dataLayer.PlateHolderGet(rack.PlateHolderName);
            using (var dlg = new PlateDialog(rack, plateHolder, position.ScanAreaId, position.PlateHolderMount))
            {
                // Cancel leaves the passed position unchanged and returns false; OK writes the
                // chosen area and mount into it.
                if (dlg.ShowDialog(_wizard) != DialogResult.OK)
                {
                    return false;
                }
                position.ScanAreaId = dlg.ScanAreaId;
                position.PlateHolderMount = dlg.MountId;
                return true;
            }
        }

        /// <summary>
        /// The imager for the reference image and the spot analysis: the reader's imager at the
        /// microarray position, behind a FromFileOrOtherImager that keeps the images, so the spot
        /// analysis re-uses the reference image of the same position.
        /// </summary>
        private void CreateImager()
        {
            // One imager serves both imaging steps until DeInitImager drops it.
            if (_imager != null)
            {
                return;
            }
            var experimentConfig = _assay.GetExperimentConfig();
            var rack = _dataLayer.RackGet(_rackName);
            // Missing shading coefficients or remap properties are replaced by empty dictionaries.
            var readerParams = new SelviRelImagerParams(
                experimentConfig.Channels,
                Globals.ShadingCorrectionCoeffs ?? new Dictionary<string, CSVImage>(),
                Globals.RemapProperties ?? new Dictionary<string, CYVELIA.Imaging.OpenCV.SVRemap.Properties>(),
                rack.GetScanArea(_scanAreaId, _plateHolderMount),
                Globals.HalArrayReader,
                algorithmCfg: _assay.GetAlgoRegistrationConfig())
            {
                RestoreSaturation = experimentConfig.RestoreSaturation,
                DoFullRangeAdaption = experimentConfig.DoFullRangeAdaption,
                DoShadingCorrection = experimentConfig.DoShadingCorrection,
                DoRemap = experimentConfig.DoRemap,
                Rack = rack,
                ScanAreaId = _scanAreaId,
                PlateHolderMount = _plateHolderMount
            };
            var readerImager = ImagerFactory.Create(readerParams, OnImagerError);
            _imagerParams = new FromFileOrOtherImagerParams(readerImager, ImageCacheFolder);
            // The caching imager wraps the reader imager; both report errors to OnImagerError,
            // which only logs them.
            _imager = new FromFileOrOtherImager(_imagerParams, OnImagerError);
        }

        private void DeInitImager()
        {
            // Only the references are dropped; the cached images stay until the cache folder is
            // cleared.
            _imager = null;
            _imagerParams = null;
        }

        private void OnImagerError(Exception ex)
        {
            SVLogger.Warning("AssayTeachInMode: imager error", ex);
        }

        /// <summary>
        /// Takes the images (from the imager's cache unless the position changed) and runs the
        /// experiment's analysis with the settings of the page, on a worker thread.
        /// </summary>
        private void StartSpotAnalysis(SpotAnalysisSetupGUI page, SVExperimentConfig experimentConfig)
        {
            // A request while an analysis runs is ignored, so clicks during a scan start nothing.
            if (_analysisThread != null && _analysisThread.IsAlive)
            {
                return;
            }
            // Progress shows at ten percent while the images are taken and analysed.
            page.UpdateProgressDlg(true, 10, "Spot analysis");
            _analysisThread = new Thread(() =>
            {
                try
                {
                    var images = _imager.DoScanArea().ScannedImages;
                    // No images or a cancelled scan ends quietly and only hides the progress.
                    if (images == null || _imager.ScanAborted)
                    {
                        page.InvokeIfRequired(() => page.UpdateProgressDlg(false, 100));
                        return;
                    }
                    // The result carries the assay name as both its ID and its name.
                    var result = new SVExperimentResult(_assay.Name, _assay.Name);
                    var execution = new ExperimentExecution(experimentConfig);
                    // Pixels per mm are the inverse of the first available resolution; a
                    // resolution of 0.005 gives 200.
                    var resPixPerMm = 1.0 / Globals.HalArrayReader.ImageSensors[0].AvailableResolutions[0];
                    var channelDatas = ChannelDataFactory.Create(
                        images.Select(img => new ImagePlus(img, resPixPerMm, null)).ToList(),
                        experimentConfig.Channels, result, resPixPerMm);
                    execution.ProcessChannels(channelDatas, result, resPixPerMm);
                    // the page shows (and draws the grid on) the MICROARRAY image; the analysis
                    // fills it only when array analysis is off
                    foreach (var cd in channelDatas)
                    {
                        var microArrayImage = cd.Images[SVExperiment2.eImages.MICROARRAY.ToString()];
                        if (microArrayImage.IsEmpty())
                        {
                            microArrayImage.Create(cd.PreProcImg.Image);
                        }
                    }
                    // The per-channel image buffers go to the page with the result, on the GUI
                    // thread.
                    var buffers = channelDatas.Select(cd => cd.Images).ToList();
                    page.InvokeIfRequired(() => page.ApplyExperimentResult(result, buffers));
                }
                catch (Exception ex)
                {
                    // Failures are logged as warnings, then the progress is hidden and the message
                    // is shown in a box on the GUI thread.
                    SVLogger.Warning("AssayTeachInMode/SpotAnalysis", ex);
                    page.InvokeIfRequired(() =>
                    {
                        page.UpdateProgressDlg(false, 100);
                        MessageBox.Show(page, ex.Message, "Spot analysis", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    });
                }
            }) { IsBackground = true };
            _analysisThread.Start();
        }

        #endregion
    }
}
