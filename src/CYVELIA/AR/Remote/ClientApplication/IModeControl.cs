using System;
using CYVELIA.AR.Remote.Client;

namespace CYVELIA.AR.Remote.ClientApplication
{
    /// <summary>
    /// A mode's user control on a tab of FrmMain: FrmMain calls Init, then sets Mode to the mode
    /// it started, and shows what the control logs.
    /// </summary>
    internal interface IModeControl
    {
        event LogReceivedEvent LogReceived;
        IMode Mode { get; set; }
        Type ModeType { get; }
        void Init();
    }

    internal delegate void LogReceivedEvent(object sender, LogReceivedEventArgs args);

    internal class LogReceivedEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
