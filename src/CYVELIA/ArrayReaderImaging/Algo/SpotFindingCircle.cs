/*
 * Finds circular spots by running Canny edge detection on each shading-corrected image and
 * matching the edge image against ring templates for every diameter in a derived range. Process
 * first builds one pattern matcher per diameter. For each image it gathers all hits that pass the
 * quality threshold, optionally biases their scores toward small or large diameters, sorts them
 * best first and turns each hit into a circle-based SpotInfo. The matchers are shared by all
 * images and disposed at the end. Hits are not merged, so overlapping circles found at
 * neighbouring diameters all appear in the output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Linq;

using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.SVReader;

using CYVELIA.Imaging;
using CYVELIA.Imaging.OpenCV;

namespace CYVELIA.ArrayReaderImaging.Algo
{
    internal class SpotFindingCircle : ISpotFinding
    {
        private readonly AlgoSpotFindingConfig m_config;
        private readonly AlgoArrayAnalysisConfig m_analysisConfig;
        private readonly MicroArray.MicroArrayRefPattern2 m_refPattern;
        static int counter = 0;
        
        public SpotFindingCircle(
            MicroArray.MicroArrayRefPattern2 refPattern,
            AlgoSpotFindingConfig config,
            AlgoArrayAnalysisConfig analysisConfig)
        {
            m_refPattern = refPattern;
            m_config = config;
            m_analysisConfig = analysisConfig;
        }

        #region Spot finding

        public IEnumerable<IEnumerable<AlgoSpotFinding.SpotInfo>> Process(
            List<AlgoSpotFinding.Data> images, 
            double imgResPixPerMmXY, 
            SVImageBuffer debugImages)
        {
            var swProc = Stopwatch.StartNew();
            var spotInfos = new List<List<AlgoSpotFinding.SpotInfo>>();

            var fc = new Dictionary<int, SVPatternMatching>();
            #region Create template images based on size of spot to search
            var minDiameterMm = Math.Max(m_config.MinSpotDiameterMm, 0.05); //do not allow too small sizes ( < 50 um);
            // Converts the diameter to pixels with rounding: 0.1 mm at 50 px/mm gives 5.5, which
            // truncates to 5.
            var minDiameter = (int)(minDiameterMm * imgResPixPerMmXY + 0.5);
            var maxDiameter = (int)(m_analysisConfig.MaxSpotSizeMm * imgResPixPerMmXY + 0.5);

            var defMinSize = minDiameter;
            var defMaxSize = maxDiameter;
            // With fixed analysis diameters and a non-negative tolerance, the range is centred on
            // MinSpotSizeMm instead: 0.2 mm, 20 % and 50 px/mm give 8.5 → 8 up to 12.5 → 12.
            if (m_analysisConfig.AutoAdjustAnalysisDiameter == false && m_analysisConfig.AutoAdjustTolerancePercentage >= 0)
            {
                defMinSize = (int)(m_analysisConfig.MinSpotSizeMm * (1 - m_analysisConfig.AutoAdjustTolerancePercentage / 100.0) * imgResPixPerMmXY + 0.5);
                defMaxSize = (int)(m_analysisConfig.MinSpotSizeMm * (1 + m_analysisConfig.AutoAdjustTolerancePercentage / 100.0) * imgResPixPerMmXY + 0.5);
            }

            defMinSize = Math.Max(defMinSize, minDiameter);     //newly derived min size must not be smaller than min size that makes sense (avoid min size of 0)
            defMinSize = Math.Max(defMinSize, 7);               //avoid template matching with a too small template
            defMaxSize = Math.Min(defMaxSize, maxDiameter);     //if based on expected spot size smaller than derived limted by img resolution then use this

            // The upper bound is exclusive, so a range of 8 to 12 builds templates 8 to 11. If
            // defMaxSize is not above defMinSize, no templates exist and each image with edges
            // yields an empty list.
            for (var diameter = defMinSize; diameter < defMaxSize; diameter++)
            {
                var circleImage = GenerateCircleImage(diameter);
                // Matchers are keyed by diameter and use normalized correlation coefficient
                // matching, with MinMatchQuality as the acceptance level.
                fc[diameter] = new SVPatternMatching(circleImage.GetROI(), SVPatternMatching.eSearchMethod.eMethodTemplateMatchingNormedCorrelationCoefficient, m_config.MinMatchQuality);
                circleImage.Dispose();
            }
            #endregion

            // res is created once outside the channel loop and cleared at the start of each
            // channel, so every channel lists only its own matches.
            var res = new List<Tuple<int, SVPatternMatching.FoundPattern>>();
            // Numbers the debug Canny images and advances only for images whose edge image is not
            // empty.
            var ColorCount = 1;
            foreach (var imgData in images)
            {
                res.Clear();
                var workImg = imgData.ShadingCorrectedImg;
                var imgCanny = CSVImageFactory.Create();
                var blurringThreshold = 0; //default disabled
                if (m_config.MeanBeforeEdgeDetectionActive)
                {
                    blurringThreshold = 5;
                }
                var swEdge = Stopwatch.StartNew();
                // Edges are found over an ROI that covers the whole image. Matching then runs on
                // this edge image rather than on grey values, which is why the templates are thin
                // rings and not filled discs.
                SVEdgeDetection.Canny(new CSVImageROI(new Point(), workImg.GetWidth(), workImg.GetHeight(), workImg),
                    1.5,
                    blurringThreshold,
                    m_config.CannyThreshold,
                    null,
                    null,
                    imgCanny);
                swEdge.Stop();

                // An empty edge image skips the image entirely and adds no list, so the output can
                // have fewer entries than there are images.
                if (!imgCanny.IsEmpty())
                {
                    if (debugImages != null)
                    {
                        debugImages.Add("canny" + ColorCount, imgCanny, true);
                    }


                    // Every template is matched over the whole edge image, so run time grows with
                    // the number of diameters.
                    foreach (int diameter in fc.Keys)
                    {
                        var spots = fc[diameter].Process(imgCanny, false);
                        if (spots != null && spots.Length > 0)
                        {
                            foreach (var spot in spots)
                            {
                                var quality = spot.Quality;
                                // Tilts the ranking by diameter^CircleMatchExponent: with exponent
                                // 1, quality 0.8 at diameter 10 becomes 0.08 for Smallest or 8 for
                                // Biggest. Any other preference keeps the raw score.
                                switch (m_config.SelectionPreference)
                                {
                                    case AlgoSpotFindingConfig.SpotSelectionPreference.Smallest:
                                        quality = quality / Math.Pow(diameter, m_config.CircleMatchExponent);
                                        break;
                                    case AlgoSpotFindingConfig.SpotSelectionPreference.Biggest:
                                        quality = quality * Math.Pow(diameter, m_config.CircleMatchExponent);
                                        break;
                                }
                                var foundPattern = new SVPatternMatching.FoundPattern(spot.Pos, quality);
                                res.Add(new Tuple<int, SVPatternMatching.FoundPattern>(diameter, foundPattern));
                            }
                        }
                    }
                    // Sorts on negated quality so the best hits come first; LINQ OrderBy is
                    // stable, so equal scores keep their collection order.
                    var orderedResults = res.OrderBy(OrderByQualityReversed);
                    var blobInfos = new List<AlgoSpotFinding.SpotInfo>();
                    foreach (var r in orderedResults)
                    {
                        if (r == null)
                            continue;
                        var foundPattern = r.Item2;
                        var diameter = r.Item1;
                        var pos = foundPattern.Pos;

                        // Rounds the centre to the nearest pixel and uses half the template
                        // diameter as the radius, so the SpotInfo geometry comes from an ideal
                        // circle, not from the detected edges.
                        var blob = new CYVELIA.Imaging.CSVBlobCircle((int)(pos.X + 0.5), (int)(foundPattern.Pos.Y + 0.5), diameter / 2.0);
                        var spotInfo = new AlgoSpotFinding.SpotInfo
                        {
                            Area = (int)blob.Area,
                            Compactness = blob.Compactness,
                            CenterOfGravity = (PointF)blob.CenterOfGravity,
                            Ferret = (Rectangle)blob.Ferret,
                            Contour = blob.GetContour(),
                            ShapeTypes = m_refPattern.DetermineShape(blob),
                        };
                        blobInfos.Add(spotInfo);
                    }
                    spotInfos.Add(blobInfos);
                    ColorCount = ColorCount + 1;
                    // When debug images are kept, imgCanny was added to the buffer above and is
                    // not disposed here.
                    if (debugImages == null)
                    {
                        imgCanny.Dispose();
                    }
                }
            }
            swProc.Stop();


            foreach (var f in fc.Values)
            {
                f.Dispose();
            }

            return spotInfos;
        }

        /// <summary>
        /// Key selector that gives descending quality order when used with OrderBy.
        /// </summary>
        Double OrderByQualityReversed(Tuple<int, SVPatternMatching.FoundPattern> t)
        {
            return -t.Item2.Quality;
        }


        /// <summary>
        /// Draws a 1-pixel white circle outline of the given diameter on a bitmap (diameter + 1)
        /// pixels square, since an ellipse of that width covers pixels 0 through diameter. It then
        /// copies the red channel into an 8-bit single-channel image; with a white pen, red equals
        /// each pixel's grey level.
        /// </summary>
        private CSVImage GenerateCircleImage(int diameter)
        {
            var imgBitmap = new System.Drawing.Bitmap(diameter + 1, diameter + 1);
            var gr = Graphics.FromImage(imgBitmap);
            var pen = new Pen(Color.White, 1);
            gr.DrawEllipse(pen, new System.Drawing.Rectangle(0, 0, diameter, diameter));

            //Convert to CSVImage:
            var imgCircle = SVReader.CSVImageFactory.Create();
            imgCircle.Create((uint)(diameter + 1), (uint)(diameter + 1), 8, 1, true);
            CSVImageROI circleROI = imgCircle.GetROI();
            unsafe
            {

                int jj;
                for (int iy = 0; iy <= diameter; iy++)
                {
                    // The row start comes from the line stride, because rows may be padded beyond
                    // diameter + 1 bytes.
                    byte* pSrcY = circleROI.GetWriteAccess() + iy * circleROI.GetNextLineBytes();
                    for (jj = 0; jj <= diameter; jj++)
                    {
                        var c = imgBitmap.GetPixel(jj, iy);
                        pSrcY[jj] = c.R;
                    }
                }
            }
            return imgCircle;
        }
        #endregion
    }
}
