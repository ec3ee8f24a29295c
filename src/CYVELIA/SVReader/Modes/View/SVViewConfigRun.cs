using System;
using System.Windows.Forms;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Actions;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.View
{
    /// <summary>
    /// The choice of a stored scan job to view. The chosen job is handed to the application
    /// controller as ActionUserStartView, which replaces this run by the view mode; Back finishes
    /// the run, and the controller returns to the start page.
    /// </summary>
    public class SVViewConfigRun : IMode
    {
        private SVViewConfigGUI _gui;

        public event EventHandler<ModeAbortedEventArgs> OnAborted;
        public event EventHandler<ModeFinishedEventArgs> OnFinished;
        public event EventHandler<ModeErrorEventArgs> OnError;

        public Type GUIType
        {
            get { return typeof(SVViewConfigGUI); }
        }

        public void Start(ModeParams modeParams, Control gui)
        {
            _gui = gui as SVViewConfigGUI;
            if (_gui == null)
            {
                return;
            }
            _gui.ScanJobChosen += Gui_ScanJobChosen;
            _gui.Finished += Gui_Finished;
            _gui.InvokeIfRequired(() => _gui.OnViewConfigStarted(modeParams.DataLayer.ResultsDestPath));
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
                _gui.ScanJobChosen -= Gui_ScanJobChosen;
                _gui.Finished -= Gui_Finished;
                _gui = null;
            }
        }

        private void Gui_ScanJobChosen(object sender, EventArgs e)
        {
            // ActionUserStartView is registered for the VIEW_MODE state, which the controller set
            // before it started this run.
            Globals.AppController.Trigger(new ActionUserStartView(_gui.SelectedScanJob));
        }

        private void Gui_Finished(object sender, ModeFinishedEventArgs e)
        {
            var handler = OnFinished;
            if (handler != null) handler(this, e);
        }
    }
}
