/*
 * Presents a SpotAnalysisConfigSet as property-grid rows using System.ComponentModel attributes
 * for category, display name, description, editor and converter. ConfigSetProxy passes its one
 * config object to two child proxies, so all three wrap the same set.
 * ReferencePatternDetectionProxy holds no values of its own: each getter reads the wrapped
 * orientation-detection settings, and each setter writes them back. Its properties convert between
 * display enums and the config's booleans, blob-method flags and fitting method.
 */
using System.ComponentModel;
using System.Drawing.Design;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.SVCARCommon;
using CYVELIA.SVReader.Modes.TeachIn.Helper;
using BlobMethod = CYVELIA.ArrayReaderImaging.BlobMethod;
using ReferencePatternFittingMethod = CYVELIA.ArrayReaderImaging.ReferencePatternFittingMethod;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.SpotAnalysis.Model
{
    internal class ConfigSetProxy
    {
        private readonly SpotAnalysisConfigSet _cfg;
        /// <summary>
        /// Hidden from the grid so that callers can reach the wrapped set without it showing up as
        /// an editable row.
        /// </summary>
        [Browsable(false)]
        public SpotAnalysisConfigSet Config
        {
            get { return _cfg; }
        }

        public ConfigSetProxy(SpotAnalysisConfigSet cfg)
        {
            _cfg = cfg;

            // Both child proxies receive the same cfg that was passed to this constructor, so an
            // edit made through either one changes this proxy's Config as well.
            ReferencePatternDetection = new ReferencePatternDetectionProxy(cfg);
            SpotTracking = new SpotTrackingProxy(cfg);
        }

        [TypeConverter(typeof(EmptyConfigConverter))]
        [Category("Image Processing Configuration")]
        [DisplayName("Reference Pattern Detection")]
        public ReferencePatternDetectionProxy ReferencePatternDetection { get; private set; }

        [Category("Image Processing Configuration")]
        [TypeConverter(typeof(EmptyConfigConverter))]
        [DisplayName("Automated Spot Tracking")]
        public SpotTrackingProxy SpotTracking { get; private set; }
    }

    internal class ReferencePatternDetectionProxy
    {
        private readonly SpotAnalysisConfigSet _cfg;
        [Browsable(false)]
        public SpotAnalysisConfigSet Config
        {
            get { return _cfg; }
        }

        public ReferencePatternDetectionProxy(SpotAnalysisConfigSet cfg)
        {
            _cfg = cfg;
        }

        [DisplayName("Reference Pattern Detection")]
        [Description("Defines if the selected pattern of reference spots should be tracked automatically. Active: A grid is placed on the microarray to enable automated spot finding whereas each spot is located within one grid box. The positioning of the grid is based on the selected reference points. Inactive: No grid is placed on the microarray. The microarray spots will not be tracked. No spot analysis is performed. The images of the microarray will be stored without analysis.")]
        public EnumIsActive ReferencePatternDetection
        {
            // The boolean Active flag maps to a two-state enum: true reads as Active and false
            // reads as Inactive.
            get { return _cfg.AlgoOrientationDetectionConfig.Active ? EnumIsActive.Active : EnumIsActive.Inactive; }
            set { _cfg.AlgoOrientationDetectionConfig.Active = value == EnumIsActive.Active; }
        }

        [Description("Defines the method that should be used for the detection of the reference points. Object: Spot finding algorithm searches for segmented areas in the image. Circle: Spot finding algorithm searches for circular contours in the image. Both: Object and circle detection are used for reference spot detection.")]
        [DisplayName("Reference Spot Detection Method")]
        public EnumSpotDetectionMethod ReferenceSpotDetectionMethod
        {
            get
            {
                // Detection is stored as two independent flags, Classic and HoughCircle, which
                // this property folds into a single choice.
                var objectUsed = _cfg.AlgoOrientationDetectionConfig.GetBlobMethodUsed(BlobMethod.Classic);
                var circleUsed = _cfg.AlgoOrientationDetectionConfig.GetBlobMethodUsed(BlobMethod.HoughCircle);
                // The circle flag is checked first. Classic only, or neither flag set, both read
                // as Object. HoughCircle alone reads as Circle. Both flags set read as
                // ObjectAndCircle.
                if (circleUsed)
                {
                    if (objectUsed)
                    {
                        return EnumSpotDetectionMethod.ObjectAndCircle;
                    }
                    return EnumSpotDetectionMethod.Circle;
                }
                return EnumSpotDetectionMethod.Object;
            }
            set
            {
                // Both flags are always written, so each choice clears the flag it does not use.
                // Object sets Classic true and HoughCircle false. ObjectAndCircle sets both true.
                // None of the choices clears both flags.
                _cfg.AlgoOrientationDetectionConfig.SetBlobMethodUsed(BlobMethod.HoughCircle, value == EnumSpotDetectionMethod.Circle || value == EnumSpotDetectionMethod.ObjectAndCircle);
                _cfg.AlgoOrientationDetectionConfig.SetBlobMethodUsed(BlobMethod.Classic, value == EnumSpotDetectionMethod.Object || value == EnumSpotDetectionMethod.ObjectAndCircle);
            }
        }

        [Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
        [SVUpDownUserControl("1", "2", "1")]
        [DisplayName("Circle Detection Sensitivity")]
        [TypeConverter(typeof(RangeConverter))]
        [Description("Applies for Reference Spot Detection Method “Circle” if “Circle” or both” is selected as the reference spot detection algorithm. Defines the quality of the circle contour in the image that should be applied for automated reference spot finding. Range: 1-2")]
        public int HoughCircleSensitivitySlider
        {
            get { return _cfg.AlgoOrientationDetectionConfig.HoughCircleSensitivitySlider; }
            set { _cfg.AlgoOrientationDetectionConfig.HoughCircleSensitivitySlider = value; }
        }

        [DisplayName("Reference Pattern Matching Method")]
        [Description("Defines the method that should be used to match the defined pattern of reference spots with the actual detected reference spots. Classic: all defined reference points need to be present and detected by the software to successfully place the grid and perform spot analysis. Advanced: not all defined reference points need to be present and detected by the software to successfully place the grid and perform spot analysis")]
        public EnumPatternMatchingMethod ReferencePatternMatchingMethod
        {
            get
            {
                var method = _cfg.AlgoOrientationDetectionConfig.RefPatternFittingMethod;
                // Any fitting method other than Classic reads as Advanced.
                return method == ReferencePatternFittingMethod.Classic ? EnumPatternMatchingMethod.Classic : EnumPatternMatchingMethod.Advanced;
            }
            set
            {
                // Only Classic or Advanced is ever written back, so saving a value that was read
                // as Advanced stores Advanced.
                _cfg.AlgoOrientationDetectionConfig.RefPatternFittingMethod = value == EnumPatternMatchingMethod.Classic ? ReferencePatternFittingMethod.Classic : ReferencePatternFittingMethod.Advanced;
            }
        }

        /// <summary>
        /// These enums serve only for display. Each property converts them explicitly, so their
        /// numeric order is never stored in the config.
        /// </summary>
        public enum EnumIsActive
        {
            Active,
            Inactive
        }

        public enum EnumSpotDetectionMethod
        {
            Object,
            Circle,
            ObjectAndCircle
        }

        public enum EnumPatternMatchingMethod
        {
            Classic,
            Advanced
        }
    }
}
