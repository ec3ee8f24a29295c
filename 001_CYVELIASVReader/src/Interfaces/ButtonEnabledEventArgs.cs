using System;

namespace CYVELIA.SVReader.Interfaces
{
    /// <summary>
    /// The new enabled state of a wizard button (back, next, accept, cancel).
    /// </summary>
    public class ButtonEnabledEventArgs : EventArgs
    {
        public ButtonEnabledEventArgs(bool enabled)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; private set; }
    }
}
