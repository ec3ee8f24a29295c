using CYVELIA.SVLib;

namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Embeds arguments of type AxesControlConfig which are needed by AxesControl.Open()
  /// </summary>
  public class AxesControlConfig
  {
    /// <summary>
    /// Null when the string constructor received a null file name. Axis and NofAxes then return
    /// null or throw.
    /// </summary>
    protected AxisConfig[] m_aAxes;

    public AxesControlConfig(AxisConfig[] axisConfig)
    {
      m_aAxes = axisConfig;
    }

    public AxesControlConfig(string xmlFile)
    {
      // A null file name leaves the configuration empty instead of throwing.
      if (xmlFile == null)
        return;
      SVXMLConfigFile axisConfigFile = new SVXMLConfigFile(xmlFile, "AxesConfig");
      string basePath = "Axes";
      axisConfigFile.XmlPath = basePath;
      // The number of child nodes under Axes sets the array length. Child i is read from the node
      // named after eAxis i, for example "XAxis", "YAxis", "ZAxis". More than three children would
      // produce numeric names such as "3Axis".
      m_aAxes = new AxisConfig[axisConfigFile.GetChildNodeNames().Length];
      for (int i = 0; i < m_aAxes.Length; i++)
      {
        axisConfigFile.XmlPath = basePath + "/" + ((AxesControl.eAxis) i).ToString() + "Axis";
        m_aAxes[i] = new AxisConfig(axisConfigFile);
      };
    }

    /// <summary>
    /// Descibes configuraton for an Axis
    /// </summary>
    public class AxisConfig
    {
      /// <summary>
      /// Takes values directly. The XML constructor below reads the same three keys.
      /// </summary>
      public AxisConfig(double mm2FullStepFactor, double referenceOffsetMm, double maxPositionMm)
      {
        m_mm2FullStepFactor = mm2FullStepFactor;
        m_referenceOffsetMm = referenceOffsetMm;
        m_maxPositionMm = maxPositionMm;
      }

      public AxisConfig(SVXMLConfigFile configFile)
      {
        // Read is called without defaults, so how missing keys are handled depends on
        // SVXMLConfigFile.
        configFile.Read("Mm2FullStepFactor", out m_mm2FullStepFactor);
        configFile.Read("ReferenceOffsetMm", out m_referenceOffsetMm);
        configFile.Read("MaxPositionMm", out m_maxPositionMm);
      }

      double m_mm2FullStepFactor;

      /// <summary>
      /// Number of full CPU steps (1024 micro steps by default) of each stepper motor per 1mm
      /// Note: also value used by CPU to convert a distance in mm 
      /// Factor to be used by the CPU commands to handle a distance in [full steps]
      /// </summary>
      public double Mm2FullStepFactor { get { return m_mm2FullStepFactor; } internal set { m_mm2FullStepFactor = value; } }

      double m_referenceOffsetMm;

      /// <summary>
      /// Gets offset of reference switches for x, y and z motors
      /// </summary>
      public double ReferenceOffsetMm { get { return m_referenceOffsetMm; } internal set { m_referenceOffsetMm = value; } }

      double m_maxPositionMm;

      /// <summary>
      /// Gets the maximum supported position by the axis, e.g. limit switch position or travel range for Z axis
      /// </summary>
      public double MaxPositionMm { get { return m_maxPositionMm; } internal set { m_maxPositionMm = value; } }
    }

    /// <summary>
    /// Returns the configurations of all axes.
    /// </summary>
    public AxisConfig[] Axis { get { return m_aAxes; } }

    /// <summary>
    /// Gets the exact count of Axes the Controller supports
    /// </summary>
    public int NofAxes { get { return m_aAxes.Length; } }
  }
}
