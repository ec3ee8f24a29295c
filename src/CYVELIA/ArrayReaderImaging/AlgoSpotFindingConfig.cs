/*
 * Holds the spot-finding settings in private fields and can load and save them under the
 * "MicroArraySpotFinding/Settings" section of an XML config file. The parameterless constructor
 * sets every default. The XML constructor chains to it first, then reads each key, passing the
 * value already in the field as the third argument. Save writes the same 18 keys back through the
 * file object kept by that constructor. Several switches appear twice: as a hidden bool property
 * and as a yes/no eActive property for a property grid, with both backed by the same field.
 */
using SVLib = CYVELIA.SVLib;
using SVAPI = CYVELIA.LORROLIO;
using System.ComponentModel;
using SVCARCommon = CYVELIA.SVCARCommon;
using System.Drawing.Design;
using System.Drawing;
using CYVELIA.ArrayReaderImaging.MicroArray;

namespace CYVELIA.ArrayReaderImaging
{
    public class AlgoSpotFindingConfig
    {        
#region private Member
        /// <summary>
        /// Assigned to XmlPath by both the reading constructor and Save before any key is touched,
        /// so every key resolves under this one section.
        /// </summary>
        const string m_xmlBasePath = "MicroArraySpotFinding/Settings";
        /// <summary>
        /// Set only by the XML constructor, so Save can only be used on instances built that way;
        /// it stays unassigned after parameterless construction.
        /// </summary>
        readonly SVLib.SVXMLConfigFile m_xmlFile;
        /// <summary>
        /// Shared backing field of Active and AlgoActive; writing either changes both.
        /// </summary>
        private bool m_active; 
        private double m_HistogramPerCent; // Histogram percents for gamma correction
        /// <summary>
        /// Default 1.
        /// </summary>
        private double m_SpotImageSubSampling; // Spot image size is determined by this factor

        
        /// <summary>
        /// Default 7, written only here and through the hidden property, and persisted under key
        /// "BinarizationThresholdOffsetPerc".
        /// </summary>
        private double m_BinarizationThresholdOffsetPerc;
        // Minimum spot finding constraints
        private int m_BkgAvgAreaPix; // Aperture for mean filter
        private int m_ApertureWidth; // Blobbing parameter
        /// <summary>
        /// Unsigned, so it is read and written as uint; default 50.
        /// </summary>
        private uint m_MinArea; // Blobbing parameter
        private double m_MinSpotDiameterMm; // Minimum spot diameter checking
        /// <summary>
        /// Default 5; the editor on the public property limits input to 1 to 10 in steps of 1.
        /// </summary>
        private int m_SpotFindingSensitivity; // Absolut sensitivity index  used to find spots

        /// <summary>
        /// Default CIRCLE.
        /// </summary>
        private MicroArrayRefPattern2.ShapeType m_SpotShape;

        /// <summary>
        /// Default Biggest.
        /// </summary>
        private SpotSelectionPreference m_SelectionPreference;
        /// <summary>
        /// Default Rectangle, and hidden from the property grid.
        /// </summary>
        private SpotInsideGridRectCriteria m_InsideGridRectCriteria;

        // Algorithm settings
        private bool m_BlobbingActive;
        /// <summary>
        /// Shared by CircleDetectionActive and UseCircleDetection.
        /// </summary>
        private bool m_CircleDetectionActive;
        // Special
        private bool m_MeanBeforeEdgeDetectionActive;
        /// <summary>
        /// Default 50; the editor offers 10 to 200 in steps of 10.
        /// </summary>
        private int m_CannyThreshold;
        /// <summary>
        /// Default 0.3, editable from 0.0 to 1.0.
        /// </summary>
        private double m_MinMatchQuality;
        /// <summary>
        /// Default 1.0, editable from 0.5 to 2.0.
        /// </summary>
        private double m_CircleMatchExponent;
        #endregion

        #region public
        /// <summary>
        /// Hidden from the property grid so that only the yes/no form AlgoActive is shown; code
        /// uses this bool form.
        /// </summary>
        [Browsable(false)]
        public bool Active
        {
            get { return m_active; }
            set { m_active = value; }
        }
        [DisplayName("Spot Tracking Active?")]
        [Description("Indicates whether spot tracking is enabled.")]
        public SVCARCommon.eActive AlgoActive
        {
            get { return m_active ? SVCARCommon.eActive.yes : SVCARCommon.eActive.no; }
            // Any value other than eActive.no maps to true, so eActive.yes, and any other enum
            // value, turns tracking on.
            set { m_active = value == SVCARCommon.eActive.no ? false : true; }
        }

        [Browsable(false)]
        public double BinarizationThresholdOffsetPerc
        {
            get { return m_BinarizationThresholdOffsetPerc; }
            set { m_BinarizationThresholdOffsetPerc = value; }
        }

        [Browsable(false)]
        public double SpotImageSubSampling
        {
            get { return m_SpotImageSubSampling; }
            set { m_SpotImageSubSampling = value; }
        }

        [Browsable(false)]
        public double HistogramPerCent
        {
            get { return m_HistogramPerCent; }
            set { m_HistogramPerCent = value; }
        }

        [Browsable(false)]
        public int BkgAvgAreaPix
        {
            get { return m_BkgAvgAreaPix; }
            set { m_BkgAvgAreaPix = value; }
        }

        [Browsable(false)]
        public int ApertureWidth
        {
            get { return m_ApertureWidth; }
            set { m_ApertureWidth = value; }
        }

        [Browsable(false)]
        public uint MinArea
        {
            get { return m_MinArea; }
            set { m_MinArea = value; }
        }

        /// <summary>
        /// The 0 to 10 range with step 0.01 is given only to the up-down editor; the setter stores
        /// whatever value it receives.
        /// </summary>
        [TypeConverter(typeof(SVCARCommon.RangeConverter))]
        [Description("Spots below this diameter are ignored")]
        [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
        [SVCARCommon.SVUpDownUserControlAttribute("0", "10", "0.01")]
        [DisplayName("Min. Spot Tracking Diameter [mm]")]
        public double MinSpotDiameterMm
        {
            get { return m_MinSpotDiameterMm; }
            set { m_MinSpotDiameterMm = value; }
        }

        /// <summary>
        /// The 1 to 10 range applies to the editor; values set from code are stored unchecked.
        /// </summary>
        [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
        [DisplayName("Spot Tracking Sensitivity")]
        [Description("Determines how sensitive the spot tracking is. A higher value means that more spots are found.")]
        [SVCARCommon.SVUpDownUserControlAttribute("1", "10", "1")]
        [TypeConverter(typeof(SVCARCommon.RangeConverter))]
        public int SpotFindingSensitivity
        {
            get { return m_SpotFindingSensitivity; }
            set { m_SpotFindingSensitivity = value; }
        }

        [Description("Shape to use for measuring spot features.")]
        [DisplayName("Spot Shape")]
        public MicroArrayRefPattern2.ShapeType SpotShape
        {
            get { return m_SpotShape; }
            set { m_SpotShape = value; }
        }

        [Description("Criterium to determine how a found spot is selected.")]
        [DisplayName("Spot Preference")]
        public SpotSelectionPreference SelectionPreference
        {
            get { return m_SelectionPreference; }
            set { m_SelectionPreference = value; }
        }

        [Browsable(false)]
        public SpotInsideGridRectCriteria InsideGridRectCriteria
        {
            get { return m_InsideGridRectCriteria; }
            set { m_InsideGridRectCriteria = value; }
        }

        [Browsable(false)]
        public bool BlobbingActive
        {
            get { return m_BlobbingActive; }
            set { m_BlobbingActive = value; }
        }

        /// <summary>
        /// Unlike the other yes/no wrappers, this one goes through the BlobbingActive property
        /// rather than the field; the effect is the same because that setter only assigns.
        /// </summary>
        [DisplayName("Use Blobbing")]
        [Description("Determines if blobbing should be used to find spots.")]
        public SVCARCommon.eActive UseBlobbing
        {
            get { return BlobbingActive ? SVCARCommon.eActive.yes : SVCARCommon.eActive.no; }
            // Everything except eActive.no enables blobbing.
            set { BlobbingActive = value == SVCARCommon.eActive.no ? false : true; }
        }

        [Browsable(false)]
        public bool CircleDetectionActive
        {
            get { return m_CircleDetectionActive; }
            set { m_CircleDetectionActive = value; }
        }

        [DisplayName("Use Circle Detection")]
        [Description("Determines if special circle detection is used to find spots.")]
        public SVCARCommon.eActive UseCircleDetection
        {
            get { return m_CircleDetectionActive ? SVCARCommon.eActive.yes : SVCARCommon.eActive.no; }
            set { m_CircleDetectionActive = value == SVCARCommon.eActive.no ? false : true; }
        }

        [Browsable(false)]
        public bool MeanBeforeEdgeDetectionActive
        {
            get { return m_MeanBeforeEdgeDetectionActive; }
            set { m_MeanBeforeEdgeDetectionActive = value; }
        }
        /// <summary>
        /// Same mapping as the other wrappers: only eActive.no yields false.
        /// </summary>
        [DisplayName("Use Mean Before Edge Detection")]
        [Description("Determines if a mean filter is used before before edge detection.")]
        public SVCARCommon.eActive UseMeanBeforeEdgeDetection
        {
            get { return m_MeanBeforeEdgeDetectionActive ? SVCARCommon.eActive.yes : SVCARCommon.eActive.no; }
            set { m_MeanBeforeEdgeDetectionActive = (value == SVCARCommon.eActive.no) ? false : true; }
        }
        /// <summary>
        /// This property carries no RangeConverter, unlike the other ranged numeric properties
        /// here.
        /// </summary>
        [Description("Threshold for edge detection before circle matching.")]
        [DisplayName("Edge detection threshold")]
        [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
        [SVCARCommon.SVUpDownUserControlAttribute("10", "200", "10")]
        public int CannyThreshold
        {
            get { return m_CannyThreshold; }
            set { m_CannyThreshold = value; }
        }

        [SVCARCommon.SVUpDownUserControlAttribute("0.0", "1.0", "0.01")]
        [Description("Minimum quality of a circle match to be checked.")]
        [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
        [DisplayName("Minimum Circle Match Quality")]
        public double MinMatchQuality
        {
            get { return m_MinMatchQuality; }
            set { m_MinMatchQuality = value; }
        }

        /// <summary>
        /// The editor steps 0.5 to 2.0 by 0.1; the default of 1.0 lies in the middle of that range.
        /// </summary>
        [SVCARCommon.SVUpDownUserControlAttribute("0.5", "2.0", "0.1")]
        [Description("Exponent of diameter for weighting in circle matching.")]
        [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
        [DisplayName("Circle Match Exponent")]
        [TypeConverter(typeof(SVCARCommon.RangeConverter))]
        public double CircleMatchExponent
        {
            get { return m_CircleMatchExponent; }
            set { m_CircleMatchExponent = value; }
        }
        #endregion

        /// <summary>
        /// Persisted as the enum type under key "SelectionPreference"; a name change or reorder
        /// affects what Read returns for saved files.
        /// </summary>
        public enum SpotSelectionPreference
        {
            Biggest,
            Compactest,
            Smallest
        };

        /// <summary>
        /// Persisted under key "InsideGridRectCriteria"; only Center and Rectangle exist.
        /// </summary>
        public enum SpotInsideGridRectCriteria
        {
            Center,
            Rectangle
        };

        /// <summary>
        /// Some defaults go through properties and some straight to fields; both routes end in the
        /// same field, because every setter here only assigns.
        /// </summary>
        public AlgoSpotFindingConfig()
        {
            m_active = false;
            HistogramPerCent = 10;
            BkgAvgAreaPix = 10;
            m_BinarizationThresholdOffsetPerc = 7;
            SpotImageSubSampling = 1;
            
            // Settings for blob analysis
            ApertureWidth = 3;
            MinArea = 50;
            MinSpotDiameterMm = 0.1;
            SpotFindingSensitivity = 5;
            
            // SpotReferencePattern
            SpotShape = MicroArrayRefPattern2.ShapeType.CIRCLE;
            
            SelectionPreference = SpotSelectionPreference.Biggest;
            InsideGridRectCriteria = SpotInsideGridRectCriteria.Rectangle;

            m_BlobbingActive = true;
            m_CircleDetectionActive = true;
            m_MeanBeforeEdgeDetectionActive = false;
            m_CannyThreshold = 50;
            m_MinMatchQuality = 0.3;
            m_CircleMatchExponent = 1.0;
        }

        

        /// <summary>
        /// Because ": this()" runs first, each Read receives the field's default as its third
        /// argument, for example 50 for "CannyThreshold" and 0.3 for "MinMatchQuality". When adding
        /// a setting, give it a default above and add a Read here and a Write in Save under the
        /// same key string.
        /// </summary>
        public AlgoSpotFindingConfig(SVLib.SVXMLConfigFile xmlFile)
            : this()
        {
            m_xmlFile = xmlFile;
            // The section path must be set before the first Read so that the keys resolve under
            // "MicroArraySpotFinding/Settings".
            m_xmlFile.XmlPath = m_xmlBasePath;
            // Argument values are evaluated before the call, so the property getters used as the
            // third argument in the lines below yield the defaults set by the parameterless
            // constructor, not the value being read.
            m_xmlFile.Read<bool>("Active", out m_active, m_active);
            m_xmlFile.Read<int>("BkgAvgAreaPix", out m_BkgAvgAreaPix, BkgAvgAreaPix);
            m_xmlFile.Read<double>("HistogramPerCent", out m_HistogramPerCent, HistogramPerCent);
            m_xmlFile.Read<double>("BinarizationThresholdOffsetPerc", out m_BinarizationThresholdOffsetPerc, BinarizationThresholdOffsetPerc);
            m_xmlFile.Read<double>("SpotImageSubSampling", out m_SpotImageSubSampling, SpotImageSubSampling);
            m_xmlFile.Read<int>("ApertureWidth", out m_ApertureWidth, ApertureWidth);
            m_xmlFile.Read<uint>("MinArea", out m_MinArea, MinArea);
            m_xmlFile.Read<double>("MinSpotDiameterMm", out m_MinSpotDiameterMm, MinSpotDiameterMm);
            m_xmlFile.Read<int>("SpotFindingSensitivity", out m_SpotFindingSensitivity, SpotFindingSensitivity);
            m_xmlFile.Read<MicroArrayRefPattern2.ShapeType>("SpotShape", out m_SpotShape, SpotShape);
            m_xmlFile.Read<SpotSelectionPreference>("SelectionPreference", out m_SelectionPreference, SelectionPreference);
            m_xmlFile.Read<SpotInsideGridRectCriteria>("InsideGridRectCriteria", out m_InsideGridRectCriteria, InsideGridRectCriteria);
            m_xmlFile.Read<bool>("BlobbingActive", out m_BlobbingActive, m_BlobbingActive);
            m_xmlFile.Read<bool>("CircleDetectionActive", out m_CircleDetectionActive, m_CircleDetectionActive);
            m_xmlFile.Read<bool>("MeanBeforeEdgeDetectionActive", out m_MeanBeforeEdgeDetectionActive, m_MeanBeforeEdgeDetectionActive);
            m_xmlFile.Read<int>("CannyThreshold", out m_CannyThreshold, m_CannyThreshold);
            m_xmlFile.Read<double>("MinMatchQuality", out m_MinMatchQuality, m_MinMatchQuality);
            m_xmlFile.Read<double>("CircleMatchExponent", out m_CircleMatchExponent, m_CircleMatchExponent);
        }

        /// <summary>
        /// Writes the same 18 keys, with the same types, as the constructor reads, so a Save
        /// followed by a reload restores every setting.
        /// </summary>
        public void Save()
        {
            // XmlPath is state held on the file object, so it is set again here rather than
            // trusted from construction time.
            m_xmlFile.XmlPath = m_xmlBasePath;
            m_xmlFile.Write<bool>("Active", m_active);
            m_xmlFile.Write<int>("BkgAvgAreaPix", m_BkgAvgAreaPix);
            m_xmlFile.Write<double>("HistogramPerCent", m_HistogramPerCent);
            m_xmlFile.Write<double>("BinarizationThresholdOffsetPerc", m_BinarizationThresholdOffsetPerc);
            m_xmlFile.Write<double>("SpotImageSubSampling", m_SpotImageSubSampling);
            m_xmlFile.Write<int>("ApertureWidth", m_ApertureWidth);
            m_xmlFile.Write<uint>("MinArea", m_MinArea);
            m_xmlFile.Write<double>("MinSpotDiameterMm", m_MinSpotDiameterMm);
            m_xmlFile.Write<int>("SpotFindingSensitivity", m_SpotFindingSensitivity);
            m_xmlFile.Write<MicroArrayRefPattern2.ShapeType>("SpotShape", m_SpotShape);
            m_xmlFile.Write<SpotSelectionPreference>("SelectionPreference", m_SelectionPreference);
            m_xmlFile.Write<SpotInsideGridRectCriteria>("InsideGridRectCriteria", m_InsideGridRectCriteria);
            m_xmlFile.Write<bool>("BlobbingActive", m_BlobbingActive);
            m_xmlFile.Write<bool>("CircleDetectionActive", m_CircleDetectionActive);
            m_xmlFile.Write<bool>("MeanBeforeEdgeDetectionActive", m_MeanBeforeEdgeDetectionActive);
            m_xmlFile.Write<int>("CannyThreshold", m_CannyThreshold);
            m_xmlFile.Write<double>("MinMatchQuality", m_MinMatchQuality);
            m_xmlFile.Write<double>("CircleMatchExponent", m_CircleMatchExponent);
        }
    }
}
