namespace CYVELIA.SVReader.Modes.TeachIn
{
    /// <summary>
    /// Scanner constants for Teach-In
    /// </summary>
    internal static class TeachinConstants
    {
        /// <summary>
        /// Default Plate Holder Mount Position
        /// </summary>
        internal const int DefaultPlateHolderMount = 1;

        /// <summary>
        /// default scanarea id
        /// </summary>
        internal const string DefaultScanAreaId = "A1";

        /// <summary>
        /// Name of the default teachin configuration
        /// </summary>
        internal const string TeachInCfgName = "default";
    }
}
