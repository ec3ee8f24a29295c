/*
 * Parameterless delegate type; invoking it yields a ModeParams value.
 */
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.Import
{
    internal delegate ModeParams CreateModeParams();
}
