/*
 * Lists the import steps and declares a delegate that creates an IMode.
 */
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Modes.Import
{
    public enum eImportSteps
    {
        NONE,
        GAL_PARAMETER,
        FINISHED
    }
    
    internal delegate IMode CreateMode();
}
