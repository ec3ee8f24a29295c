/*
 * Settings for the microarray spot analysis: the enable flag, spot and background diameters in mm,
 * background and spot threshold percentages and the auto-adjust option. When built with an XML
 * config file, it reads them under MicroArrayAnalysis/Settings; Save writes them back. The
 * property attributes expose them for editing in a property grid.
 */
using System.Drawing.Design;
using System.ComponentModel;

using CYVELIA.SVLib;
using CYVELIA.SVCARCommon;

namespace CYVELIA.ArrayReaderImaging
{
    public class AlgoArrayAnalysisConfig
    {
        #region Members
        private bool m_active=true;

        /// <summary>
        /// Zero, the default, turns the background threshold off, because Analyze applies it only
        /// when the value is above zero.
        /// </summary>
        private double m_MinBkgThresholdPerc;
	/// <summary>
	/// 100 turns the spot threshold off, because Analyze applies it only when the rounded value is
	/// below 100.
	/// </summary>
	private double m_MaxSpotThresholdPerc = 100;

        /// <summary>
        /// Analyze throws if this exceeds m_MaxSpotSizeMm. At 100 pix/mm these defaults give 15 and
        /// 30 pixels.
        /// </summary>
        private double m_MinSpotSizeMm = 0.15;
        private double m_MaxSpotSizeMm = 0.3;


        private bool m_AutoAdjustAnalysisDiameter;
        private int m_AutoAdjustTolerancePercentage = 10;

        private const string m_xmlBasePath = "MicroArrayAnalysis/Settings";
        private readonly SVXMLConfigFile m_xmlFile;
        #endregion
        
	#region CTOR
	/// <summary>
	/// Leaves m_xmlFile null, so Save needs an instance built from an SVXMLConfigFile.
	/// </summary>
	public AlgoArrayAnalysisConfig()
	{
	}
	/// <summary>
	/// Each Read receives the field's initialiser value as its third argument, because that value
	/// is copied at the call before the out field is written.
	/// </summary>
	public AlgoArrayAnalysisConfig(SVXMLConfigFile xmlFile)
	{
	    m_xmlFile = xmlFile;

	    m_xmlFile.XmlPath = m_xmlBasePath;
	    m_xmlFile.Read("Active", out m_active,m_active);

        m_xmlFile.Read("MinBkgThresholdPerc", out m_MinBkgThresholdPerc, m_MinBkgThresholdPerc);
	    m_xmlFile.Read("MaxSpotThresholdPerc", out m_MaxSpotThresholdPerc, m_MaxSpotThresholdPerc);

        m_xmlFile.Read("AutoAdjustAnalysisDiameter", out m_AutoAdjustAnalysisDiameter, m_AutoAdjustAnalysisDiameter);
        m_xmlFile.Read("MinSpotSizeMm", out m_MinSpotSizeMm, m_MinSpotSizeMm);
        m_xmlFile.Read("MaxSpotSizeMm", out m_MaxSpotSizeMm, m_MaxSpotSizeMm);
        m_xmlFile.Read("AutoAdjustTolerancePercentage", out m_AutoAdjustTolerancePercentage, m_AutoAdjustTolerancePercentage);
	}
	#endregion
        #region Public Methods

        public void Save()
        {
            // Sets the same base path the constructor read from, so each key is written where it
            // was read.
            m_xmlFile.XmlPath = m_xmlBasePath;
            m_xmlFile.Write("Active", m_active);

            m_xmlFile.Write("MinBkgThresholdPerc", m_MinBkgThresholdPerc);
            m_xmlFile.Write("MaxSpotThresholdPerc", m_MaxSpotThresholdPerc);

            
            m_xmlFile.Write("AutoAdjustAnalysisDiameter", m_AutoAdjustAnalysisDiameter);
            m_xmlFile.Write("MinSpotSizeMm", m_MinSpotSizeMm);
            m_xmlFile.Write("MaxSpotSizeMm", m_MaxSpotSizeMm);
            m_xmlFile.Write("AutoAdjustTolerancePercentage", m_AutoAdjustTolerancePercentage);

        }
        #endregion
        #region Properties

        /// <summary>
        /// Hidden from the grid; AlgoActive exposes the same flag as eActive.
        /// </summary>
        [Browsable(false)]
        public bool Active
        {
            get { return m_active; }
            set { m_active = value; }
        }

       
        [Description("Indicates whether the microarray analysis is enabled.")]
        [DisplayName("Spot Analysis Active?")]
        public eActive AlgoActive
        {
            get { return m_active ? eActive.True : eActive.False; }
            set { m_active = value == eActive.True ? true : false; }
        }


        /// <summary>
        /// Analyze uses this as the spot mask circle diameter and as the fallback spot diameter.
        /// </summary>
        [TypeConverter(typeof(RangeConverter))]
        [Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
        [SVUpDownUserControl("0", "10", "0.005")]
        [DisplayName ("Spot Analysis Diameter (mm)")]
        [Description("Diameter (mm) of the analysis area. This is the area were spot features are calculated")]

        public double MinSpotSizeMm
        {
            get { return m_MinSpotSizeMm; }
            set { m_MinSpotSizeMm = value; }
        }

        /// <summary>
        /// Analyze uses this as the inner diameter of the background mask and as the cap for an
        /// auto-adjusted spot diameter.
        /// </summary>
        [TypeConverter(typeof(RangeConverter))]
        [Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
        [SVUpDownUserControl("0", "10", "0.005")]
        [DisplayName("Background Analysis Diameter (mm)")]
        [Description("Diameter (mm) of the transition area. The area outside this circle is considered to be background.")]
        public double MaxSpotSizeMm
        {
            get { return m_MaxSpotSizeMm; }
            set { m_MaxSpotSizeMm = value; }
        }

        /// <summary>
        /// Percent of the background histogram's MaxColor cut off at the top for bright spots or at
        /// the bottom for dark spots.
        /// </summary>
        [TypeConverter(typeof(RangeConverter))]
        [Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
        [SVUpDownUserControl("0", "100", "1")]
        [DisplayName("Background/Dust Threshold (%)")]
        [Description("Defines the minimum threshold to seperate dust and background")]
        [Browsable (true)]
        public double MinBkgThresholdPerc
        {
            get { return m_MinBkgThresholdPerc; }
            set { m_MinBkgThresholdPerc = value; }
        }

        /// <summary>
        /// Places the spot threshold between bkgMean and MaxColor for bright spots, or sets it as a
        /// fraction of bkgMean for dark spots.
        /// </summary>
        [TypeConverter(typeof(RangeConverter))]
        [Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
        [Browsable(true)]
        [Description("Defines the maximum threshold for the spot detection")]
        [SVUpDownUserControl("0", "100", "1")]
        [DisplayName("Spot Detection Threshold (%)")]
        public double MaxSpotThresholdPerc
        {
            get { return m_MaxSpotThresholdPerc; }
            set { m_MaxSpotThresholdPerc = value; }
        }

        /// <summary>
        /// Grid view of m_AutoAdjustAnalysisDiameter; when on, GenerateMasks takes the spot
        /// diameter from the blob found by spot finding.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Autoadjust Analysis Diameter to Spot?")]
        [Description("Analysis diameter adjusted to the spot. Requires spot tracking to be enabled.")]
        public eActive AutoAdjustAnalysisDiameterShow
        {
            get { return m_AutoAdjustAnalysisDiameter ? eActive.True : eActive.False; }
            set { m_AutoAdjustAnalysisDiameter = value == eActive.True ? true : false; }
        }

        [Browsable(false)]
        public bool AutoAdjustAnalysisDiameter
        {
            get { return m_AutoAdjustAnalysisDiameter; } set { m_AutoAdjustAnalysisDiameter = value; }
        }

        [Browsable(false)]
        public int AutoAdjustTolerancePercentage
        {
            get { return m_AutoAdjustTolerancePercentage; }
            set { m_AutoAdjustTolerancePercentage = value; }
        }
        #endregion
    }
}
