/*
 * Runs the reader application's top-level workflow as a status-driven state machine on its own
 * queued thread. The constructor registers which handler answers which action type for each
 * SystemStatus value, and registers the hardware-dependent ones only when a reader was passed in.
 * Public methods, reader events and mode events only post actions. DoWork dispatches each action
 * against the status current at that moment, so handlers decide how later actions are answered by
 * changing SystemStatus.Current. Handlers tear down the active mode with CleanupRunMode before
 * StartRunMode installs the next one and builds its GUI, and most paths end by posting a startup
 * action that returns to the start page.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CYVELIA.SVLib;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.HalPipeInterface;
using CYVELIA.SVReader.HalPipeInterface.Arrayreader;
using CYVELIA.SVReader.Imager;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes.GlobalSettings;
using CYVELIA.SVReader.Modes.Import;
using CYVELIA.SVReader.Modes.Scan;
using CYVELIA.SVReader.Modes.SelfTest;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn;
using CYVELIA.SVReader.Modes.TeachIn.RackTeachIn;
using CYVELIA.SVReader.Modes.View;
using CYVELIA.SVReader.UserControls;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Actions;
using CYVELIA.SVReader.Utils.Mode;
using CYVELIA.Lib.Logging;

namespace CYVELIA.SVReader.Controller
{
    /// <summary>
    /// Handlers run inside DoWork, one action at a time; AbortScan also writes
    /// _repeatScanJobCounter directly from the calling thread.
    /// </summary>
    public class AppController : SVQueuedThread
    {
        #region User actions

        /// <summary>
        /// Base for user-initiated actions; the subclasses carry no data and are told apart only by
        /// their type, which is the key handlers are registered under.
        /// </summary>
        class ActionUser : SVAction
        {
            public ActionUser()
            {
            }
        }

        /// <summary>
        /// Posted by Startup and registered for every status, so it is the common way back to READY
        /// and the start page.
        /// </summary>
        class ActionUserStartup : ActionUser
        {
            public ActionUserStartup()
            {
            }
        }

        /// <summary>
        /// Its handler releases every mode and sets the status to UNINITIALIZED.
        /// </summary>
        class ActionUserShutdown : ActionUser
        {
            public ActionUserShutdown()
            {
            }
        }

        #endregion

        /// <summary>
        /// Posted when the current mode raises OnFinished. Handlers cast Result differently per
        /// status: in READY it must be a StartPageResult, in SCAN_MODE an SVScanJobResult.
        /// </summary>
        class ActionRunFinished : SVAction
        {
            public ActionRunFinished(IModeResult result, eModeNextStep nextStep)
            {
                Result = result;
                NextStep = nextStep;
            }

            public IModeResult Result { get; private set; }
            public eModeNextStep NextStep { get; private set; }
        }

        /// <summary>
        /// Posted when the current mode raises OnAborted; it carries nothing, so the status alone
        /// selects the cleanup path.
        /// </summary>
        class ActionRunAborted : SVAction
        {
            public ActionRunAborted()
            {
            }
        }

        /// <summary>
        /// Posted when the current mode raises OnError, carrying the mode's exception.
        /// </summary>
        class ActionRunError : SVAction
        {
            public ActionRunError(Exception err)
            {
                Error = err;
            }


            public Exception Error { get; private set; }
        }

        /// <summary>
        /// The mode whose events are subscribed and whose GUI is shown; set only by StartRunMode
        /// and cleared by CleanupRunMode.
        /// </summary>
        private IMode _curMode;
        /// <summary>
        /// Last start-scan action, kept so a finished scan can post it again when RepeatScanJob is
        /// set.
        /// </summary>
        private ActionUserStartScanBase _scanJobStartAction;
        /// <summary>
        /// Number of repeated scans; only logged, and reset by AbortScan.
        /// </summary>
        private int _repeatScanJobCounter;
        private SVViewMode _scanJobViewer;
        /// <summary>
        /// Holds the assay or rack teach-in mode or the import start mode; the teach-in abort and
        /// cleanup helpers act only on the first two types.
        /// </summary>
        private IMode _teachInMode;
        private SelfTest _selfTest;
        /// <summary>
        /// Status saved when the tray starts opening and restored when the reader reports it
        /// closed.
        /// </summary>
        private int _previousStatus;
        /// <summary>
        /// False when no reader was passed and set false after an axes error; passed to each new
        /// StartPage.
        /// </summary>
        private bool _scannerConnected;
        private readonly SystemStatus _systemStatus;
        private readonly SVReader _reader;

        public AppController(SVReader reader, SystemConfig systemConfig)
        {
            // Without a reader, every registration guarded by this flag is skipped, so tray, scan,
            // self-test and axes actions get no handler here.
            _scannerConnected = reader != null;
            _reader = reader;
            // Globals.SysConfig must be set before any handler runs, since CreateStdDataLayer and
            // several handlers read its paths.
            Globals.SysConfig = systemConfig;
            Globals.AppController = this;
            _systemStatus = new SystemStatus();
            // INITIALIZED is the only status with a per-state ActionUserStartup registration; the
            // state-less registration further down covers every other status.
            SystemStatus.Current = SystemStatus.eStatus.INITIALIZED;

            // One handler table per status; the int casts below index it by the eStatus value.
            SystemStatus.m_StateMachine = new SVStateMachine(SystemStatus.NOF_STATES);

            SystemStatus.m_StateMachine.AddHandler((int)SystemStatus.eStatus.INITIALIZED, typeof(ActionUserStartup), Handler_Initialized_OnUserInit);

            // ready

            int state = (int)SystemStatus.eStatus.READY;
            if (_scannerConnected)
            {
                // In READY the tray can be opened and closed; the close handler is the same one
                // used in TRAY_IS_OPEN.
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserOpenTray), Handler_Ready_OnUserOpenTray);
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserCloseTray), Handler_TrayIsOpen_OnUserCloseTray);
            }
            // A finished run in READY is the start page finishing, and its result picks the next
            // mode.
            SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunFinished), Handler_Ready_OnRunFinished);

            // Plausibility-checking / create scanjob visually

            state = (int)SystemStatus.eStatus.SCANJOB_CONFIG;
            if (_scannerConnected)
            {
                // A finished scan configuration only tears the mode down; the status stays
                // SCANJOB_CONFIG, so the start-scan actions registered next are still answered.
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunFinished), Handler_ScanjobConfig_OnRunFinished);
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunAborted), Handler_ScanjobConfig_OnRunAborted);
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserStartScan), Handler_ScanjobConfig_OnUserStartScan);
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserStartScanMultiScans), Handler_ScanjobConfig_OnUserStartScan);
            }
            // start / scanning

            state = (int)SystemStatus.eStatus.SCAN_MODE;
            if (_scannerConnected)
            {
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunAborted), Handler_All_OnScanAborted);
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserAbortScan), Handler_Scanning_OnAbortScan);
                // Start-scan handlers are also registered in SCAN_MODE because a finished repeat
                // scan posts its stored start action again without leaving that status.
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserStartScanBase), Handler_Scanning_OnUserStartScan);
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserStartScanMultiScans), Handler_ScanjobConfig_OnUserStartScan);
            }
            SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunFinished), Handler_Scanning_OnScanJobFinished);
            SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunError), Handler_Scanning_OnScanJobError);

            // start / viewmode

            state = (int)SystemStatus.eStatus.VIEW_MODE;
            // ActionUserStartView is answered only in VIEW_MODE, which is why
            // Handler_Scanning_OnScanJobFinished sets that status before posting it.
            SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserStartView), Handler_Ready_OnUserStartView);
            SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserAbortView), Handler_OnViewModeAbort);
            SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunFinished), Handler_ViewModeFinished);
            SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunAborted), Handler_OnViewModeAborted);
            SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunError), Handler_OnViewModeError);

            // start / teachin

            state = (int)SystemStatus.eStatus.TEACHIN_MODE;
            if (_scannerConnected)
            {
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunFinished), Handler_TeachIn_OnRunFinished);
                // The tray can be moved during teach-in too; the open handler then saves
                // TEACHIN_MODE in _previousStatus so the closed handler returns to it.
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserOpenTray), Handler_Ready_OnUserOpenTray);
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserCloseTray), Handler_TrayIsOpen_OnUserCloseTray);
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserAbortTeachIn), Handler_OnTeachInModeAbort);
            }
            SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunAborted), Handler_OnTeachInModeAborted);
            SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunError), Handler_OnTeachInModeError);

            // edit global settings mode

            state = (int)SystemStatus.eStatus.ADJUST_GLOBAL_SETTINGS;
            // Global settings has no error registration; finishing and aborting both return to the
            // start page.
            SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunFinished), Handler_GlobalSettings_OnRunFinished);
            SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunAborted), Handler_GlobalSettings_OnRunAborted);

            if (_scannerConnected)
            {
                // Tray movement results arrive as their own action types, each registered for its
                // own status.
                state = (int)SystemStatus.eStatus.AXESCONTROL_TRAY_OPENED;
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionAxesControlTrayOpened), Handler_TrayMovement_OnAxesControlTrayOpened);
                state = (int)SystemStatus.eStatus.AXESCONTROL_TRAY_CLOSED;
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionAxesControlTrayClosed), Handler_TrayMovement_OnAxesControlTrayClosed);
                state = (int)SystemStatus.eStatus.TRAY_IS_OPEN;
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserCloseTray), Handler_TrayIsOpen_OnUserCloseTray);
            }

            // selftest 
            if (_scannerConnected)
            {
                state = (int)SystemStatus.eStatus.SELF_TEST;
                // The self-test start action is answered only in SELF_TEST, so
                // Handler_Ready_OnRunFinished sets that status before posting it.
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionUserStartSelfTest), Handler_Ready_OnUserStartSelfTest);
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunFinished), Handler_SelfTest_OnSelfTestFinished);
                SystemStatus.m_StateMachine.AddHandler(state, typeof(ActionRunError), Handler_SelfTest_OnSelfTestError);
            }
            // axes control general

            // No constants for all states
            if (_scannerConnected)
            {
                // These registrations take no status and apply whatever the current status is.
                SystemStatus.m_StateMachine.AddHandler(typeof(ActionAxesControlError), Handler_All_OnAxesError);
                SystemStatus.m_StateMachine.AddHandler(typeof(ActionScanJobAborted), Handler_All_OnScanAborted);
            }
            SystemStatus.m_StateMachine.AddHandler(typeof(ActionUserStartup), Handler_Initialized_OnUserInit);
            // Its handler releases only the self-test, view and assay teach-in modes; the current
            // run mode and its GUI are left as they are.
            SystemStatus.m_StateMachine.AddHandler(typeof(SVActionThreadStop), Handler_All_OnThreadStop);
            SystemStatus.m_StateMachine.AddHandler(typeof(ActionUserShutdown), Handler_All_OnUserShutdown);

            if (_scannerConnected && _reader != null)
            {
                // Reader tray callbacks only post actions, so their effect goes through DoWork and
                // the state machine like every other input.
                _reader.OnTrayClosed += m_reader_OnTrayClosed;
                _reader.OnTrayOpened += m_reader_OnTrayOpened;
            }
            // The thread starts only after every handler and reader event is in place.
            Start(ThreadPriority.AboveNormal);
        }

        /// <summary>
        /// Only posts the action; whether it is handled depends on the status when DoWork reaches
        /// it.
        /// </summary>
        public void OpenTray()
        {
            Trigger(new ActionUserOpenTray());
        }

        public void CloseTray()
        {
            Trigger(new ActionUserCloseTray());
        }

        internal SystemStatus SystemStatus
        {
            get { return _systemStatus; }
        }

        /// <summary>
        /// Handlers call this even without a reader; the ?? assignment creates the dummy control on
        /// first use and then reuses it.
        /// </summary>
        internal IDeviceControl HalDeviceControl
        {
            get
            {
                // Note: if the HAL/Reader is not available, return the
                // DummyDeviceControl class
                return (_reader != null) ? _reader.HalDeviceControl : (_dummyDeviceControl ?? (_dummyDeviceControl = new HalDeviceControl.DummyDeviceControl()));
            }
        }

        /// <summary>
        /// Raised from the tray handlers inside DoWork after the status has been updated.
        /// </summary>
        public event TrayActionHandler OnTrayOpened;

        public event TrayActionHandler OnTrayClosed;

        /// <summary>
        /// The status restore and SetReady happen in the action's handler, not in this callback.
        /// </summary>
        private void m_reader_OnTrayClosed()
        {
            Trigger(new ActionAxesControlTrayClosed());
        }

        private void m_reader_OnTrayOpened()
        {
            Trigger(new ActionAxesControlTrayOpened());
        }

        /// <summary>
        /// Uses the waiting form of Trigger, unlike OpenTray, CloseTray and AbortScan.
        /// </summary>
        public void AbortView()
        {
            TriggerAndWait(new ActionUserAbortView());
        }

        /// <summary>
        /// wait selects TriggerAndWait over Trigger; every handler in this class passes false, so
        /// the startup action is handled after that handler returns.
        /// </summary>
        public void Startup(bool wait)
        {
            if (wait)
            {
                TriggerAndWait(new ActionUserStartup());
            }
            else
            {
                Trigger(new ActionUserStartup());
            }
        }

        /// <summary>
        /// Sets READY and shows a fresh start page in any status. It does not release the previous
        /// mode, so handlers here call CleanupRunMode before Startup(false) to have _curMode
        /// released before StartRunMode overwrites it.
        /// </summary>
        private bool Handler_Initialized_OnUserInit(SVAction action)
        {
            SystemStatus.Current = SystemStatus.eStatus.READY;
            StartRunMode(eRuns.START_PAGE, new StartPage(_scannerConnected), new ModeParams(CreateStdDataLayer()));
            // Temporary images are cleared each time the start page is shown.
            DeleteOldTempImages();
            return true;
        }

        private bool Handler_All_OnThreadStop(SVAction action)
        {
            CleanupSelfTest();
            CleanupViewMode();
            CleanupAssayTeachInMode();
            return true;
        }

        private bool Handler_All_OnUserShutdown(SVAction action)
        {
            // All five cleanups share one try, so an exception skips the remaining ones; it is
            // logged, and the temp-image deletion and the UNINITIALIZED status still follow.
            try
            {
                CleanupSelfTest();
                CleanupViewMode();
                CleanupAssayTeachInMode();
                CleanupRackTeachInMode();
                CleanupRunMode();
            }
            catch (Exception ex)
            {
                SVLogger.Error("!!Exception: (Controller::Handler_All_OnUserShutdown) ", ex);
            }
            DeleteOldTempImages();
            SystemStatus.Current = SystemStatus.eStatus.UNINITIALIZED;
            return true;
        }

        private bool Handler_Ready_OnRunFinished(SVAction action)
        {
            // Both casts come before the CLOSE_APP check, so even a close request must carry a
            // StartPageResult; a failed cast is outside the try and ends in DoWork's catch.
            ActionRunFinished Action = (ActionRunFinished)action;
            StartPageResult Result = (StartPageResult)Action.Result;
            bool StartStarter = true;
            IMode Mode = null;
            eRuns runMode = Result.RunMode;
            // Any error LED from an earlier run is turned off once the user leaves the start page.
            HalDeviceControl.EnableErrorLED(false);

            // Closing only de-initialises the reader, if there is one, and returns; no mode is
            // released or started.
            if (Action.NextStep == eModeNextStep.CLOSE_APP)
            {
                _reader?.DeInit(false);
                // exit here
                return true;
            }

            try
            {

                // Each case sets the status the new mode's actions are registered under and picks
                // the mode; a Mode left null means none is started directly.
                switch (runMode)
                {
                    // The teach-in selection page keeps the status READY, so its finish comes back
                    // to this handler.
                    case eRuns.START_PAGE_TEACHIN_SELECTION:
                        SystemStatus.Current = SystemStatus.eStatus.READY;
                        Mode = new StartPageTeachIn();
                        break;

                    case eRuns.SCANJOB_CONFIG:
                    case eRuns.SCAN_MODE:
                        // Scanning and teach-in need the array reader. For example, SCAN_MODE with
                        // Globals.HalArrayReader null yields runMode START_PAGE and a new
                        // StartPage, with the status unchanged.
                        if (Globals.HalArrayReader == null)
                        {
                            Mode = new StartPage(_scannerConnected);
                            runMode = eRuns.START_PAGE;
                        }
                        else
                        {
                            SystemStatus.Current = SystemStatus.eStatus.SCANJOB_CONFIG;
                            Mode = new ScanConfig();
                        }
                        break;
                    case eRuns.VIEW_MODE:
                        SystemStatus.Current = SystemStatus.eStatus.VIEW_MODE;
                        Mode = new SVViewConfigRun();
                        break;
                    case eRuns.SELFTEST_MODE:
                        SystemStatus.Current = SystemStatus.eStatus.SELF_TEST;
                        var selfTestid = "SelfTest";
                        // Trailing backslashes are trimmed before combining, e.g. a
                        // SelftestDestinationPath of D:\Tests\ yields D:\Tests\SelfTest.
                        var destPath = System.IO.Path.Combine(Globals.SysConfig.SelftestDestinationPath.TrimEnd('\\'), "SelfTest");
                        // The self-test is started by posting an action that is handled in
                        // SELF_TEST after this handler returns; StartStarter false keeps the start
                        // page from being posted meanwhile.
                        Trigger(new ActionUserStartSelfTest(selfTestid, destPath));
                        // NOTE: don't start any run afterwards
                        StartStarter = false;
                        break;
                    case eRuns.ASSAY_TEACHIN_MODE:
                        if (Globals.HalArrayReader == null)
                        {
                            Mode = new StartPage(_scannerConnected);
                            runMode = eRuns.START_PAGE;
                        }
                        else
                        {
                            SystemStatus.Current = SystemStatus.eStatus.TEACHIN_MODE;
                            // Init runs right after construction, before the mode reaches
                            // StartRunMode.
                            _teachInMode = new AssayTeachInMode(); ((AssayTeachInMode)_teachInMode).Init();
                            Mode = _teachInMode;
                        }
                        break;
                    case eRuns.RACK_TEACHIN_MODE:
                        if (Globals.HalArrayReader == null)
                        {
                            Mode = new StartPage(_scannerConnected);
                            runMode = eRuns.START_PAGE;
                        }
                        else
                        {
                            SystemStatus.Current = SystemStatus.eStatus.TEACHIN_MODE;
                            _teachInMode = new SVRackTeachInMode(); ((SVRackTeachInMode)_teachInMode).Init();
                            Mode = _teachInMode;
                        }
                        break;
                    case eRuns.ADJUST_GLOBAL_SETTINGS:
                        SystemStatus.Current = SystemStatus.eStatus.ADJUST_GLOBAL_SETTINGS;
                        Mode = new SVGlobalSettingsRun();
                        break;
                    case eRuns.IMPORT_GAL_FILE:
                        // Import needs no array reader and runs under TEACHIN_MODE. It is stored
                        // in _teachInMode, but both teach-in type checks are false for it, so only
                        // CleanupRunMode releases it.
                        SystemStatus.Current = SystemStatus.eStatus.TEACHIN_MODE;
                        _teachInMode = new ImportStart(); ((ImportStart)_teachInMode).Init();
                        Mode = _teachInMode;
                        break;
                    // Mode stays null, so with StartStarter true the code below posts a startup
                    // action that sets READY and shows a new start page.
                    case eRuns.START_PAGE:
                        break;
                    default:
                        // Caught below: the error LED is lit and the start page returns.
                        throw new Exception("Unknown Run Mode");
                }

                // The finished start page is released only after the switch, so if a mode
                // constructor or Init throws, the catch still cleans it up.
                CleanupRunMode();
                if (Mode != null)
                {
                    StartRunMode(runMode, Mode, new ModeParams(CreateStdDataLayer()));
                }
                else if (StartStarter)
                {
                    Startup(false);
                }
            }
            catch
            {
                // error on run setup, show startpage
                HalDeviceControl.EnableErrorLED(true);
                // Setup failures light the error LED and return to the start page; the exception
                // is not logged here.
                CleanupRunMode();
                Startup(false);
            }

            return true;
        }

        /// <summary>
        /// Finishing and aborting global settings behave the same: release the mode and request the
        /// start page.
        /// </summary>
        private bool Handler_GlobalSettings_OnRunFinished(SVAction action)
        {
            CleanupRunMode();
            Startup(false);
            return true;
        }

        private bool Handler_GlobalSettings_OnRunAborted(SVAction action)
        {
            CleanupRunMode();
            Startup(false);
            return true;
        }

        private bool Handler_Ready_OnUserStartView(SVAction action)
        {
            try
            {
                ActionUserStartView Action = (ActionUserStartView)action;
                string ScanjobFile = Action.ScanJobFile;

                // remove any warning
                HalDeviceControl.EnableErrorLED(false);

                CleanupRunMode();

                SystemStatus.Current = SystemStatus.eStatus.VIEW_MODE;

                DataLayer2 StdDataLayer = new DataLayer2(Globals.SysConfig.ExperimentPath, Globals.SysConfig.RackPath, Globals.SysConfig.PlateHolderPath, Globals.SysConfig.ScanJobPath, Globals.SysConfig.TeachInPath, Globals.SysConfig.ResultsDestPath);
                // The results data layer reads the job's saved parameters, e.g. ScanJobFile Job1
                // gives ResultsDestPath\Job1\Parameters, while the standard one uses the
                // configured library paths.
                DataLayer2 SvResultsDataLayer = new DataLayer2(Path.Combine(Globals.SysConfig.ResultsDestPath, ScanjobFile, "Parameters"), Globals.SysConfig.ResultsDestPath);

                // The viewer gets both data layers and the configured core count; the mode itself
                // only gets the standard layer through ModeParams.
                ViewModeEnvironment Environment = new ViewModeEnvironment(StdDataLayer, SvResultsDataLayer, Globals.SysConfig.NofCPUCores);
                _scanJobViewer = new SVViewMode();
                _scanJobViewer.Init(ScanjobFile, Environment);

                IMode Mode = _scanJobViewer;
                StartRunMode(eRuns.VIEW_MODE, Mode, new ModeParams(StdDataLayer));
            }

            catch (Exception ex)
            {
                // Setup errors are logged, the error LED is lit and the start page is requested.
                SVLogger.Error("Exception", ex);
                HalDeviceControl.EnableErrorLED(true);
                CleanupRunMode();
                Startup(false);
            }
            return true;
        }

        /// <summary>
        /// Only a view mode finishing with NextStep BACK returns to the view configuration. Any
        /// other finish in VIEW_MODE, including one from SVViewConfigRun, goes to the start page.
        /// </summary>
        private bool Handler_ViewModeFinished(SVAction action)
        {
            ActionRunFinished Action = (ActionRunFinished)action;
            eRuns Type = eRuns.START_PAGE;
            IMode Mode = null;

            if (_curMode is SVViewMode)
            {
                // The viewer is de-initialised before CleanupRunMode disposes it as the current
                // mode.
                CleanupViewMode();
                if (Action.NextStep == eModeNextStep.BACK)
                {
                    Type = eRuns.VIEW_MODE;
                    Mode = new SVViewConfigRun();
                }
            }
            CleanupRunMode();
            if (Mode != null)
            {
                StartRunMode(Type, Mode, new ModeParams(CreateStdDataLayer()));
            }
            else
            {
                Startup(false);
            }
            return true;
        }

        /// <summary>
        /// Only asks the viewer to abort; cleanup follows when an ActionRunAborted reaches
        /// Handler_OnViewModeAborted.
        /// </summary>
        private bool Handler_OnViewModeAbort(SVAction action)
        {
            if (IsViewModeValid())
            {
                _scanJobViewer.Abort();
            }
            return true;
        }

        /// <summary>
        /// Ignores its argument, so the error handler can pass null. READY is set only if the
        /// status is still VIEW_MODE, and the start page follows either way.
        /// </summary>
        private bool Handler_OnViewModeAborted(SVAction action)
        {
            CleanupViewMode();
            if (SystemStatus.Current == SystemStatus.eStatus.VIEW_MODE)
            {
                SystemStatus.Current = SystemStatus.eStatus.READY;
            }
            CleanupRunMode();
            Startup(false);
            return true;
        }

        private bool Handler_OnViewModeError(SVAction action)
        {
            // Memory figures are logged, then the same cleanup runs as for an abort; the exception
            // is not read.
            LogAdditionalInfos();
            return Handler_OnViewModeAborted(null);
        }

        /// <summary>
        /// Only assay and rack teach-in modes are asked to abort; an import mode held in
        /// _teachInMode is not.
        /// </summary>
        private bool Handler_OnTeachInModeAbort(SVAction action)
        {
            if (IsAssayTeachInModeValid() || IsRackTeachInModeValid())
            {
                _teachInMode.Abort();
            }
            return true;
        }

        /// <summary>
        /// After an abort the teach-in selection page is shown instead of the start page, with
        /// READY set if the status was TEACHIN_MODE.
        /// </summary>
        private bool Handler_OnTeachInModeAborted(SVAction action)
        {
            if (IsAssayTeachInModeValid())
            {
                CleanupAssayTeachInMode();
            }
            else if (IsRackTeachInModeValid())
            {
                CleanupRackTeachInMode();
            }
            if (SystemStatus.Current == SystemStatus.eStatus.TEACHIN_MODE)
            {
                SystemStatus.Current = SystemStatus.eStatus.READY;
            }
            CleanupRunMode();
            StartRunMode(eRuns.START_PAGE_TEACHIN_SELECTION, new StartPageTeachIn(), new ModeParams(CreateStdDataLayer()));
            return true;
        }

        private bool Handler_OnTeachInModeError(SVAction action)
        {
            ActionRunError error = (ActionRunError)action;
            // The error is reported through the reader with code -1 and its full ToString text,
            // then logged as a warning.
            Globals.Reader.EventError(-1, error.Error.ToString(), null);
            SVLogger.Warning(
                "AppController/Handler_OnTeachInModeError",
                error.Error);
            LogAdditionalInfos();
            // Then goes through the abort path back to the teach-in selection page.
            return Handler_OnTeachInModeAborted(null);
        }

        private bool Handler_TeachIn_OnRunFinished(SVAction action)
        {
            eRuns Type = eRuns.START_PAGE;
            IMode Mode = null;

            CleanupRunMode();

            if (Mode != null)
            {
                StartRunMode(Type, Mode, new ModeParams(CreateStdDataLayer()));
            }
            else
            {
                Startup(false);
            }
            return true;
        }

        /// <summary>
        /// The current status is saved before the switch to TRAY_OPENING so the closed handler can
        /// restore it; SetBusy here pairs with SetReady there.
        /// </summary>
        private bool Handler_Ready_OnUserOpenTray(SVAction action)
        {
            // remove error mark
            HalDeviceControl.EnableErrorLED(false);

            _reader.OpenTray();
            HalDeviceControl.SetBusy();
            _previousStatus = (int)SystemStatus.Current;
            SystemStatus.Current = SystemStatus.eStatus.TRAY_OPENING;
            DeleteOldTempImages();

            return true;
        }

        /// <summary>
        /// Leaves _previousStatus alone, so after an open and close the status returns to what it
        /// was before opening.
        /// </summary>
        private bool Handler_TrayIsOpen_OnUserCloseTray(SVAction action)
        {
            _reader.CloseTray();
            SystemStatus.Current = SystemStatus.eStatus.TRAY_CLOSING;
            DeleteOldTempImages();

            return true;
        }

        /// <summary>
        /// Failures are logged and swallowed so the calling handler carries on.
        /// </summary>
        private void DeleteOldTempImages()
        {
            try
            {
                // default parameters cannot be called with an extern lib, which are the ones called as central functioanlity
                FromFileOrOtherImager.DeleteTemporaryFiles(null);
            }
            catch (Exception e)
            {
                SVLogger.Error("AppController/DeleteOldTempImages", e);
            }
        }

        /// <summary>
        /// Among status-specific handlers, TRAY_IS_OPEN answers only a close request; the
        /// controller's own OnTrayOpened subscribers are notified after the status change.
        /// </summary>
        private bool Handler_TrayMovement_OnAxesControlTrayOpened(SVAction action)
        {
            SystemStatus.Current = SystemStatus.eStatus.TRAY_IS_OPEN;

            // hw position changed -> register calbration 
            if (OnTrayOpened != null)
                OnTrayOpened();

            return true;
        }

        private bool Handler_TrayMovement_OnAxesControlTrayClosed(SVAction action)
        {
            // Casts back the value saved by Handler_Ready_OnUserOpenTray.
            SystemStatus.Current = (SystemStatus.eStatus)_previousStatus;

            HalDeviceControl.SetReady();

            // hw position changed -> register calbration 
            if (OnTrayClosed != null)
                OnTrayClosed();

            return true;
        }

        /// <summary>
        /// Lights the LED, drops the current mode and marks the scanner disconnected, so the next
        /// StartPage receives false; handlers registered in the constructor are unchanged.
        /// </summary>
        private bool Handler_All_OnAxesError(SVAction action)
        {
            HalDeviceControl.EnableErrorLED(true);
            CleanupRunMode();
            _scannerConnected = false;
            Startup(false);
            return true;
        }
        /// <summary>
        /// Created lazily by HalDeviceControl when there is no reader.
        /// </summary>
        private IDeviceControl _dummyDeviceControl;

        /// <summary>
        /// The status is set before Init and StartRunMode, so the self-test's events are handled
        /// under SELF_TEST; SetBusy follows the start, and SetReady comes when the self-test
        /// finishes.
        /// </summary>
        private bool Handler_Ready_OnUserStartSelfTest(SVAction action)
        {
            ActionUserStartSelfTest Action = (ActionUserStartSelfTest)action;

            HalDeviceControl.EnableErrorLED(false);
            _selfTest = new SelfTest();
            CleanupRunMode();
            IMode Mode = _selfTest;
            eRuns Type = eRuns.SELFTEST_MODE;
            SystemStatus.Current = SystemStatus.eStatus.SELF_TEST;
            _selfTest.Init(Action.JobID, Action.DestFolder);
            StartRunMode(Type, Mode, new ModeParams(CreateStdDataLayer()));
            HalDeviceControl.SetBusy();
            return true;
        }

        private bool Handler_SelfTest_OnSelfTestFinished(SVAction action)
        {
            HalDeviceControl.SetReady();
            CleanupSelfTest();
            SystemStatus.Current = SystemStatus.eStatus.READY;
            CleanupRunMode();
            Startup(false);
            return true;
        }

        /// <summary>
        /// On error the current run is cleaned up here, like the finished path. The status
        /// goes to READY and the start page is requested.
        /// </summary>
        private bool Handler_SelfTest_OnSelfTestError(SVAction action)
        {
            HalDeviceControl.EnableErrorLED(true);
            CleanupSelfTest();
            SystemStatus.Current = SystemStatus.eStatus.READY;
            CleanupRunMode();
            Startup(false);
            return true;
        }

        /// <summary>
        /// Does not request the start page; the status stays SCANJOB_CONFIG, where the start-scan
        /// actions are answered.
        /// </summary>
        private bool Handler_ScanjobConfig_OnRunFinished(SVAction action)
        {
            CleanupRunMode();
            return true;
        }

        private bool Handler_ScanjobConfig_OnRunAborted(SVAction action)
        {
            CleanupRunMode();
            Startup(false);
            return true;
        }

        private bool Handler_Scanning_OnUserStartScan(SVAction action)
        {
            // In SCAN_MODE a start-scan action, such as the stored one posted again for a repeat,
            // goes through the same setup as from the configuration.
            return Handler_ScanjobConfig_OnUserStartScan(action);
        }

        private bool Handler_ScanjobConfig_OnUserStartScan(SVAction action)
        {
            try
            {
                // Stored so the finished handler can read RepeatScanJob and post it again; a
                // failed cast lands in the catch below.
                _scanJobStartAction = (ActionUserStartScanBase)action;

                // remove any warning
                HalDeviceControl.EnableErrorLED(false);

                CleanupRunMode();

                CYVELIA.SVReader.DataLayer.DataLayer2 StdDataLayer = new CYVELIA.SVReader.DataLayer.DataLayer2(Globals.SysConfig.ExperimentPath, Globals.SysConfig.RackPath, Globals.SysConfig.PlateHolderPath, Globals.SysConfig.ScanJobPath, Globals.SysConfig.TeachInPath, Globals.SysConfig.ResultsDestPath);
                // The scan mode receives the reader, the start action and the data layer directly,
                // which is why StartRunMode gets null ModeParams.
                IMode Mode = new SVScanMode(_reader, _scanJobStartAction, StdDataLayer);

                // Set only after the mode is built, so a failing constructor never leaves
                // SCAN_MODE set.
                SystemStatus.Current = SystemStatus.eStatus.SCAN_MODE;
                StartRunMode(eRuns.SCAN_MODE, Mode, null);
            }
            catch (Exception ex)
            {
                // Reported through the reader with code -1, giving the fixed text, a newline and
                // the exception message in parentheses.
                Globals.Reader.EventError(-1, "Error during initializing \"SCAN Mode\" \n(" + (ex.Message + ")"), null);
                HalDeviceControl.EnableErrorLED(true);
                CleanupRunMode();
                Startup(false);
            }
            return true;
        }

        public void AbortScan()
        {
            // The counter is reset at once on the caller's thread; the abort itself goes through
            // the queue.
            _repeatScanJobCounter = 0;

            Trigger(new ActionUserAbortScan());
        }

        private bool Handler_Scanning_OnAbortScan(SVAction action)
        {
            // Only asks the reader to abort; cleanup happens when ActionRunAborted or
            // ActionScanJobAborted reaches Handler_All_OnScanAborted.
            _reader.AbortScan();
            return true;
        }

        /// <summary>
        /// Also answers ActionScanJobAborted in any status, so READY is set only if the status is
        /// still SCAN_MODE; the mode is released and the start page requested in every case.
        /// </summary>
        private bool Handler_All_OnScanAborted(SVAction action)
        {
            HalDeviceControl.SetReady();
            if (SystemStatus.Current == SystemStatus.eStatus.SCAN_MODE)
            {
                SystemStatus.Current = SystemStatus.eStatus.READY;
            }
            CleanupRunMode();
            Startup(false);
            return true;
        }

        private bool Handler_Scanning_OnScanJobFinished(SVAction action)
        {
            ActionRunFinished Action = (ActionRunFinished)action;
            SVScanJobResult Result = (SVScanJobResult)Action.Result;

            HalDeviceControl.SetReady();

            CleanupRunMode();

            // With RepeatScanJob, the stored action is posted again while the status stays
            // SCAN_MODE; the third finish after a reset logs RepeatScanJob Count: 3. Otherwise,
            // with a GUI, VIEW_MODE is set and ScanJobID is opened; without a GUI the status is
            // READY and no mode starts.
            if (_scanJobStartAction.RepeatScanJob)
            {
                _repeatScanJobCounter++;
                SVLogger.Info(string.Format("RepeatScanJob Count: {0}", _repeatScanJobCounter));
                Trigger(_scanJobStartAction);
            }
            else
            {
                if (Globals.GUI != null)
                {
                    SystemStatus.Current = SystemStatus.eStatus.VIEW_MODE;

                    // Start the view of the currently scanned job
                    Trigger(new ActionUserStartView(Result.ScanJobID));
                }
                else
                {
                    SystemStatus.Current = SystemStatus.eStatus.READY;
                }
            }
            return true;
        }
        private bool Handler_Scanning_OnScanJobError(SVAction action)
        {
            // Logs memory figures and lights the error LED, then takes the abort path, which also
            // calls SetReady.
            LogAdditionalInfos();
            HalDeviceControl.EnableErrorLED(true);
            return Handler_All_OnScanAborted(null);
        }

        /*
         * Events of Modes
         */

        private void OnRunFinished(object sender, ModeFinishedEventArgs e)
        {
            // Mode events are posted rather than handled here, so the outcome is dispatched under
            // the status current when DoWork reaches it.
            Trigger(new ActionRunFinished(e.Result, e.NextStep));
        }

        private void OnRunAborted(object sender, ModeAbortedEventArgs e)
        {
            Trigger(new ActionRunAborted());
        }

        private void OnRunError(object sender, ModeErrorEventArgs e)
        {
            Trigger(new ActionRunError(e.Error));
        }

        /**
         * Do work
         * - Called from QueuedThread
         */
        protected override void DoWork(SVAction action)
        {
            // Read once; a handler that changes the status affects only later actions.
            SystemStatus.eStatus Status = SystemStatus.Current;
            try
            {
                SystemStatus.m_StateMachine.DoWork((int)Status, action);
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                // Thread aborts are logged and rethrown, not treated as handler errors.
                SVLogger.Info(ex.ToString());
                throw;
            }
            catch (Exception ex)
            {
                SVLogger.Error(
                    "AppController/DoWork",
                    ex);
                LogAdditionalInfos();
                // The exception is stored on the action and not rethrown, so later actions are
                // still processed.
                action.ResponseError = ex;
                action.IsBlocking();
                HalDeviceControl.EnableErrorLED(true);
            }
        }

        /// <summary>
        /// Logs this process's private memory and its working set, peak working set and maximum
        /// working set, in bytes.
        /// </summary>
        private static void LogAdditionalInfos()
        {
            Process prd = Process.GetCurrentProcess();
            SVLogger.Info(string.Format("Process PrivateMemorySize64: {0} bytes", prd.PrivateMemorySize64));
            SVLogger.Info(string.Format("Process WorkingSet64: {0} bytes", prd.WorkingSet64));
            SVLogger.Info(string.Format("Process PeakWorkingSet64: {0} bytes", prd.PeakWorkingSet64));
            SVLogger.Info(string.Format("Process MaxWorkingSet: {0} bytes", prd.MaxWorkingSet));
        }

        private bool IsViewModeValid()
        {
            // A non-null viewer counts as valid; CleanupViewMode nulls it after DeInit.
            return _scanJobViewer != null;
        }

        private bool IsAssayTeachInModeValid()
        {
            // The same type check picks the cast CleanupAssayTeachInMode uses for DeInit.
            return _teachInMode is CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.AssayTeachInMode;
        }

        private bool IsRackTeachInModeValid()
        {
            return _teachInMode is CYVELIA.SVReader.Modes.TeachIn.RackTeachIn.SVRackTeachInMode;
        }

        private void CleanupViewMode()
        {
            // The null and type checks make repeated cleanup calls do nothing once the field is
            // cleared.
            if (IsViewModeValid())
            {
                _scanJobViewer.DeInit();
                _scanJobViewer = null;
            }
        }

        private void CleanupAssayTeachInMode()
        {
            if (IsAssayTeachInModeValid())
            {
                ((AssayTeachInMode)_teachInMode).DeInit();
                _teachInMode = null;
            }
        }

        private void CleanupRackTeachInMode()
        {
            if (IsRackTeachInModeValid())
            {
                ((SVRackTeachInMode)_teachInMode).DeInit();
                _teachInMode = null;
            }
        }

        private void CleanupSelfTest()
        {
            if (_selfTest != null)
            {
                _selfTest.DeInit();
                _selfTest = null;
            }
        }

        /// <summary>
        /// Sets _curMode and subscribes its events before Start, so events raised during Start are
        /// not lost. The previous mode must already be released by CleanupRunMode, or its
        /// subscriptions stay.
        /// </summary>
        private void StartRunMode(eRuns runId, IMode mode, ModeParams modeParams)
        {
            SVLogger.Info(string.Format("AppController/StartRunMode, rundId={0}, mode={1}", runId, mode));

            // log ..
            CSVImageFactory.MonitorActiveImages();

            _curMode = mode;

            // create gui 
            _curMode.OnAborted += OnRunAborted;
            _curMode.OnFinished += OnRunFinished;
            _curMode.OnError += OnRunError;

            Control runGui = null;
            System.Threading.AutoResetEvent waitgui = new System.Threading.AutoResetEvent(false);
            // With a GUI, the run GUI is created through InvokeIfRequired and this thread waits up
            // to 5000 ms; on timeout Start may get a null control. Without a GUI, runGui stays
            // null.
            if (Globals.GUI != null)
            {
                Globals.GUI.InvokeIfRequired(() =>
                 {
                     runGui = Globals.GUI.CreateRunGUI(mode.GUIType, runId);
                     waitgui.Set();
                 });
                waitgui.WaitOne(5000);
            }

            //  start execution of this mode. BUT WITHOUT new thread...
            _curMode.Start(modeParams, runGui);
        }

        /// <summary>
        /// Unsubscribes first so the mode being released can post no more actions, then destroys
        /// the run GUI and disposes the mode through InvokeIfRequired, waiting up to 5000 ms;
        /// without a GUI it disposes directly.
        /// </summary>
        private void CleanupRunMode()
        {
            if (_curMode == null) return;

            _curMode.OnAborted -= OnRunAborted;
            _curMode.OnFinished -= OnRunFinished;
            _curMode.OnError -= OnRunError;

            if (Globals.GUI != null)
            {
                System.Threading.AutoResetEvent waitgui = new System.Threading.AutoResetEvent(false);
                Globals.GUI.InvokeIfRequired(() =>
                {
                    Globals.GUI.DestroyRunGUI();
                    _curMode.Dispose();
                    _curMode = null;
                    waitgui.Set();
                });
                waitgui.WaitOne(5000);
            }
            else
            {
                _curMode.Dispose();
                _curMode = null;
            }
        }

        /// <summary>
        /// Builds a data layer from six configured paths; Handler_Ready_OnUserStartView and
        /// Handler_ScanjobConfig_OnUserStartScan build the same one inline.
        /// </summary>
        private static DataLayer2 CreateStdDataLayer()
        {
            DataLayer2 stdDataLayer = new DataLayer2(Globals.SysConfig.ExperimentPath, Globals.SysConfig.RackPath, Globals.SysConfig.PlateHolderPath, Globals.SysConfig.ScanJobPath, Globals.SysConfig.TeachInPath, Globals.SysConfig.ResultsDestPath);
            return stdDataLayer;
        }
    }
}
