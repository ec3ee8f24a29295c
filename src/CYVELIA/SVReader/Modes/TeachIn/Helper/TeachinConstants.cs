/*
 * Holds teach-in image types and defaults: plate holder mount 1, scan area "A1" and configuration
 * name "default".
 */
namespace CYVELIA.SVReader.Modes.TeachIn.Helper
{
    internal enum ImageTypes
    {
        CAMERA_RAW,
        PREPROCESSED,
        MARKER_DETECTION
    }

    internal static class TeachinConstants
    {
        internal const int DefaultPlateHolderMount = 1;
        internal const string DefaultScanAreaId = "A1";
        internal const string TeachInCfgName = "default";
    }
}
