/*
 * Holds the per-axis reference position in mm and the inversion flag from which
 * ReaderCoordTransformation is built.
 */
using CYVELIA.Hal.Interfaces;

namespace CYVELIA.Hal.ArrayReader
{
    public class AxisTransformationConfig
    {
        #region constructor/destructor
        public AxisTransformationConfig(double refPosMm, bool inverted)
        {
            ReferencePosMm = refPosMm;
            Inverted = inverted;

        }

        #endregion constructor/destructor

        #region properties
        public double ReferencePosMm { get; set; }

        public bool Inverted { get; set; }
        #endregion 
    }

    /// <summary>
    /// The setters are public, so a config already in use can have its reference positions changed,
    /// as MovementControlAx does.
    /// </summary>
    public class ReaderCoordTransformationConfig : IReaderCoordTransformationConfig
    {
        #region properties
        public AxisTransformationConfig AxisX { get; set; }

        public AxisTransformationConfig AxisY { get; set; }

        public AxisTransformationConfig AxisZ { get; set; }
#endregion properties
    }
}
