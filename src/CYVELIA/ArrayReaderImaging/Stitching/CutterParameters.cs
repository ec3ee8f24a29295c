using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// Holds the size of the area that remains after cutting.
    /// </summary>
    public class CutterParameters
    {
        /// <summary>
        /// this is the area that is left after the cutting process.
        /// </summary>
        public Size CutAreaSize;

        public CutterParameters(Size cutAreaSize)
        {
            this.CutAreaSize = cutAreaSize;
        }
    }
}
