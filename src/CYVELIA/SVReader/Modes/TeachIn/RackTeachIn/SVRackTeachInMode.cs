/*
 * Runs the rack teach-in as a wizard of three pages in a TeachInWizardGUI: rack file selection,
 * layout editing and reference position teaching. Start hooks the window's abort and shows the
 * first page, and each page's Finished event picks the next step or ends the mode. LoadRack fills
 * the shared rack state that later steps read, and MakeBackup copies the rack file on entering
 * each edit step so that Abort can copy it back, or delete a rack created in this run. On the
 * reference position page a background live thread alternates between queued axis moves and camera
 * snaps. It posts each result to the page on the GUI thread and waits until the post has run, so
 * only one image is in flight.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Imaging;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVCARCommon;
using CYVELIA.SVLib;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.PlateHolderClasses;
using CYVELIA.SVReader.RackClasses;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Modes.TeachIn.Helper;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
    /// <summary>
    /// The rack teach-in: choose (copy, create, delete) a rack file, edit its layout, then move the
    /// axes to a reference area with a live image and teach the layout's offsets there. Each edit
    /// step keeps a backup of the rack file; cancelling restores it.
    /// </summary>
    public class SVRackTeachInMode : IMode
    {
        /// <summary>
        /// Also bounds how long StopLive waits for the live thread to end.
        /// </summary>
        private const int MoveTimeoutMs = 30000;
        /// <summary>
        /// Bounds both the wait for the snap callback and the wait for the page to show the image.
        /// </summary>
        private const int SnapTimeoutMs = 10000;

        public event EventHandler<ModeAbortedEventArgs> OnAborted;
        public event EventHandler<ModeFinishedEventArgs> OnFinished;
        public event EventHandler<ModeErrorEventArgs> OnError;

        /// <summary>
        /// _page is the page currently shown; ShowPage de-initialises and disposes it when the next
        /// one comes.
        /// </summary>
        private TeachInWizardGUI _gui;
        private Control _page;
        private DataLayer2 _dataLayer;
        private RackTeachInSteps _step;

        /// <summary>
        /// Set together by LoadRack. _rackCreated stays true from writing a new rack file until
        /// RemoveBackup or RestoreBackup clears it, and it tells RestoreBackup to delete the file.
        /// </summary>
        private string _rackName;
        private bool _rackCreated;
        private Rack _rack;
        private PlateHolder _plateHolder;
        private RackLayoutConfig _layoutConfig;
        /// <summary>
        /// Built on the first entry to the reference step and reset by LoadRack, so going back to
        /// the layout step and forward again keeps the chosen illumination.
        /// </summary>
        private RackReferencePosConfig _refPosConfig;

        /// <summary>
        /// Non-null only while the reference position page is shown; PostToPage compares against it
        /// to drop posts meant for a page that is gone.
        /// </summary>
        private SVRackReferencePosGUI _refPosGui;
        /// <summary>
        /// Null after LoadRack until the reference step picks an area, which it then keeps on later
        /// entries.
        /// </summary>
        private string _areaId;
        private int _mountId = 1;
        private RackScanArea _scanArea;
        private SVImageBuffer _images;

        // live image and axes moves, done one after the other on the live thread
        private Thread _liveThread;
        /// <summary>
        /// Written on the GUI thread and read in the live loop, hence volatile.
        /// </summary>
        private volatile bool _live;
        private readonly object _moveLock = new object();
        /// <summary>
        /// The latest request wins. A second request before the live thread takes the first one
        /// overwrites it, and XY and Z are pending independently of each other.
        /// </summary>
        private PointF? _pendingXYMm;
        private float? _pendingZMm;
        /// <summary>
        /// Scan-area XY of the last move, reused when only Z moves and when the tray closes.
        /// </summary>
        private PointF _lastXYMm;
        /// <summary>
        /// Relative Z jogs are added to this value, not to the measured position.
        /// </summary>
        private float _targetZMm;
        /// <summary>
        /// Set by the move and snap callbacks; it can be shared because the live thread does one
        /// hardware action at a time.
        /// </summary>
        private readonly AutoResetEvent _hwDone = new AutoResetEvent(false);
        /// <summary>
        /// Set when a posted page action has run or was skipped, and by StopLive to release a live
        /// thread waiting after a snap.
        /// </summary>
        private readonly AutoResetEvent _imageShown = new AutoResetEvent(false);
        /// <summary>
        /// Written by the hardware callbacks before they set _hwDone, and read only after the wait.
        /// </summary>
        private OperationResult _hwResult;
        private long _imageId;

        public Type GUIType
        {
            get { return typeof(TeachInWizardGUI); }
        }

        public void Init()
        {
            // Start calls this again if DeInit has released the buffer.
            _images = new SVImageBuffer();
        }

        public void DeInit()
        {
            // The thread stops before the buffer goes; a display action still queued then finds
            // _images null and disposes its image.
            StopLive();
            if (_images != null)
            {
                _images.Dispose();
                _images = null;
            }
        }

        public void Start(ModeParams modeParams, Control gui)
        {
            _dataLayer = modeParams.DataLayer;
            _gui = gui as TeachInWizardGUI;
            // Without a wizard window the mode only raises OnError.
            if (_gui == null)
            {
                RaiseError(new SVException("The rack teach-in has no window."));
                return;
            }
            if (_images == null)
            {
                Init();
            }
            // Subscribes and shows the first page on the window's thread.
            _gui.InvokeIfRequired(() =>
            {
                _gui.Aborted += Gui_Aborted;
                ShowRackFileStep();
            });
        }

        /// <summary>
        /// Leaves the teach-in: the live image stops and the rack file of the current step gets its
        /// backup back (a rack created in this run is removed).
        /// </summary>
        public void Abort()
        {
            // The live thread stops before the file is restored. RestoreBackup does nothing while
            // no rack is loaded.
            StopLive();
            RestoreBackup();
            var handler = OnAborted;
            if (handler != null) handler(this, new ModeAbortedEventArgs());
        }

        public void Dispose()
        {
            DeInit();
            if (_gui != null)
            {
                _gui.Aborted -= Gui_Aborted;
                _gui = null;
            }
        }

        #region steps

        /// <summary>
        /// Clearing _refPosGui makes any late post from the live thread a no-op. The page offers
        /// Next but not Accept.
        /// </summary>
        private void ShowRackFileStep()
        {
            StopLive();
            _refPosGui = null;
            _step = RackTeachInSteps.RACK_FILE;
            var page = ShowPage(new SVRackFileSelectionGUI(), true, false);
            // Deletes and copies act on the files at once; a failure, such as copying onto an
            // existing name, is shown by Try and the page stays.
            page.OnRackFileDelete += name => Try(() => File.Delete(RackFilePath(name)));
            page.OnRackCopy += (existing, newName) => Try(() =>
            {
                File.Copy(RackFilePath(existing), RackFilePath(newName));
                // Calls the page's start again so it lists the new copy.
                page.OnRackTeachInStepStarted(_dataLayer);
            });
            page.Finished += RackFile_Finished;
            page.OnRackTeachInStepStarted(_dataLayer);
        }

        private void RackFile_Finished(object sender, ModeFinishedEventArgs e)
        {
            // Back on the first step leaves the whole mode. Next loads (or, for CREATE_FILE, first
            // writes) the rack and goes on; a load failure keeps the file page. Any other choice
            // finishes.
            switch (e.NextStep)
            {
                case eModeNextStep.BACK:
                    Abort();
                    break;
                case eModeNextStep.NEXT:
                    Try(() =>
                    {
                        var result = (RackFileResult)e.Result;
                        LoadRack(result.RackName, result.RackEditMode == eFileEditMode.CREATE_FILE);
                        ShowLayoutStep();
                    });
                    break;
                default:
                    Finish(e);
                    break;
            }
        }

        /// <summary>
        /// Each entry makes a new backup of the rack file as it is then, so Back from the reference
        /// step starts the layout step from the file as last saved.
        /// </summary>
        private void ShowLayoutStep()
        {
            StopLive();
            _refPosGui = null;
            _step = RackTeachInSteps.RACK_LAYOUT;
            MakeBackup();
            var page = ShowPage(new SVRackLayoutGUI(), true, true);
            // The layout page passes removeBackup itself, so its save can either keep the backup
            // or drop it.
            page.SaveButtonClicked = SaveRack;
            page.Finished += (s, e) =>
            {
                if (e.NextStep == eModeNextStep.BACK) ShowRackFileStep();
                else if (e.NextStep == eModeNextStep.NEXT) ShowReferencePosStep();
                else Finish(e);
            };
            page.OnTeachInStepStarted(_layoutConfig, _plateHolder);
        }

        private void ShowReferencePosStep()
        {
            // The page offers Accept but not Next.
            _step = RackTeachInSteps.REFERENCE_POSITION;
            MakeBackup();
            var page = ShowPage(new SVRackReferencePosGUI(), false, true);
            _refPosGui = page;
            if (_refPosConfig == null)
            {
                _refPosConfig = new RackReferencePosConfig(_rack, DefaultIllumination());
            }
            // Saving here keeps the backup, so a cancel still restores the file as it was on
            // entering the step.
            page.SaveButtonClicked = () => SaveRack(false);
            page.Finished += (s, e) =>
            {
                StopLive();
                // Leaving through Finished keeps the changes. The backup is dropped, and the rack,
                // area and mount are saved to the teach-in config both on Back and on finishing.
                RemoveBackup();
                // the teach-in's last place: the assay teach-in starts at this rack's area
                var result = (SVRackReferencePosResult)e.Result;
                var teachInConfig = _dataLayer.TeachInConfigGet(TeachinConstants.TeachInCfgName);
                teachInConfig.RackName = _rackName;
                teachInConfig.AreaId = result.AreaId;
                teachInConfig.PlateHolderMount = result.MountId;
                teachInConfig.Save();
                if (e.NextStep == eModeNextStep.BACK) ShowLayoutStep();
                else Finish(e);
            };
            // Jogs only queue moves; the live thread carries them out.
            page.OnPositionChanged += RefPos_OnPositionChanged;
            page.OnReferencePosChanged += (s, e) => Try(() => SelectArea(e.AreaId, e.MountId));
            page.OnLayoutConfigChanged += (s, e) =>
            {
                // The layout is the rack's own: it is already changed. Take the area again from the
                // rack (this validates the layout) and move there.
                _targetZMm = (float)e.LayoutConfig.OffsetZMm;
                SelectArea(e.AreaId, e.MountId);
            };
            // Sends the axes back to the last XY and target Z.
            page.OnTrayClosed += () => RequestMove(_lastXYMm, _targetZMm);
            page.OnTeachInStepStarted(_plateHolder, _refPosConfig, _layoutConfig);

            // Only on the first entry after LoadRack.
            if (_areaId == null)
            {
                var teachInConfig = _dataLayer.TeachInConfigGet(TeachinConstants.TeachInCfgName);
                // The saved place is used only if it names this rack, its mount is within
                // NofMounts and that mount has the area. For example, a saved mount 2 on a rack
                // with NofMounts 1 falls back to mount 1 and that mount's first area.
                bool lastPlace = teachInConfig.RackName == _rackName && teachInConfig.PlateHolderMount <= _rack.NofMounts
                    && _rack.GetAreaIds("*", teachInConfig.PlateHolderMount).Contains(teachInConfig.AreaId);
                _mountId = lastPlace ? teachInConfig.PlateHolderMount : 1;
                _areaId = lastPlace ? teachInConfig.AreaId : _rack.GetAreaIds("*", _mountId)[0];
            }
            // Z restarts at the layout's Z offset each time the step is shown.
            _targetZMm = (float)_rack.Config.RackLayout.OffsetZMm;
            StartLive();
            // Queues the move to the area centre, which the live thread takes before its next
            // snap.
            Try(() => SelectArea(_areaId, _mountId));
        }

        /// <summary>
        /// Shows the step's page in the wizard (the page before is de-initialised and disposed)
        /// and which of Next and Accept the step offers.
        /// </summary>
        private T ShowPage<T>(T page, bool next, bool accept) where T : Control
        {
            // The new page is shown before the old one is disposed. Every page is cast to IRunGui
            // here, so each page type must implement it.
            var old = _page;
            _gui.ShowPage(page as ITeachInModeGUI);
            _page = page;
            if (old != null)
            {
                ((IRunGui)old).DeInit();
                old.Dispose();
            }
            _gui.NextButton(next);
            _gui.AcceptButton(accept);
            return page;
        }

        private void Finish(ModeFinishedEventArgs e)
        {
            // Reports FINISHED with the page's result, whatever next step the page gave.
            StopLive();
            var handler = OnFinished;
            if (handler != null) handler(this, new ModeFinishedEventArgs(e.Result, eModeNextStep.FINISHED));
        }

        #endregion

        #region rack file

        private string RackFilePath(string rackName)
        {
            return new DataLayerFiles.RackFile(_dataLayer.RackPath, rackName).FilePath;
        }

        private string BackupFilePath
        {
            // The third argument selects the backup path, so there is one backup per rack name.
            get { return new DataLayerFiles.RackFile(_dataLayer.RackPath, _rackName, true).FilePath; }
        }

        /// <summary>
        /// A new rack starts as a rack file of the rack's defaults (no areas yet; the layout step
        /// fills them in) on a plate holder that has a plate holder file.
        /// </summary>
        private void LoadRack(string rackName, bool create)
        {
            // For CREATE_FILE an existing file throws before anything is written, and _rackCreated
            // is set only after the write succeeds.
            string path = RackFilePath(rackName);
            _rackCreated = false;
            if (create)
            {
                if (File.Exists(path))
                {
                    throw new SVException("The rack '" + rackName + "' exists already.");
                }
                WriteNewRack(path);
                _rackCreated = true;
            }
            _rackName = rackName;
            _rack = _dataLayer.RackGet(rackName);
            _plateHolder = _dataLayer.PlateHolderGet(_rack.PlateHolderName);
            _layoutConfig = new RackLayoutConfig(_rack);
            // A newly loaded rack gets a new reference configuration and area choice.
            _refPosConfig = null;
            _areaId = null;
            _mountId = 1;
        }

        private void WriteNewRack(string path)
        {
            // The new file gets version 2, a reference position of zero with axes not inverted, a
            // plate holder section and a default layout.
            var xml = new SVXMLConfigFile(path, "Rack", true);
            xml.Write("Version", "2");
            xml.XmlPath = "Reference";
            xml.Write("RefPosXMm", 0.0);
            xml.Write("RefPosYMm", 0.0);
            xml.Write("XAxisInverted", false);
            xml.Write("YAxisInverted", false);
            var holder = new PlateHolderConfiguration();
            PlateHolderConfiguration.HolderTypeEnum holderType;
            // Takes the first file in the plate holder folder whose name parses as a holder type.
            // If none parses, the holder keeps its default type.
            foreach (string file in Directory.GetFiles(_dataLayer.PlateHolderPath, "*" + DataLayerFiles.PlateHolderFile.Extension))
            {
                if (Enum.TryParse(Path.GetFileNameWithoutExtension(file), out holderType))
                {
                    holder.HolderType = holderType;
                    break;
                }
            }
            holder.Save(xml);
            new RackLayout().Save(xml);
        }

        /// <summary>
        /// Saves the rack (the rack validates its layout first and throws when it is not valid);
        /// with removeBackup the step's backup is dropped, the changes are kept.
        /// </summary>
        private void SaveRack(bool removeBackup)
        {
            // Writes the in-memory rack over its file; without removeBackup, a later cancel can
            // still restore the copy.
            _rack.Save(RackFilePath(_rackName));
            if (removeBackup)
            {
                RemoveBackup();
            }
        }

        private void MakeBackup()
        {
            // Overwrites any backup left from a step before.
            File.Copy(RackFilePath(_rackName), BackupFilePath, true);
        }

        private void RemoveBackup()
        {
            if (_rackName != null && File.Exists(BackupFilePath))
            {
                File.Delete(BackupFilePath);
            }
            // Also clears _rackCreated, so a rack created in this run is kept from now on, even if
            // the mode is aborted later.
            _rackCreated = false;
        }

        private void RestoreBackup()
        {
            // Nothing is loaded yet, so there is nothing to restore.
            if (_rackName == null || _dataLayer == null)
            {
                return;
            }
            if (File.Exists(BackupFilePath))
            {
                File.Copy(BackupFilePath, RackFilePath(_rackName), true);
                File.Delete(BackupFilePath);
            }
            // A created rack is deleted even after its backup was copied back.
            if (_rackCreated)
            {
                File.Delete(RackFilePath(_rackName));
                _rackCreated = false;
            }
        }

        #endregion

        #region axes and live image

        private IArrayReader Reader
        {
            get { return Globals.HalArrayReader; }
        }

        /// <summary>
        /// The rack's first channel setting, else the camera's first channel.
        /// </summary>
        private IlluminationId DefaultIllumination()
        {
            // Example: settings with an empty first id and a second one set give the second's id;
            // with none set, the first camera's first channel is used.
            var setting = (_rack.RackChannelSettings ?? new RackChannelSetting[0]).FirstOrDefault(s => s != null && !String.IsNullOrEmpty(s.IlluminationId));
            string halId = setting != null ? setting.IlluminationId : Reader.ImageSensors[0].Channels[0].ID;
            return ChannelHelpers.HalId2IllumId(halId);
        }

        /// <summary>
        /// Takes the area from the rack and hands it to the page, whose travel pad then asks to move
        /// to the area's centre.
        /// </summary>
        private void SelectArea(string areaId, int mountId)
        {
            // GetScanArea validates the layout; if it throws, the area, mount and page stay as
            // they were.
            _scanArea = _rack.GetScanArea(areaId, mountId);
            _areaId = _scanArea.AreaId;
            _mountId = mountId;
            _refPosGui.RackScanArea = _scanArea;
            // XY goes to the area centre and Z to the current target.
            RequestMove(_scanArea.CenterPosMm, _targetZMm);
        }

        private void RefPos_OnPositionChanged(object sender, PositionChangedEventArgs e)
        {
            if (e.Axis == AxesControl.eAxis.Z)
            {
                // Example: target 2.0 mm and a relative step of -0.1 give 1.9 mm; an absolute jog
                // takes the value as given.
                float z = (float)(e.PosMode == ePosMode.Rel ? _targetZMm + e.PositionMm[0] : e.PositionMm[0]);
                RequestMove(null, z);
            }
            else if (!double.IsNaN(e.PositionMm[0]) && !double.IsNaN(e.PositionMm[1]))
            {
                // XY is shown as moving until DoMove clears it; a request with a NaN coordinate is
                // ignored.
                _refPosGui.SetRackAxisStatus(e.Axis, true);
                RequestMove(new PointF((float)e.PositionMm[0], (float)e.PositionMm[1]), null);
            }
        }

        /// <summary>
        /// Queues a move (XY in the scan area's coordinates); the live thread does it before its
        /// next image.
        /// </summary>
        private void RequestMove(PointF? xyMm, float? zMm)
        {
            // Called from the GUI thread, read by the live thread.
            lock (_moveLock)
            {
                if (xyMm.HasValue) _pendingXYMm = xyMm;
                if (zMm.HasValue) _pendingZMm = zMm;
            }
        }

        private void StartLive()
        {
            // There is never more than one live thread.
            StopLive();
            _live = true;
            _liveThread = new Thread(LiveLoop) { IsBackground = true, Name = "RackTeachInLive" };
            _liveThread.Start();
        }

        private void StopLive()
        {
            _live = false;
            var thread = _liveThread;
            _liveThread = null;
            // On the live thread itself only the flag is cleared, since it cannot join itself.
            // Setting _imageShown wakes a thread waiting after a snap so the join can end.
            if (thread != null && thread != Thread.CurrentThread)
            {
                _imageShown.Set();
                thread.Join(MoveTimeoutMs);
            }
        }

        private void LiveLoop()
        {
            while (_live)
            {
                PointF? xy;
                float? z;
                // Takes and clears both requests together, so a request made at the same time is
                // not lost.
                lock (_moveLock)
                {
                    xy = _pendingXYMm;
                    z = _pendingZMm;
                    _pendingXYMm = null;
                    _pendingZMm = null;
                }
                try
                {
                    // A pending move always goes before a snap, so a stream of jogs holds back the
                    // images.
                    if (xy.HasValue || z.HasValue)
                    {
                        DoMove(xy, z);
                    }
                    else
                    {
                        DoSnap();
                    }
                }
                catch (Exception ex)
                {
                    SVLogger.Warning("SVRackTeachInMode live image", ex);
                    // A move that fails is shown and the live image goes on; a camera that fails
                    // stops the live image (it would fail again at once).
                    if (!xy.HasValue && !z.HasValue)
                    {
                        _live = false;
                    }
                    // evenIfStopped lets the error show after a camera failure has cleared _live;
                    // Z is shown as not moving at its measured position.
                    PostToPage(page =>
                    {
                        page.SetRackAxisStatus(AxesControl.eAxis.Z, false, Reader.MovementControl.PositionZMm);
                        page.ErrorDisplay(ex);
                    }, true);
                }
            }
        }

        private void DoMove(PointF? xyMm, float? zMm)
        {
            var movement = Reader.MovementControl;
            // An axis not given keeps its last target, so XY and Z always move together.
            if (xyMm.HasValue) _lastXYMm = xyMm.Value;
            if (zMm.HasValue) _targetZMm = zMm.Value;
            // Turns scan-area coordinates into a stage position using the sensor size.
            PointF stagePos = _scanArea.GetRealMountPos(_lastXYMm, Reader.ImageSensors[0].Size_mm);
            movement.IsValidPosXY(stagePos);
            movement.IsValidPosZ(_targetZMm);
            // Cleared first so that a result from an earlier action is never read; a null result
            // from the callback counts as success.
            _hwResult = null;
            movement.StartMoveXYZ(stagePos, _targetZMm, result => { _hwResult = result; _hwDone.Set(); });
            if (!_hwDone.WaitOne(MoveTimeoutMs))
            {
                throw new SVException("Rack teach-in: stage movement timeout");
            }
            if (_hwResult != null && !_hwResult.Ok)
            {
                throw new SVException(_hwResult.Message, _hwResult.Exception);
            }
            // Shows the measured Z, which may differ from the target.
            float posZ = movement.PositionZMm;
            PostToPage(page =>
            {
                page.SetRackAxisStatus(AxesControl.eAxis.XY, false);
                page.SetRackAxisStatus(AxesControl.eAxis.Z, false, posZ);
            });
        }

        private void DoSnap()
        {
            var acq = _refPosConfig.AcquisitionConfig;
            var illuminations = new List<Illumination>
            {
                new Illumination { Id = ChannelHelpers.HalId2IllumId(acq.Illumination), Intensity = acq.Intensity / 100.0 }
            };
            var sensor = Reader.ImageSensors[0];
            _hwResult = null;
            sensor.StartSnap(acq.ExposureTimeMs, illuminations, ImageQuality.Standard, null,
                (imageId, result) => { _imageId = imageId; _hwResult = result; _hwDone.Set(); });
            if (!_hwDone.WaitOne(SnapTimeoutMs))
            {
                // Stops the acquisition that did not answer before failing the snap.
                sensor.AbortAcquisition();
                throw new SVException("Rack teach-in: image acquisition timeout");
            }
            if (_hwResult != null && !_hwResult.Ok)
            {
                throw new SVException(_hwResult.Message, _hwResult.Exception);
            }
            CSVImage image = sensor.GetImage(_imageId);
            // the snap ends with the frame (a virtual camera grabs on until told)
            sensor.AbortAcquisition();
            // A snap that ends after the live image stopped is dropped.
            if (!_live)
            {
                image.Dispose();
                return;
            }
            // sharpness of the image inside the rack's borders (a part of the width and height per
            // side; the page draws that rectangle)
            var sharpnessConfig = _rack.Config.SharpnessConfig;
            // Example: width 1000 and XBorderPercent 0.1 give a border of 100 on each side and a
            // rectangle 800 wide.
            int borderX = (int)(image.GetWidth() * sharpnessConfig.XBorderPercent);
            int borderY = (int)(image.GetHeight() * sharpnessConfig.YBorderPercent);
            var sharpnessRect = new Rectangle(borderX, borderY, (int)image.GetWidth() - 2 * borderX, (int)image.GetHeight() - 2 * borderY);
            double sharpness;
            using (CSVImageROI roi = image.GetROI((uint)sharpnessRect.X, (uint)sharpnessRect.Y, (uint)sharpnessRect.Width, (uint)sharpnessRect.Height))
            {
                sharpness = SVImageSharpness.ImageSharpnessAbsolute(roi);
            }
            PostToPage(page =>
            {
                if (_images == null)
                {
                    image.Dispose();
                    return;
                }
                _images.Add(ImageTypes.PREPROCESSED.ToString(), image, true);
                page.SharpnessRect = sharpnessRect;
                page.UpdateImageDisplay(_images);
                page.Sharpness = sharpness;
                // MaxSharpness only rises, so the page keeps the best focus seen so far.
                if (sharpness > page.MaxSharpness)
                {
                    page.MaxSharpness = sharpness;
                }
            });
            // one image at a time: wait until it is shown
            _imageShown.WaitOne(SnapTimeoutMs);
        }

        /// <summary>
        /// Runs the action on the GUI thread with the reference position page, if it is still shown.
        /// </summary>
        private void PostToPage(Action<SVRackReferencePosGUI> action, bool evenIfStopped = false)
        {
            // With no page, _imageShown is set at once so the snap does not wait out its timeout.
            var page = _refPosGui;
            if (page == null || page.IsDisposed || !page.IsHandleCreated)
            {
                _imageShown.Set();
                return;
            }
            page.BeginInvoke(new MethodInvoker(() =>
            {
                try
                {
                    // Runs only if the live image still runs (or evenIfStopped is set) and the
                    // page is still the current one; _imageShown is set in every case.
                    if ((_live || evenIfStopped) && page == _refPosGui && !page.IsDisposed)
                    {
                        action(page);
                    }
                }
                catch (Exception ex)
                {
                    SVLogger.Warning("SVRackTeachInMode display", ex);
                }
                finally
                {
                    _imageShown.Set();
                }
            }));
        }

        #endregion

        private void Gui_Aborted(object sender, ModeAbortedEventArgs e)
        {
            // The window's cancel is a full abort, which restores the backup.
            Abort();
        }

        /// <summary>
        /// File actions of the pages: a failure is shown to the user, the step stays.
        /// </summary>
        private void Try(Action action)
        {
            // Used for file actions and for moving between steps, so that an error leaves the
            // current page in place.
            try
            {
                action();
            }
            catch (Exception ex)
            {
                SVLogger.Warning("SVRackTeachInMode", ex);
                MessageBox.Show(_gui, ex.Message, "Rack Teach-In", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void RaiseError(Exception ex)
        {
            // Only used when Start gets no wizard window.
            var handler = OnError;
            if (handler != null) handler(this, new ModeErrorEventArgs(ex));
        }
    }
}
