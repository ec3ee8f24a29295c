using System;
using System.Windows.Forms;
using CYVELIA.SVLib;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes
{
    /// <summary>
    /// Base of the runs whose screens this version does not hold yet: Start tells the user through
    /// the reader's error event and ends the run at once (aborted, or with an error where the
    /// controller's state handles only errors), so the controller returns to the start page.
    /// </summary>
    public abstract class ModeNotAvailable : IMode
    {
        private readonly string _name;
        private readonly bool _reportAsError;

        public event EventHandler<ModeAbortedEventArgs> OnAborted;
        public event EventHandler<ModeFinishedEventArgs> OnFinished;
        public event EventHandler<ModeErrorEventArgs> OnError;

        protected ModeNotAvailable(string name, bool reportAsError)
        {
            _name = name;
            _reportAsError = reportAsError;
        }

        public Type GUIType
        {
            get { return null; }
        }

        public virtual void Start(ModeParams modeParams, Control gui)
        {
            string message = _name + " is not available in this version.";
            if (Globals.Reader != null)
            {
                Globals.Reader.EventError(-1, message, null);
            }
            if (_reportAsError)
            {
                var handler = OnError;
                if (handler != null) handler(this, new ModeErrorEventArgs(new SVException(message)));
            }
            else
            {
                Abort();
            }
        }

        public void Abort()
        {
            var handler = OnAborted;
            if (handler != null) handler(this, new ModeAbortedEventArgs());
        }

        protected void Finish(IModeResult result, eModeNextStep nextStep)
        {
            var handler = OnFinished;
            if (handler != null) handler(this, new ModeFinishedEventArgs(result, nextStep));
        }

        public virtual void Dispose()
        {
        }
    }
}
