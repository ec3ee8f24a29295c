/*
 * Holds the brightness-check settings, hidden from the property grid. The private constructor sets
 * the defaults, and the XML constructor then reads values under BrightnessCheck/Settings. Only
 * Active can change after construction; the other values are readonly with getters only, and Save
 * writes all of them back.
 */
using System.ComponentModel;
using CYVELIA.SVCARCommon;
using CYVELIA.SVLib;

namespace CYVELIA.ArrayReaderImaging.Algo
{
  [Browsable(false)]
  public class AlgoBrightnessCheckConfig
  {
    // The base path in the XML file
    private const string m_xmlBasePath = @"BrightnessCheck/Settings";

    // reference to the xml file
    private readonly SVXMLConfigFile m_xmlFile;

    private bool m_active;

    private readonly uint m_MinimumBrightnessPercent;
    private readonly uint m_MaximumBrightnessPercent;
    private readonly uint m_HistogrammPercent;
    /// <summary>
    /// 0 means the maximum pixel value comes from the image bit depth; any other value is used as
    /// that maximum.
    /// </summary>
    private readonly uint m_OverrideMaximumPixelValue;
    private readonly uint m_SubSampleX;
    private readonly uint m_SubSampleY;

    /// <summary>
    /// Defaults: inactive, a 70–100% brightness window, the 95% level of the histogram, and
    /// subsampling by 2 on each axis.
    /// </summary>
    private AlgoBrightnessCheckConfig()
    {
      m_active = false;
      m_MinimumBrightnessPercent = 70;
      m_MaximumBrightnessPercent = 100;
      m_HistogrammPercent = 95;
      m_OverrideMaximumPixelValue = 0;
      m_SubSampleX = 2;
      m_SubSampleY = 2;
    }
    
    /// <summary>
    /// Chains to the private constructor so the defaults are in place before reading. The out reads
    /// can fill readonly fields only because they happen inside a constructor.
    /// </summary>
    public AlgoBrightnessCheckConfig(SVXMLConfigFile xmlFile) : this()
    {
      m_xmlFile = xmlFile;

      // Set new xml path
      m_xmlFile.XmlPath = m_xmlBasePath;

      // first: set all default values. In case xml settings are not found there are defaults 
      m_xmlFile.Read(@"Active", out m_active, m_active);
      m_xmlFile.Read(@"MinimumBrightnessPercent", out m_MinimumBrightnessPercent);
      m_xmlFile.Read(@"MaximumBrightnessPercent", out m_MaximumBrightnessPercent);
      m_xmlFile.Read(@"HistogrammPercent", out m_HistogrammPercent);
      m_xmlFile.Read(@"OverrideMaximumPixelValue", out m_OverrideMaximumPixelValue);
      m_xmlFile.Read(@"SubSampleX", out m_SubSampleX);
      m_xmlFile.Read(@"SubSampleY", out m_SubSampleY);
    }

    public void Save()
    {
      // Set new xml path
      m_xmlFile.XmlPath = m_xmlBasePath;

      m_xmlFile.Write(@"Active", m_active);
      m_xmlFile.Write(@"MinimumBrightnessPercent", m_MinimumBrightnessPercent);
      m_xmlFile.Write(@"MaximumBrightnessPercent", m_MaximumBrightnessPercent);
      m_xmlFile.Write(@"HistogrammPercent", m_HistogrammPercent);
      m_xmlFile.Write(@"OverrideMaximumPixelValue", m_OverrideMaximumPixelValue);
      m_xmlFile.Write(@"SubSampleX", m_SubSampleX);
      m_xmlFile.Write(@"SubSampleY", m_SubSampleY);
    }

    [Browsable(false)]
    public bool Active
    {
      get { return m_active; }
      set { m_active = value; }
    }

    [DisplayName(@"Active"), Category(@"Brightness Check"), Description(@"Indicates whether the brightness check is enabled"), Browsable(true)]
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

    [Browsable(false)]
    public uint MinimumBrightnessPercent
    {
      get { return m_MinimumBrightnessPercent; }
    }

    [Browsable(false)]
    public uint MaximumBrightnessPercent
    {
      get { return m_MaximumBrightnessPercent; }
    }

    [Browsable(false)]
    public bool OverrideMaximumPixelValue
    {
      // Any nonzero stored value turns the override on.
      get { return (m_OverrideMaximumPixelValue == 0) ? false : true; }
    }

    [Browsable(false)]
    public uint MaximumPixelValue
    {
      get { return m_OverrideMaximumPixelValue; }
    }

    [Browsable(false)]
    public uint HistogrammPercent
    {
      get { return m_HistogrammPercent; }
    }

    [Browsable(false)]
    public uint SubSampleX
    {
      get { return m_SubSampleX; }
    }

    [Browsable(false)]
    public uint SubSampleY
    {
      get { return m_SubSampleY; }
    }
  }
}
