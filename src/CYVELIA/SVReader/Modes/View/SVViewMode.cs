using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CYVELIA.Lib.Logging;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes.Scan;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.View
{
    /// <summary>
    /// The view of one stored scan job: reads the job's result file
    /// (ResultsDestPath\&lt;job&gt;\&lt;job&gt;.xml) and shows each well's images with the grid and
    /// its result list per channel. Back returns to the choice of the job.
    /// </summary>
    public class SVViewMode : IMode
    {
        /// <summary>
        /// Shown when the job folder holds no result file.
        /// </summary>
        public const string NO_RESULTS_MESSAGE = "Selected Scanjob not available";

        private string _scanJobId;
        private ViewModeEnvironment _environment;
        private SVViewModeGUI _gui;

        public event EventHandler<ModeAbortedEventArgs> OnAborted;
        public event EventHandler<ModeFinishedEventArgs> OnFinished;
        public event EventHandler<ModeErrorEventArgs> OnError;

        public Type GUIType
        {
            get { return typeof(SVViewModeGUI); }
        }

        public string ScanJobId
        {
            get { return _scanJobId; }
        }

        public string ScanJobFolder { get; private set; }

        /// <summary>
        /// The stored result, or null when the job folder holds none.
        /// </summary>
        public SVScanJobResult ScanJobResult { get; private set; }

        /// <summary>
        /// The wells' results in the order of the result file.
        /// </summary>
        public List<SVExperimentResult> WellResults { get; private set; }

        public void Init(string scanJobId, ViewModeEnvironment environment)
        {
            _scanJobId = scanJobId;
            _environment = environment;
            ScanJobFolder = Path.Combine(environment.ResultsDataLayer.ResultsDestPath, scanJobId);
            WellResults = new List<SVExperimentResult>();

            var resultFile = Path.Combine(ScanJobFolder, scanJobId + ".xml");
            if (!File.Exists(resultFile))
            {
                SVLogger.Warning("SVViewMode: no result file " + resultFile);
                return;
            }
            var result = new SVScanJobResult("", "", default(DateTime));
            result.ReadHeaderFromXML(resultFile);
            result.ReadExperimentsFromXML(resultFile);
            ScanJobResult = result;
            WellResults.AddRange(result.ExperimentResults.OfType<SVExperimentResult>());
        }

        public void Start(ModeParams modeParams, Control gui)
        {
            _gui = gui as SVViewModeGUI;
            if (_gui == null)
            {
                return;
            }
            _gui.Finished += Gui_Finished;
            _gui.InvokeIfRequired(() => _gui.OnViewModeStarted(this));
        }

        /// <summary>
        /// The assay the well was analysed with: from the job's stored parameters, or from the
        /// standard data when the job did not store it.
        /// </summary>
        public SVExperimentConfig GetExperimentConfig(SVExperimentResult wellResult)
        {
            DataLayer2 dataLayer = _environment.ResultsDataLayer.AssayExists(wellResult.ExperimentName) ? _environment.ResultsDataLayer : _environment.StdDataLayer;
            return dataLayer.AssayGet(wellResult.ExperimentName).GetExperimentConfig();
        }

        public void Abort()
        {
            var handler = OnAborted;
            if (handler != null) handler(this, new ModeAbortedEventArgs());
        }

        public void DeInit()
        {
            ScanJobResult = null;
            WellResults = null;
        }

        public void Dispose()
        {
            if (_gui != null)
            {
                _gui.Finished -= Gui_Finished;
                _gui = null;
            }
        }

        private void Gui_Finished(object sender, ModeFinishedEventArgs e)
        {
            var handler = OnFinished;
            if (handler != null) handler(this, e);
        }
    }
}
