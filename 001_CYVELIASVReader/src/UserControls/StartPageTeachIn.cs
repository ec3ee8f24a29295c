using System;
using System.Windows.Forms;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.UserControls
{
    /// <summary>
    /// The teach-in selection page: shows StartPageTeachInGUI and hands on its choice (assay
    /// teach-in, rack teach-in, GAL import, or back to the start page).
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
                _gui.OnFinished += Gui_OnFinished;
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
                _gui.OnFinished -= Gui_OnFinished;
                _gui = null;
            }
        }

        private void Gui_OnFinished(object sender, ModeFinishedEventArgs e)
        {
            var handler = OnFinished;
            if (handler != null) handler(this, e);
        }
    }
}
