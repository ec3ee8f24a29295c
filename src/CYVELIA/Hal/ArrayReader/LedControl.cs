#region usings ****************************************************************

using Valrarix;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using CYVELIA.ElroVelUsb;

#endregion usings


namespace CYVELIA.Hal.ArrayReader
{
    /// <summary>
    /// Status-light control, shared by the hardware and virtual implementations.
    /// </summary>
    public abstract class LedControl
    {

        #region enums ****************************************************************

        /// <summary>
        /// These values name the logical lights. An implementation may map them to other bits, or
        /// to none.
        /// </summary>
        public enum eLed
        {
            /** LED indicator GREEN on ElroVelUSB */
            LED_GREEN = 0,
            /** LED indicator YELLOW on ElroVelUSB */
            LED_YELLOW = 1,
            /** LED indicator RED ElroVelUSB */
            LED_RED = 2,
            /** no LED */
            INVALID_COLOR = 3,
        };
        #endregion

        #region methods ****************************************************************
        public abstract void Close();

        /// <summary>
        /// Controlling a LED »LedId« with the boolean »bEnable«
        /// </summary>
        public abstract void EnableLed(eLed LedId, bool bEnable);

        /// <summary>
        /// Combined command to check for a LED »LedId«
        /// </summary>
        public abstract bool IsLedEnabled(eLed LedId);

        #endregion methods

    }
}
