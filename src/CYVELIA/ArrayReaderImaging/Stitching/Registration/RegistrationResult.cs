using System.Drawing;

namespace CYVELIA.ArrayReaderImaging.Stitching.Registration
{
    public class RegistrationResult
    {
        public RegistrationResult()
        {
            Offset = new Size();
            // A result whose match fails keeps offset 0,0 and quality 0.
            Quality = 0;
        }

        //Offset from tile2 related to tile1. The found offset can be both positive and negative.
        private Size _offset { get; set; }
        /// <summary>
        /// Exposes the backing property _offset.
        /// </summary>
        public Size Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        public double Quality { get; set; }

        //Crop this size from composite image at the end
        public Size RecommendedCut { get; set; }

        #region Various overlaps
        public Size OverlapDimensions { get; set; }
        public Size OverlapShiftTopLeft { get; set; }
        public Size OverlapShiftRightBottom { get; set; }
        #endregion Various overlaps
    }
}
