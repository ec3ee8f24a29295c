/*
 * Runs the start page as a mode. Start takes the page control the host built from GUIType,
 * subscribes to the application controller's tray events and to the page's finish event, and tells
 * the page whether a scanner is connected. Tray events are passed to the page, and the page's
 * finish is raised again as this mode's OnFinished with the mode as sender. Dispose must follow
 * Start: the controller holds these handlers and would otherwise keep calling into this object.
 */
using System;
using System.Windows.Forms;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.UserControls
{
    /// <summary>
    /// The start page run: shows StartPageGUI, keeps its tray button in step with the controller's
    /// tray events and hands on the page's choice.
    /// </summary>
    public class StartPage : IMode
    {
        private readonly bool _scannerConnected;
        private StartPageGUI _gui;

        public event EventHandler<ModeAbortedEventArgs> OnAborted;
        public event EventHandler<ModeFinishedEventArgs> OnFinished;
        public event EventHandler<ModeErrorEventArgs> OnError;

        public StartPage(bool scannerConnected)
        {
            _scannerConnected = scannerConnected;
        }

        public Type GUIType
        {
            get { return typeof(StartPageGUI); }
        }

        public void Start(ModeParams modeParams, Control gui)
        {
            // "as" gives null when the control is not a StartPageGUI; then no page events are
            // wired, and the null checks below make tray events no-ops.
            _gui = gui as StartPageGUI;
            // Without an application controller the page still runs, but its tray button no longer
            // follows the tray.
            if (Globals.AppController != null)
            {
                Globals.AppController.OnTrayOpened += AppController_OnTrayOpened;
                Globals.AppController.OnTrayClosed += AppController_OnTrayClosed;
            }
            if (_gui != null)
            {
                _gui.OnFinished += Gui_OnFinished;
                _gui.OnStartPageStarted(_scannerConnected);
            }
        }

        /// <summary>
        /// Abort only raises OnAborted; it neither touches the page nor drops subscriptions, so the
        /// host still has to call Dispose.
        /// </summary>
        public void Abort()
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // subscriber list.
            var handler = OnAborted;
            if (handler != null) handler(this, new ModeAbortedEventArgs());
        }

        public void Dispose()
        {
            if (Globals.AppController != null)
            {
                Globals.AppController.OnTrayOpened -= AppController_OnTrayOpened;
                Globals.AppController.OnTrayClosed -= AppController_OnTrayClosed;
            }
            if (_gui != null)
            {
                _gui.OnFinished -= Gui_OnFinished;
                // Clearing the page makes any tray event arriving after Dispose a no-op.
                _gui = null;
            }
        }

        private void Gui_OnFinished(object sender, ModeFinishedEventArgs e)
        {
            var handler = OnFinished;
            if (handler != null) handler(this, e);
        }

        private void AppController_OnTrayOpened()
        {
            if (_gui != null) _gui.OnReader_OnTrayOpened();
        }

        private void AppController_OnTrayClosed()
        {
            if (_gui != null) _gui.OnReader_OnTrayClosed();
        }
    }
}
