/*
 * Holds the spot tracking settings, shows them in a property grid and stores them in an XML config
 * file. Each setting is a private field behind a property; settings meant only for code are hidden
 * with Browsable(false), and several bool fields get a second eActive Yes/No property so the grid
 * shows a drop-down. The parameterless constructor sets defaults. The XML constructor runs it,
 * then reads every key with that default at hand. Save writes the same keys back through the file
 * given to the XML constructor.
 */
using System.ComponentModel;
using System.Drawing.Design;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.SVCARCommon;
using CYVELIA.SVLib;

namespace CYVELIA.ArrayReaderImaging.Algo
{
	public class AlgoSpotFindingConfig
	{
		/// <summary>
		/// How a found spot is chosen. Biggest is pinned to 0, so Compactest is 1 and Smallest is
		/// 2; the constructor's default is Biggest.
		/// </summary>
		public enum SpotSelectionPreference
		{
			Biggest = 0,
			Compactest,
			Smallest
		}

		/// <summary>
		/// Base path set on the XML file before each block of reads and writes, so all 18 keys are
		/// handled under it.
		/// </summary>
		private const string m_xmlBasePath = "MicroArraySpotFinding/Settings";

		/// <summary>
		/// Assigned only by the XML constructor; after the parameterless constructor it stays null,
		/// so Save needs an instance built from a file.
		/// </summary>
		private readonly SVXMLConfigFile m_xmlFile;

		/// <summary>
		/// The parameterless constructor leaves this at false, so a fresh config is inactive unless
		/// the file's Active key says otherwise.
		/// </summary>
		private bool m_active = false;

		private double m_HistogramPerCent;

		private double m_SpotImageSubSampling;

		private double m_BinarizationThresholdOffsetPerc;

		private int m_BkgAvgAreaPix;

		private int m_ApertureWidth;

		private uint m_MinArea;

		private double m_MinSpotDiameterMm;

		private int m_SpotFindingSensitivity;

		private MicroArrayRefPattern2.ShapeType m_SpotShape;

		private SpotSelectionPreference m_SelectionPreference;

		private SpotInsideGridRectCriteria m_InsideGridRectCriteria;

		private bool m_BlobbingActive;

		private bool m_CircleDetectionActive;

		private bool m_MeanBeforeEdgeDetectionActive;

		private int m_CannyThreshold;

		private double m_MinMatchQuality;

		private double m_CircleMatchExponent;

		/// <summary>
		/// Raw flag behind AlgoActive; hidden from the grid so only the Yes/No view is edited
		/// there.
		/// </summary>
		[Browsable(false)]
		public bool Active
		{
			get
			{
				return this.m_active;
			}
			set
			{
				this.m_active = value;
			}
		}

		/// <summary>
		/// Both this and Active read and write m_active. The setter maps eActive.Yes to true and
		/// every other value to false.
		/// </summary>
		[DisplayName("Spot Tracking Active?")]
		[Description("Indicates whether spot tracking is enabled.")]
		public eActive AlgoActive
		{
			get
			{
				if (!this.m_active)
				{
					return eActive.No;
				}
				return eActive.Yes;
			}
			set
			{
				this.m_active = (value == eActive.Yes);
			}
		}

		/// <summary>
		/// Hidden from the grid. The constructor sets its default of 7.0 on the field directly,
		/// which has the same effect as this setter.
		/// </summary>
		[Browsable(false)]
		public double BinarizationThresholdOffsetPerc
		{
			get
			{
				return this.m_BinarizationThresholdOffsetPerc;
			}
			set
			{
				this.m_BinarizationThresholdOffsetPerc = value;
			}
		}

		[Browsable(false)]
		public double SpotImageSubSampling
		{
			get
			{
				return this.m_SpotImageSubSampling;
			}
			set
			{
				this.m_SpotImageSubSampling = value;
			}
		}

		[Browsable(false)]
		public double HistogramPerCent
		{
			get
			{
				return this.m_HistogramPerCent;
			}
			set
			{
				this.m_HistogramPerCent = value;
			}
		}

		[Browsable(false)]
		public int BkgAvgAreaPix
		{
			get
			{
				return this.m_BkgAvgAreaPix;
			}
			set
			{
				this.m_BkgAvgAreaPix = value;
			}
		}

		[Browsable(false)]
		public int ApertureWidth
		{
			get
			{
				return this.m_ApertureWidth;
			}
			set
			{
				this.m_ApertureWidth = value;
			}
		}

		[Browsable(false)]
		public uint MinArea
		{
			get
			{
				return this.m_MinArea;
			}
			set
			{
				this.m_MinArea = value;
			}
		}

		/// <summary>
		/// The up/down attribute limits editing in the grid to 0 to 10 in steps of 0.01, while the
		/// setter itself stores any value. Default is 0.1.
		/// </summary>
		[DisplayName("Min. Spot Tracking Diameter [mm]")]
		[Description("Spots below this diameter are ignored")]
		[SVUpDownUserControl("0", "10", "0.01")]
		[TypeConverter(typeof(RangeConverter))]
		[Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
		public double MinSpotDiameterMm
		{
			get
			{
				return this.m_MinSpotDiameterMm;
			}
			set
			{
				this.m_MinSpotDiameterMm = value;
			}
		}

		/// <summary>
		/// Edited in the grid from 1 to 10 in whole steps, with a default of 5. The same range is
		/// published as constants in AlgoSpotFindingConfigStd.
		/// </summary>
		[DisplayName("Spot Tracking Sensitivity")]
		[Description("Determines how sensitive the spot tracking is. A higher value means that more spots are found.")]
		[SVUpDownUserControl("1", "10", "1")]
		[Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(RangeConverter))]
		public int SpotFindingSensitivity
		{
			get
			{
				return this.m_SpotFindingSensitivity;
			}
			set
			{
				this.m_SpotFindingSensitivity = value;
			}
		}

		[DisplayName("Spot Shape")]
		[Description("Shape to use for measuring spot features.")]
		public MicroArrayRefPattern2.ShapeType SpotShape
		{
			get
			{
				return this.m_SpotShape;
			}
			set
			{
				this.m_SpotShape = value;
			}
		}

		[DisplayName("Spot Preference")]
		[Description("Criterium to determine how a found spot is selected.")]
		public SpotSelectionPreference SelectionPreference
		{
			get
			{
				return this.m_SelectionPreference;
			}
			set
			{
				this.m_SelectionPreference = value;
			}
		}

		[Browsable(false)]
		public SpotInsideGridRectCriteria InsideGridRectCriteria
		{
			get
			{
				return this.m_InsideGridRectCriteria;
			}
			set
			{
				this.m_InsideGridRectCriteria = value;
			}
		}

		[Browsable(false)]
		public bool BlobbingActive
		{
			get
			{
				return this.m_BlobbingActive;
			}
			set
			{
				this.m_BlobbingActive = value;
			}
		}

		/// <summary>
		/// Unlike the other Yes/No views, this one goes through the BlobbingActive property instead
		/// of the field, with the same result because that property only assigns.
		/// </summary>
		[DisplayName("Use Blobbing")]
		[Description("Determines if blobbing should be used to find spots.")]
		public eActive UseBlobbing
		{
			get
			{
				if (!this.BlobbingActive)
				{
					return eActive.No;
				}
				return eActive.Yes;
			}
			set
			{
				this.BlobbingActive = (value == eActive.Yes);
			}
		}

		[Browsable(false)]
		public bool CircleDetectionActive
		{
			get
			{
				return this.m_CircleDetectionActive;
			}
			set
			{
				this.m_CircleDetectionActive = value;
			}
		}

		[DisplayName("Use Circle Detection")]
		[Description("Determines if special circle detection is used to find spots.")]
		public eActive UseCircleDetection
		{
			get
			{
				if (!this.m_CircleDetectionActive)
                {
					return eActive.No;
                }
				return eActive.Yes;
			}
			set
			{
				this.m_CircleDetectionActive = (value == eActive.Yes);
			}
		}

		[Browsable(false)]
		public bool MeanBeforeEdgeDetectionActive
		{
			get
			{
				return this.m_MeanBeforeEdgeDetectionActive;
			}
			set
			{
				this.m_MeanBeforeEdgeDetectionActive = value;
			}
		}

		[DisplayName("Use Mean Before Edge Detection")]
		[Description("Determines if a mean filter is used before before edge detection.")]
		public eActive UseMeanBeforeEdgeDetection
		{
			get
			{
				if (!this.m_MeanBeforeEdgeDetectionActive)
				{
					return eActive.No;
				}
				return eActive.Yes;
			}
			set
			{
				this.m_MeanBeforeEdgeDetectionActive = (value == eActive.Yes);
			}
		}

		/// <summary>
		/// Grid range is 10 to 200 in steps of 10, with a default of 50; the value is stored under
		/// the key CannyThreshold.
		/// </summary>
		[DisplayName("Edge detection threshold")]
		[SVUpDownUserControl("10", "200", "10")]
		[Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
		[Description("Threshold for edge detection before circle matching.")]
		public int CannyThreshold
		{
			get
			{
				return this.m_CannyThreshold;
			}
			set
			{
				this.m_CannyThreshold = value;
			}
		}

		[SVUpDownUserControl("0.0", "1.0", "0.01")]
		[DisplayName("Minimum Circle Match Quality")]
		[Description("Minimum quality of a circle match to be checked.")]
		[Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
		public double MinMatchQuality
		{
			get
			{
				return this.m_MinMatchQuality;
			}
			set
			{
				this.m_MinMatchQuality = value;
			}
		}

		/// <summary>
		/// Grid range is 0.5 to 2.0 in steps of 0.1, with a default of 1.0.
		/// </summary>
		[SVUpDownUserControl("0.5", "2.0", "0.1")]
		[Description("Exponent of diameter for weighting in circle matching.")]
		[TypeConverter(typeof(RangeConverter))]
		[Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
		[DisplayName("Circle Match Exponent")]
		public double CircleMatchExponent
		{
			get
			{
				return this.m_CircleMatchExponent;
			}
			set
			{
				this.m_CircleMatchExponent = value;
			}
		}

		/// <summary>
		/// Sets the defaults. The first group goes through property setters and the last six
		/// through fields; both paths only assign, so the outcome is the same. The XML constructor
		/// depends on these values being in place.
		/// </summary>
		public AlgoSpotFindingConfig()
		{
			this.HistogramPerCent = 10.0;
            this.BkgAvgAreaPix = 10;
            this.m_BinarizationThresholdOffsetPerc = 7.0;
            this.SpotImageSubSampling = 1.0;
            this.ApertureWidth = 3;
            this.MinArea = 50u;
            this.MinSpotDiameterMm = 0.1;
            this.SpotFindingSensitivity = 5;
            this.SpotShape = MicroArrayRefPattern2.ShapeType.CIRCLE;
            this.SelectionPreference = SpotSelectionPreference.Biggest;
            this.InsideGridRectCriteria = SpotInsideGridRectCriteria.Rectangle;

            m_BlobbingActive = true;
			m_CircleDetectionActive = true;
			m_MeanBeforeEdgeDetectionActive = false;
			m_CannyThreshold = 50;
			m_MinMatchQuality = 0.3;
			m_CircleMatchExponent = 1.0;
		}

		/// <summary>
		/// Runs this() first, so every field already holds its default, and that default is passed
		/// as the third argument of each Read next to the out target. Reading writes straight into
		/// the fields and bypasses the setters.
		/// </summary>
		public AlgoSpotFindingConfig(SVXMLConfigFile xmlFile)
			: this()
		{
			this.m_xmlFile = xmlFile;

			// Must come before the reads, since they all use this same file object and its current
			// path.
			this.m_xmlFile.XmlPath = m_xmlBasePath;

			this.m_xmlFile.Read<bool>("Active", out m_active, this.m_active);
			this.m_xmlFile.Read<int>("BkgAvgAreaPix", out this.m_BkgAvgAreaPix, this.BkgAvgAreaPix);
			this.m_xmlFile.Read<double>("HistogramPerCent", out this.m_HistogramPerCent, this.HistogramPerCent);
			this.m_xmlFile.Read<double>("BinarizationThresholdOffsetPerc", out this.m_BinarizationThresholdOffsetPerc, this.BinarizationThresholdOffsetPerc);
			this.m_xmlFile.Read<double>("SpotImageSubSampling", out this.m_SpotImageSubSampling, this.SpotImageSubSampling);
			this.m_xmlFile.Read<int>("ApertureWidth", out this.m_ApertureWidth, this.ApertureWidth);
			this.m_xmlFile.Read<uint>("MinArea", out this.m_MinArea, this.MinArea);
			this.m_xmlFile.Read<double>("MinSpotDiameterMm", out this.m_MinSpotDiameterMm, this.MinSpotDiameterMm);
			this.m_xmlFile.Read<int>("SpotFindingSensitivity", out this.m_SpotFindingSensitivity, this.SpotFindingSensitivity);
			this.m_xmlFile.Read<MicroArrayRefPattern2.ShapeType>("SpotShape", out this.m_SpotShape, this.SpotShape);
			this.m_xmlFile.Read<SpotSelectionPreference>("SelectionPreference", out this.m_SelectionPreference, this.SelectionPreference);
			this.m_xmlFile.Read<SpotInsideGridRectCriteria>("InsideGridRectCriteria", out this.m_InsideGridRectCriteria, this.InsideGridRectCriteria);

			m_xmlFile.Read<bool>("BlobbingActive", out m_BlobbingActive, m_BlobbingActive);
			m_xmlFile.Read<bool>("CircleDetectionActive", out m_CircleDetectionActive, m_CircleDetectionActive);
			m_xmlFile.Read<bool>("MeanBeforeEdgeDetectionActive", out m_MeanBeforeEdgeDetectionActive, m_MeanBeforeEdgeDetectionActive);
			m_xmlFile.Read<int>("CannyThreshold", out m_CannyThreshold, m_CannyThreshold);
			m_xmlFile.Read<double>("MinMatchQuality", out m_MinMatchQuality, m_MinMatchQuality);
			m_xmlFile.Read<double>("CircleMatchExponent", out m_CircleMatchExponent, m_CircleMatchExponent);
		}

		/// <summary>
		/// Writes the same 18 keys with the same types that the XML constructor reads, so saving
		/// and then reloading gives back the same values. A new setting has to be added here, in
		/// that constructor and to the defaults. XmlPath is set again so the writes go under the
		/// base path whatever path the file object holds at the time of the call.
		/// </summary>
		public void Save()
		{
			this.m_xmlFile.XmlPath = m_xmlBasePath;

			this.m_xmlFile.Write<bool>("Active", this.m_active);
			this.m_xmlFile.Write<int>("BkgAvgAreaPix", this.m_BkgAvgAreaPix);
			this.m_xmlFile.Write<double>("HistogramPerCent", this.m_HistogramPerCent);
			this.m_xmlFile.Write<double>("BinarizationThresholdOffsetPerc", this.m_BinarizationThresholdOffsetPerc);
			this.m_xmlFile.Write<double>("SpotImageSubSampling", this.m_SpotImageSubSampling);
			this.m_xmlFile.Write<int>("ApertureWidth", this.m_ApertureWidth);
			this.m_xmlFile.Write<uint>("MinArea", this.m_MinArea);
			this.m_xmlFile.Write<double>("MinSpotDiameterMm", this.m_MinSpotDiameterMm);
			this.m_xmlFile.Write<int>("SpotFindingSensitivity", this.m_SpotFindingSensitivity);
			this.m_xmlFile.Write<MicroArrayRefPattern2.ShapeType>("SpotShape", this.m_SpotShape);
			this.m_xmlFile.Write<SpotSelectionPreference>("SelectionPreference", this.m_SelectionPreference);
			this.m_xmlFile.Write<SpotInsideGridRectCriteria>("InsideGridRectCriteria", this.m_InsideGridRectCriteria);

			this.m_xmlFile.Write<bool>("BlobbingActive", m_BlobbingActive);
			this.m_xmlFile.Write<bool>("CircleDetectionActive", m_CircleDetectionActive);
			this.m_xmlFile.Write<bool>("MeanBeforeEdgeDetectionActive", m_MeanBeforeEdgeDetectionActive);
			this.m_xmlFile.Write<int>("CannyThreshold", m_CannyThreshold);
			this.m_xmlFile.Write<double>("MinMatchQuality", m_MinMatchQuality);
			this.m_xmlFile.Write<double>("CircleMatchExponent", m_CircleMatchExponent);
		}

		/// <summary>
		/// Center is pinned to 0 and Rectangle follows as 1. The constructor's default is
		/// Rectangle, and the setting is hidden from the grid.
		/// </summary>
		public enum SpotInsideGridRectCriteria
		{
			Center = 0,
			Rectangle
		}
	}
}
