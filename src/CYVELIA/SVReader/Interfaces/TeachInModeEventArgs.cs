using System;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn;

namespace CYVELIA.SVReader.Interfaces
{
    /// <summary>
    /// The new enabled state of the button that jumps to a teach-in step.
    /// </summary>
    public class TeachInModeEventArgs : EventArgs
    {
        public TeachInModeEventArgs(TeachInSteps step, bool enabled)
        {
            Step = step;
            Enabled = enabled;
        }

        public TeachInSteps Step { get; private set; }

        public bool Enabled { get; private set; }
    }
}
