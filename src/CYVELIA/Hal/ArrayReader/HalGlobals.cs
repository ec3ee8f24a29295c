/*
 * Declares a parameterless, void-returning delegate type used within the ArrayReader namespace.
 */
namespace CYVELIA.Hal.ArrayReader
{
    internal delegate void CamStartSnap();
}
