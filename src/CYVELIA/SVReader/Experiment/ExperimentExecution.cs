/*
 * Analyzes multichannel microarray images according to an experiment configuration.
 * ProcessChannels optionally checks brightness, then finds the reference pattern on the first
 * channel's 8-bit preprocessed image. From that pattern it builds a microarray-to-image transform
 * and stores it, with the resulting resolution, on every channel. DoAnalysis then seeds nominal
 * spot positions, runs spot finding once across all channels, and runs array analysis per channel,
 * writing per-spot features into the channel results. ReAnalyze skips pattern detection and builds
 * the transform from a caller-supplied array offset with an identity reference pattern. Results
 * are matched to channels by list index, so both lists must share one order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using CYVELIA.ArrayReaderImaging;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.Imaging;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.Lib.Logging;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Utils;
using Valrarix.ArrayReader;

namespace CYVELIA.SVReader.Experiment
{



	/// <summary>
	/// Exception that gets thrown if only a part of the microarray can be seen in the image.
	/// </summary>
	class MicroarrayOutOfRangeException : SVException
	{
		/// <summary>
		/// ProcessChannels and ReAnalyzeProcessChannel throw this when either corner of the
		/// layout's bounding rectangle lies outside the image; ProcessChannels turns it into
		/// ErrorID 2, while ReAnalyze records it on every channel.
		/// </summary>
		public MicroarrayOutOfRangeException()
			: base(-1, "Microarray not fully contained in image") { }
	}


	/// <summary>
	/// Exception that gets thrown if the reference pattern cannot be found.
	/// </summary>
	class PatternNotFoundException : SVException
	{
		/// <summary>
		/// DoOrientationDetection throws this when the detector reports zero patterns;
		/// ProcessChannels turns it into ErrorID 1 and stops before spot analysis.
		/// </summary>
		public PatternNotFoundException()
			: base(-1, "Pattern not found") { }
	}

	/// <summary>
	/// Analysis executor that analyzes images based on an experiment configuration.
	/// </summary>
	class ExperimentExecution
	{
		/// <summary>
		/// Raised from DoAnalysis when array analysis throws for a channel; the remaining channels
		/// are still analyzed.
		/// </summary>
		public EventHandler<ErrorEventArgs> AnalysisError;

		public SVExperimentConfig Config { get; private set; }

		public ExperimentExecution(SVExperimentConfig config)
		{
			Config = config;
		}

		/// <summary>
		/// The handler is copied to a local before the null check, so an unsubscribe between the
		/// check and the call cannot lead to invoking null.
		/// </summary>
		private void OnAnalysisError(ErrorEventArgs e)
		{
			var h = AnalysisError;
			if (h != null) h(this, e);
		}

		/// <summary>
		/// Processes microarray images.
		///   For each image:
		///   - Do a pattern recognition to find the position of the microarray. The resulting transformation will be stored in ChannelData.TfMicroArrayToImg.
		///   - Do a spotfinding if AlgoSpotFindingConfig.Active == true. All spot positions (=found and not found) will be stored in ChannelData.SpotPositionsPix.
		/// </summary>
		public void ProcessChannels(
			List<ChannelData> channelDatas,
			SVExperimentResult results = null,
			double? resPerPixelMm = null //if resPerPixelMm is null, SystemResPixPerMm will be used.
			)
		{
			// The resolution resolved here is used both when rewrapping images after a failed or
			// skipped detection and as the pixel scale of the microarray transform.
			if (resPerPixelMm == null)
			{
				resPerPixelMm = GetSysResPixPerMm();
			}

			//
			// Brightness Check
			//
			if (Config.AlgoBrightnessCheckConfig.Active)
			{
				// A brightness failure does not stop processing: the exception is stored on the
				// result at the same index as the channel, and the later stages still run.
				for (var i = 0; i < channelDatas.Count; i++)
				{
					try
					{
						AlgoBrightnessCheck.Analyze(channelDatas[i].PreProcImg.Image, Config.AlgoBrightnessCheckConfig);
					}
					catch (AlgoBrightnessCheckException ex)
					{
						var channelresult = results[i];
						channelresult.Error = ex;
						SVLogger.Error("AlgoBrightnessCheckException", ex);
						results[i].Error = ex;
					}
				}
			}

			//
			// Orientation Detection
			//
			if (Config.AlgoOrientationDetectionConfig.Active)
			{
				foreach (var cd in channelDatas)
				{
					cd.PreProcImg.DisposeIfLowOnMemory();
				}

				try
				{
					// Detection uses the system resolution unless results already hold an entry,
					// in which case the first channel's recorded system resolution takes
					// precedence.
					var imgResPixPerMm = GetSysResPixPerMm();
					if (results != null && !results.IsEmpty())
					{
						imgResPixPerMm = results[0].SystemImageResolutionPixPerMm;
					}

					var srcImage8 = channelDatas[0].PreProcImg8;
					// Only the first channel is searched; the found position, scale and rotation
					// are applied to every channel below.
					AlgoOrientationDetectionFoundPattern pattern = DoOrientationDetection(srcImage8, channelDatas[0].Images, imgResPixPerMm);

					channelDatas[0].ElapsedTimes.Add("Orientation detection", pattern.MillisecondsNeeded);

					// Displacement is the expected top-left of the pattern in pixels minus the
					// found one, e.g. an offset of 2 mm at 100 px/mm expects 200 px, so a pattern
					// found at 180 px gives +20.
					var displacement = new SVVec2D(
						Config.MicroArray.ReferencePattern.ReferencePointOffsetMm.X * imgResPixPerMm - pattern.PositionTL.X,
						Config.MicroArray.ReferencePattern.ReferencePointOffsetMm.Y * imgResPixPerMm - pattern.PositionTL.Y);

					// The stored rotation has the opposite sign to the detector's angle, and this
					// object is what CalculateMicroArrayToImageTransformation reads.
					ReferencePatternResult referencePatternResult = new ReferencePatternResult()
					{
						PositionTopLeft = pattern.PositionTL,
						PositionTopLeftDisplacement = displacement,
						Scaling = pattern.ScalingFactor,
						Rotation = pattern.RotationDeg * -1, //"*-1" because visual rotation angle
						Status = ReferencePatternResult.eStatus.Valid,
						MillisecondsNeeded = pattern.MillisecondsNeeded
					};

					results.Array2RefPattern = Config.MicroArray.ReferencePattern.Array2RefPat;
					results.ReferencePatternResult = referencePatternResult;

					// Effective resolution is detected scaling times system resolution, e.g. 1.05
					// × 100 px/mm = 105 px/mm, and it is assigned to every channel; the transform
					// itself is built from resPerPixelMm instead.
					double pixPerMm = results.ReferencePatternResult.Scaling * results[0].SystemImageResolutionPixPerMm;

					SVMatrix2D tf = CalculateMicroArrayToImageTransformation(
						results.ReferencePatternResult,
						results.Array2RefPattern,
						resPerPixelMm.Value);
					// The box grid seen through the transform supplies the bounding rectangle
					// checked below and the angle that array analysis later receives as
					// MicroArrayRotation.
					var bbView = Config.MicroArray.Layout.BoxGrid.CreateView(tf);

					foreach (var cd in channelDatas)
					{
						cd.PreProcImg.ResolutionPixPerMm = pixPerMm;
						cd.TfMicroArrayToImg = tf;
						cd.OrigResolution = imgResPixPerMm;
						cd.MicroArrayRotation = bbView.AngleDeg;
					}


					var bb = bbView.BoundingRect;
					var topLeft = bb[0];
					var bottomRight = bb[1];
					var img = channelDatas[0].PreProcImg.Image;
					// Both corners must satisfy 0 ≤ x < width and 0 ≤ y < height, so a layout
					// touching the right or bottom edge at exactly width or height counts as
					// outside.
					if (!IsPointInImage(topLeft, img) || !IsPointInImage(bottomRight, img))
					{
						throw new MicroarrayOutOfRangeException();
					}

				}
				catch (Exception ex)
				{
					// Only these two exceptions are absorbed. Each channel is rewrapped at
					// resPerPixelMm, an error is recorded, and the method returns without spot
					// analysis. Any other exception is rethrown with its original stack trace.
					if (ex is PatternNotFoundException || ex is MicroarrayOutOfRangeException)
					{
						//no microarray found in image, so just stretch the image resolution

						for (var i = 0; i < channelDatas.Count; i++)
						{
							var cd = channelDatas[i];
							cd.PreProcImg = new ImagePlus(cd.PreProcImg.Image, resPerPixelMm.Value, cd.PreProcImg.Filename);

							if (results != null)
							{
								// Only a result whose ErrorID is still 0 gets this error, with 1
								// for a missing pattern and 2 for a layout outside the image; the
								// resolution is updated either way.
								if (results[i].ErrorID == 0)
								{//append more detailed error message
									results[i].Error = ex;
									results[i].ErrorID = ex is PatternNotFoundException ? 1 : 2;
								}
								results[i].ImageResolutionPixPerMm = cd.PreProcImg.ResolutionPixPerMm;
							}
						}
						return;
					}
					else
					{
						throw;
					}
				}
			}
			else
			{
				// Without orientation detection, channels only receive the fixed resolution;
				// DoAnalysis below then returns at once because it needs detection to be active.
				for (var i = 0; i < channelDatas.Count; i++)
				{
					var cd = channelDatas[i];
					cd.PreProcImg = new ImagePlus(cd.PreProcImg.Image, resPerPixelMm.Value, cd.PreProcImg.Filename);
					results[i].ImageResolutionPixPerMm = cd.PreProcImg.ResolutionPixPerMm;
				}
			}


			//
			// Micorarry detection
			//



			SVImageBuffer debugImages = Globals.SysConfig.UserRights == eUserRights.ADMIN
				? channelDatas[0].Images
				: null;
			// Debug images are collected in the first channel's buffer only for admin users;
			// otherwise null is passed and no debug output is requested.
			DoAnalysis(channelDatas, results, debugImages);
		}



		/// <summary>
		/// Runs only when both orientation detection and array analysis are active, since it needs
		/// the transform stored by detection. Steps must stay in order: seed positions, find spots,
		/// then analyze each channel.
		/// </summary>
		private void DoAnalysis(List<ChannelData> channelDatas, SVExperimentResult results, SVImageBuffer debugImages)
		{
			if (!(Config.AlgoOrientationDetectionConfig.Active && Config.AlgoArrayAnalysisConfig.Active))
			{
				return;
			}

			Stopwatch clock = new Stopwatch();


			SVMatrix2D tf = channelDatas[0].TfMicroArrayToImg;
			var nominalPosPix = Config.MicroArray.Layout.SpotGrid.Points;
			// The nominal grid is transformed once with the first channel's transform. Each
			// channel gets two separate lists, so spot finding can overwrite SpotPositionsPix
			// while SpotPositionsNominalPix keeps the nominal values. SpotFindResult is reset to
			// null so that, with spot finding inactive, AddAnalysisResults leaves out the
			// spot-finding columns.
			var nominalPosPixTf = nominalPosPix.Select(pos => tf.Transform(pos)).ToList();
			foreach (var cd in channelDatas)
			{
				cd.SpotFindResult = null;
				cd.SpotPositionsPix = new List<SVVec2D>(nominalPosPixTf);
				cd.SpotPositionsNominalPix = new List<SVVec2D>(nominalPosPixTf);
			}

			// spotfinding on first channel
			clock.Restart();
			DoSpotFinding(channelDatas, Config.AlgoSpotFindingConfig, debugImages);
			// Spot-finding time is recorded on the first channel only, because one call covers all
			// channels.
			channelDatas[0].ElapsedTimes.Add("Spot Finding", clock.ElapsedMilliseconds);

			// analysis for each channel
			for (int channelIdx = 0; channelIdx < channelDatas.Count; channelIdx++)
			{
				clock.Restart();
				var channelData = channelDatas[channelIdx];
				var channelResult = results[channelIdx];
				channelResult.Transform = channelData.TfMicroArrayToImg;
				channelResult.ImageResolutionPixPerMm = channelData.PreProcImg.ResolutionPixPerMm;

				try
				{

					DoImageAnalysis(channelData, channelResult, debugImages);
				}
				catch (AlgoArrayAnalysisException ex)
				{
					channelResult.Error = ex;
					OnAnalysisError(new ErrorEventArgs(ex));
				}
				catch (AlgoArrayAnalysisNotActive ex)
				{
					channelResult.Error = ex;

					//AlgoArrayAnalysis is not active, but AlgoOrientationDetection is -> so just copy the preprocessed image to the MICROARRAY image.
					channelData.Images[SVExperiment2.eImages.MICROARRAY.ToString()].Create(channelData.PreProcImg.Image);

					OnAnalysisError(new ErrorEventArgs(ex));
				}
				finally
				{
					channelData.PreProcImg.DisposeIfLowOnMemory();
				}

				channelData.ElapsedTimes.Add("Analysis", clock.ElapsedMilliseconds);
			}
		}

		private void DoSpotFinding(List<ChannelData> channelDatas, AlgoSpotFindingConfig algoSpotFindingConfig, SVImageBuffer debugImages)
		{
			if (!algoSpotFindingConfig.Active)
			{
				return;
			}

			// One spot-finding run covers every channel's preprocessed image, positioned by the
			// first channel's transform.
			var asf = new AlgoSpotFinding(
				algoSpotFindingConfig,
				Config.MicroArray.Layout, Config.MicroArray.ReferencePattern,
				Config.MicroArray.ReferencePattern.MarkerType, Config.AlgoArrayAnalysisConfig);
			SVMatrix2D tf = channelDatas[0].TfMicroArrayToImg;

			var sfresults = asf.Analyze(channelDatas.Select(cd => cd.PreProcImg).ToList(), tf, debugImages);

			foreach (var cd in channelDatas)
			{
				// Each channel gets its own list of Result objects built from the shared results.
				// Results are matched to seeded positions by index, so their order must follow
				// SpotGrid.Points. Spots not found keep their nominal position.
				cd.SpotFindResult = sfresults.Select(item => new AlgoSpotFinding.Result(item)).ToList();
				for (var i = 0; i < cd.SpotFindResult.Count; i++)
				{
					if (cd.SpotFindResult[i].Found)
					{
						cd.SpotPositionsPix[i] = cd.SpotFindResult[i].Pos;
					}
				}
			}
		}

		private void DoImageAnalysis(ChannelData cd, SVExperimentChannelResult result, SVImageBuffer debugImages)
		{
			var layout = Config.MicroArray.Layout;
			var posnominalPix = cd.SpotPositionsPix;
			var spotFindResults = cd.SpotFindResult;

			AlgoArrayAnalysis algoArrayAnalysis = new AlgoArrayAnalysis(
				layout, cd.MicroArrayRotation, cd.PreProcImg.ResolutionPixPerMm,
				Config.AlgoArrayAnalysisConfig, Config.AlgoSpotFindingConfig.SpotShape);

			// Outlier removal is requested only for Pattern2 markers.
			bool useOutlierRemoval = Config.MicroArray.ReferencePattern.MarkerType == MicroArrayRefPattern2.Markers.Pattern2;
			// posnominalPix is cd.SpotPositionsPix, i.e. found positions where spot finding
			// succeeded and nominal positions elsewhere; spotFindResults is null if spot finding
			// was inactive.
			var analysisResults = algoArrayAnalysis.Analyze(cd.PreProcImg.Image, posnominalPix, spotFindResults, useOutlierRemoval, debugImages);

			AddAnalysisResults(result, cd, analysisResults, spotFindResults);
		}



		/// <summary>
		/// Headers and per-item features are positional and must be added in the same order. The
		/// spot-finding columns appear only when spotFindResult is not null, in both the header
		/// block and the item loop.
		/// </summary>
		private void AddAnalysisResults(
			SVExperimentChannelResult expResult,
			ChannelData cd,
			List<AlgoArrayAnalysis.Result> analysisResult,
			List<AlgoSpotFinding.Result> spotFindResult)
		{
			// add header
			expResult.AddResultItemsHeader(SVExperimentChannelResult.POS_X);
			expResult.AddResultItemsHeader(SVExperimentChannelResult.POS_Y);
			expResult.AddResultItemsHeader(SVExperimentChannelResult.BKG_MEAN);
			expResult.AddResultItemsHeader(SVExperimentChannelResult.SPOT_MEAN);
			expResult.AddResultItemsHeader(SVExperimentChannelResult.BKG_MEDIAN);
			expResult.AddResultItemsHeader(SVExperimentChannelResult.SPOT_MEDIAN);
			expResult.AddResultItemsHeader(SVExperimentChannelResult.BKG_STDDEV);
			expResult.AddResultItemsHeader(SVExperimentChannelResult.SPOT_STDDEV);
			expResult.AddResultItemsHeader(SVExperimentChannelResult.BKG_SUM);
			expResult.AddResultItemsHeader(SVExperimentChannelResult.SPOT_SUM);
			expResult.AddResultItemsHeader(SVExperimentChannelResult.BKG_AREA);
			expResult.AddResultItemsHeader(SVExperimentChannelResult.SPOT_AREA);
			expResult.AddResultItemsHeader(SVExperimentChannelResult.SPOT_SATURATED_PERCENTAGE);
			if (spotFindResult != null)
			{
				expResult.AddResultItemsHeader(SVExperimentChannelResult.FOUND);
				expResult.AddResultItemsHeader(SVExperimentChannelResult.POS_NOM_X);
				expResult.AddResultItemsHeader(SVExperimentChannelResult.POS_NOM_Y);
				expResult.AddResultItemsHeader(SVExperimentChannelResult.DIAMETER);
			}
			expResult.AddResultItemsHeader(SVExperimentChannelResult.SPOT_ID);
			expResult.AddResultItemsHeader(SVExperimentChannelResult.SPOT_NAME);
			if (spotFindResult != null)
			{
				expResult.AddResultItemsHeader(SVExperimentChannelResult.RECT);
				expResult.AddResultItemsHeader(SVExperimentChannelResult.CONTOUR);
			}

			var layout = Config.MicroArray.Layout;
			// Rows equal grid size capped by the analysis count, e.g. a 10×12 layout with 118
			// results yields 118 rows.
			int nofSpots = layout.NofSpotsX * layout.NofSpotsY;
			nofSpots = Math.Min(nofSpots, analysisResult.Count);
			for (int i = 0; i < nofSpots; i++)
			{
				// Spot IDs are 1-based and matched against the configured spot list by Number; a
				// spot with no entry gets empty id and name.
				var spotId = i + 1;
				var resultItem = new SVExperimentResultItem(spotId.ToString(CultureInfo.InvariantCulture));
				AlgoArrayAnalysis.Result analysis = analysisResult[i];

				resultItem.Features.Add(analysis.Pos.X);
				resultItem.Features.Add(analysis.Pos.Y);
				resultItem.Features.Add(analysis.BkgMean);
				resultItem.Features.Add(analysis.SpotMean);
				resultItem.Features.Add(analysis.BkgMedian);
				resultItem.Features.Add(analysis.SpotMedian);
				resultItem.Features.Add(analysis.BkgStdDev);
				resultItem.Features.Add(analysis.SpotStdDev);
				resultItem.Features.Add(analysis.BkgSum);
				resultItem.Features.Add(analysis.SpotSum);
				resultItem.Features.Add(analysis.BkgArea);
				resultItem.Features.Add(analysis.SpotArea);
				resultItem.Features.Add(analysis.SpotSaturatedPixelsPercentage);
				if (spotFindResult != null)
				{
					resultItem.Features.Add(spotFindResult[i].Found);
					// Nominal coordinates are truncated to int.
					resultItem.Features.Add((int)cd.SpotPositionsNominalPix[i].X);
					resultItem.Features.Add((int)cd.SpotPositionsNominalPix[i].Y);
					resultItem.Features.Add(analysis.SpotDiameter);
				}
				if (Config.MicroArray.Spots.List.Any(x => x.Number == spotId))
				{
					resultItem.Features.Add(Config.MicroArray.Spots.List.First(x => x.Number == spotId).Id);
					resultItem.Features.Add(Config.MicroArray.Spots.List.First(x => x.Number == spotId).Name);
				}
				else
				{
					resultItem.Features.Add("");//id
					resultItem.Features.Add("");//name
				}
				if (spotFindResult != null)
				{
					// The contour is copied into an ArrayList of points; a null contour yields an
					// empty list instead of null.
					resultItem.Features.Add(analysis.Rect);
					var contourPoints = new ArrayList();
					if (analysis.Contour != null)
					{
						foreach (Point point in analysis.Contour)
						{
							contourPoints.Add(point);
						}
					}
					resultItem.Features.Add(contourPoints);
					resultItem.Features.Add(analysis.SpotMask);
					resultItem.Features.Add(analysis.BkgMask);
				}

				expResult.AddResultItem(resultItem);

			}
		}

		/// <summary>
		/// The elapsed time covers only the detector's Analyze call and is stored on the first
		/// found pattern, which is returned; zero found patterns throws PatternNotFoundException.
		/// </summary>
		private AlgoOrientationDetectionFoundPattern DoOrientationDetection(CSVImage srcImage8, SVImageBuffer aDbgImages, double resPixPerMm)
		{
			var oda = new AlgoOrientationDetection(resPixPerMm, Config.MicroArray.ReferencePattern, Config.AlgoOrientationDetectionConfig);
			var measureSw = new Stopwatch();
			measureSw.Start();
			var result = oda.Analyze(srcImage8, aDbgImages, false);
			measureSw.Stop();

			if (result.NOfFoundPatterns == 0)
			{
				throw new PatternNotFoundException();
			}

			result.GetFoundPattern(0).MillisecondsNeeded = measureSw.ElapsedMilliseconds;

			return result.GetFoundPattern(0);
		}

		/// <summary>
		/// Calculates the transformation from microarray real world coordinates to image pixels
		/// </summary>
		static SVMatrix2D CalculateMicroArrayToImageTransformation(ReferencePatternResult refPatResult, MicroArrayRefPattern2.Array2RefPattern array2RefPattern, double resPerPixelMm)
		{
			// The transform has two parts combined by Multiply. The first is the pattern's
			// top-left translation with its rotation and a scale of resPerPixelMm × Scaling
			// (pixels per mm). The second is a translation by the negated array offset with the
			// array's own rotation and scaling. With ReAnalyze's identity pattern (zero position,
			// rotation 0, scaling 1), the first part reduces to scaling by resolution.
			SVMatrix2D traPosTLReferencePatternMm = new SVMatrix2D(refPatResult.PositionTopLeft); //translate-position, topleft edge of reference pattern in pixel coordinates
			traPosTLReferencePatternMm = traPosTLReferencePatternMm.Multiply(new SVMatrix2D(new SVVec2D(), refPatResult.Rotation, resPerPixelMm * refPatResult.Scaling));

			SVMatrix2D traArrayOffset = new SVMatrix2D(array2RefPattern.OffsetMm * -1); //translate-offset, the (0,0) coordinate of the array is not equal with the topleft edge of the array layout.
			traArrayOffset = traArrayOffset.Multiply(new SVMatrix2D(new SVVec2D(), array2RefPattern.RotationAngleDeg, array2RefPattern.ScalingFactor));

			var tf = traPosTLReferencePatternMm.Multiply(traArrayOffset);
			return tf;
		}


		private static bool IsPointInImage(SVVec2D pt, CSVImage img)
		{
			return
				(pt.X >= 0 && pt.X < img.GetWidth() &&
				pt.Y >= 0 && pt.Y < img.GetHeight());
		}

		/// <summary>
		/// With hardware present, the result is the reciprocal of the first sensor's first
		/// available resolution, e.g. 0.01 gives 100 px/mm. Otherwise the value is looked up by the
		/// model id of the first channel's illumination, and an unknown model leaves it 0.
		/// </summary>
		double GetSysResPixPerMm()
		{
			if (Globals.HalArrayReader != null)
			{
				return 1.0 / Globals.HalArrayReader.ImageSensors[0].AvailableResolutions[0];
			}
			else
			{
				var modelName = ModelInfo.GetModelId((int)Config.Channels[0].IlluminationId);
				double fov;
				ImagerInfo.Resolutions.TryGetValue(modelName, out fov);
				return fov;
			}
		}

		/// <summary>
		/// A resolution of 0 means the system resolution; each channel's 8-bit image is disposed
		/// after processing.
		/// </summary>
		public void ReAnalyzeAll(List<ImagePlus> srcImages, double resPerPixelMm, List<IChannelConfig> channels, SVExperimentResult results)
		{
			if (resPerPixelMm == 0)
			{
				resPerPixelMm = GetSysResPixPerMm();
			}
			var channelDatas = ChannelDataFactory.Create(srcImages, channels, results, resPerPixelMm);
			ProcessChannels(channelDatas, results, resPerPixelMm);
			foreach (var cd in channelDatas)
			{
				DisposeUtils.DisposeIfNotNull(cd.PreProcImg8);
			}
		}


		/// <summary>
		/// Channel data is built at the system resolution, while the transform uses the given
		/// resPerPixelMm. An out-of-range layout is recorded on every channel with the system
		/// resolution, and spot analysis is skipped. Other exceptions propagate, but the 8-bit
		/// images are disposed first.
		/// </summary>
		public SVExperimentResult ReAnalyze(List<ImagePlus> srcImages, SVExperimentConfig assayConfig, double resPerPixelMm, MicroArrayRefPattern2.Array2RefPattern array2RefPattern, SVExperimentResult results)
		{
			var channelDatas = ChannelDataFactory.Create(srcImages, assayConfig.Channels, results, GetSysResPixPerMm());
			try
			{

				try
				{
					ReAnalyzeProcessChannel(channelDatas, results, array2RefPattern, resPerPixelMm);
					foreach (var src in srcImages)
					{
						src.DisposeIfLowOnMemory();
					}
					DoAnalysis(channelDatas, results, null);
				}
				catch (MicroarrayOutOfRangeException ex)
				{
					for (var i = 0; i < channelDatas.Count; i++)
					{
						results[i].Error = ex;
						results[i].ImageResolutionPixPerMm = GetSysResPixPerMm();
					}
				}
			}
			finally
			{
				foreach (var cd in channelDatas)
				{
					DisposeUtils.DisposeIfNotNull(cd.PreProcImg8);
				}
			}
			return results;
		}

		/// <summary>
		/// Uses an identity reference pattern (zero position, no rotation, scaling 1), so the
		/// transform depends only on array2RefPattern and the resolution. The layout is checked
		/// against the first channel's preprocessed image.
		/// </summary>
		void ReAnalyzeProcessChannel(
			List<ChannelData> channelDatas,
			SVExperimentResult results,
			MicroArrayRefPattern2.Array2RefPattern array2RefPattern,
			double imgResPixPerMm)
		{

			CSVImage srcImage8 = channelDatas[0].PreProcImg.Image;

			ReferencePatternResult referencePatternResult = new ReferencePatternResult()
			{
				PositionTopLeft = new SVVec2D(),
				PositionTopLeftDisplacement = new SVVec2D(),
				Scaling = 1,
				Rotation = 0,
				Status = ReferencePatternResult.eStatus.Valid
			};
			results.ReferencePatternResult = referencePatternResult;
			results.Array2RefPattern = array2RefPattern;

			SVMatrix2D tf = CalculateMicroArrayToImageTransformation(
				referencePatternResult,
				array2RefPattern,
				imgResPixPerMm);


			var bb = Config.MicroArray.Layout.BoxGrid.CreateView(tf);
			if (!IsPointInImage(bb.BoundingRect[0], srcImage8) || !IsPointInImage(bb.BoundingRect[1], srcImage8))
			{
				throw new MicroarrayOutOfRangeException();
			}

			// Because Scaling is 1 here, pixPerMm equals imgResPixPerMm.
			var pixPerMm = referencePatternResult.Scaling * imgResPixPerMm;

			foreach (var cd in channelDatas)
			{
				cd.PreProcImg.ResolutionPixPerMm = pixPerMm;
				cd.TfMicroArrayToImg = tf;
			}
		}
	}
}
