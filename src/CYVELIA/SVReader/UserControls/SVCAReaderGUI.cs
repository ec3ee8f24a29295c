using System;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.SVReader.Controller;
using CYVELIA.SVReader.Utils;

namespace CYVELIA.SVReader.UserControls
{
    /// <summary>
    /// The main window's content: hosts the GUI of the current run (created by the application
    /// controller through CreateRunGUI) and shows the reader's error messages. It stays disabled
    /// while the reader initializes; MainForm enables it when the init is done.
    /// </summary>
    public class SVCAReaderGUI : UserControl
    {
        private Control _runGui;

        public SVCAReaderGUI()
        {
            Globals.GUI = this;
            if (Globals.Reader != null)
            {
                Enabled = false;
                Globals.Reader.OnError += Reader_OnError;
            }
        }

        public void EnableGUI(bool enable)
        {
            this.InvokeIfRequired(() => Enabled = enable);
        }

        /// <summary>
        /// Creates the run's GUI of the given type, fills this control with it and returns it.
        /// </summary>
        public Control CreateRunGUI(Type guiType, eRuns runId)
        {
            DestroyRunGUI();
            if (guiType == null)
            {
                return null;
            }
            _runGui = (Control)Activator.CreateInstance(guiType);
            _runGui.Name = runId.ToString();
            _runGui.Dock = DockStyle.Fill;
            Controls.Add(_runGui);
            return _runGui;
        }

        public void DestroyRunGUI()
        {
            if (_runGui == null)
            {
                return;
            }
            Controls.Remove(_runGui);
            _runGui.Dispose();
            _runGui = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Globals.Reader != null)
            {
                Globals.Reader.OnError -= Reader_OnError;
            }
            base.Dispose(disposing);
        }

        private void Reader_OnError(int errorId, string errorText, Exception error, string title)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            BeginInvoke(new MethodInvoker(() =>
            {
                Splasher.Close();
                MessageBox.Show(FindForm(), errorText, title ?? "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }));
        }
    }
}
