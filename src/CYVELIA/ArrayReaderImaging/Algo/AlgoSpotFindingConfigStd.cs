/*
 * Gives the property grid a reduced view of an AlgoSpotFindingConfig. Each shown property forwards
 * its get and set to the wrapped instance, so the two objects share one state and no value is kept
 * here. Hidden settings, such as the blobbing and circle detection switches, stay reachable only
 * through the wrapped object, and Save hands persistence to it.
 */
using System.ComponentModel;
using System.Drawing.Design;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.SVCARCommon;

namespace CYVELIA.ArrayReaderImaging.Algo
{
    public class AlgoSpotFindingConfigStd
    {
        /// <summary>
        /// These bounds of 1 and 10 match the up/down range on SpotFindingSensitivity; the
        /// forwarding setter passes values on as given.
        /// </summary>
        public static readonly int SPOT_FINDING_SENSITIVITY_MIN = 1;

        public static readonly int SPOT_FINDING_SENSITIVITY_MAX = 10;

        /// <summary>
        /// Set once by the constructor and hidden from the grid. If null is passed, the first
        /// property access throws NullReferenceException.
        /// </summary>
        [Browsable(false)]
        public AlgoSpotFindingConfig AlgoSpotFindingConfig { get; private set; }

        public AlgoSpotFindingConfigStd(AlgoSpotFindingConfig algoSpotFindingConfig)
        {
            this.AlgoSpotFindingConfig = algoSpotFindingConfig;
        }

        /// <summary>
        /// Goes through the wrapped eActive property, so any value other than Yes switches tracking
        /// off.
        /// </summary>
        [DisplayName("Spot Tracking Active?")]
        [Description("Indicates whether spot tracking is enabled.")]
        public eActive AlgoActive
        {
            get { return this.AlgoSpotFindingConfig.AlgoActive; }
            set { this.AlgoSpotFindingConfig.AlgoActive = value; }
        }

        [DisplayName("Min. Spot Tracking Diameter [mm]")]
        [SVUpDownUserControl("0", "10", "0.01")]
        [Description("Spots below this diameter are ignored")]
        [TypeConverter(typeof(RangeConverter))]
        [Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
        public double MinSpotDiameterMm
        {
            get { return this.AlgoSpotFindingConfig.MinSpotDiameterMm; }
            set { this.AlgoSpotFindingConfig.MinSpotDiameterMm = value; }
        }

        [DisplayName("Spot Tracking Sensitivity")]
        [Description("Determines how sensitive the spot tracking is. A higher value means that more spots are found.")]
        [TypeConverter(typeof(RangeConverter))]
        [Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
        [SVUpDownUserControl("1", "10", "1")]
        public int SpotFindingSensitivity
        {
            get { return this.AlgoSpotFindingConfig.SpotFindingSensitivity; }
            set { this.AlgoSpotFindingConfig.SpotFindingSensitivity = value; }
        }

        [DisplayName("Spot Shape")]
        [Description("Shape to use for measuring spot features.")]
        public MicroArrayRefPattern2.ShapeType SpotShape
        {
            get { return this.AlgoSpotFindingConfig.SpotShape; }
            set { this.AlgoSpotFindingConfig.SpotShape = value; }
        }

        [DisplayName("Spot Preference")]
        [Description("Criterium to determine how a found spot is selected.")]
        public AlgoSpotFindingConfig.SpotSelectionPreference SelectionPreference
        {
            get { return this.AlgoSpotFindingConfig.SelectionPreference; }
            set { this.AlgoSpotFindingConfig.SelectionPreference = value; }
        }

        /// <summary>
        /// Adds a RangeConverter that the wrapped property does not have; the stored field is the
        /// same.
        /// </summary>
        [DisplayName("Minimum Circle Match Quality")]
        [Description("Minimum quality of a circle match to be checked.")]
        [SVUpDownUserControl("0.0", "1.0", "0.01")]
        [TypeConverter(typeof(RangeConverter))]
        [Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
        public double MinMatchQuality
        {
            get { return this.AlgoSpotFindingConfig.MinMatchQuality; }
            set { this.AlgoSpotFindingConfig.MinMatchQuality = value; }
        }

        /// <summary>
        /// Writes through the wrapped config's XML file, so the wrapped instance must have been
        /// built with the XML constructor.
        /// </summary>
        public void Save()
        {
            this.AlgoSpotFindingConfig.Save();
        }
    }
}
