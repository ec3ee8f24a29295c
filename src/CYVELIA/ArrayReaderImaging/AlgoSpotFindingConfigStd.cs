/*
 * Wraps an AlgoSpotFindingConfig and exposes a subset of its settings to a property grid. Every
 * getter and setter forwards straight to the wrapped instance, so changes made here show up there
 * at once. Save delegates to the wrapped instance's Save. The class keeps no state beyond that one
 * reference.
 */
using System.ComponentModel;
using SVCARCommon = CYVELIA.SVCARCommon;
using System.Drawing.Design;
using CYVELIA.ArrayReaderImaging.MicroArray;

namespace CYVELIA.ArrayReaderImaging
{
    public class AlgoSpotFindingConfigStd
    {
        /// <summary>
        /// Hidden from the grid and assigned only in the constructor; every property below
        /// dereferences it, so a non-null config must be passed in.
        /// </summary>
        [Browsable(false)]
        public AlgoSpotFindingConfig AlgoSpotFindingConfig
        {
            get;
            private set;
        }

        public AlgoSpotFindingConfigStd(AlgoSpotFindingConfig algoSpotFindingConfig)
        {
            this.AlgoSpotFindingConfig = algoSpotFindingConfig;
        }

        #region API

        /// <summary>
        /// Goes through the wrapped AlgoActive, so it has the same mapping: only eActive.no turns
        /// tracking off.
        /// </summary>
        [DisplayName("Spot Tracking Active?")]
        [Description("Indicates whether spot tracking is enabled.")]
        public SVCARCommon.eActive AlgoActive
        {
            get { return AlgoSpotFindingConfig.AlgoActive; }
            set { AlgoSpotFindingConfig.AlgoActive = value; }
        }

        /// <summary>
        /// These constants repeat the 1 to 10 range given to the editor on SpotFindingSensitivity;
        /// the setter passes any value through unchanged.
        /// </summary>
        public static readonly int SPOT_FINDING_SENSITIVITY_MIN = 1;
        public static readonly int SPOT_FINDING_SENSITIVITY_MAX = 10;

        /// <summary>
        /// Writes land in the wrapped config's MinSpotDiameterMm with no range check here.
        /// </summary>
        [TypeConverter(typeof(SVCARCommon.RangeConverter))]
        [DisplayName("Min. Spot Tracking Diameter [mm]")]
        [Description("Spots below this diameter are ignored")]
        [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
        [SVCARCommon.SVUpDownUserControlAttribute("0", "10", "0.01")]
        public double MinSpotDiameterMm
        {
            get { return this.AlgoSpotFindingConfig.MinSpotDiameterMm; }
            set { this.AlgoSpotFindingConfig.MinSpotDiameterMm = value; }
        }

        [Description("Determines how sensitive the spot tracking is. A higher value means that more spots are found.")]
        [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
        [DisplayName("Spot Tracking Sensitivity")]
        [SVCARCommon.SVUpDownUserControlAttribute("1", "10", "1")]
        [TypeConverter(typeof(SVCARCommon.RangeConverter))]
        public int SpotFindingSensitivity
        {
            get { return this.AlgoSpotFindingConfig.SpotFindingSensitivity; }
            set { this.AlgoSpotFindingConfig.SpotFindingSensitivity = value; }
        }

        /// <summary>
        /// The enum is MicroArrayRefPattern2.ShapeType, the same type the wrapped config persists
        /// under "SpotShape".
        /// </summary>
        [DisplayName("Spot Shape")]
        [Description("Shape to use for measuring spot features.")]
        public MicroArrayRefPattern2.ShapeType SpotShape
        {
            get { return this.AlgoSpotFindingConfig.SpotShape; }
            set { this.AlgoSpotFindingConfig.SpotShape = value; }
        }

        [Description("Criterium to determine how a found spot is selected.")]
        [DisplayName("Spot Preference")]
        public AlgoSpotFindingConfig.SpotSelectionPreference SelectionPreference
        {
            get { return this.AlgoSpotFindingConfig.SelectionPreference; }
            set { this.AlgoSpotFindingConfig.SelectionPreference = value; }
        }

        /// <summary>
        /// Unlike the wrapped class's own property, this one adds RangeConverter; the stored value
        /// is passed through unchanged.
        /// </summary>
        [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
        [SVCARCommon.SVUpDownUserControlAttribute("0.0", "1.0", "0.01")]
        [DisplayName("Minimum Circle Match Quality")]
        [TypeConverter(typeof(SVCARCommon.RangeConverter))]
        [Description("Minimum quality of a circle match to be checked.")]
        public double MinMatchQuality
        {
            get { return this.AlgoSpotFindingConfig.MinMatchQuality; }
            set { this.AlgoSpotFindingConfig.MinMatchQuality = value; }
        }

        /// <summary>
        /// Persists every setting of the wrapped config, including those this wrapper does not
        /// show, because the wrapped Save writes all its keys.
        /// </summary>
        public void Save()
        {
            this.AlgoSpotFindingConfig.Save();
        }
        #endregion
    }
}
