using System;
using System.Windows.Forms;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.UserControls
{
    /// <summary>
    /// The teach-in selection page: StartPageTeachInGUI offers the assay teach-in, the rack
    /// teach-in and the GAL file import, or the way back to the start page; the choice ends the
    /// run as a StartPageResult.
    /// </summary>
    public class StartPageTeachIn : IMode
    {
        private StartPageTeachInGUI _gui;

        public event EventHandler<ModeAbortedEventArgs> OnAborted;
        public event EventHandler<ModeFinishedEventArgs> OnFinished;
        public event EventHandler<ModeErrorEventArgs> OnError;

        public Type GUIType
        {
            get { return typeof(StartPageTeachInGUI); }
        }

        public void Start(ModeParams modeParams, Control gui)
        {
            _gui = gui as StartPageTeachInGUI;
            if (_gui != null)
            {
                _gui.Finished += Gui_Finished;
            }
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
