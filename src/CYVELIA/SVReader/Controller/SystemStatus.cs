using CYVELIA.SVLib;

namespace CYVELIA.SVReader.Controller
{
    /// <summary>
    /// The application controller's state and its state machine. The tray-done actions arrive while
    /// the tray is still moving, so AXESCONTROL_TRAY_OPENED/CLOSED are the TRAY_OPENING/CLOSING states.
    /// </summary>
    public class SystemStatus
    {
        public enum eStatus
        {
            UNINITIALIZED,
            INITIALIZED,
            READY,
            SCANJOB_CONFIG,
            SCAN_MODE,
            VIEW_MODE,
            TEACHIN_MODE,
            ADJUST_GLOBAL_SETTINGS,
            SELF_TEST,
            TRAY_OPENING,
            TRAY_CLOSING,
            TRAY_IS_OPEN,
            AXESCONTROL_TRAY_OPENED = TRAY_OPENING,
            AXESCONTROL_TRAY_CLOSED = TRAY_CLOSING
        }

        public const int NOF_STATES = (int)eStatus.TRAY_IS_OPEN + 1;

        public static SVStateMachine m_StateMachine;

        private static volatile eStatus s_current = eStatus.UNINITIALIZED;

        public static eStatus Current
        {
            get { return s_current; }
            set { s_current = value; }
        }
    }
}
