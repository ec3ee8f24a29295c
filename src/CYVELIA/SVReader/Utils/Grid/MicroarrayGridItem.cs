/*
 * Pairs the rectangle of one drawn grid cell with an index. DrawGrid.Process fills a list of
 * these, one for each result item.
 */
using System.Drawing;

namespace CYVELIA.SVReader.Utils.Grid
{
    public class MicroarrayGridItem
    {
        #region alle Membervariablen

        private readonly Rectangle _rect;

        #endregion

        public MicroarrayGridItem(long idx, Rectangle rect)
        {
            Idx = idx;
            _rect = rect;
        }

        #region alle Eigenschaften

        /// <summary>
        /// Idx can be reassigned after construction, but the rectangle is fixed.
        /// </summary>
        public long Idx { get; set; }

        public Rectangle GridRectangle
        {
            get
            {
                return _rect;
            }
        }
        #endregion
    }
}
