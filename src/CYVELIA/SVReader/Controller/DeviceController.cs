namespace CYVELIA.SVReader.Controller
{
    /// <summary>
    /// The states of the instrument as the reader core tracks them (tray, init, shutdown).
    /// </summary>
    public static class DeviceController
    {
        public enum DeviceState
        {
            Uninitialized,
            Initializing,
            Ready,
            TrayOpening,
            TrayOpen,
            TrayClosing,
            Scanning,
            ShuttingDown,
            Error
        }
    }
}
