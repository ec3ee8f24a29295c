/*
 * Exposes a SpotAnalysisConfigSet to a property grid as one flat list of properties, each carrying
 * a display name, a description and, for numbers, up-down range attributes. Every getter and
 * setter reads or writes straight through to the shared algorithm configurations. Nothing is
 * validated or saved here; the owner reaches the wrapped set through Config to call Validate or
 * Save. On construction, and whenever Auto Adjust Spot Analysis Area changes, UpdateDependencies
 * recomputes which properties are read-only or shown, from the user rights and the auto-adjust
 * flag.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.SVReader.Modes.TeachIn.Helper;
using SVCARCommon = CYVELIA.SVCARCommon;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.SpotAnalysis;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.SpotAnalysis.Model
{
	// inside the namespace, so that the alias wins over the namespace CYVELIA.SVReader.Utils
	using Utils = WinFormsControls.Utils;

	class SpotTrackingProxy
	{
    /// <summary>
    /// Shared with the caller, so edits made through this proxy are at once visible to anyone
    /// holding the same set.
    /// </summary>
    private readonly SpotAnalysisConfigSet _cfg;

    /// <summary>
    /// Hidden from the grid, so the wrapped set does not appear as an editable row.
    /// </summary>
    [Browsable(false)]
    public SpotAnalysisConfigSet Config { get { return _cfg; } }

    public SpotTrackingProxy(SpotAnalysisConfigSet cfg)
    {
      _cfg = cfg;

      // Runs before the grid first reads the attributes, so visibility and read-only state already
      // match the user and the current settings.
      UpdateDependencies();
    }

	  /// <summary>
	  /// Two-state choice shown to the user instead of eActive or bool; the properties below map
	  /// Active to eActive.Yes or true, and Inactive to the opposite.
	  /// </summary>
	  public enum EnumIsActive { Active, Inactive }

    /// <summary>
    /// The property names are passed as strings and must match the names declared below; a renamed
    /// property whose string is not updated keeps its declared attribute state. The calls name the
    /// type, not this instance.
    /// </summary>
    private void UpdateDependencies()
    {
      // Only ADMIN users see the expert properties listed below. Everyone else keeps the
      // Browsable(false) set on their attributes.
      bool allFunctionsEnabled = (Globals.SysConfig.UserRights == eUserRights.ADMIN);

      // Passing the auto-adjust flag ties the diameter's read-only state to it: read-only while
      // auto-adjust is on, editable when it is off.
      Utils.SetReadonly(typeof(SpotTrackingProxy), @"SpotAnalysisAreaDiameter",
        _cfg.AlgoArrayAnalysisConfig.AutoAdjustAnalysisDiameter);

      Utils.SetBrowsable(typeof(SpotTrackingProxy), @"SpotPreference", allFunctionsEnabled);
      Utils.SetBrowsable(typeof(SpotTrackingProxy), @"SpotAnalysisActive", allFunctionsEnabled);

      Utils.SetBrowsable(typeof(SpotTrackingProxy), @"SpotDetectionThreshold", allFunctionsEnabled);
      Utils.SetBrowsable(typeof(SpotTrackingProxy), @"BackgroundDustThreshold", allFunctionsEnabled);

      Utils.SetBrowsable(typeof(SpotTrackingProxy), @"UseBlobbing", allFunctionsEnabled);
      Utils.SetBrowsable(typeof(SpotTrackingProxy), @"UseCircleDetection", allFunctionsEnabled);
      Utils.SetBrowsable(typeof(SpotTrackingProxy), @"UseMeanBeforeEdgeDetection", allFunctionsEnabled);
      Utils.SetBrowsable(typeof(SpotTrackingProxy), @"EdgeDetectionThreshold", allFunctionsEnabled);
      Utils.SetBrowsable(typeof(SpotTrackingProxy), @"CircleMatchExponent", allFunctionsEnabled);
      Utils.SetBrowsable(typeof(SpotTrackingProxy), @"InsideGridAreaCriteria", allFunctionsEnabled);
    }

    [Description(@"Defines if the spots of a microarray should be tracked automatically." +
   " Active: The microarray spots within each grid box will be tracked automatically according to the defined settings. " +
   "Inactive: The microarray spots will not be tracked. The spot analysis diameter will be placed automatically within the centre of each grid box.")]
    [DisplayName("Automated Spot Tracking")]
    public EnumIsActive AutomatedSpotTracking
    {
      // Any AlgoActive value other than eActive.Yes reads as Inactive.
      get { return _cfg.AlgoSpotFindingConfigStd.AlgoActive == SVCARCommon.eActive.Yes ? EnumIsActive.Active : EnumIsActive.Inactive; }
      set { _cfg.AlgoSpotFindingConfigStd.AlgoActive = (value == EnumIsActive.Active ? SVCARCommon.eActive.Yes : SVCARCommon.eActive.No); }
    }

    [DisplayName("Auto Adjust Spot Analysis Area")]
    [Description("Define if the diameter of the spot analysis area should be adjusted automatically " +
      "according to the actual microarray spot size. " +
      "The size of the autoadjusted spot analysis area is influenced by the parameter “spot tracking sensitivity”.")]
    public EnumIsActive AutoAdjustSpotAnalysisArea
    {
      get { return _cfg.AlgoArrayAnalysisConfig.AutoAdjustAnalysisDiameter ? EnumIsActive.Active : EnumIsActive.Inactive; }
      set
      {
        _cfg.AlgoArrayAnalysisConfig.AutoAdjustAnalysisDiameter = value == EnumIsActive.Active;
        // Refreshes the attribute state at once, so the diameter's read-only flag follows the new
        // auto-adjust value; without this call it would keep the old state until
        // UpdateDependencies runs again.
        UpdateDependencies();
      }
    }

    [DisplayName("Spot Analysis Area, Diameter (mm)")]
    [Description("Defines the diameter of the spot analysis area. All pixel intensities in this area are applied measurement of the spot intensity. Setting of this parameter also influences the automated spot finding results. Range: 0,05-0,5.")]
    [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
    [SVCARCommon.SVUpDownUserControl("0.05", "0.5", "0.05")]
    [TypeConverter(typeof(SVCARCommon.RangeConverter))]
    [ReadOnly(false)]
    public double SpotAnalysisAreaDiameter
    {
      // Maps to MinSpotSizeMm, the middle of the size chain checked in Validate: it must be no
      // smaller than MinimumSpotTrackingDiameter and no larger than
      // BackgroundAnalysisAreaDiameter. The setter accepts any value, so ordering errors surface
      // only when the set is validated or saved.
      get { return _cfg.AlgoArrayAnalysisConfig.MinSpotSizeMm; }
      set { _cfg.AlgoArrayAnalysisConfig.MinSpotSizeMm = value; }
    }

    [DisplayName("Spot Analysis Area, Shape")]
    [Description(@"Defines the shape of the spot analysis area. Circle: a circular area is placed as spot analysis area. Outline: the spot analysis area is individually shaped and limited by the contour of the actual microarray spot. The sensitivity for placing the contour line is influenced by the parameter “spot tracking sensitivity”.")]
    public MicroArrayRefPattern2.ShapeType SpotAnalysisArea
    {
      get { return _cfg.AlgoSpotFindingConfigStd.SpotShape; }
      set { _cfg.AlgoSpotFindingConfigStd.SpotShape = value; }
    }

    /// <summary>
    /// Maps to MaxSpotSizeMm, which Validate caps at the smaller of the layout's X and Y spot
    /// distances; when it is too large, ValidateAndCorrectToDefaults derives the other two
    /// diameters from it.
    /// </summary>
    [DisplayName("Background Analysis Area, Diameter (mm)")]
    [Description(@"Defines the diameter of the background analysis area for local background correction. A transition area is left between spot analysis area and background analysis area. The background analysis area is limited by the background analysis circle and the edges of the grid box. All pixel intensities in this area are applied for result calculations. Range: 0,05-0,7")]
    [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
    [SVCARCommon.SVUpDownUserControl("0.05", "0.7", "0.05")]
    [TypeConverter(typeof(SVCARCommon.RangeConverter))]
    public double BackgroundAnalysisAreaDiameter
    {
      get { return _cfg.AlgoArrayAnalysisConfig.MaxSpotSizeMm; }
      set { _cfg.AlgoArrayAnalysisConfig.MaxSpotSizeMm = value; }
    }

    /// <summary>
    /// Maps to MinSpotDiameterMm, the lower end of the chain; Validate rejects it when it exceeds
    /// the spot analysis diameter.
    /// </summary>
    [DisplayName("Minimum Spot Tracking Diameter (mm)")]
    [Description(@"Defines the minimum diameter of the actual microarray spots that should be tracked automatically. All possible spot candidates smaller than the defined minimum spot tracking diameter will not be analyzed. Range: 0,05-0,5")]
    [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
    [SVCARCommon.SVUpDownUserControl("0.05", "0.5", "0.05")]
    [TypeConverter(typeof(SVCARCommon.RangeConverter))]
    public double MinimumSpotTrackingDiameter
    {
      get { return _cfg.AlgoSpotFindingConfigStd.MinSpotDiameterMm; }
      set { _cfg.AlgoSpotFindingConfigStd.MinSpotDiameterMm = value; }
    }

    /// <summary>
    /// Range 0.1 to 1.0 in steps of 0.05, stored as MinMatchQuality; unlike the diameters, it takes
    /// part in no check in Validate.
    /// </summary>
    [DisplayName("Minimum Circle Match Quality")]
    [Description(@"Defines how similar to a perfect circle are the actual microarray spots that should be tracked automatically. Decrease value: actual microarray spots are less similar to a perfect circle. Increase value: actual microarray spots are more similar to a perfect circle. Range: 0,1-1")]
    [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
    [SVCARCommon.SVUpDownUserControl("0.1", "1.0", "0.05")]
    [TypeConverter(typeof(SVCARCommon.RangeConverter))]
    public double MinimumCircleMatchQuality
    {
      get { return _cfg.AlgoSpotFindingConfigStd.MinMatchQuality; }
      set { _cfg.AlgoSpotFindingConfigStd.MinMatchQuality = value; }
    }

    /// <summary>
    /// Integer steps of 1 from 1 to 10, written unchanged to SpotFindingSensitivity.
    /// </summary>
    [DisplayName("Spot Tracking Sensitivity")]
    [Description(@"Defines the sensitivity for automatic spot tracking. Decrease value: Actual microarray spots with lower pixel intensities are tracked automatically. Increase value: Actual microarray spots with higher pixel intensities are tracked automatically. Range: 1-10")]
    [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
    [SVCARCommon.SVUpDownUserControl("1", "10", "1")]
    [TypeConverter(typeof(SVCARCommon.RangeConverter))]
    public int SpotFindingSensitivity
    {
      get { return _cfg.AlgoSpotFindingConfigStd.SpotFindingSensitivity; }
      set { _cfg.AlgoSpotFindingConfigStd.SpotFindingSensitivity = value; }
    }

    /// <summary>
    /// Writes the selection preference of the standard spot-finding config directly, whereas the
    /// properties from UseBlobbing on go one level deeper, into its nested AlgoSpotFindingConfig.
    /// </summary>
    [Browsable(false)]
    [DisplayName("Spot Preference")]
    public AlgoSpotFindingConfig.SpotSelectionPreference SpotPreference
    {
      get { return _cfg.AlgoSpotFindingConfigStd.SelectionPreference; }
      set { _cfg.AlgoSpotFindingConfigStd.SelectionPreference = value; }
    }

    [Browsable(false)]
    [DisplayName("Spot Analysis Active?")]
    public SVCARCommon.eActive SpotAnalysisActive
    {
      // Maps from a bool rather than from eActive: false on AlgoArrayAnalysisConfig.Active reads
      // as No, and only eActive.Yes writes true.
      get { return !_cfg.AlgoArrayAnalysisConfig.Active ? SVCARCommon.eActive.No : SVCARCommon.eActive.Yes; }
      set { _cfg.AlgoArrayAnalysisConfig.Active = (value == SVCARCommon.eActive.Yes); }
    }

    /// <summary>
    /// Percent value from 0 to 100 in steps of 1, stored as MaxSpotThresholdPerc;
    /// BackgroundDustThreshold below uses the same range for MinBkgThresholdPerc.
    /// </summary>
    [Browsable(false)]
    [DisplayName("Spot Detection Threshold (%)")]
    [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
    [SVCARCommon.SVUpDownUserControl("0", "100", "1")]
    [TypeConverter(typeof(SVCARCommon.RangeConverter))]
    public double SpotDetectionThreshold
    {
      get { return _cfg.AlgoArrayAnalysisConfig.MaxSpotThresholdPerc; }
      set { _cfg.AlgoArrayAnalysisConfig.MaxSpotThresholdPerc = value; }
    }

    [Browsable(false)]
    [DisplayName("Background/Dust Threshold (%)")]
    [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
    [SVCARCommon.SVUpDownUserControl("0", "100", "1")]
    [TypeConverter(typeof(SVCARCommon.RangeConverter))]
    public double BackgroundDustThreshold
    {
      get { return _cfg.AlgoArrayAnalysisConfig.MinBkgThresholdPerc; }
      set { _cfg.AlgoArrayAnalysisConfig.MinBkgThresholdPerc = value; }
    }

    /// <summary>
    /// From here on, the eActive switches are passed through to the nested AlgoSpotFindingConfig
    /// without any conversion.
    /// </summary>
    [Browsable(false)]
    [DisplayName("Use Blobbing")]
    public SVCARCommon.eActive UseBlobbing
    {
      get { return _cfg.AlgoSpotFindingConfigStd.AlgoSpotFindingConfig.UseBlobbing; }
      set { _cfg.AlgoSpotFindingConfigStd.AlgoSpotFindingConfig.UseBlobbing = value; }
    }

    [Browsable(false)]
    [DisplayName("Use Circle Detection")]
    public SVCARCommon.eActive UseCircleDetection
    {
      get { return _cfg.AlgoSpotFindingConfigStd.AlgoSpotFindingConfig.UseCircleDetection; }
      set { _cfg.AlgoSpotFindingConfigStd.AlgoSpotFindingConfig.UseCircleDetection = value; }
    }

    [Browsable(false)]
    [DisplayName("Use Mean Before Edge Detection")]
    public SVCARCommon.eActive UseMeanBeforeEdgeDetection
    {
      get { return _cfg.AlgoSpotFindingConfigStd.AlgoSpotFindingConfig.UseMeanBeforeEdgeDetection; }
      set { _cfg.AlgoSpotFindingConfigStd.AlgoSpotFindingConfig.UseMeanBeforeEdgeDetection = value; }
    }

    [Browsable(false)]
    [DisplayName("Edge detection threshold")]
    [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
    [SVCARCommon.SVUpDownUserControl("10", "200", "10")]
    [TypeConverter(typeof(SVCARCommon.RangeConverter))]
    public int EdgeDetectionThreshold
    {
      // Shown as the edge detection threshold but stored as CannyThreshold; range 10 to 200 in
      // steps of 10.
      get { return _cfg.AlgoSpotFindingConfigStd.AlgoSpotFindingConfig.CannyThreshold; }
      set { _cfg.AlgoSpotFindingConfigStd.AlgoSpotFindingConfig.CannyThreshold = value; }
    }

    /// <summary>
    /// Range 0.5 to 2.0 in steps of 0.1, passed through unchanged to the nested spot-finding
    /// config.
    /// </summary>
    [Browsable(false)]
    [DisplayName("Circle Match Exponent")]
    [Editor(typeof(SVCARCommon.SVUpDownEditor), typeof(UITypeEditor))]
    [SVCARCommon.SVUpDownUserControl("0.5", "2.0", "0.1")]
    [TypeConverter(typeof(SVCARCommon.RangeConverter))]
    public double CircleMatchExponent
    {
      get { return _cfg.AlgoSpotFindingConfigStd.AlgoSpotFindingConfig.CircleMatchExponent; }
      set { _cfg.AlgoSpotFindingConfigStd.AlgoSpotFindingConfig.CircleMatchExponent = value; }
    }

    [Browsable(false)]
    [DisplayName("Inside Grid Area Criteria")]
    public AlgoSpotFindingConfig.SpotInsideGridRectCriteria InsideGridAreaCriteria
    {
      get { return _cfg.AlgoSpotFindingConfigStd.AlgoSpotFindingConfig.InsideGridRectCriteria; }
      set { _cfg.AlgoSpotFindingConfigStd.AlgoSpotFindingConfig.InsideGridRectCriteria = value; }
    }
	}
}
