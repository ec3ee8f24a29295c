using CYVELIA.SVLib;

namespace CYVELIA.ArrayReaderImaging
{
    /// <summary>
    /// A rectangular region in unsigned pixel coordinates.
    /// </summary>
    public class Roi
    {
        #region properties

        public uint X { get; private set; }
        public uint Y { get; private set; }
        public uint W { get; private set; }
        public uint H { get; private set; }

        #endregion

        #region methods

        #region constructors

        public Roi(uint x, uint y, uint w, uint h)
        {
            this.X = x;
            this.Y = y;
            this.W = w;
            this.H = h;
        }

        #endregion

        /// <summary>
        /// Tests if a coordinate is within a region of interest.
        /// </summary>
        /// <param name="pt">the coordinate</param>
        /// <returns>true if coordinate is within the roi</returns>
        public bool IsPointInRoi(SVVec2D pt)
        {
            // Lower bounds are inclusive and upper bounds are exclusive.
            if (
                pt.X < this.X 
                || pt.X >= this.X + this.W
                || pt.Y < this.Y
                || pt.Y >= this.Y + this.H
                )
                return false;

            return true;
        }
    
        #endregion
    }
}
