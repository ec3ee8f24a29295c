/*
 * Holds the spot-analysis settings. The XML constructor reads them from an XML config file under
 * MicroArrayAnalysis/Settings, passing each field's current default to Read, and Save writes them
 * back under the same path. Attributes expose the values to a property grid with up/down editors.
 * eActive Yes/No properties mirror the bool fields, so the grid and code see the same state. Save
 * needs an instance built with the XML-file constructor, because only that one sets the file.
 */
using System.ComponentModel;
using CYVELIA.SVCARCommon;
using CYVELIA.SVLib;


namespace CYVELIA.ArrayReaderImaging.Algo
{
  public class AlgoArrayAnalysisConfig
  {
    // The base path in the XML file
    private const string m_xmlBasePath = @"MicroArrayAnalysis/Settings";

    // reference to the xml file
    private readonly SVXMLConfigFile m_xmlFile ;

    /// <summary>
    /// On by default. When off, AlgoArrayAnalysis.Analyze throws before processing any spot.
    /// </summary>
    private bool m_active = true;

    /// <summary>
    /// Hidden from the grid; AlgoActive shows the same field as Yes/No.
    /// </summary>
    [Browsable(false)]
    public bool Active
    {
      get { return m_active; }
      set { m_active = value; }
    }


    [DisplayName(@"Spot Analysis Active?"), Description(@"Indicates whether the microarray analysis is enabled.")]
    public eActive AlgoActive
    {
      get
      {
        return (m_active) ? eActive.Yes : eActive.No;
      }
      set
      {
        m_active = (value == eActive.Yes);
      } 
    }


    /// <summary>
    /// With the default 0, no dust is excluded from the background. With the default 100, no spot
    /// threshold applies, because Analyze uses it only below a rounded 100.
    /// </summary>
    private double m_MinBkgThresholdPerc;
    private double m_MaxSpotThresholdPerc = 100;
    private double m_MinSpotSizeMm = 0.15;
    private double m_MaxSpotSizeMm = 0.3 ;
    private bool m_AutoAdjustAnalysisDiameter;
    /// <summary>
    /// Loaded and saved with the other settings; defaults to 10.
    /// </summary>
    private int m_AutoAdjustTolerancePercentage = 10;

    /// <summary>
    /// Keeps the field defaults and has no XML file attached.
    /// </summary>
    public AlgoArrayAnalysisConfig()
    {
    }

    /// <summary>
    /// XmlPath is set on the passed file object before reading, so the keys below resolve under the
    /// base path.
    /// </summary>
    public AlgoArrayAnalysisConfig(SVXMLConfigFile xmlFile)
    {
      m_xmlFile = xmlFile;

      // Set new xml path
      m_xmlFile.XmlPath = m_xmlBasePath; 

      // first: set all default values. In case xml settings are not found there are defaults 
      m_xmlFile.Read(@"Active", out m_active, m_active);
      m_xmlFile.Read(@"MinBkgThresholdPerc", out m_MinBkgThresholdPerc, m_MinBkgThresholdPerc);
      m_xmlFile.Read(@"MaxSpotThresholdPerc", out m_MaxSpotThresholdPerc, m_MaxSpotThresholdPerc);
      m_xmlFile.Read(@"AutoAdjustAnalysisDiameter", out m_AutoAdjustAnalysisDiameter, m_AutoAdjustAnalysisDiameter);
      m_xmlFile.Read(@"MinSpotSizeMm", out m_MinSpotSizeMm, m_MinSpotSizeMm);
      m_xmlFile.Read(@"MaxSpotSizeMm", out m_MaxSpotSizeMm, m_MaxSpotSizeMm);
      m_xmlFile.Read(@"AutoAdjustTolerancePercentage", out m_AutoAdjustTolerancePercentage, m_AutoAdjustTolerancePercentage);
    }

    /// <summary>
    /// Sets the path again because the same file object may have been pointed elsewhere since
    /// construction.
    /// </summary>
    public void Save()
    {
      // Set new xml path
      m_xmlFile.XmlPath = m_xmlBasePath; 

      m_xmlFile.Write(@"Active", m_active);
      m_xmlFile.Write(@"MinBkgThresholdPerc", m_MinBkgThresholdPerc);
      m_xmlFile.Write(@"MaxSpotThresholdPerc", m_MaxSpotThresholdPerc);
      m_xmlFile.Write(@"AutoAdjustAnalysisDiameter", m_AutoAdjustAnalysisDiameter);
      m_xmlFile.Write(@"MinSpotSizeMm", m_MinSpotSizeMm);
      m_xmlFile.Write(@"MaxSpotSizeMm", m_MaxSpotSizeMm);
      m_xmlFile.Write(@"AutoAdjustTolerancePercentage", m_AutoAdjustTolerancePercentage);
    }


    /// <summary>
    /// Spot circle diameter. It must not exceed MaxSpotSizeMm, or Analyze throws, and in pixels it
    /// must fit the spot pitch.
    /// </summary>
    [SVUpDownUserControl(@"0", @"10", @"0.005")]
    [TypeConverter(typeof(RangeConverter))]
    [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description(@"Diameter (mm) of the analysis area. This is the area were spot features are calculated")]
    [DisplayName(@"Spot Analysis Diameter (mm)")]
    public double MinSpotSizeMm
    {
      get { return m_MinSpotSizeMm; }
      set { m_MinSpotSizeMm = value; }
    }

    /// <summary>
    /// Background circle diameter, also used as the cap for auto-adjusted diameters and
    /// outline-free background masks.
    /// </summary>
    [SVUpDownUserControl(@"0", @"10", @"0.005")]
    [TypeConverter(typeof(RangeConverter))]
    [Description(@"Diameter (mm) of the transition area. The area outside this circle is considered to be background.")]
    [DisplayName(@"Background Analysis Diameter (mm)")]
    [Editor(typeof (SVUpDownEditor), typeof (System.Drawing.Design.UITypeEditor))]
    public double MaxSpotSizeMm
    {
      get { return m_MaxSpotSizeMm; }
      set { m_MaxSpotSizeMm = value; }
    }

    /// <summary>
    /// Percentage of MaxColor cut from the bright or dark end of the background histogram,
    /// depending on spot polarity. 0 disables it.
    /// </summary>
    [SVUpDownUserControl(@"0", @"100", @"1")]
    [TypeConverter(typeof(RangeConverter))]
    [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description(@"Defines the minimum threshold to seperate dust and background")]
    [DisplayName(@"Background/Dust Threshold (%)")]
    [Browsable(true)]
    public double MinBkgThresholdPerc
    {
      get { return m_MinBkgThresholdPerc; }
      set { m_MinBkgThresholdPerc = value; }
    }


    /// <summary>
    /// Below 100, spot pixels are limited to a window between the background mean and the extreme
    /// value.
    /// </summary>
    [SVUpDownUserControl(@"0", @"100", @"1")]
    [TypeConverter(typeof(RangeConverter))]
    [Editor(typeof(SVUpDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description(@"Defines the maximum threshold for the spot detection")]
    [DisplayName(@"Spot Detection Threshold (%)")]
    [Browsable(true)]
    public double MaxSpotThresholdPerc
    {
      get { return m_MaxSpotThresholdPerc; }
      set { m_MaxSpotThresholdPerc = value; }
    }


    /// <summary>
    /// Yes/No view of AutoAdjustAnalysisDiameter. It takes effect only for spots that spot finding
    /// reports as found.
    /// </summary>
    [DisplayName(@"Autoadjust Analysis Diameter to Spot?")]
    [Description(@"Analysis diameter adjusted to the spot. Requires spot tracking to be enabled.")]
    [Browsable(true)]
    public eActive AutoAdjustAnalysisDiameterShow
    {
      get
      {
        return m_AutoAdjustAnalysisDiameter ? eActive.Yes : eActive.No;
      }
      set
      {
        m_AutoAdjustAnalysisDiameter = (value == eActive.Yes);
      } 
    }

    [Browsable(false)]
    public bool AutoAdjustAnalysisDiameter
    {
      get { return m_AutoAdjustAnalysisDiameter; }
      set { m_AutoAdjustAnalysisDiameter = value; } 
    }

    [Browsable(false)]
    public int AutoAdjustTolerancePercentage
    {
      get { return m_AutoAdjustTolerancePercentage; }
      set { m_AutoAdjustTolerancePercentage = value; }
    }

  }


}
