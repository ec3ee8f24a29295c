/*
 * Runs a start-scan action as one reader scan per plate holder mount and reports each scan on the
 * page. The constructor fixes the mount list. Start subscribes to the reader's scan events, starts
 * the clock and a display timer, and scans the first mount. Each successful end of a scan advances
 * _mountIndex and starts the next mount; after the last one the run finishes with that final
 * result. A reader error or abort stops the clock and raises OnError or OnAborted. Page updates go
 * through the private Invoke, which drops them once the page is missing or disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using CYVELIA.Imaging;
using CYVELIA.Lib.Logging;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.RackClasses;
using CYVELIA.SVReader.Utils.Actions;
using CYVELIA.SVReader.Utils.Mode;
using WinFormsControls.AreaSelection;

namespace CYVELIA.SVReader.Modes.Scan
{
    /// <summary>
    /// The scan run of a start-scan action: the reader scans the job once per plate holder mount
    /// (a second mount's results go to &lt;job&gt;_M&lt;mount&gt;); the page shows the progress and each
    /// area's state. The end of the last mount finishes the run with the scan job's result; Abort
    /// (through the application controller) stops the reader's job.
    /// </summary>
    public class SVScanMode : IMode
    {
        private readonly Controller.SVReader _reader;
        private readonly ActionUserStartScanBase _action;
        private readonly DataLayer2 _dataLayer;
        /// <summary>
        /// These are the mount numbers in scan order; the constructor ensures the list is never
        /// null or empty.
        /// </summary>
        private readonly int[] _mounts;
        private readonly Stopwatch _clock = new Stopwatch();
        private SVScanModeGUI _gui;
        private Timer _timer;
        /// <summary>
        /// This is the position in _mounts of the mount being scanned. StartMount reads it and
        /// Reader_OnScanDoneResult advances it.
        /// </summary>
        private int _mountIndex;
        private string _jobId;

        public event EventHandler<ModeAbortedEventArgs> OnAborted;
        public event EventHandler<ModeFinishedEventArgs> OnFinished;
        public event EventHandler<ModeErrorEventArgs> OnError;

        public SVScanMode(Controller.SVReader reader, ActionUserStartScanBase startAction, DataLayer2 dataLayer)
        {
            _reader = reader;
            _action = startAction;
            _dataLayer = dataLayer;
            var multi = startAction as ActionUserStartScanMultiScans;
            var single = startAction as ActionUserStartScan;
            // A multi-scan action takes precedence; a single-scan action gives its one mount, and
            // any other action scans mount 1. A null or empty list from the multi action falls
            // back to { 1 } below.
            _mounts = multi != null ? multi.PlateHolderMounts : new[] { single != null ? single.PlateHolderMount : 1 };
            if (_mounts == null || _mounts.Length == 0)
            {
                _mounts = new[] { 1 };
            }
        }

        public Type GUIType
        {
            get { return typeof(SVScanModeGUI); }
        }

        public void Start(ModeParams modeParams, Control gui)
        {
            _gui = gui as SVScanModeGUI;
            _reader.OnScanProgress += Reader_OnScanProgress;
            _reader.OnScanIntermediateResult += Reader_OnScanIntermediateResult;
            _reader.OnScanDoneResult += Reader_OnScanDoneResult;
            _reader.OnScanDoneEx += Reader_OnScanDoneEx;
            _reader.OnScanAborted += Reader_OnScanAborted;
            if (_gui != null)
            {
                // The handlers and the timer are set up on the page's thread. The timer shows the
                // clock's elapsed seconds every 500 ms.
                _gui.BeginInvoke((Action)(() =>
                {
                    // The button is disabled on the first click, so AbortScan is requested once.
                    // The run itself ends only when the reader reports the abort through
                    // Reader_OnScanAborted.
                    _gui.AbortButton.Click += (s, e) => { _gui.AbortButton.Enabled = false; Globals.AppController.AbortScan(); };
                    _timer = new Timer { Interval = 500 };
                    _timer.Tick += (s, e) => _gui.ScanInfo.SetTime(_clock.Elapsed.TotalSeconds);
                    _timer.Start();
                }));
            }
            _clock.Start();
            // Resetting the index makes every Start begin at the first mount.
            _mountIndex = 0;
            StartMount();
        }

        /// <summary>
        /// Scans the next mount: the rack form of the action, or the stored scan job it names.
        /// </summary>
        private void StartMount()
        {
            int mount = _mounts[_mountIndex];
            // Example: job "J1" with mounts { 1, 2 } scans "J1" into DestFolder, then "J1_M2" into
            // DestFolder plus "_M2". The first scan keeps the plain names whatever its mount
            // number.
            _jobId = _mountIndex == 0 ? _action.JobID : _action.JobID + "_M" + mount;
            string destFolder = _mountIndex == 0 ? _action.DestFolder : _action.DestFolder + "_M" + mount;
            // The stored scan job is looked up only when the action carries no rack, and its
            // RackName then names the rack.
            DataLayer2.ScanJobConfig scanJob = _action.Rack == null ? _dataLayer.ScanJobConfigGet(_action.ScanJobName) : null;
            string rackName = _action.Rack ?? scanJob.RackName;
            ShowJob(rackName, mount, scanJob);
            if (_action.Rack != null)
            {
                _reader.StartScan(_jobId, _action.Rack, _action.ScanPositions, mount, _action.Experiments, destFolder);
            }
            else
            {
                // In the stored-job form only the job ID, the job name and the folder reach the
                // reader.
                _reader.StartScan(_jobId, _action.ScanJobName, destFolder);
            }
        }

        /// <summary>
        /// scanJob: the stored scan job the action names, null for the rack form.
        /// </summary>
        private void ShowJob(string rackName, int mount, DataLayer2.ScanJobConfig scanJob)
        {
            if (_gui == null) return;
            try
            {
                Rack rack = _dataLayer.RackGet(rackName);
                // The action's positions are preferred; the stored job's list is used only when
                // the action has none.
                string[] positions = _action.ScanPositions ?? scanJob.ScanPositionList;
                // With no positions, "*" is passed to GetAreaIds; Distinct removes areas that
                // several positions yield.
                string[] areas = (positions.Length == 0 ? new[] { "*" } : positions)
                    .SelectMany(p => rack.GetAreaIds(p, mount)).Distinct().ToArray();
                var layout = new RackLayoutConfig(rack, _dataLayer.PlateHolderGet(rack.PlateHolderName));
                Invoke(() =>
                {
                    _gui.ScanInfo.SetScanInfo(_jobId, rackName, mount.ToString());
                    _gui.ScanInfo.SetProgress(0);
                    _gui.WellList.UpdateLayoutConfig(layout);
                    _gui.WellList.SetAreasToScan(areas);
                });
            }
            catch (Exception ex)
            {
                // A rack that cannot be shown is only logged. StartMount calls StartScan after
                // ShowJob, so the scan still runs.
                SVLogger.Warn("SVScanMode: the rack is not shown", ex);
            }
        }

        private void Reader_OnScanProgress(double progress)
        {
            Invoke(() => _gui.ScanInfo.SetProgress(progress));
        }

        private void Reader_OnScanIntermediateResult(string jobId, double progress, ExperimentResult result, List<SVImageBuffer> imageBuffers)
        {
            var experiment = result as SVExperimentResult;
            Invoke(() =>
            {
                _gui.ScanInfo.SetProgress(progress);
                // An empty experiment result is skipped, so experiment[0] is read only when it
                // exists.
                if (experiment != null && !experiment.IsEmpty())
                {
                    _gui.ScanInfo.SetWellInfo(experiment[0]);
                }
                // The area is marked OK or NOK by the result's Succeeded.
                _gui.WellList.SetAreaScanStatus(result.ExperimentID,
                    result.Succeeded() ? UcAreaSelection.eAreaScanStatus.SCAN_OK : UcAreaSelection.eAreaScanStatus.SCAN_NOK);
            });
        }

        private void Reader_OnScanDoneResult(SVScanJobResult result)
        {
            // With mounts { 1, 2 }, the first done event moves the index to 1 and starts mount 2.
            // The second moves it to 2 and finishes, so only the last mount's result reaches
            // OnFinished.
            if (++_mountIndex < _mounts.Length)
            {
                StartMount();
                return;
            }
            _clock.Stop();
            var handler = OnFinished;
            if (handler != null) handler(this, new ModeFinishedEventArgs(result, eModeNextStep.FINISHED));
        }

        /// <summary>
        /// A scan that ends with an error (the reader has shown it) ends the run with it.
        /// </summary>
        private void Reader_OnScanDoneEx(Exception error, string scanResultXml)
        {
            // A null error is ignored here; a successful scan ends through Reader_OnScanDoneResult
            // instead.
            if (error == null) return;
            _clock.Stop();
            var handler = OnError;
            if (handler != null) handler(this, new ModeErrorEventArgs(error));
        }

        private void Reader_OnScanAborted()
        {
            _clock.Stop();
            Abort();
        }

        public void Abort()
        {
            var handler = OnAborted;
            if (handler != null) handler(this, new ModeAbortedEventArgs());
        }

        private void Invoke(Action action)
        {
            // Updates are dropped when there is no page or it is disposed. The catch covers a page
            // whose handle goes away between this check and BeginInvoke.
            if (_gui == null || _gui.IsDisposed) return;
            try
            {
                // On the page's own thread the update runs at once; from any other thread it is
                // queued.
                if (_gui.InvokeRequired) _gui.BeginInvoke(action);
                else action();
            }
            catch (InvalidOperationException)
            {
                // the page is gone
            }
        }

        public void Dispose()
        {
            // The reader's events are unhooked so a later scan cannot call into this run. Clearing
            // _gui makes any late Invoke a no-op.
            _reader.OnScanProgress -= Reader_OnScanProgress;
            _reader.OnScanIntermediateResult -= Reader_OnScanIntermediateResult;
            _reader.OnScanDoneResult -= Reader_OnScanDoneResult;
            _reader.OnScanDoneEx -= Reader_OnScanDoneEx;
            _reader.OnScanAborted -= Reader_OnScanAborted;
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
            _gui = null;
        }
    }
}
