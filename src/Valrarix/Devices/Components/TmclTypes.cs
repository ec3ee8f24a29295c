namespace Valrarix.Devices.Components
{
    // TMCL instruction numbers, grouped as the axes control uses them.

    public enum eTypeMotor : byte
    {
        /// <summary>motor stop</summary>
        MST = 3,
        /// <summary>move to position</summary>
        MVP = 4,
    }

    public enum eTypeSetProc : byte
    {
        /// <summary>set axis parameter (SAP)</summary>
        AP = 5,
    }

    public enum eTypeGetProc : byte
    {
        /// <summary>get axis parameter (GAP)</summary>
        AP = 6,
        /// <summary>get global parameter (GGP)</summary>
        GP = 10,
    }

    public enum eTypeSetDigitalOutput : byte
    {
        /// <summary>set output</summary>
        SIO = 14,
    }

    public enum eTypeGetDigitalInput : byte
    {
        /// <summary>get input</summary>
        GIO = 15,
    }
}
