using System;

namespace CYVELIA.SVReader.Interfaces
{
    /// <summary>
    /// Tells a wizard page's host whether one of its buttons (next, back, accept) is enabled.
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
