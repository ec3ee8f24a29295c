using System.Linq;

namespace CYVELIA.Hal.ArrayReader
{
    // Inherited from LedControl. Implements functions for emulation purposes.
    // Basically we just change some variables as a real LedControl would do

    internal class VirtualLedControl : LedControl
    {
        public override void Close()
        {
        }

        public override void EnableLed(eLed LedId, bool bEnable)
        {
            // The LED value is used as an array index, so it must be between 0 and 2; anything
            // else throws IndexOutOfRangeException.
            m_bLedsEnabled[(int)LedId] = bEnable;
        }

        public override bool IsLedEnabled(eLed LedId)
        {
            return m_bLedsEnabled[(int)LedId];
        }

        /// <summary>
        /// All three entries start false, so every LED begins switched off.
        /// </summary>
        private bool[] m_bLedsEnabled = new bool[3];
    }
}
