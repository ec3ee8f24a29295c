/*
 * Locates a reference pattern of markers in an image and reports its rotation, scale, reference
 * position and quality of fit. Analyze reduces the image to 8 bit and runs each configured blob
 * method (thresholded blobs matched to shape specs, or Hough circles sized from the pattern) to
 * fill a shared candidate list. A recursive search then assigns candidates to reference shapes in
 * order, pruned by allowed pairwise distances, and scores each complete assignment; outside
 * Classic fitting mode, a weak or empty outcome is replaced by an ICP search. Both paths fill a
 * found-marker list indexed by reference shape, from which every reported value is derived.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.Imaging;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.ArrayReaderImaging.Algo;
using SVStatistics = CYVELIA.Imaging.SVStatistics;

namespace CYVELIA.ArrayReaderImaging
{
    /// <summary>
    /// This is the first version of the OD Algo, containing all its failures and
    /// weaknesses.
    /// </summary>
    public class AlgoOrientationDetectionLegacy : IAlgoOrientationDetection
    {
        /// <summary>
        /// Marker candidates from every blob method of the current Analyze call, cleared at its
        /// start; the fitting steps only read it. BlobIdx is the blob's list index for classic
        /// blobs and a running id for Hough circles.
        /// </summary>
        private readonly List<MicroArrayRefPattern2.ShapePosition> m_markerCandidates;
        /// <summary>
        /// Markers of the current assignment, where position i belongs to reference shape i.
        /// FindByDistance pushes and pops entries while recursing; the ICP path fills it once. A
        /// point with both coordinates at double.MaxValue marks a shape with no usable marker, and
        /// the scale, rotation and quality calculations skip it.
        /// </summary>
        private readonly List<SVVec2D> m_foundMarkers;
        /// <summary>
        /// Pixels per millimetre; every millimetre value from the reference pattern is multiplied
        /// by it before being compared with image coordinates, and blob sizes are divided by it to
        /// get millimetres.
        /// </summary>
        private double m_cameraResolutionPxPerMm;
        private readonly MicroArrayRefPattern2 m_referencePattern;
        private readonly AlgoOrientationDetectionConfig m_algoSettings;

        // Some hardcoded settings in here.
        private int m_maxICPIterations = 15;
        /// <summary>
        /// ICP ends early once both the relative change of rotation angle and the relative change
        /// of translation between passes are 0.01 or below; the 15 in m_maxICPIterations caps a
        /// search at 17 passes, because the loop breaks only once its counter exceeds 15.
        /// </summary>
        private float m_ICPterminationCriterion = 0.01f;
        /// <summary>
        /// Quality of fit below which the distance-search result counts as insufficient and, in a
        /// non-Classic fitting mode, is discarded for the ICP fallback. Since quality is 1 /
        /// (stdDevX + stdDevY) in pixels, 0.4 corresponds to a summed residual spread of 2.5 px.
        /// </summary>
        private double m_minQOF = 0.4;
        /// <summary>
        /// Hough circle parameter presets chosen by HoughCircleSensitivitySlider, read at entry
        /// slider - 1, so slider values 1 to 3 select an entry. A key present here overrides the
        /// matching config value; no entry holds "Scale", so the scale always comes from the
        /// config. Gamma is stored as a double and the others as ints, matching the casts where
        /// they are read.
        /// </summary>
        private List<Dictionary<string, object>> m_HoughCircleSensitivityValues = new List<Dictionary<string, object>>()
        {
            new Dictionary<string, object>()
            {
                {"Canny", 175}, {"Accum", 20}, {"Smooth", 3}, {"Dilation", 5}, {"Gamma", 1.0}
            },
            new Dictionary<string, object>()
            {
                {"Canny", 150}, {"Accum", 15}, {"Smooth", 3}, {"Dilation", 3}, {"Gamma", 1.2}
            },
            new Dictionary<string, object>()
            {
                {"Canny", 100}, {"Accum", 15}, {"Smooth", 0}, {"Dilation", 3}, {"Gamma", 1.5}
            }
        };

        /// <summary>
        /// Only stores its arguments; the candidate and found-marker lists are created here once
        /// and reused by every Analyze call on this instance.
        /// </summary>
        public AlgoOrientationDetectionLegacy(double cameraResolutionPxPerMm, MicroArrayRefPattern2 refPattern,
                                              AlgoOrientationDetectionConfig settings)
        {
            m_markerCandidates = new List<MicroArrayRefPattern2.ShapePosition>();
            m_foundMarkers = new List<SVVec2D>();
            m_cameraResolutionPxPerMm = cameraResolutionPxPerMm;
            m_referencePattern = refPattern;
            m_algoSettings = settings;
        }

        /// <summary>
        /// Candidates and found markers from any earlier call are discarded first, so each result
        /// reflects this image only. With no shapes in the reference pattern no fitting runs and
        /// the result stays empty of patterns.
        /// </summary>
        public AlgoOrientationDetectionResult Analyze(CSVImage srcImage, SVImageBuffer resultImages, bool needMarkerDetectionImage = true)
        {
            List<CSVImage> imagesToDeallocate = new List<CSVImage>();
            m_markerCandidates.Clear();
            m_foundMarkers.Clear();
            SVImageBuffer workingImages = new SVImageBuffer();
            CSVImage Image = null;
            CSVImage detectionImage = null;
            try
            {
                // Deeper images are reduced to 8 bit by Grey16To8, otherwise a copy is made, so in
                // either case Image is an image created for this call and disposed here.
                if (srcImage.GetImageHeader().NofBitsPerPixel > 8)
                    SVConversion.Grey16To8(srcImage, out Image);
                else
                    Image = new CSVImage(srcImage);

                //create return object
                AlgoOrientationDetectionResult result = new AlgoOrientationDetectionResult();

                // create detection image
                if (m_algoSettings.GetDebugSetting("ImageDebugAODResult") == 1)
                {
                    // The detection image only exists when the ImageDebugAODResult setting is 1,
                    // and the ShowSearchOrder, ShowDistanceInfo and result-text overlays below are
                    // drawn only when it exists.
                    detectionImage = new CSVImage();
                    detectionImage.Create(Image);
                    resultImages.Add("DebugAODResult", Image, true);
                }

                // The search-order and distance overlays show the reference pattern's own data, so
                // they do not depend on the image content and can be drawn before any detection.
                if (detectionImage != null && m_algoSettings.GetDebugSetting("ShowSearchOrder") == 1)
                    ShowSearchOrder(detectionImage);

                if (detectionImage != null && m_algoSettings.GetDebugSetting("ShowDistances") == 1)
                    ShowDistanceInfo(detectionImage);

                // The marker-detection debug image is kept only when the ImageDebugAODMorphed
                // setting is 1 and the caller also asks for it; otherwise the classic blob method
                // registers it for disposal with the other temporaries.
                FindMarkerCandidates(Image, resultImages, imagesToDeallocate, result, m_algoSettings.GetDebugSetting("ImageDebugAODMorphed") == 1 ? needMarkerDetectionImage : false);

                // Cleared again before fitting: both fitting paths treat the list as starting
                // empty, since the recursive search indexes it by depth and the ICP path appends
                // to it.
                m_foundMarkers.Clear();

                // Guarded because with no shapes the recursive search would reach its leaf at
                // depth 0 and evaluate an empty assignment, which reads shape 0 and found marker
                // 0.
                if (m_referencePattern.NOfShapes > 0)
                    FitCandidateMarkersToReferencePattern(ref result, detectionImage, Image);

                // Released as soon as detection and fitting are done; setting it to null keeps the
                // finally block from disposing it a second time.
                Image.Dispose();
                Image = null;

                // output markerCandidate images for debug
                for (int i = 0; i < workingImages.Names.Length; i++)
                {
                    string name = workingImages.Names[i];
                    resultImages.Add(name, workingImages[name], true);
                }
                // Orders the found patterns with CompareQualityOfFit, so indices 0 and 1 used by
                // the ShowResults text below are the first two in that order.
                result.Sort(new AlgoOrientationDetectionFoundPattern.CompareQualityOfFit());

                if (m_algoSettings.GetDebugSetting("ShowResults") == 1)
                {
                    // With no pattern the text is a fixed message and with exactly one it shows
                    // that pattern; with two or more it starts at the second-found block, since
                    // the first block is reached only when the count is exactly 1.
                    string sResult = "";
                    if (result.NOfFoundPatterns == 0)
                        sResult = "No Pattern Found.";
                    else if (result.NOfFoundPatterns == 1)
                    {
                        AlgoOrientationDetectionFoundPattern found = result.GetFoundPattern(0);
                        sResult = " Scaling: " + found.ScalingFactor.ToString("0.0000") +
                                  " \n Rotation: " + found.RotationDeg.ToString("0.0000") +
                                  " \n Position: " + found.PositionTL.X + " / " + found.PositionTL.Y +
                                  " \n QualityOfFit: " + found.QualityOfFit.ToString("0.0000") + " ";
                    }
                    if (result.NOfFoundPatterns > 1)
                    {
                        AlgoOrientationDetectionFoundPattern found2nd = result.GetFoundPattern(1);
                        sResult += "\n 2nd found:  \n Scaling: " + found2nd.ScalingFactor.ToString("0.0000") +
                                   " \n Rotation: " + found2nd.RotationDeg.ToString("0.0000") +
                                   " \n Position: " + found2nd.PositionTL.X + " / " + found2nd.PositionTL.Y +
                                   " \n QualityOfFit: " +
                                   found2nd.QualityOfFit.ToString("0.0000");
                    }


                    if (detectionImage != null)
                    {
                        // The text only reaches an image when the debug detection image exists.
                        detectionImage.AddGOOText(new Point(10, 10), sResult, 14, "Arial", Color.White, Color.Black);
                    }

                }

                return result;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on success and on failure: temporaries registered by the blob methods, the
                // detection image and, if still held, the working image are disposed here; the
                // classic method puts its binary image either here or into resultImages, not both.
                foreach (CSVImage img in imagesToDeallocate) { img.Dispose(); }
                if (detectionImage != null) { detectionImage.Dispose(); }
                if (Image != null) { Image.Dispose(); }
            }
        }

        /// <summary>
        /// Each configured blob method appends to the same candidate list, so a later method checks
        /// its finds against the candidates of the earlier ones.
        /// </summary>
        private void FindMarkerCandidates(CSVImage Image, SVImageBuffer resultImages, List<CSVImage> imagesToDeallocate, AlgoOrientationDetectionResult resultReturnObject, bool needMarkerDetectionImage)
        {
            // find markerCandidates
            foreach (BlobMethod blobMethod in m_algoSettings.BlobMethods)
            {
                FindAndRefineMarkers(Image, imagesToDeallocate, resultImages, blobMethod, resultReturnObject, needMarkerDetectionImage);
            }
        }

        /// <summary>
        /// Loops to generate all permutations of points for pattern fitting and returns all these
        /// found patterns.
        /// </summary>
        /// <param name="result">A reference to the result containing all found patterns
        /// over all configurations.</param>
        /// <param name="resultImage">To write the found result onto</param>
        /// <param name="inputImage">The input image for pattern search.</param>
        private void FitCandidateMarkersToReferencePattern(ref AlgoOrientationDetectionResult result, CSVImage resultImage, CSVImage inputImage)
        {
            // The recursive distance search always runs first and adds every accepted assignment
            // to result through the ref parameter, so its return value is not needed.
            FindByDistance(0, resultImage, ref result);
            // In Classic mode the distance search is the only fitting step.
            bool differentFittingMethod = m_algoSettings.RefPatternFittingMethod != ReferencePatternFittingMethod.Classic;

            if (!differentFittingMethod)
                return;

            // Any other mode treats the distance search as a first attempt: with nothing found or
            // a best quality under m_minQOF, its results are dropped and replaced by the single
            // ICP fit. Example: a best quality of 0.35 triggers ICP, 0.4 does not.
            AlgoOrientationDetectionFoundPattern bestFitSoFar = this.GetBestFitSoFar(result);
            if (bestFitSoFar == null || bestFitSoFar.QualityOfFit < m_minQOF)
            {
                result.Clear();
                this.FitCandidateMarkersICPBrute(resultImage, ref result, inputImage);
            }
        }

        /// <summary>
        /// Linear scan for the highest QualityOfFit; with ties the earliest pattern wins because
        /// the comparison is strict, and an empty result gives null.
        /// </summary>
        private AlgoOrientationDetectionFoundPattern GetBestFitSoFar(AlgoOrientationDetectionResult result)
        {
            double maxQualityOfFit = double.MinValue;
            AlgoOrientationDetectionFoundPattern best = null;
            for (int i = 0; i < result.NOfFoundPatterns; i++)
            {
                AlgoOrientationDetectionFoundPattern currentPattern = result.GetFoundPattern(i);
                if (currentPattern.QualityOfFit > maxQualityOfFit)
                {
                    maxQualityOfFit = currentPattern.QualityOfFit;
                    best = currentPattern;
                }
            }
            return best;
        }

        /// <summary>
        /// Fits the candidate markers with different permutation on a given referencepattern. For
        /// a point of view and all possible combinations of pairs a nearest neighbors search is
        /// done and its result is set as the foundMarkers. This is computed for any point of view
        /// and best results are saved.
        /// </summary>
        /// <param name="resultImage"></param>
        /// <param name="result"></param>
        /// <param name="inputImage"></param>
        private void FitCandidateMarkersICPBrute(CSVImage resultImage, ref AlgoOrientationDetectionResult result, CSVImage inputImage)
        {
            // Candidate positions truncated to whole pixels; their list order defines the indices
            // stored in each fit's Pairs.
            List<Point> marker = GetMarkerCandidatesForICP();
            
            List<FoundRefPatternFit> fittings = new List<FoundRefPatternFit>();
            // loop over all candidates as offsets
            foreach (Point point in marker)
            {
                // guessed position
                List<Point> referencePattern = GetReferencePatternForICP(point);
                if (!this.FitsInsideImage(referencePattern, (int)inputImage.GetWidth(), (int)inputImage.GetHeight()))
                    continue;
                // A second, identical copy is built because DoICPSearch moves its list in place
                // through the ref parameter, while referencePattern must keep the unmoved guess
                // for GetDistances.
                List<Point> refPatternList = GetReferencePatternForICP(point);
                List<int> finalPairs;
                // ICP moves the reference points onto the candidates; finalPairs gives, for
                // reference point i, the index of its partner in marker from the last pass.
                List<double> lastFittingDistances = DoICPSearch(marker, ref refPatternList, out finalPairs);

                // The fit is scored on the unmoved guess, not on the ICP end state: GetDistances
                // applies only the best single translation to it, using the pairing ICP settled
                // on.
                List<double> originalDistances = GetDistances(referencePattern, marker, finalPairs);
                
                fittings.Add(new FoundRefPatternFit()
                {
                    LastFittingDistanceSum = lastFittingDistances.Sum(),
                    LastFittingDistances = lastFittingDistances,
                    OrigDistanceSum = originalDistances.Sum(),
                    OrigDistances = originalDistances,
                    Pairs = finalPairs
                });
            }

            // The fit with the smallest summed distance wins; when no guess fit inside the image
            // there is no fit and nothing is added to result.
            FoundRefPatternFit bestFit = null;
            double minDist = double.MaxValue;
            foreach (FoundRefPatternFit fit in fittings)
            {
                if (fit.OrigDistanceSum < minDist)
                {
                    bestFit = fit;
                    minDist = fit.OrigDistanceSum;
                }
            }

            if (bestFit == null)
                return;

            // SetFoundMarkers appends one entry per pair to the found-marker list, which is empty
            // at this point, so the result is then computed exactly like a leaf of the recursive
            // search.
            this.SetFoundMarkers(bestFit, marker);

            this.CalculateTransformationAndCreateRefPatternResult(resultImage, result);
        }

        /// <summary>
        /// A point passes when its X is below width and its Y below height.
        /// </summary>
        private bool FitsInsideImage(List<Point> points, int width, int height)
        {
            return !points.Any(point => point.X >= width || point.Y >= height);
        }

        /// <summary>
        /// Calculates the distance between the two point sets when the comparison pattern is
        /// offsetted in such a way, that the sum of distances is minimal.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dest"></param>
        /// <param name="pairs"></param>
        /// <returns></returns>
        private List<double> GetDistances(List<Point> obj, List<Point> dest, List<int> pairs)
        {
            // Only translations that place one object point exactly on its paired destination
            // point are tried, one per index, and the per-point distances of the smallest sum are
            // returned. Example: obj (0,0),(10,0) paired with (5,5),(16,5): anchoring on index 0
            // shifts obj to (5,5),(15,5) for distances 0 and 1; index 1 gives 1 and 0. Both sum to
            // 1, and the strict comparison keeps index 0's list.
            IEnumerable<double> results;
            List<double> bestResults = new List<double>();
            double minDistSum = double.MaxValue;

            // compute the difference of each value pair distance and sum it up
            // do this for all object points as the offset
            for (int i = 0; i < obj.Count; i++)
            {
                Point currentPoint = obj[i];
                int offsetX = currentPoint.X - dest[pairs[i]].X;
                int offsetY = currentPoint.Y - dest[pairs[i]].Y;
                // results is a deferred query, so it is evaluated once by Sum and again by ToList;
                // offsetX and offsetY are declared inside the loop, so each evaluation uses this
                // iteration's shift.
                results = obj.Select(o => this.GetDistance(new Point(o.X - offsetX, o.Y - offsetY), dest[pairs[obj.IndexOf(o)]]));
                double sum = results.Sum();
                if (sum < minDistSum)
                {
                    minDistSum = sum;
                    bestResults = results.ToList();
                }
            }
            return bestResults;
        }

        /// <summary>
        /// Calculates distance between two points.
        /// </summary>
        /// <param name="p1">First point</param>
        /// <param name="p2">Second point</param>
        /// <returns>Distance in double</returns>
        private double GetDistance(Point p1, Point p2)
        {
            return Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }

        /// <summary>
        /// Performs ICP search.
        /// </summary>
        /// <param name="dest">Destination/ Target pattern</param>
        /// <param name="obj">Found markers to fit.</param>
        /// <param name="pairs">Found nearest neighbor pairs.</param>
        /// <returns>The distances for the last found fit.</returns>
        private List<double> DoICPSearch(List<Point> dest, ref List<Point> obj, out List<int> pairs)
        {
            // Each pass re-pairs, estimates a rigid transform on inliers and moves obj, which the
            // caller sees through the ref parameter. The first pass can never stop the loop
            // because there is no previous transform to compare; after that it stops on
            // convergence or once the counter exceeds m_maxICPIterations. The returned distances
            // and the pairs are those of the final pass.
            List<double> distances;
            int iterations = 0;
            float[] tDiffBefore = null;
            float[,] rDiffBefore = null;
            while (true)
            {
                float[,] rDiff;
                float[] tDiff;
                distances = this.GetBestNearestNeighbor(ref obj, dest, out pairs, out rDiff, out tDiff);

                bool criterion = this.TerminationCriterionMet(rDiff, rDiffBefore, tDiff, tDiffBefore);
                rDiffBefore = (float[,])rDiff.Clone();
                tDiffBefore = (float[])tDiff.Clone();
                if (criterion || (iterations > m_maxICPIterations))
                    break;
                iterations++;
            }
            return distances;
        }

        /// <summary>
        /// Calculates the nearest neighborhood pairs between two sets of points, calculate
        /// rotation and translation and transforms the objects.
        /// </summary>
        /// <param name="objects">Object to fit in pattern</param>
        /// <param name="destination">Pattern</param>
        /// <param name="finalPairs">The nearest pairs with objects.length values.</param>
        /// <param name="R">Rotation.</param>
        /// <param name="T">Translation.</param>
        /// <returns>The distances between all found pairs of objects with the destination
        /// pattern.</returns>
        private List<double> GetBestNearestNeighbor(ref List<Point> objects, List<Point> destination, out List<int> finalPairs, out float[,] R, out float[] T)
        {
            // KNNSearch is called with k = 1 and only the first entries of its pair and distance
            // lists are read, taken as one partner index and distance per object point. Outlier
            // pairs are dropped only from the copies used to estimate R and T; every object point,
            // outliers included, is then moved by that transform. The returned distances are the
            // pairings' distances before this pass's move.
            List<List<int>> allPairs = new List<List<int>>();
            List<List<double>> distances = new List<List<double>>();
            R = null;
            T = null;
            int index = 0;

            // do nearest neighborhood observed -> target
            SVMachineLearning.KNNSearch(destination, objects, 1, ref allPairs, ref distances);
            finalPairs = allPairs[index];

            List<Point> tempObjects = objects.Select(item => new Point(item.X, item.Y)).ToList();
            List<Point> tempDestination = finalPairs.Select(finalPair => destination[finalPair]).ToList();
            // The outlier filter needs distances aligned with both copies, which holds because
            // tempObjects and tempDestination are built in object order, the same order the
            // distances are used in.
            this.RemoveOutliers(ref tempObjects, ref tempDestination, distances[index]);

            // Only inlier pairs feed the transform estimate; R is then read as a 2x2 array and T
            // as a 2-element array.
            SVMachineLearning.FindBestTransform(tempObjects, tempDestination, ref R, ref T);
            this.TransformObjects(ref objects, R, T);
            return distances[index];
        }

        /// <summary>
        /// The rotation angle is read back as acos(R[0,0]), clamped into [-1, 1] first because
        /// rounding can push a cosine slightly past 1 and Math.Acos would then return NaN. Example:
        /// R[0,0] of 0.9998 now and 0.99979 before give about 0.0200 and 0.0205 rad, a relative
        /// change near 0.025, so the rotation part is not met yet.
        /// </summary>
        private bool TerminationCriterionMet(float[,] R, float[,] Rold, float[] T, float[] Told)
        {
            bool rotationMet = false;
            bool translationMet = false;
            // No previous pass yet, so there is nothing to compare.
            if (Rold == null || Told == null) { return false; }
            float rotationNew = R[0, 0];
            rotationNew = (rotationNew > 1) ? 1 : rotationNew;
            rotationNew = (rotationNew < -1) ? -1 : rotationNew;
            float rotationOld = Rold[0, 0];
            rotationOld = (rotationOld > 1) ? 1 : rotationOld;
            rotationOld = (rotationOld < -1) ? -1 : rotationOld;
            float oldAngle = (float) Math.Acos(rotationNew);
            float newAngle = (float) Math.Acos(rotationOld);
            // oldAngle is taken from the current R and is the divisor; a current angle of exactly
            // 0 counts as converged in rotation.
            float fracRotation = oldAngle == 0 ? 0 : (Math.Abs(newAngle - oldAngle) / oldAngle);

            if (fracRotation <= m_ICPterminationCriterion)
                rotationMet = true;

            float translationDiff = (float) Math.Sqrt(Math.Pow(T[0] - Told[0], 2) + Math.Pow(T[1] - Told[1], 2));
            float translation = (float) Math.Sqrt((T[0]*T[0]) + (T[1]*T[1]));
            // With |T| = 0 this is a float division by zero: 0/0 gives NaN and a positive
            // difference gives infinity, and both fail the <= test below, so a zero translation
            // never meets the criterion.
            float fracTranslation = translationDiff / translation;

            if (fracTranslation <= m_ICPterminationCriterion)
                translationMet = true;

            if (!translationMet)
                return false;
            return rotationMet;
        }

        /// <summary>
        /// Removes all pairs from nn and objects which have an distance that is considered an
        /// outlier. nn and objects are changed and less elements.
        /// </summary>
        /// <param name="objects"></param>
        /// <param name="nn"></param>
        /// <param name="distances"></param>
        private void RemoveOutliers(ref List<Point> objects, ref List<Point> nn, List<double> distances)
        {
            // The detector is built from all distances and then asked about each of them, so the
            // same interquartile limits apply to every pair. Survivors keep their order in both
            // lists, which keeps objects[i] paired with nn[i]; both ref parameters are replaced
            // with the new lists.
            SVOutlierDetector1D outlierDetect = new SVOutlierDetector1D(distances.ToArray(), eSVOutlierDetectionMethod.InterQuartileRange);
            List<Point> tempObjects = new List<Point>();
            List<Point> tempNN = new List<Point>();
            for (int i = 0; i < distances.Count; i++)
            {
                if (!outlierDetect.CheckIfOutlier(distances[i]))
                {
                    tempNN.Add(nn[i]);
                    tempObjects.Add(objects[i]);
                }
            }
            nn = tempNN;
            objects = tempObjects;
        }

        private void TransformObjects(ref List<Point> objects, float[,] R, float[] T)
        {
            // R and T form the 2x3 affine matrix handed to SVMatrix2D. Results are cast to int,
            // which truncates toward zero: (10.7, -3.6) becomes (10, -3). The list is edited in
            // place.
            SVMatrix2D trans = new SVMatrix2D(R[0, 0], R[0, 1], R[1, 0], R[1, 1], T[0], T[1]);

            for (int i = 0; i < objects.Count; i++)
            {
                Point point = objects[i];
                SVVec2D vec = new SVVec2D(point.X, point.Y);
                vec = trans.Transform(vec);
                objects[i] = new Point((int)vec.X, (int)vec.Y);
            }
        }

        /// <summary>
        /// Sets the found markers as a fit on the fit object.
        /// </summary>
        /// <param name="fit"></param>
        /// <param name="nearestNeighbors"></param>
        private void SetFoundMarkers(FoundRefPatternFit fit, List<Point> nearestNeighbors)
        {
            // One entry is appended per pair, in pair order, so found marker i belongs to
            // reference shape i. A pair whose original distance is an interquartile outlier among
            // the fit's own OrigDistances is stored as the double.MaxValue placeholder rather than
            // left out, which keeps later entries at their shape's index.
            if (fit == null) { return; }
            SVOutlierDetector1D outlierDetect = new SVOutlierDetector1D(fit.OrigDistances.ToArray(), eSVOutlierDetectionMethod.InterQuartileRange);
            for (int i = 0; i < fit.Pairs.Count; i++)
            {
                Point point = nearestNeighbors[fit.Pairs[i]];
                if (!outlierDetect.CheckIfOutlier(fit.OrigDistances[i]))
                {
                    m_foundMarkers.Add(new SVVec2D(point.X, point.Y));
                }
                else
                {
                    m_foundMarkers.Add(new SVVec2D(double.MaxValue, double.MaxValue));
                }
            }
        }

        /// <summary>
        /// Positions are truncated, not rounded, to whole pixels: (12.9, 7.2) becomes (12, 7).
        /// </summary>
        private List<Point> GetMarkerCandidatesForICP()
        {
            // copy marker candidates for icp
            List<Point> marker = new List<Point>();
            foreach (MicroArrayRefPattern2.ShapePosition shapePos in m_markerCandidates)
            {
                SVVec2D position = shapePos.Position;
                Point markerPoint = new Point((int)position.X, (int)shapePos.Position.Y);
                marker.Add(markerPoint);
            }
            return marker;
        }

        /// <summary>
        /// Reference positions are converted from mm to pixels with rounding, e.g. 1.25 mm at 40
        /// px/mm gives 50 px, then placed by the bounding-box guess from foundMarkers.
        /// </summary>
        private List<Point> GetReferencePatternForICP(List<Point> foundMarkers)
        {
            // copy reference pattern for icp + init guess
            List<Point> referencePoints = new List<Point>();
            foreach (MicroArrayRefPattern2.Shape shape in m_referencePattern.Shapes)
            {
                Point refPoint = new Point((int)Math.Round(shape.ReferencePositionX * m_cameraResolutionPxPerMm), (int)Math.Round(shape.ReferencePositionY * m_cameraResolutionPxPerMm));
                referencePoints.Add(refPoint);
            }
            this.DoInitialGuess(referencePoints, foundMarkers);

            return referencePoints;
        }

        /// <summary>
        /// Same conversion, but the guess is a pure translation by offset;
        /// FitCandidateMarkersICPBrute calls this overload once per candidate.
        /// </summary>
        private List<Point> GetReferencePatternForICP(Point offset)
        {
            // copy reference pattern for icp + init guess
            List<Point> referencePoints = new List<Point>();
            foreach (MicroArrayRefPattern2.Shape shape in m_referencePattern.Shapes)
            {
                Point refPoint = new Point((int)Math.Round(shape.ReferencePositionX * m_cameraResolutionPxPerMm), (int)Math.Round(shape.ReferencePositionY * m_cameraResolutionPxPerMm));
                referencePoints.Add(refPoint);
            }
            this.DoInitialGuess(referencePoints, offset);

            return referencePoints;
        }

        /// <summary>
        /// Point is a value type: Offset changes a local copy, which has to be written back into
        /// the list for the shift to take effect.
        /// </summary>
        private void DoInitialGuess(List<Point> pattern, Point offset)
        {
            for (int i = 0; i < pattern.Count; i ++)
            {
                Point point = pattern[i];
                point.Offset(offset);
                pattern[i] = point;
            }
        }

        /// <summary>
        /// Fits the pattern's bounding box onto the found markers' box through
        /// OffsetAndScalePattern; both lists need at least one point because GetBoundsFromPointList
        /// reads element 0.
        /// </summary>
        private void DoInitialGuess(List<Point> pattern, List<Point> foundMarkers)
        {
            Rectangle foundMarkersBounds = GetBoundsFromPointList(foundMarkers);
            Rectangle patternBounds = GetBoundsFromPointList(pattern);
            this.OffsetAndScalePattern(pattern, patternBounds, foundMarkersBounds);
        }

        /// <summary>
        /// The factors are pattern size over found size, and each point is shifted by the found
        /// box's corner before the division, so the corner is divided together with the point.
        /// Example: pattern box 100x50 and found box 200x100 at (30,40) give factors 0.5 and 0.5;
        /// point (10,10) becomes (40,50) and then (80,100). The cast after division truncates.
        /// </summary>
        private void OffsetAndScalePattern(List<Point> pattern, Rectangle patternBounds, Rectangle foundMarkersBounds)
        {
            // scale
            double xScaleFactor = patternBounds.Size.Width / (double)foundMarkersBounds.Size.Width;
            double yScaleFactor = patternBounds.Size.Height/ (double)foundMarkersBounds.Size.Height;

            // offset
            for (int i = 0; i < pattern.Count; i++)
            {
                Point shape = pattern[i];
                shape.Offset(foundMarkersBounds.Location);
                shape.X = (int)(shape.X / xScaleFactor);
                shape.Y = (int)(shape.Y / yScaleFactor);
                pattern[i] = shape;
            }
        }

        /// <summary>
        /// Starts from a zero-size rectangle at the first point and unions in every point, the
        /// first again included; an empty list throws on foundMarkers[0]. Example: (2,3) and (7,1)
        /// give a rectangle at (2,1) of size 5x2.
        /// </summary>
        private Rectangle GetBoundsFromPointList(List<Point> foundMarkers)
        {
            Rectangle minArea = new Rectangle(foundMarkers[0].X, foundMarkers[0].Y, 0, 0);
            return foundMarkers.Aggregate(minArea, (current, foundMarker) => Rectangle.Union(current, 
                new Rectangle(foundMarker.X, foundMarker.Y, 0, 0)));
        }

        private void FindAndRefineMarkers(CSVImage Image, List<CSVImage> imagesToDeallocate, SVImageBuffer resultImages, BlobMethod blobMethod, AlgoOrientationDetectionResult resultReturnObject, bool needMarkerDetectionImage)
        {
            // Any BlobMethod other than Classic and HoughCircle throws, which ends Analyze with
            // that exception.
            switch (blobMethod)
            {
                case BlobMethod.Classic:
                    {
                        FindAndRefineBlobsClassic(Image, imagesToDeallocate, resultImages, resultReturnObject, needMarkerDetectionImage);
                        break;
                    }
                case BlobMethod.HoughCircle:
                    {
                        FindAndRefineBlobsHoughCircle(Image, imagesToDeallocate, resultImages, resultReturnObject);
                        break;
                    }
                default:
                    {
                        throw new SVException("Blob method not implemented!");
                    }
            }
        }

        private void FindAndRefineBlobsHoughCircle(CSVImage Image, List<CSVImage> imagesToDeallocate, SVImageBuffer resultImages, AlgoOrientationDetectionResult resultReturnObject)
        {
            // Circle size limits come from the reference pattern's circle shapes; without any
            // circle shape the sentinels stay unchanged and the method adds nothing.
            int minRadius, minDist, maxRadius;
            this.GetRadiusAndDistanceParametersFromRefPattern(m_referencePattern, out minDist, out minRadius, out maxRadius);

            if (minDist == int.MaxValue || maxRadius == int.MinValue || minRadius == int.MaxValue)
                return;

            CSVImage temp;

            // For BRIGHT markers an inverted copy is searched and registered for disposal;
            // otherwise the working image itself is searched, and it is owned by Analyze.
            if (m_referencePattern.MarkerType == MicroArrayRefPattern2.Markers.BRIGHT)
            {
                SVArithmetic.Invert(Image, out temp);
                imagesToDeallocate.Add(temp);
            }
            else
                temp = Image;

            CSVImageROI roi = new CSVImageROI(Point.Empty, temp.GetWidth(),
                                              temp.GetHeight(), temp);

            List<CSVBlob> circles;
            // Without the slider every Hough parameter comes from the config. With it, slider
            // value 2, for example, uses Canny 150, Accum 15, Smooth 3, Dilation 3 and Gamma 1.2,
            // while scale, minimum distance and radii still come from the config and the reference
            // pattern.
            if (!m_algoSettings.HoughCircleSensitivitySliderUsed)
            {
                circles = SVBlobberOpenCV.FindCircles(roi, null, m_algoSettings.HoughCircleScale, minDist, m_algoSettings.HoughCircleCannyThresh, true, m_algoSettings.HoughCircleAccumThresh,
                                                          minRadius, maxRadius, m_algoSettings.HoughCircleSmoothRadius,
                                                          m_algoSettings.HoughCircleDilationRadius,
                                                          m_algoSettings.HoughCircleGamma);
            }
            else
            {
                circles = SVBlobberOpenCV.FindCircles(roi, null,
                                                              m_HoughCircleSensitivityValues[m_algoSettings.HoughCircleSensitivitySlider - 1].ContainsKey("Scale") ? (int)m_HoughCircleSensitivityValues[m_algoSettings.HoughCircleSensitivitySlider - 1]["Scale"] : m_algoSettings.HoughCircleScale, minDist, m_HoughCircleSensitivityValues[m_algoSettings.HoughCircleSensitivitySlider - 1].ContainsKey("Canny") ? (int)m_HoughCircleSensitivityValues[m_algoSettings.HoughCircleSensitivitySlider - 1]["Canny"] : m_algoSettings.HoughCircleCannyThresh, true, m_HoughCircleSensitivityValues[m_algoSettings.HoughCircleSensitivitySlider - 1].ContainsKey("Accum") ? (int)m_HoughCircleSensitivityValues[m_algoSettings.HoughCircleSensitivitySlider - 1]["Accum"] : m_algoSettings.HoughCircleAccumThresh,
                                                              minRadius, maxRadius, m_HoughCircleSensitivityValues[m_algoSettings.HoughCircleSensitivitySlider - 1].ContainsKey("Smooth") ? (int)m_HoughCircleSensitivityValues[m_algoSettings.HoughCircleSensitivitySlider - 1]["Smooth"] : m_algoSettings.HoughCircleSmoothRadius,
                                                              m_HoughCircleSensitivityValues[m_algoSettings.HoughCircleSensitivitySlider - 1].ContainsKey("Dilation") ? (int)m_HoughCircleSensitivityValues[m_algoSettings.HoughCircleSensitivitySlider - 1]["Dilation"] : m_algoSettings.HoughCircleDilationRadius,
                                                              m_HoughCircleSensitivityValues[m_algoSettings.HoughCircleSensitivitySlider - 1].ContainsKey("Gamma") ? (double)m_HoughCircleSensitivityValues[m_algoSettings.HoughCircleSensitivitySlider - 1]["Gamma"] : m_algoSettings.HoughCircleGamma);
            }
            // Every detected circle goes into FoundBlobs, including ones skipped below as already
            // present.
            resultReturnObject.FoundBlobs.AddRange(circles);

            // New ids start one above the largest id already stored, so they don't repeat an
            // existing one; with an empty candidate list the maximum is int.MinValue and ids start
            // at int.MinValue + 1.
            int maxId = FindMaxIndexInMarkerCandidates() + 1;

            foreach (CSVBlob circle in circles)
            {
                // A circle counts as present only when its centre of gravity exactly equals a
                // stored position.
                if (MarkerAlreadyPresent(circle))
                    continue;
                PointF contourCenter = (PointF)circle.CenterOfGravity;
                Rectangle ferret = (Rectangle)circle.Ferret;
                // Size is stored in millimetres: a ferret box 24 px wide at 40 px/mm gives 0.6 mm.
                // Every circle is typed CIRCLE.
                double width = ((double)(ferret.Width) / m_cameraResolutionPxPerMm);
                double height = ((double)(((Rectangle)(circle.Ferret)).Height) / m_cameraResolutionPxPerMm);
                MicroArrayRefPattern2.ShapePosition markerPosition = new MicroArrayRefPattern2.ShapePosition(maxId++,
                                                                            contourCenter.X, contourCenter.Y,
                                                                            width, height,
                                                                            MicroArrayRefPattern2.ShapeType.CIRCLE);

                m_markerCandidates.Add(markerPosition);
            }
        }

        /// <summary>
        /// Per circle shape with diameter d in pixels: minimum centre distance d/2, minimum radius
        /// d/6 and maximum radius d, each rounded; the smallest minima and the largest maximum over
        /// all circle shapes are kept. Example: 0.3 mm at 40 px/mm is 12 px, giving 6, 2 and 12.
        /// Other shape types are ignored.
        /// </summary>
        private void GetRadiusAndDistanceParametersFromRefPattern(MicroArrayRefPattern2 refPattern, out int minDist, out int minRadius, out int maxRadius)
        {
            minDist = int.MaxValue;
            minRadius = int.MaxValue;
            maxRadius = int.MinValue;

            foreach (MicroArrayRefPattern2.Shape shape in refPattern.Shapes)
            {
                if (shape is MicroArrayRefPattern2.ShapeCircle)
                {
                    MicroArrayRefPattern2.ShapeCircle circle = shape as MicroArrayRefPattern2.ShapeCircle;
                    double dia = circle.Diameter * m_cameraResolutionPxPerMm;
                    int minDistCandidate = (int)Math.Round(dia / 2);
                    int minRadiusCandidate = (int)Math.Round(dia / 6);
                    int maxRadiusCandidate = (int)Math.Round(dia);

                    minDist = minDistCandidate < minDist ? minDistCandidate : minDist;
                    minRadius = minRadiusCandidate < minRadius ? minRadiusCandidate : minRadius;
                    maxRadius = maxRadiusCandidate > maxRadius ? maxRadiusCandidate : maxRadius;
                }
            }
        }

        private bool MarkerAlreadyPresent(CSVBlob marker)
        {
            bool result = false;
            // The blob's centre of gravity is compared coordinate by coordinate with each stored
            // position, without any tolerance.
            PointF point = (PointF)marker.CenterOfGravity;
            foreach (MicroArrayRefPattern2.ShapePosition candidate in m_markerCandidates)
            {
                SVVec2D existingShapePosition = candidate.Position;
                if (existingShapePosition.X == point.X)
                    if (candidate.Position.Y == point.Y)
                    {
                        result = true;
                        break;
                    }
            }
            return result;
        }

        private int FindMaxIndexInMarkerCandidates()
        {
            // Returns int.MinValue for an empty candidate list.
            int maxIndex = int.MinValue;
            foreach (MicroArrayRefPattern2.ShapePosition markerCand in m_markerCandidates)
            {
                if (markerCand.BlobIdx > maxIndex)
                    maxIndex = markerCand.BlobIdx;
            }
            return maxIndex;
        }

        /// <summary>
        /// Binarises with the configured percent threshold and the dark-marker flag, optionally
        /// applies an opening, labels blobs of at least BlobAreaMin and tests every blob against
        /// every reference shape. The labelling result is disposed in finally, also when a step
        /// throws.
        /// </summary>
        private void FindAndRefineBlobsClassic(CSVImage Image, List<CSVImage> imagesToDeallocate, SVImageBuffer resultImages, AlgoOrientationDetectionResult resultReturnObject, bool needMarkerdetectionImage)
        {
            SVBlobberResultOpenCV blobber = null;
            try
            {
                bool markersAreDark = (m_referencePattern.MarkerType == MicroArrayRefPattern2.Markers.DARK ? true : false);
                CSVImage temp = null;
                ImagingHelpers.Binarize(Image, out temp, m_algoSettings.BinThresholdPercent, markersAreDark);

                CSVImage binImage = new CSVImage();

                // With an opening size of 0 or less a copy of the binarised image is used, so
                // binImage is a new image either way and temp can be disposed right after.
                if (m_algoSettings.OpeningNeighborhoodSizeXY > 0)
                    ImagingHelpers.Opening(temp, out binImage, (uint) m_algoSettings.OpeningNeighborhoodSizeXY);
                else
                    binImage.Create(temp);

                temp.Dispose(); temp = null;

                // Ownership of binImage goes either to resultImages for the debug view or to the
                // disposal list.
                if (needMarkerdetectionImage)
                {
                    resultImages.Add("DebugAODMorphed", binImage, true);
                }
                else
                {
                    imagesToDeallocate.Add(binImage);
                }

                blobber = SVBlobberOpenCV.Label(new CSVImageROI(new Point(), binImage.GetWidth(), binImage.GetHeight(),
                                                           binImage), null,
                                           (uint) m_algoSettings.BlobAreaMin);
                List<CSVBlob> blobs = blobber.GetBlobList();

                CSVImage blobImage = null;

                // look for every shape described in pattern including dimension and type.
                for (int i = 0; i < m_referencePattern.NOfShapes; i++)
                {
                    MicroArrayRefPattern2.Shape shape = m_referencePattern.GetShape(i);

                    int j = 0;
                    // loop over all given blobs
                    foreach (CSVBlob currentBlob in blobs)
                    {
                        Rectangle ferret = (Rectangle)(currentBlob.Ferret);
                        // Blobs whose ferret box spans nearly the whole image width or height are
                        // skipped; j is still incremented so it remains the blob's index in the
                        // list.
                        if (ferret.Width >= binImage.GetWidth() - 1 || ferret.Height >= binImage.GetHeight() - 1)
                        {
                            j++;
                            continue;
                        }

                        // for test only
                        if (i == 0)
                            GOOHelper.PlaceBlobInfo(blobImage, currentBlob);
                        
                        // compare Blob with Reference Pattern Specification
                        if (shape.FitsShape(currentBlob, m_cameraResolutionPxPerMm))
                        {
                            //Set a marker    
                            if (blobImage != null)
                            {
                                PointF contour = (PointF)currentBlob.Center;
                                // shifting text position to separate indices.
                                contour.Y -= 3;
                                contour.X += i * 6;
                                blobImage.AddGOOText(contour, i.ToString() + shape.Type.ToString().Substring(0, 2), 3, "Arial", Color.Blue, Color.Transparent);
                            }
                            //add all candidates                                    
                            PointF myContour = (PointF)currentBlob.CenterOfGravity;
                            // De-duplication is by blob index: a blob that fits several shapes is
                            // stored once, with the type of the lowest-numbered shape it fits,
                            // because shapes form the outer loop.
                            bool markerAlreadyPresent = false;
                            foreach (MicroArrayRefPattern2.ShapePosition markerCandidate in m_markerCandidates)
                            {
                                if (markerCandidate.BlobIdx == j)
                                {
                                    markerAlreadyPresent = true;
                                    break;
                                }
                            }

                            if (!markerAlreadyPresent)
                            {
                                Rectangle ferretRect = (Rectangle) (currentBlob.Ferret);
                                // Size is converted to millimetres; the stored position is the
                                // centre of gravity in pixels.
                                double width = ((double)(ferretRect.Width) / m_cameraResolutionPxPerMm);
                                double height = ((double) (((Rectangle) (currentBlob.Ferret)).Height)/
                                                 m_cameraResolutionPxPerMm);
                                MicroArrayRefPattern2.ShapePosition markerPosition = new MicroArrayRefPattern2.ShapePosition(j,
                                    myContour.X, myContour.Y, 
                                    width, height, 
                                    shape.Type);
                                m_markerCandidates.Add(markerPosition);
                            }
                        }
                        j++;
                    }

                }
            }
            finally
            {
                if (blobber != null)
                    blobber.Dispose();
            }
        }

        /* recursive tree search */

        private bool FindByDistance(int i, CSVImage Img, ref AlgoOrientationDetectionResult Result)
        {
            // Depth i picks a candidate for reference shape i: it must have that shape's type, not
            // already be in the chain, and lie at an allowed distance from every marker picked at
            // shallower depths. Every full chain of NOfShapes markers is scored and, if within
            // tolerance, added to Result, so one image can yield many found patterns. Example:
            // three shapes and candidates A, B, C of matching types can give chains A-B-C and
            // A-C-B when their distances allow it.
            if (i == m_referencePattern.NOfShapes)
                return CalculateTransformationAndCreateRefPatternResult(Img, Result);

            foreach (MicroArrayRefPattern2.ShapePosition marker in m_markerCandidates)
            {
                if (marker.Type != m_referencePattern.GetShape(i).Type)
                    continue;

                SVVec2D point = marker.Position;
                // List.Contains keeps a position from being used twice in one chain; the Add and
                // Remove around the recursive call restore the list for the next candidate.
                if (!m_foundMarkers.Contains(point) && AllDistancesValid(i, point))
                {
                    // mark point as used,
                    m_foundMarkers.Add(point);
                    FindByDistance(i + 1, Img, ref Result);
                    // mark point as not used
                    m_foundMarkers.Remove(point);
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts the current found markers when rotation is within 3.6° per percent of rotation
        /// tolerance (one percent of 360°), scaling deviates from 1 by at most the scale tolerance,
        /// and both spreads are under 10. Example: tolerances of 5 % allow up to 18° and a scale
        /// between 0.95 and 1.05.
        /// </summary>
        private bool CalculateTransformationAndCreateRefPatternResult(CSVImage Img, AlgoOrientationDetectionResult Result)
        {
            FoundPatternFeatures features;

            // Tranformation: Check Quality of Fit and Tolerances
            double stdDevRotation = 0;
            double stdDevScale = 0;
            features.ScalingFactor = CalculateScalingFactor(out stdDevScale);
            features.RotationDeg = CalculateRotationDeg(out stdDevRotation);
            features.QualityOfFit = CalculateQualityOfFit(features.RotationDeg, features.ScalingFactor);
            features.BoundingRect = CalculateBoundingRect();
            // PositionRef is computed last: it may fill slot 0 with a derived point, so scale,
            // rotation and quality above are computed without that point.
            features.PositionRef = GetReferencePosition();

            if (Math.Abs(features.RotationDeg) <= 3.6 * m_referencePattern.ToleranceRotationPercent &&
                Math.Abs(features.ScalingFactor - 1) <= m_referencePattern.ToleranceScalePercent / 100 &&
                stdDevScale < 10 &&
                stdDevRotation < 10)
            {
                foreach (SVVec2D point in m_foundMarkers)
                {
                    GOOHelper.PlaceMarker(Img, point, 25, System.Drawing.Color.FromArgb(0, 255, 0));
                }

                // Patterns are added in the order they are accepted; Analyze sorts them
                // afterwards.
                Result.AddResult(new AlgoOrientationDetectionFoundPattern(features.RotationDeg, features.ScalingFactor, features.PositionRef, features.QualityOfFit, features.BoundingRect));

                return true;
            }
            return false;
        }

        private SVVec2D GetReferencePosition()
        {
            // Marker 0 is used when present; otherwise a position is derived from another marker
            // and written back into slot 0, so the marker drawing after this call includes it.
            SVVec2D result = new SVVec2D(double.MaxValue, double.MaxValue);
            if (!this.TestIfPointIsEmpty(m_foundMarkers[0]))
            {
                result = m_foundMarkers[0];
            }
            else
            {
                result = this.CreateArtificialReferencePosition();
                m_foundMarkers[0] = result;
            }
            return result;
        }

        private SVVec2D CreateArtificialReferencePosition()
        {
            // Takes the first present marker after slot 0 and steps back by the reference offset
            // between that shape and shape 0, converted to pixels, without applying rotation or
            // scale. Example: shapes 0 and 2 at (1,1) and (3,1) mm, 40 px/mm and marker 2 at
            // (500,300) give (420,300). With no present marker it throws SVException, which leaves
            // Analyze.
            int secondPos = 1;
            for (; secondPos < m_foundMarkers.Count; secondPos++)
            {
                if (!this.TestIfPointIsEmpty(m_foundMarkers[secondPos]))
                    break;
            }
            if (secondPos >= m_foundMarkers.Count)
            {
                throw new SVException("No points found in image!");
            }
            double refDiffX = m_referencePattern.Shapes[secondPos].ReferencePositionX - 
                m_referencePattern.Shapes[0].ReferencePositionX;
            double refDiffY = m_referencePattern.Shapes[secondPos].ReferencePositionY -
                m_referencePattern.Shapes[0].ReferencePositionY;
            double x, y;
            x = m_foundMarkers[secondPos].X - (refDiffX * m_cameraResolutionPxPerMm);
            y = m_foundMarkers[secondPos].Y - (refDiffY * m_cameraResolutionPxPerMm);
            return new SVVec2D(x, y);
        }

        private bool AllDistancesValid(int i, SVVec2D newPos)
        {
            // The first shape has nothing to check against; shape i is compared with each earlier
            // pick o using the limits for the pair (i, o).
            if (i == 0)
                return true;

            for (int o = 0; o < i; o++)
            {
                if (!DistanceWithinLimits(o, i, newPos))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// For every pair of present markers the found distance is divided by the reference
        /// distance in pixels, and the mean and standard deviation of these ratios are returned.
        /// The arrays hold n(n-1)/2 entries for n present markers, exactly the number of pairs the
        /// loops visit. Example: shapes 2 mm apart at 40 px/mm are 80 px apart; found 84 px apart
        /// gives 1.05.
        /// </summary>
        private double CalculateScalingFactor(out double StdDev)
        {
            // Loop over all points
            int foundPatternCnt = GetFoundPatternCount();

            int markerCount = m_foundMarkers.Count;
            int arrOr = (foundPatternCnt - 1) * (foundPatternCnt) / 2;
            double[] Or = new double[arrOr];
            double[] Tr = new double[arrOr];
            double[] scalingOfPair = new double[arrOr];

            int k = 0;
            for (int i = 0; i < markerCount - 1; i++)
            {
                if (TestIfPointIsEmpty(m_foundMarkers[i]))
                    continue;

                for (int j = i + 1; j < markerCount; j++)
                {
                    if (TestIfPointIsEmpty(m_foundMarkers[j]))
                        continue;

                    SVVec2D RefVec1 = m_referencePattern.GetShape(i).ReferencePositionMm;                   
                    SVVec2D RefVec2 = m_referencePattern.GetShape(j).ReferencePositionMm;

                    Or[k] = SVPointOperations.EuclideanDistance(RefVec1, RefVec2) * m_cameraResolutionPxPerMm;
                    Tr[k] = SVPointOperations.EuclideanDistance(m_foundMarkers[i], m_foundMarkers[j]);
                    scalingOfPair[k] = Tr[k] / Or[k];
                    k++;
                }
            }

            StdDev = SVStatistics.StdDev(scalingOfPair);
            return SVStatistics.Mean(scalingOfPair);
        }

        private bool TestIfPointIsEmpty(SVVec2D point)
        {
            return point.X == double.MaxValue && point.Y == double.MaxValue;
        }

        private int GetFoundPatternCount()
        {
            return m_foundMarkers.Count(marker => !this.TestIfPointIsEmpty(marker));
        }

        private double CalculateRotationDeg(out double StdDev)
        {
            // Each pair of present markers contributes the angle
            // SVPointOperations.IntersectionAngle reports between the reference segment, scaled to
            // pixels, and the found segment; the result is the mean from SVAngleCalcHelper.
            int foundPatternCnt = GetFoundPatternCount();
           
            int markerCount = m_foundMarkers.Count;

            int crossSumRef = (foundPatternCnt - 1) * (foundPatternCnt) / 2;
            double[] rotationOfPair = new double[crossSumRef];

            int rPos = 0;
            for (int ref1 = 0; ref1 < markerCount; ref1++)
            {
                if (TestIfPointIsEmpty(m_foundMarkers[ref1]))
                    continue;

                for (int ref2 = ref1 + 1; ref2 < markerCount; ref2++)
                {
                    if (TestIfPointIsEmpty(m_foundMarkers[ref2]))
                        continue;

                    SVVec2D refVec1 = m_referencePattern.GetShape(ref1).ReferencePositionMm;
                    refVec1.X *= m_cameraResolutionPxPerMm;
                    refVec1.Y *= m_cameraResolutionPxPerMm;
                    SVVec2D refVec2 = m_referencePattern.GetShape(ref2).ReferencePositionMm;
                    refVec2.X *= m_cameraResolutionPxPerMm;
                    refVec2.Y *= m_cameraResolutionPxPerMm;
                    rotationOfPair[rPos] = SVPointOperations.IntersectionAngle(refVec1, refVec2, m_foundMarkers[ref1], m_foundMarkers[ref2]);
                    rPos++;
                }
            }
            // If the spread helper throws, StdDev stays at double.MaxValue and the acceptance test
            // rejects the pattern; if only the mean helper throws, the rotation is reported as 0.
            StdDev = double.MaxValue;
            double mean = 0;
            try
            {
                StdDev = SVAngleCalcHelper.CalcStdDevDeg(rotationOfPair);
                mean = SVAngleCalcHelper.CalcMeanAngleDeg(rotationOfPair);
            }
            catch (Exception)
            {
                // ignored
            }

            return mean;
        }

        private double CalculateQualityOfFit(double RotationDeg, double ScalingFactor)
        {
            // Each present found point is rotated about the origin by RotationDeg and scaled by
            // 1/ScalingFactor, then compared with its reference point in pixels. Only the spread
            // of the x and y residuals counts, so an offset shared by all points, such as the
            // pattern's position in the image, costs nothing. Example: spreads of 2.0 and 0.5 px
            // give 1 / 2.5 = 0.4.
            int foundPatternCnt = GetFoundPatternCount();
            
            int markerCount = m_foundMarkers.Count;
            double[] varX = new double[foundPatternCnt];
            double[] varY = new double[foundPatternCnt];

            int rPos = 0;
            for (int i = 0; i < markerCount; i++)
            {
                if (TestIfPointIsEmpty(m_foundMarkers[i]))
                    continue;
                SVVec2D foundPoint = m_foundMarkers[i];

                SVVec2D foundPointTransformed = SVPointOperations.ScaleOrigin(SVPointOperations.RotateOrigin(foundPoint, RotationDeg), 1 / ScalingFactor);

                SVVec2D referencePoint = m_referencePattern.GetPositionMm(i);
                referencePoint.X *= m_cameraResolutionPxPerMm;
                referencePoint.Y *= m_cameraResolutionPxPerMm;

                varX[rPos] = foundPointTransformed.X - referencePoint.X;
                varY[rPos] = foundPointTransformed.Y - referencePoint.Y;
                rPos++;
            }
            double iSTDX = SVStatistics.StdDev(varX);
            double iSTDY = SVStatistics.StdDev(varY);
            double stdDevSum = iSTDX + iSTDY;
            // Sums at or below 1e-323, exactly 0 included, return 0 instead of dividing.
            if (stdDevSum > 1e-323)
            {
                return 1 / stdDevSum;
            }
            return 0;
        }

        private Rectangle CalculateBoundingRect()
        {
            // Covers all reference positions in pixels, truncated, in the pattern's own
            // coordinates rather than where it was found; shape 0 seeds the rectangle and the loop
            // unions it in again. Example: shapes at (1,1) and (3,2) mm at 40 px/mm give a
            // rectangle at (40,40) of size 80x40.
            SVVec2D firstPositionMm = m_referencePattern.GetShape(0).ReferencePositionMm;
            firstPositionMm.Scale(m_cameraResolutionPxPerMm);
            Rectangle firstRect = new Rectangle((int) firstPositionMm.X, (int) firstPositionMm.Y, 0, 0);

            SVVec2D secondPositionMm;
            Rectangle secondRect;
            foreach (MicroArrayRefPattern2.Shape shape in m_referencePattern.Shapes)
            {
                secondPositionMm = shape.ReferencePositionMm;
                secondPositionMm.Scale(m_cameraResolutionPxPerMm);
                secondRect = new Rectangle((int) secondPositionMm.X, (int) secondPositionMm.Y, 0, 0);
                firstRect = Rectangle.Union(firstRect, secondRect);
            }
            return firstRect;
        }

        private bool DistanceWithinLimits(int idxOld, int idxNew, SVVec2D NewPos)
        {
            // The allowed range comes from MaxDistanceMm and MinDistanceMm for the two reference
            // shapes, converted to pixels, and both ends are inclusive.
            double fDist = SVPointOperations.EuclideanDistance(m_foundMarkers[idxOld], NewPos);

            double fRefMax = MicroArrayRefPattern2.Shape.MaxDistanceMm(m_referencePattern.GetShape(idxNew), m_referencePattern.GetShape(idxOld)) * m_cameraResolutionPxPerMm;
            double fRefMin = MicroArrayRefPattern2.Shape.MinDistanceMm(m_referencePattern.GetShape(idxNew), m_referencePattern.GetShape(idxOld)) * m_cameraResolutionPxPerMm;

            if (fDist >= fRefMin && fDist <= fRefMax)
                return true;
            return false;
        }

        private void ShowSearchOrder(CSVImage Img)
        {
            // Lists each shape in search order with its type, pixel position and tolerance radius
            // in pixels, drawn at (300,10).
            string sText = "";
            for (int i = 0; i < m_referencePattern.NOfShapes; i++)
            {
                MicroArrayRefPattern2.Shape mySearchPattern = m_referencePattern.GetShape(i);

                double x = mySearchPattern.ReferencePositionMm.X * m_cameraResolutionPxPerMm;
                double y = mySearchPattern.ReferencePositionMm.Y * m_cameraResolutionPxPerMm;

                sText += " " + i + ": " + mySearchPattern.Type + "  " + x.ToString("0.00") + " / " + y.ToString("0.00") + "  ~" + mySearchPattern.PositionToleranceRadiusMm * m_cameraResolutionPxPerMm + " \n";

            }
            Img.AddGOOText(new Point(300, 10), sText, 8, "Arial", Color.White, Color.Black);
        }

        private void ShowDistanceInfo(CSVImage Img)
        {
            // Lists the allowed pixel distance range for every shape pair (i, j) with j < i, the
            // same limits the recursive search enforces, drawn at (500,10).
            string sText = "";
            for (int i = 1; i < m_referencePattern.NOfShapes; i++)
            {
                for (int j = 0; j < i; j++)
                {
                    double fMaxDistMm = MicroArrayRefPattern2.Shape.MaxDistanceMm(m_referencePattern.GetShape(i), m_referencePattern.GetShape(j)) * m_cameraResolutionPxPerMm;
                    double fMinDistMm = MicroArrayRefPattern2.Shape.MinDistanceMm(m_referencePattern.GetShape(i), m_referencePattern.GetShape(j)) * m_cameraResolutionPxPerMm;
                    sText += " " + i + " <-> " + j + "  [ " + fMinDistMm.ToString("0.00") + " , " + fMaxDistMm.ToString("0.00") + " ] \n";

                }
            }
            Img.AddGOOText(new Point(500, 10), sText, 8, "Arial", Color.White, Color.Navy);
        }

        /// <summary>
        /// Every field is assigned before the struct is used, which C# requires for a struct local
        /// whose fields are set one by one.
        /// </summary>
        private struct FoundPatternFeatures
        {
            public double QualityOfFit;
            public double RotationDeg;
            public double ScalingFactor;
            public SVVec2D PositionRef;
            public Rectangle BoundingRect;
        }

        /// <summary>
        /// One ICP attempt: Pairs holds, per reference shape, the candidate index it was matched
        /// to, OrigDistances the per-shape distances after the best translation of the unmoved
        /// guess, and the LastFitting fields the distances from the final ICP pass. Only
        /// OrigDistanceSum decides between attempts.
        /// </summary>
        private class FoundRefPatternFit
        {
            public double LastFittingDistanceSum;
            public List<double> LastFittingDistances;

            public double OrigDistanceSum;
            public List<double> OrigDistances;
            public List<int> Pairs;

            public override string ToString()
            {
                // Pairs are joined with commas; an empty list falls back to the type name from
                // object.ToString.
                if (Pairs.Count > 0)
                {
                    string pairs = Pairs[0].ToString();
                    for (int i = 1; i < Pairs.Count; i++)
                    {
                        pairs = pairs + ", " + Pairs[i];
                    }
                    return String.Format("LFD: {0:0.0}, OD: {1:0.0}, Pairs: {2}", LastFittingDistanceSum,
                                         OrigDistanceSum, pairs);
                }
                return base.ToString();
            }
        }
    }
}
