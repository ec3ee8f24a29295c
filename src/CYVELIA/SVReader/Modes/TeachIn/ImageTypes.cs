/*
 * Enumerates three image kinds; underlying values follow declaration order, starting at zero.
 */
namespace CYVELIA.SVReader.Modes.TeachIn
{
    internal enum ImageTypes
    {
        CAMERA_RAW,
        PREPROCESSED,
        MARKER_DETECTION
    }
}
