/*
 * Holds the DataLayer2 instance given to a mode. The property can be set only by the constructor.
 */
using CYVELIA.SVReader.DataLayer;

namespace CYVELIA.SVReader.Utils.Mode
{
    public class ModeParams
    {
        #region Konstruktor

        public ModeParams(DataLayer2 dataLayer)
        {
            DataLayer = dataLayer;
        }
        #endregion

        #region Properties

        public DataLayer2 DataLayer { get; private set; }
        #endregion
    }
}
