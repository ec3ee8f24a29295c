/*
 * Data-free SVAction subclass whose type is all the information it adds.
 */
using CYVELIA.SVLib;

namespace CYVELIA.SVReader.Modes.Scan
{
    internal class ActionScanJobAbort : SVAction
    {
        public ActionScanJobAbort() : base() { }
    }
}
