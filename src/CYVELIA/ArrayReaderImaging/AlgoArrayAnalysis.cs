/*
 * Measures each spot of a microarray image. For every spot position it builds a spot mask and a
 * background mask, turns them to the array's rotation, cuts an ROI around the spot and takes
 * histogram statistics of the pixels under each mask. Masks come from the spot-finding result when
 * a blob was found, either as the blob outline or as a circle sized from the blob. Otherwise they
 * are circles of the configured minimum and maximum diameters. Sizes in mm become pixels through
 * the calibration factor, and the ROI size comes from the layout's spot pitch. A failing spot is
 * logged and left out of the returned list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.Imaging;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.Lib.Logging;
using SystemDrawingVec2D;
using CYVELIA.ArrayReaderImaging.MicroArray;
namespace CYVELIA.ArrayReaderImaging
{
    /// <summary>
    /// Holds the layout, rotation, calibration and config for one array; Analyze only reads these
    /// fields, so it can be called repeatedly.
    /// </summary>
    public class AlgoArrayAnalysis
    {
        #region Members
        /// <summary>
        /// Array rotation; Analyze turns both masks by its negative.
        /// </summary>
        private double m_microArrayRotation;
        private MicroArray.MicroArrayLayout m_Layout;
        /// <summary>
        /// Pixels per mm, used for both X and Y when converting spot sizes and the spot pitch.
        /// </summary>
        private double m_CalibResPixPerMmXY;
        private AlgoArrayAnalysisConfig m_Config;
        /// <summary>
        /// Selects the mask type in GenerateMasks; any value other than OUTLINE gives circular
        /// masks.
        /// </summary>
        private MicroArray.MicroArrayRefPattern2.ShapeType m_SpotShape;
        #endregion
        #region CTOR
        public AlgoArrayAnalysis(MicroArray.MicroArrayLayout layout, double microArrayRotation, double calibResPixPerMmXY, AlgoArrayAnalysisConfig config, MicroArray.MicroArrayRefPattern2.ShapeType spotShape)
        {
            m_microArrayRotation = microArrayRotation;
            m_Layout = layout;
            m_CalibResPixPerMmXY = calibResPixPerMmXY;
            m_Config = config;
            m_SpotShape = spotShape;
        }
        #endregion
        #region Nested Classes
        /// <summary>
        /// Per-spot measurement. Means, medians and standard deviations are divided by the
        /// histogram's MaxColor, while sums and areas stay in raw pixel values and pixel counts.
        /// </summary>
        public class Result
        {
            public Point Pos { get; set; }
            public double BkgMean { get; set; }
            public double SpotMean { get; set; }
            public double BkgMedian { get; set; }
            public double SpotMedian { get; set; }
            public double BkgStdDev { get; set; }
            public double SpotStdDev { get; set; }
            public uint BkgSum { get; set; }
            public uint SpotSum { get; set; }
            public uint BkgArea { get; set; }
            public uint SpotArea { get; set; }
            /// <summary>
            /// Whole percent of spot pixels at or near the top value; it cannot exceed 100 because
            /// the saturated count is capped at SpotArea.
            /// </summary>
            public uint SpotSaturatedPixelsPercentage { get; set; }
            public CSVImage SpotMask { get; set; }
            public CSVImage BkgMask { get; set; }
            /// <summary>
            /// Reported diameter in pixels: the minimum size, or the blob diameter capped at the
            /// maximum size when auto-adjust is on.
            /// </summary>
            public int SpotDiameter { get; set; }
            public System.ValueType[] Contour { get; set; }
            /// <summary>
            /// Analyze always sets this to an empty rectangle.
            /// </summary>
            public System.Drawing.Rectangle Rect { get; set; }
        }
        #endregion      
        #region Public Methods
        /// <summary>
        /// When spotFindResults is not null, it is indexed with the same i as spotPositionsPix, so
        /// it needs at least as many entries. An index past its end throws inside the per-spot try,
        /// which logs the error and skips that spot. Because failed spots are left out, the
        /// returned list can be shorter than the input, and its entries match positions only
        /// through Pos.
        /// </summary>
        public List<Result> Analyze(CSVImage srcImage, List<SVVec2D> spotPositionsPix, List<AlgoSpotFinding.Result> spotFindResults, bool brightSpots, SVImageBuffer debugImages)
        {
            // An inactive config throws instead of returning an empty list, so callers must catch
            // the exception or check Active first.
            if(!m_Config.Active)
                throw new AlgoArrayAnalysisNotActive(0, "No Error");
			var result = new List<Result>();
			if(m_Config.MinSpotSizeMm > m_Config.MaxSpotSizeMm)
				throw new AlgoArrayAnalysisException(-4, "Min spot size is greater than max spot size");
            // The casts truncate: 0.15 mm and 0.3 mm at 100 pix/mm give 15 and 30 pixels.
            int minSpotSizePix = (int)(m_Config.MinSpotSizeMm * m_CalibResPixPerMmXY);
            int maxSpotSizePix = (int)(m_Config.MaxSpotSizeMm * m_CalibResPixPerMmXY);
            // The mask canvas is one spot pitch in each direction, e.g. 0.4 mm at 100 pix/mm gives
            // 40 pixels. Both circle diameters must fit in it, or GenerateCircleSpotMask throws.
            System.Drawing.Size roiSizePix = new System.Drawing.Size((int)Math.Round(m_Layout.SpotDistMmX * m_CalibResPixPerMmXY), (int)Math.Round(m_Layout.SpotDistMmY * m_CalibResPixPerMmXY));

			for(int i = 0; i < spotPositionsPix.Count; ++i)
			{
				CSVImage spotMask = null;
				CSVImage bkgMask = null;
				CSVImage spotMaskCorr = null;
				CSVImage bkgMaskCorr = null;
				try
				{
					bool debug = false;
					bool found = false;
					// Stays at the minimum size unless GenerateMasks changes it through the ref
					// argument.
					int spotDiameterCorr = minSpotSizePix;
					double microArrayRotation = m_microArrayRotation;
                    if(spotFindResults != null && spotFindResults[i].Found)
                    {
                        // Any failure while building masks from the found blob, such as a diameter
                        // larger than the ROI, is dropped here, so the fixed-size circles below
                        // are used instead.
                        try
                        {
                            GenerateMasks(out spotMask, out bkgMask, roiSizePix, ref spotDiameterCorr, maxSpotSizePix, spotFindResults[i]);

                            found = true;
                        }
                        catch(Exception)
                        {
                        }
                    }
                    if(!found)
                    {
                        // The spot mask is 255 inside the minimum-diameter circle and the
                        // background mask is 255 outside the maximum-diameter circle, so the ring
                        // between them belongs to neither.
                        spotMask = GenerateCircleSpotMask(minSpotSizePix, roiSizePix, true);
                        bkgMask = GenerateCircleSpotMask(maxSpotSizePix, roiSizePix, false);
                    }
					// Rotation grows each mask to the bounding box of the turned canvas, so the
					// ROI below is sized from the rotated background mask, not from roiSizePix.
					spotMaskCorr = CorrectMaskOrientation(spotMask, -microArrayRotation, 1);
					bkgMaskCorr = CorrectMaskOrientation(bkgMask, -microArrayRotation, 1);
                    
					System.Drawing.Point pos = new System.Drawing.Point((int) spotPositionsPix[i].X, (int) spotPositionsPix[i].Y);
					// This centres the ROI on the spot. Near the image border Left or Top can be
					// negative, so the part outside the image is cut off from both the ROI and the
					// masks below, keeping them aligned.
					System.Drawing.Rectangle roiPos = new System.Drawing.Rectangle(pos.X - (int) ((float) bkgMaskCorr.GetWidth() * 0.5f),
						pos.Y - (int) ((float) bkgMaskCorr.GetHeight() * 0.5f),
						(int) bkgMaskCorr.GetWidth(),
						(int) bkgMaskCorr.GetHeight());

					
					// Example: a 128-pixel ROI centred at x = 50 starts at -14, so clipLeft is 14
					// and the image and mask ROIs both start 14 pixels in, 114 wide. Clamping to
					// Width keeps clipWidth from going negative when the ROI lies wholly left of
					// the image.
					int clipLeft = Math.Min(Math.Max(0, -roiPos.Left), roiPos.Width);
					int clipTop = Math.Min(Math.Max(0, -roiPos.Top), roiPos.Height);
					uint clipWidth = (uint)(roiPos.Width - clipLeft);
					uint clipHeight = (uint)(roiPos.Height - clipTop);
					var roi = srcImage.GetROISafe( (uint)(roiPos.Left + clipLeft), (uint)(roiPos.Top + clipTop), clipWidth, clipHeight);
					var bkgMaskRoi = bkgMaskCorr.GetROI((uint)clipLeft, (uint)clipTop, clipWidth, clipHeight);
					var spotMaskRoi = spotMaskCorr.GetROI((uint)clipLeft, (uint)clipTop, clipWidth, clipHeight);
					// Only the second spot (index 1) is stored as debug images, and only when a
					// buffer is given.
					if(i == 1 && debugImages != null)
					{
						using(var measField = new CSVImage())
						{
							measField.Create(roi);
                            debugImages.Add("SpotMask_1", new CSVImage(spotMaskCorr), true);
                            debugImages.Add("BkgMask_1", new CSVImage(bkgMaskCorr), true);
							debugImages.Add("MeasField_1", new CSVImage(measField), true);
						}
					}

					// Histogram of the ROI pixels where the background mask is set.
					var histRoi = SVIPHistogram.Create(roi, bkgMaskRoi);
                    int lowerThresholdPix = 0;
                    int upperThresholdPix = histRoi.MaxColor;
                    // A background threshold cuts off the top of the range for bright spots or the
                    // bottom for dark spots. With MaxColor 255 and 20 percent, bright spots keep
                    // 0..204 and dark spots keep 51..255.
                    if (m_Config.MinBkgThresholdPerc > 0)
                    {

                        if (brightSpots)
                        {
                            upperThresholdPix = (int)Math.Round(histRoi.MaxColor * (1 - m_Config.MinBkgThresholdPerc / 100f));
                        }
                        else
                        {
                            lowerThresholdPix = (int)Math.Round(histRoi.MaxColor * m_Config.MinBkgThresholdPerc / 100f);
                        }
                    }
                    // bkgMean stays in pixel units here because the spot thresholds below use it;
                    // it is normalised only in the Result.
                    var bkgMean = histRoi.GetMean(lowerThresholdPix, upperThresholdPix);
					var bkgMedian = histRoi.GetMedian(lowerThresholdPix, upperThresholdPix);
					var bkgStdDev = histRoi.GetStdDev(lowerThresholdPix, upperThresholdPix);
					var bkgArea = histRoi.GetArea(lowerThresholdPix, upperThresholdPix);
					var bkgSum = histRoi.GetPixValueSum(lowerThresholdPix, upperThresholdPix);

					var histSpot = SVIPHistogram.Create(roi, spotMaskRoi);
					lowerThresholdPix = 0;
					upperThresholdPix = histSpot.MaxColor;
					// At 100 percent, the config default, the whole range is kept. Bright spots
					// keep values above a point between bkgMean and MaxColor: MaxColor 255,
					// bkgMean 55 and 50 percent give 255 - 200 * 0.5 = 155. Dark spots keep values
					// up to a fraction of bkgMean: 60 * 50 / 100 = 30.
					if((int)Math.Round(m_Config.MaxSpotThresholdPerc) < 100)
					{
						if(brightSpots)
						{
							lowerThresholdPix = (int)Math.Round(histSpot.MaxColor - (histSpot.MaxColor - bkgMean) * m_Config.MaxSpotThresholdPerc / 100.0f);
						}
						else
						{
							upperThresholdPix = (int)Math.Round(bkgMean * m_Config.MaxSpotThresholdPerc / 100);
						}
						// Keeps both bounds within 0..MaxColor whatever the percentage.
						lowerThresholdPix = Math.Max(0, lowerThresholdPix);
						upperThresholdPix = Math.Min(upperThresholdPix, histSpot.MaxColor);
					}

					var spotMean = histSpot.GetMean(lowerThresholdPix, upperThresholdPix);
					var spotMedian = histSpot.GetMedian(lowerThresholdPix, upperThresholdPix);
					var spotStdDev = histSpot.GetStdDev(lowerThresholdPix, upperThresholdPix);
					var spotArea = histSpot.GetArea(lowerThresholdPix, upperThresholdPix);
					var spotSum = histSpot.GetPixValueSum(lowerThresholdPix, upperThresholdPix);

					// For 16-bit images any value within 16 of MaxColor counts as saturated; for
					// other depths only MaxColor itself.
					int saturatingPixValue = histSpot.MaxColor;
					if(roi.GetNofBitsPerChannel() == 16)
						saturatingPixValue = histSpot.MaxColor - 16;
					var numSaturatedPixels = histSpot.GetArea(saturatingPixValue, histSpot.MaxColor);
					// Saturated pixels are counted over the full top range, while spotArea uses
					// the spot thresholds. A dark-spot upper bound can therefore exclude them, and
					// the cap keeps the percentage at or below 100.
					numSaturatedPixels = Math.Min(numSaturatedPixels, spotArea);

					Result res = new Result()
					{
						Pos = pos,
						BkgMean = bkgMean / histRoi.MaxColor,
						SpotMean = spotMean / histSpot.MaxColor,
						BkgMedian = bkgMedian / histRoi.MaxColor,
						SpotMedian = spotMedian / histSpot.MaxColor,
						BkgStdDev = bkgStdDev / histRoi.MaxColor,
						SpotStdDev = spotStdDev / histSpot.MaxColor,
						BkgSum = bkgSum,
						SpotSum = spotSum,
						BkgArea = bkgArea,
						SpotArea = spotArea,
						SpotSaturatedPixelsPercentage = (uint) Math.Round((numSaturatedPixels * 100.0) / spotArea),
						SpotMask = debug ? new CSVImage(spotMaskCorr) : null,
						BkgMask = debug ? new CSVImage(bkgMaskCorr) : null,
						SpotDiameter = spotDiameterCorr,
                        Contour = spotFindResults != null ? spotFindResults[i].BlobContour:null,
                        Rect = new System.Drawing.Rectangle(0,0,0,0)
					};
					result.Add(res);
				}
				catch(Exception e)
				{
					// The failing spot is logged and skipped, and the loop goes on with the next
					// position.
					SVLogger.Error(e.ToString());
				}
				finally
				{
					// Masks are released for every spot, successful or not. The debug images and
					// Result fields get their own copies through new CSVImage.
					if(spotMask != null)
						spotMask.Dispose();
					if(bkgMask != null)
						bkgMask.Dispose();
					if(spotMaskCorr != null)
						spotMaskCorr.Dispose();
					if(bkgMaskCorr != null)
						bkgMaskCorr.Dispose();
				}
			}
			return result;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Rotates a mask about its centre into a new 8-bit image sized to the bounding box of the
        /// turned corners, so nothing is cut off. Example: a 90 x 90 mask turned by 45 degrees
        /// reaches about 18.6 pixels past each edge, so the box is floored and ceiled to -19..109,
        /// giving 128 x 128. Nearest-neighbour sampling copies existing values only, so a 0/255
        /// mask stays binary. The caller owns the returned image.
        /// </summary>
        private CSVImage CorrectMaskOrientation(CSVImage bkgMask, double angle, double scale)
        {
            System.Drawing.PointF rotationCenter = new System.Drawing.PointF(bkgMask.GetWidth() * 0.5f, bkgMask.GetHeight() * 0.5f);
            SVMatrix2D matrix = new SVMatrix2D(SystemDrawingVec2D.Convert.ToSVVec2D(rotationCenter), angle, scale);
            SVVec2D leftTop = matrix.Transform(new SVVec2D(0, 0));
            SVVec2D rightTop = matrix.Transform(new SVVec2D(bkgMask.GetWidth(), 0));
            SVVec2D leftBottom = matrix.Transform(new SVVec2D(0, bkgMask.GetHeight()));
            SVVec2D rightBottom = matrix.Transform(new SVVec2D(bkgMask.GetWidth(), bkgMask.GetHeight()));
            SVVec2D[] boundingRect = new SVVec2D[] { leftTop, rightTop, leftBottom, rightBottom };
            boundingRect = SVPointOperations.BoundingRect(boundingRect);
            System.Drawing.Rectangle resultRoi = System.Drawing.Rectangle.FromLTRB((int) Math.Floor(boundingRect[0].X), (int) Math.Floor(boundingRect[0].Y), (int) Math.Ceiling(boundingRect[1].X), (int) Math.Ceiling(boundingRect[1].Y));
            CSVImage result = new CSVImage();
            result.Create((uint) resultRoi.Width, (uint) resultRoi.Height, 8, 1, true);
            // Passing the box's top-left corner as the offset shifts the rotated content into the
            // new image, whose origin is that corner rather than 0,0.
            SVGeometry.Transform(bkgMask.GetROI(), result.GetROI(), new System.Drawing.PointF(resultRoi.X, resultRoi.Y), rotationCenter, angle, scale, SVGeometry.eInterpolationMode.NearestNeighbour);
            return result;
        }
        /// <summary>
        /// Builds masks from a found blob. With auto-adjust on, spotDiameter becomes the blob
        /// diameter capped at maxSpotSizePix and is handed back to the caller; for OUTLINE it is
        /// only reported, since the masks come from the blob mask itself. Any exception goes back
        /// to Analyze, which then uses the fixed circles.
        /// </summary>
        private void GenerateMasks(out CSVImage spotMask, out CSVImage bkgMask, System.Drawing.Size roiSizePix, ref int spotDiameter, int maxSpotSizePix, AlgoSpotFinding.Result spotFindingResult)
        {
            if(m_Config.AutoAdjustAnalysisDiameter)
                spotDiameter = Math.Min(maxSpotSizePix, spotFindingResult.BlobDiameter);
            switch(m_SpotShape)
            {
                case MicroArrayRefPattern2.ShapeType.OUTLINE:
                    // Generate spot mask from spot finding result
                    CSVImage tmpMask = spotFindingResult.BlobMask;
                    uint roiWidth = (uint) roiSizePix.Width;
                    uint roiHeight = (uint) roiSizePix.Height;
                    // The canvas grows to fit a blob mask larger than the spot pitch, so the blob
                    // is never cropped.
                    roiWidth = Math.Max(roiWidth, tmpMask.GetWidth());
                    roiHeight = Math.Max(roiHeight, tmpMask.GetHeight());
                    spotMask = new CSVImage();
                    spotMask.Create(roiWidth, roiHeight, 8, 1, true);
                    uint tmpWidth = tmpMask.GetWidth();
                    uint tmpHeight = tmpMask.GetHeight();
                    // Centres the blob: a 20 x 20 blob in a 40 x 40 canvas is placed at 10,10.
                    uint left = (roiWidth - tmpWidth) / 2;
                    uint top = (roiHeight - tmpHeight) / 2;
                    CSVImageROI tmpMaskRoi = spotMask.GetROI(left, top, tmpWidth, tmpHeight);
                    CSVImageROIHelper.Copy(tmpMaskRoi, tmpMask.GetROI());
                    // Generate bkg mask from spot mask
                    CSVImage bkgMaskTmp = new CSVImage(spotMask);
                    // The background is pushed away from the blob by dilating it by the smaller
                    // margin, 10 in the example above. Margins under 3 skip dilation, and the
                    // background is then just the inverse of the blob.
                    uint dilateSize = Math.Min(left, top);
                    if(dilateSize >= 3)
                        SVMorphology.Dilate(spotMask.GetROI(), bkgMaskTmp.GetROI(), dilateSize, dilateSize, SVMorphology.eShape.Rectangular);
                    // Inverting makes the background everything outside the dilated blob. The
                    // temporary copy is disposed because only the inverted image is handed out.
                    SVArithmetic.Invert(bkgMaskTmp, out bkgMask);
                    bkgMaskTmp.Dispose();
                    break;
                // Any shape other than OUTLINE falls through to the circle case.
                default:
                case MicroArrayRefPattern2.ShapeType.CIRCLE:
                    spotMask = GenerateCircleSpotMask(spotDiameter, roiSizePix, true);
                    bkgMask = GenerateCircleSpotMask(maxSpotSizePix, roiSizePix, false);
                    break;
            }
        }

        /// <summary>
        /// Draws a centred circle into a new 8-bit canvas of roiSizePix, 255 inside and 0 outside,
        /// or the reverse when positiveMask is false. Throws when the diameter exceeds either side.
        /// </summary>
        private unsafe CSVImage GenerateCircleSpotMask(int circleDiaPix, System.Drawing.Size roiSizePix, bool positiveMask)
        {
            if(circleDiaPix > roiSizePix.Width || circleDiaPix > roiSizePix.Height)
                throw new AlgoArrayAnalysisException(-4, "Defined circle diameter is greater than the ROI");
            CSVImage mask = new CSVImage();
            mask.Create((uint) roiSizePix.Width, (uint) roiSizePix.Height, 8, 1, true);
            CSVImageROI roi = mask.GetROI();

            SVVec2D circleCenter = new SVVec2D(roiSizePix.Width / 2, roiSizePix.Height / 2);
            float circleRadiusPix = circleDiaPix / 2f;

            byte inside = (byte) (positiveMask ? 255 : 0);
            byte outside = (byte) (positiveMask ? 0 : 255);
            for(int y = 0; y < roiSizePix.Height; ++y)
            {
                // Each row starts at the base pointer plus y times the line stride, which can
                // differ from Width.
                byte* p = (byte*) (roi.GetWriteAccess() + y * roi.GetNextLineBytes());
                for(int x = 0; x < roiSizePix.Width; ++x)
                {
                    // The distance is rounded to whole pixels before the comparison. With diameter
                    // 10 (radius 5), the pixel at offset (5,2), distance 5.39, counts as inside,
                    // while (5,3), distance 5.83, is outside.
                    int distPix = (int) (Math.Sqrt((x - circleCenter.X) * (x - circleCenter.X) + (y - circleCenter.Y) * (y - circleCenter.Y)) + 0.5);
                    p[x] = distPix > circleRadiusPix ? outside : inside;
                }
            }
            return mask;
        }
        /// <summary>
        /// Draws rect centred in a new canvas; the offset gives a rect at the origin equal margins,
        /// e.g. a 10 x 6 rect in a 30 x 20 canvas moves by (10, 7). Throws if the rect then reaches
        /// past the right or bottom edge.
        /// </summary>
        private unsafe CSVImage GenerateRectSpotMask(Rectangle rect, System.Drawing.Size roiSizePix, bool positiveMask)
        {
            rect.Offset((roiSizePix.Width - rect.Right) / 2, (roiSizePix.Height - rect.Bottom) / 2);
            if(rect.Right > roiSizePix.Width || rect.Bottom > roiSizePix.Height)
                throw new AlgoArrayAnalysisException(-4, "Defined rect is greater than the ROI");
            CSVImage mask = new CSVImage();
            mask.Create((uint) roiSizePix.Width, (uint) roiSizePix.Height, 8, 1, true);
            CSVImageROI roi = mask.GetROI();
            byte inside = (byte) (positiveMask ? 255 : 0);
            byte outside = (byte) (positiveMask ? 0 : 255);
            for(int y = 0; y < roiSizePix.Height; ++y)
            {
                byte* p = (byte*) (roi.GetWriteAccess() + y * roi.GetNextLineBytes());
                for(int x = 0; x < roiSizePix.Width; ++x)
                {
                    p[x] = rect.Contains(new Point(x, y)) ? inside : outside;
                }
            }
            return mask;
        }

        #endregion        
    }
}
