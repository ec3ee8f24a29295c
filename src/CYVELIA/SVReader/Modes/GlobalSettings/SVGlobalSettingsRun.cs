/*
 * Shows the shared system configuration on the settings page and acts on how the page ends. Start
 * hooks the page's Finished and Aborted events to the run's handlers. A finished page saves the
 * configuration and passes the finish on only if the save succeeds; otherwise it raises OnError.
 * An aborted page reloads the configuration before the run aborts. Dispose unhooks the page.
 */
using System;
using System.Windows.Forms;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.GlobalSettings
{
    /// <summary>
    /// The global settings run: SVGlobalSettingsGUI edits the program's settings (SystemConfig);
    /// accept saves them and finishes, cancel drops the edits and aborts.
    /// </summary>
    public class SVGlobalSettingsRun : IMode
    {
        private SVGlobalSettingsGUI _gui;

        public event EventHandler<ModeAbortedEventArgs> OnAborted;
        public event EventHandler<ModeFinishedEventArgs> OnFinished;
        public event EventHandler<ModeErrorEventArgs> OnError;

        public Type GUIType
        {
            get { return typeof(SVGlobalSettingsGUI); }
        }

        public void Start(ModeParams modeParams, Control gui)
        {
            // The as cast gives null for a missing control or one of another type; the run then
            // aborts at once and subscribes to nothing.
            _gui = gui as SVGlobalSettingsGUI;
            if (_gui == null)
            {
                Abort();
                return;
            }
            _gui.Finished += Gui_Finished;
            _gui.Aborted += Gui_Aborted;
            _gui.InvokeIfRequired(() => _gui.ShowSettings(Globals.SysConfig));
        }

        public void Abort()
        {
            // Copying the delegate into a local first means a handler removed between the null
            // check and the call cannot cause a null call.
            var handler = OnAborted;
            if (handler != null) handler(this, new ModeAbortedEventArgs());
        }

        public void Dispose()
        {
            // The null check makes a second Dispose do nothing, because the first call has already
            // cleared _gui.
            if (_gui != null)
            {
                _gui.Finished -= Gui_Finished;
                _gui.Aborted -= Gui_Aborted;
                _gui = null;
            }
        }

        private void Gui_Finished(object sender, ModeFinishedEventArgs e)
        {
            try
            {
                // A throwing Save raises OnError and returns, so OnFinished is never raised for
                // settings that were not stored; on success the page's own event args are
                // forwarded unchanged.
                Globals.SysConfig.Save();
            }
            catch (Exception ex)
            {
                var error = OnError;
                if (error != null) error(this, new ModeErrorEventArgs(ex));
                return;
            }
            var handler = OnFinished;
            if (handler != null) handler(this, e);
        }

        private void Gui_Aborted(object sender, ModeAbortedEventArgs e)
        {
            // Reload runs before Abort, so the OnAborted handlers already see Globals.SysConfig in
            // its reloaded state.
            Globals.SysConfig.Reload();
            Abort();
        }
    }
}
