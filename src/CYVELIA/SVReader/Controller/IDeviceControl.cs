/*
 * Declares how a device is controlled: start of init, shutdown and tray moves, the error LED, busy
 * or ready state, and an error callback.
 */
namespace CYVELIA.SVReader.Controller
{
    public interface IDeviceControl
    {
        ErrorHandler OnError { get; set; }
        void StartInit();
        void StartShutdown();
        void StartOpenTray();
        void StartCloseTray();
        void EnableErrorLED(bool bEnable);
        void SetBusy();
        void SetReady();
        bool IsVirtual { get; }
    }
}
