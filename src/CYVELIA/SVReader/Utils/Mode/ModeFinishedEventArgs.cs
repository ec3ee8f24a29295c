/*
 * Event data for a finished mode, carrying its result and the next step to take. Both can be set
 * only by the constructor and are read-only outside it.
 */
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Utils.Mode
{
    public class ModeFinishedEventArgs : System.EventArgs
    {
        #region Konstruktor

        public ModeFinishedEventArgs(IModeResult result, eModeNextStep nextStep)
        {
            Result = result;
            NextStep = nextStep;
        }
        #endregion

        #region Properties

        public IModeResult Result { get; private set; }

        public eModeNextStep NextStep { get; private set; }
        #endregion
    }
}
