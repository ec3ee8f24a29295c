/*
 * Empty SVAction subclass; it carries no payload beyond its own type.
 */
using CYVELIA.SVLib;

namespace CYVELIA.SVReader.Modes.Scan
{
    internal class ActionScanJobStart : SVAction
    {
        public ActionScanJobStart() : base() { }
    }
}
