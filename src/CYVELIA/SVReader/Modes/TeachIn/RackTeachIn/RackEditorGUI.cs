/*
 * Declares the rack teach-in steps (rack file, rack layout and reference position) and a position
 * mode with values Rel and Abs.
 */
using System.Windows.Forms;
using CYVELIA.AR.PlugIn;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;
using CYVELIA.SVReader.Modes.TeachIn.Helper;

namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
    internal enum RackTeachInSteps
    {
        RACK_FILE,
        RACK_LAYOUT,
        REFERENCE_POSITION
    }

    internal enum ePosMode
    {
        Rel,
        Abs
    }
}
