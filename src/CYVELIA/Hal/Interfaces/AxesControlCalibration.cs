using CYVELIA.SVLib;

namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Embeds arguments of type AxesControlCalibration which are needed by AxesControl.Open()
  /// </summary>
  public class AxesControlCalibration
  {
    /// <summary>
    /// The arrays are stored as given and not copied. Getters return the same instances, so changes
    /// made through a getter alter this calibration.
    /// </summary>
    readonly double[] _aRefOffsetMm;
    readonly double[] _aMmToFullStepFactor;
    readonly double[] _trayOpenPosMm;
    readonly double[] _refTargetPosMm;
    readonly double _xyAxesRotationDeg;
    readonly int _eepromVersion;
    readonly SVMatrix2D _xyPosCorrMatrix;
    readonly double[] _aBacklashMm;
    readonly FocusPlaneLinearFit _focusPlaneCorr;
    readonly System.Drawing.RectangleF _stageTravelArea;
    /// <summary>
    /// 
    /// </summary>
    /// <param name="aRefOffsetMm">Offsets of reference switches for X, Y and Z motors.</param>
    /// <param name="aMmToFullStepFactor">Factors scaling mm to full steps for X, Y and Z motors.</param>
    /// <param name="xYAxesRotationDeg">Compensates for non-ortogonal X,Y axes.</param>
    /// <param name="aTrayOpenPosMm">Y axis position when to open tray.</param>
    /// <param name="aRefTargetPosMm">Position of absorption target holder in mm for X, Y and Z axes.</param>
    /// <param name="stageTravelArea">Travel area of the stage.</param>
    /// <param name="eepromVersion"></param>
    /// <param name="aBacklashMm">Backlash factors of X, Y and Z axes.</param>
    /// <param name="xYPosCorrMatrix">Corrects XY axes non-linearities.</param>
    /// <param name="focusPlaneCorr">Corrects Z position depending on XY position.</param>
    public AxesControlCalibration(
      double[] aRefOffsetMm,
      double[] aMmToFullStepFactor,
      double xYAxesRotationDeg,
      double[] aTrayOpenPosMm,
      double[] aRefTargetPosMm,
      System.Drawing.RectangleF stageTravelArea,
      int eepromVersion = 1,
      double[] aBacklashMm = null,
      SVMatrix2D xYPosCorrMatrix = null,
      FocusPlaneLinearFit focusPlaneCorr = null)
    {
      _aRefOffsetMm = aRefOffsetMm;
      _aMmToFullStepFactor = aMmToFullStepFactor;
      _xyAxesRotationDeg = xYAxesRotationDeg;
      _trayOpenPosMm = aTrayOpenPosMm;
      _refTargetPosMm = aRefTargetPosMm;
      _eepromVersion = eepromVersion;
      _xyPosCorrMatrix = xYPosCorrMatrix;
      _aBacklashMm = aBacklashMm;
      // A missing focus-plane correction is replaced by an all-zero fit. This keeps
      // FocusPlaneCorrection non-null, so callers need no null check.
      _focusPlaneCorr = focusPlaneCorr ?? new FocusPlaneLinearFit(0.0, 0.0, 0.0);
      _stageTravelArea = stageTravelArea;
    }

    public double[] RefOffsetMm { get { return _aRefOffsetMm; } }
    public double[] MmToFullStepFactor { get { return _aMmToFullStepFactor; } }
    public double XYAxesRotationDeg { get { return _xyAxesRotationDeg; } }
    public double[] TrayOpenPosMm { get { return _trayOpenPosMm; } }
    public double[] RefTargetPosMm { get { return _refTargetPosMm; } }
    public int EepromVersion { get { return _eepromVersion; } }
    /// <summary>
    /// The axis count comes from the reference-offset array. A null aRefOffsetMm makes this
    /// property throw.
    /// </summary>
    public int NofAxes { get { return _aRefOffsetMm.Length; } }
    /// <summary>
    /// Advanced XY correction is active exactly when a matrix was supplied. The cast to object
    /// forces a reference comparison in case SVMatrix2D overloads ==.
    /// </summary>
    public bool UseAdvancedXyPosCorrection { get { return (object)_xyPosCorrMatrix != null; } }
    public SVMatrix2D XYPosCorrMatrix { get { return _xyPosCorrMatrix; } }
    /// <summary>
    /// Backlash compensation is enabled only when aBacklashMm was passed. The default null turns it
    /// off.
    /// </summary>
    public bool UseBacklashkompensation { get { return (_aBacklashMm != null); } }
    public double[] BacklashMm { get { return _aBacklashMm; } }
    public FocusPlaneLinearFit FocusPlaneCorrection { get { return _focusPlaneCorr; } }
    /// <summary>
    /// Get stage travel area, with x travel and y travel, e.g. X:65, Y:22
    /// </summary>
    public System.Drawing.RectangleF StageTravelArea { get { return _stageTravelArea; } }
  }
}
