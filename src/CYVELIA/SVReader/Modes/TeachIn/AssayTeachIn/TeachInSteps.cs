/*
 * Lists the assay teach-in steps: uninitialised, assay file, workbook analysis, channels,
 * reference pattern and spot analysis.
 */
using System.Windows.Forms;

using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn
{
    public enum TeachInSteps
    {
        UNINITIALIZED,
        ASSAY_FILE,
        WORKBOOK_ANALYSIS,
        CHANNELS,
        REFERENCE_PATTERN,
        SPOT_ANALYSIS,
    }
}
