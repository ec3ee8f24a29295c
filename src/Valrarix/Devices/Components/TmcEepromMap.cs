namespace Valrarix.Devices.Components
{
    /// <summary>
    /// Where the TMCL application keeps its positions: user variables of global parameter bank 2,
    /// which TmcController.WriteDataToEEProm stores to the controller EEPROM. Variables 0, 1 and 3
    /// of that bank are the application's busy bits, timeout bits and version.
    /// Positions are in microsteps.
    /// </summary>
    public static class TmcEepromMap
    {
        public enum EepromReg : byte
        {
            XOPEN = 10,
            XTRIMMER = 11,
            XMAGNET = 12,
            YOPEN = 13,
            YTRIMMER = 14,
            YMAGNET = 15,
            ZOPEN = 16,
            ZTRIMMER = 17,
            ZMAGNET = 18,

            // Names used by SVTMCAxesControl for the same cells.
            RR_TrayOpenPos_X = XOPEN,
            RR_TrayOpenPos_Y = YOPEN,
            RR_TrayOpenPos_Z = ZOPEN,
            RR_RefTargetPos_X_Low = XMAGNET,
            RR_RefTargetPos_Y_Low = YMAGNET,
            RR_RefTargetPos_Z = ZMAGNET,

            /// <summary>First of the four cells holding the 16-byte unique data identifier.</summary>
            UDI0 = 20,
        }
    }
}
