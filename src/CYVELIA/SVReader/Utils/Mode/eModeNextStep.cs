/*
 * Lists the values of eModeNextStep: unknown, close app, abort, finished, next and back.
 */
using System.Windows.Forms;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.AR.PlugIn;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Utils.Mode
{
    public enum eModeNextStep
    {
        UNKNOWN,
        CLOSE_APP,
        ABORT,
        FINISHED,
        NEXT,
        BACK
    }    
}
