/*
 * Holds the four algorithm configurations edited during spot-analysis teach-in, together with the
 * microarray layout. It checks that their diameters nest inside each other and inside the layout's
 * spot spacing. Save runs Validate first and then persists each configuration.
 * ValidateAndCorrectToDefaults repairs an oversized background diameter by deriving the other two
 * diameters from it, and saves only the two configurations it changed.
 */
using System;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.SVReader.Modes.TeachIn.Helper;
using System.ComponentModel;
using SVCARCommon = CYVELIA.SVCARCommon;
using System.Drawing.Design;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.SpotAnalysis.Model
{
    class SpotAnalysisConfigSet
    {
		/// <summary>
		/// Read only for SpotDistMmX and SpotDistMmY, whose smaller value is the upper bound for
		/// the background diameter.
		/// </summary>
		readonly MicroArrayLayout _microArrayLayout;

		public SpotAnalysisConfigSet(
			MicroArrayLayout microArrayLayout,
			AlgoBrightnessCheckConfig algoBrightnessCheckConfig,
			AlgoOrientationDetectionConfig algoOrientationDetectionConfig,
			AlgoArrayAnalysisConfig algoArrayAnalysisConfig,
			AlgoSpotFindingConfigStd algoSpotFindingConfigStd)
		{
      _microArrayLayout = microArrayLayout;
      AlgoBrightnessCheckConfig = algoBrightnessCheckConfig;
      AlgoOrientationDetectionConfig = algoOrientationDetectionConfig;
      AlgoArrayAnalysisConfig = algoArrayAnalysisConfig;
      AlgoSpotFindingConfigStd = algoSpotFindingConfigStd;
		}

    [Category("Image Processing Configuration")]
    [DisplayName("Brightness Check")]
    [TypeConverter(typeof(EmptyConfigConverter))]
    public AlgoBrightnessCheckConfig AlgoBrightnessCheckConfig { get; private set; }

    [TypeConverter(typeof(EmptyConfigConverter))]
    [DisplayName(@"Reference Pattern Detection")]
    [Category("Image Processing Configuration")]
    public AlgoOrientationDetectionConfig AlgoOrientationDetectionConfig { get; private set; }

    [DisplayName("Spot Tracking")]
    [TypeConverter(typeof(EmptyConfigConverter))]
    [Category("Image Processing Configuration")]
    public AlgoSpotFindingConfigStd AlgoSpotFindingConfigStd { get; private set; }

    [TypeConverter(typeof(EmptyConfigConverter))]
    [DisplayName("Spot Analysis")]
    [Category("Image Processing Configuration")]
    public AlgoArrayAnalysisConfig AlgoArrayAnalysisConfig { get; private set; }

		public void Save()
		{
      // Validation runs first, so an invalid set throws before any configuration is written and
      // the stored values stay as they were.
      Validate();
      AlgoBrightnessCheckConfig.Save();
      AlgoOrientationDetectionConfig.Save();
      AlgoSpotFindingConfigStd.Save();
			AlgoArrayAnalysisConfig.Save();
		}
    
		public void Validate()
		{
		  // Together the three checks enforce MinSpotDiameterMm <= MinSpotSizeMm <= MaxSpotSizeMm
		  // <= min(SpotDistMmX, SpotDistMmY); the comparisons are strict, so equal values pass.
		  if (AlgoSpotFindingConfigStd.MinSpotDiameterMm > AlgoArrayAnalysisConfig.MinSpotSizeMm)
      {
        throw new Exception("Min. Spot Tracking Diameter must be less than Spot Analysis Diameter.");
      }

		  if (AlgoArrayAnalysisConfig.MinSpotSizeMm > AlgoArrayAnalysisConfig.MaxSpotSizeMm)
      {
        throw new Exception("Spot Analysis Diameter must be less than Background Analysis Diameter.");
      }

		  if (AlgoArrayAnalysisConfig.MaxSpotSizeMm > Math.Min(_microArrayLayout.SpotDistMmX, _microArrayLayout.SpotDistMmY))
      {
        throw new Exception("Background Analysis Diameter must be less than Spot Distances in Microarray Layout.");
      }
		}

		public void ValidateAndCorrectToDefaults()
		{
			// Example: with a spot spacing of 0.6 by 0.5 and a background diameter of 0.7, this
			// sets the background to 0.5, the analysis diameter to 0.25 and the tracking minimum
			// to 0.25 * 2 / 3 ≈ 0.167, which passes every check in Validate.
			if (AlgoArrayAnalysisConfig.MaxSpotSizeMm > Math.Min(_microArrayLayout.SpotDistMmX, _microArrayLayout.SpotDistMmY))
			{
				AlgoArrayAnalysisConfig.MaxSpotSizeMm = Math.Min(_microArrayLayout.SpotDistMmX, _microArrayLayout.SpotDistMmY);
				AlgoArrayAnalysisConfig.MinSpotSizeMm = AlgoArrayAnalysisConfig.MaxSpotSizeMm / 2;
				AlgoSpotFindingConfigStd.MinSpotDiameterMm = AlgoArrayAnalysisConfig.MinSpotSizeMm * 2 / 3;
				// Only these two configurations change here, so only they are saved; nothing is
				// written when the background diameter already fits.
				AlgoArrayAnalysisConfig.Save();
        AlgoSpotFindingConfigStd.Save();
			}
		}
	}
}
