/*
 * Finds the reference pattern in an 8 bit image in three steps: spot extraction, sized from the
 * pattern's circle diameters, yields blobs; blobs that fit a pattern shape become candidate
 * points; and Match fits the reference positions, scaled from mm to pixels, to those candidates.
 * Match tests pair hypotheses scored by Pair, then refines the best one by a closed-form least
 * squares fit. The result always carries the found blobs once extraction ran, and holds one found
 * pattern only if the match succeeds with enough quality.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CYVELIA.ArrayReaderImaging.Algo.PointMatching;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.Imaging;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;

namespace CYVELIA.ArrayReaderImaging.Algo
{
    /// <summary>
    /// Orientation detection by point matching: the marker candidates of AlgoSpotExtraction are
    /// matched to the reference pattern by a rotation, scaling and shift (within the pattern's
    /// tolerances), allowing AdvancedMatchingMaxMissingSpots reference points without a candidate.
    /// Results follow the legacy algorithm: rotation as reference angle minus found angle, the
    /// position of the first reference shape in pixels, quality 1 / (std dev x + std dev y).
    /// </summary>
    public class AlgoOrientationDetectionAdvanced : IAlgoOrientationDetection
    {
        /// <summary>
        /// Converts every millimetre value of the pattern (diameters, positions, tolerance radii)
        /// into pixels.
        /// </summary>
        private readonly double _pxPerMm;
        private readonly MicroArrayRefPattern2 _refPattern;
        /// <summary>
        /// Passed whole to spot extraction; its AdvancedMatchingMaxMissingSpots also sets how many
        /// matches Match requires.
        /// </summary>
        private readonly AlgoOrientationDetectionConfig _settings;

        // the legacy algorithm's minimum quality of fit
        private const double MinQualityOfFit = 0.4;

        public AlgoOrientationDetectionAdvanced(double cameraResolutionPxPerMm, MicroArrayRefPattern2 refPattern,
                                                AlgoOrientationDetectionConfig settings)
        {
            _pxPerMm = cameraResolutionPxPerMm;
            _refPattern = refPattern;
            _settings = settings;
        }

        public AlgoOrientationDetectionResult Analyze(CSVImage srcImage8, SVImageBuffer resultImages, bool needMarkerDetectionImage = true)
        {
            var result = new AlgoOrientationDetectionResult();
            // Without shapes there are no reference points, so refPoints[0] further down would
            // have nothing to index.
            if (_refPattern.NOfShapes == 0)
                return result;

            // The extreme start values let the loop take minimum and maximum over the circles; if
            // the pattern has no circles they stay as set here.
            var extractionConfig = new AlgoSpotExtractionConfig
            {
                MarkerType = _refPattern.MarkerType,
                AlgoSettings = _settings,
                SpotDistMin = int.MaxValue,
                SpotRadiusMin = int.MaxValue,
                SpotRadiusMax = int.MinValue
            };
            foreach (MicroArrayRefPattern2.Shape shape in _refPattern.Shapes)
            {
                var circle = shape as MicroArrayRefPattern2.ShapeCircle;
                if (circle == null)
                    continue;
                // Example at 20 px/mm with a 0.5 mm circle: dia 10 px gives SpotDistMin 5,
                // SpotRadiusMin Round(1.67) = 2 and SpotRadiusMax 10. Math.Round rounds halves to
                // even, so 2.5 gives 2.
                double dia = circle.Diameter * _pxPerMm;
                extractionConfig.SpotDistMin = Math.Min(extractionConfig.SpotDistMin, (int)Math.Round(dia / 2));
                extractionConfig.SpotRadiusMin = Math.Min(extractionConfig.SpotRadiusMin, (int)Math.Round(dia / 6));
                extractionConfig.SpotRadiusMax = Math.Max(extractionConfig.SpotRadiusMax, (int)Math.Round(dia));
            }

            // Materialised once, because the same list feeds the result and the candidate filter.
            List<CSVBlob> blobs = new AlgoSpotExtraction(extractionConfig).Run(srcImage8, resultImages).ToList();
            result.FoundBlobs = blobs;

            // only blobs that fit one of the pattern's shapes are candidates
            var candidates = blobs.Where(b => _refPattern.Shapes.Cast<MicroArrayRefPattern2.Shape>().Any(s => s.FitsShape(b, _pxPerMm)))
                                  .Select(b => (PointF)b.CenterOfGravity)
                                  .Select(p => new SVVec2D(p.X, p.Y)).ToList();
            // Pattern order is kept: index 0 is the first shape, and its transformed position
            // becomes the offset.
            var refPoints = Enumerable.Range(0, _refPattern.NOfShapes)
                                      .Select(i => _refPattern.GetPositionMm(i) * _pxPerMm).ToList();

            // The largest tolerance of all shapes is used as the search radius for every point.
            double tolerancePx = _refPattern.Shapes.Cast<MicroArrayRefPattern2.Shape>().Max(s => s.PositionToleranceRadiusMm) * _pxPerMm;
            // 3.6 times a percent of a full turn gives degrees (10 % is 36°), the unit Match
            // compares with NormDeg. Dividing the scale percent by 100 gives a fraction (5 % is
            // 0.05). Zero allowed missing spots means that all points must match.
            var config = new AlgoPointMatchingConfig(3.6 * _refPattern.ToleranceRotationPercent,
                                                     _refPattern.ToleranceScalePercent / 100,
                                                     tolerancePx,
                                                     _settings.AdvancedMatchingMaxMissingSpots == 0,
                                                     MinQualityOfFit);
            AlgoPointMatchingResult match = Match(refPoints, candidates, config, _settings.AdvancedMatchingMaxMissingSpots);
            // A quality below 0.4 means the summed residual standard deviations exceed 2.5 px. The
            // returned result keeps FoundBlobs but has no pattern.
            if (match.Error != null || match.Quality < config.MinMatchQuality)
                return result;

            // The rectangle spans the reference points in pattern pixels, truncated to int, not in
            // image coordinates. Example: points (0,0) and (100,50) give a 100 x 50 rectangle.
            var boundingRect = new Rectangle((int)refPoints[0].X, (int)refPoints[0].Y, 0, 0);
            foreach (var p in refPoints)
                boundingRect = Rectangle.Union(boundingRect, new Rectangle((int)p.X, (int)p.Y, 0, 0));
            var found = new AlgoOrientationDetectionFoundPattern(match.Angle, match.Scale,
                                                                 new SVVec2D(match.Offset.Width, match.Offset.Height),
                                                                 match.Quality, boundingRect);
            found.FoundBlobs = blobs;
            result.AddResult(found);
            return result;
        }

        /// <summary>
        /// Tries every pair of reference points on every pair of candidates as a hypothesis; keeps
        /// the one that matches the most reference points (then the smallest error) and refines it
        /// by a least squares fit. Offset is where the first reference point lies in the image.
        /// </summary>
        private static AlgoPointMatchingResult Match(List<SVVec2D> refPoints, List<SVVec2D> candidates,
                                                     AlgoPointMatchingConfig config, int maxMissing)
        {
            int n = refPoints.Count;
            // Example: with n = 5 and 1 allowed missing spot, 4 matches are needed; with 10
            // allowed, Max(2, -5) = 2. With n = 1 no pair exists, bestPairs stays null and
            // matching fails.
            int minMatches = config.MatchAllRefPoints ? n : Math.Max(Math.Min(2, n), n - maxMissing);
            int[] bestPairs = null;
            int bestCount = 0;
            double bestErr = double.MaxValue;

            // Cost grows as n² · m² · n · m for n reference points and m candidates, because each
            // hypothesis calls Pair.
            for (int i1 = 0; i1 < n; i1++)
                for (int i2 = i1 + 1; i2 < n; i2++)
                {
                    SVVec2D dr = refPoints[i2] - refPoints[i1];
                    double lr = Math.Sqrt(dr.X * dr.X + dr.Y * dr.Y);
                    // Coincident reference points define no direction and cannot give a scale.
                    if (lr < 1e-9)
                        continue;
                    for (int j1 = 0; j1 < candidates.Count; j1++)
                        for (int j2 = 0; j2 < candidates.Count; j2++)
                        {
                            // Both orders of each candidate pair are tried, so a turn by 180° is
                            // also a hypothesis; the rotation tolerance then rejects it or keeps
                            // it.
                            if (j1 == j2)
                                continue;
                            SVVec2D dc = candidates[j2] - candidates[j1];
                            // Example: a reference vector (10,0) seen as candidate vector (0,11)
                            // gives scale 1.1 and theta 90°.
                            double scale = Math.Sqrt(dc.X * dc.X + dc.Y * dc.Y) / lr;
                            double theta = Math.Atan2(dc.Y, dc.X) - Math.Atan2(dr.Y, dr.X);
                            if (Math.Abs(scale - 1) > config.MaxScalingDelta || Math.Abs(NormDeg(theta)) > config.MaxRotationAngle)
                                continue;
                            double err;
                            int[] pairs = Pair(refPoints, candidates, refPoints[i1], candidates[j1], scale, theta,
                                               config.MaxDisplaceRadius, out err);
                            int count = pairs.Count(p => p >= 0);
                            // More matched points always wins; the error only breaks ties, and on
                            // an exact tie the earlier hypothesis stays.
                            if (count > bestCount || (count == bestCount && err < bestErr))
                            {
                                bestCount = count;
                                bestErr = err;
                                bestPairs = pairs;
                            }
                        }
                }

            var result = new AlgoPointMatchingResult();
            if (bestPairs == null || bestCount < minMatches)
            {
                result.Error = new SVException("Reference pattern not found.");
                return result;
            }

            // least squares similarity transform of the matched pairs
            var idx = Enumerable.Range(0, n).Where(i => bestPairs[i] >= 0).ToList();
            var rc = new SVVec2D(idx.Average(i => refPoints[i].X), idx.Average(i => refPoints[i].Y));
            var cc = new SVVec2D(idx.Average(i => candidates[bestPairs[i]].X), idx.Average(i => candidates[bestPairs[i]].Y));
            double a = 0, b = 0, rr = 0;
            foreach (int i in idx)
            {
                SVVec2D r = refPoints[i] - rc, d = candidates[bestPairs[i]] - cc;
                a += d.X * r.X + d.Y * r.Y;
                b += d.Y * r.X - d.X * r.Y;
                rr += r.X * r.X + r.Y * r.Y;
            }
            double angle = Math.Atan2(b, a);
            double s = rr > 0 ? Math.Sqrt(a * a + b * b) / rr : 1;
            Func<SVVec2D, SVVec2D> transform = p => cc + Rotate(p - rc, angle) * s;

            // Residuals are the per-axis differences between each matched candidate and its
            // transformed reference point.
            var resX = idx.Select(i => candidates[bestPairs[i]].X - transform(refPoints[i]).X).ToArray();
            var resY = idx.Select(i => candidates[bestPairs[i]].Y - transform(refPoints[i]).Y).ToArray();
            double std = SVStatistics.StdDev(resX) + SVStatistics.StdDev(resY);

            SVVec2D first = transform(refPoints[0]);
            // Negated so that the result is the reference angle minus the found angle, in degrees
            // within (-180, 180].
            result.Angle = -NormDeg(angle);
            result.Scale = s;
            // The first reference point is transformed even when it has no match itself.
            result.Offset = new SizeF((float)first.X, (float)first.Y);
            // Example: standard deviations of 0.3 and 0.2 px give 2.0. A perfect fit yields
            // double.MaxValue instead of dividing by zero.
            result.Quality = std > 1e-323 ? 1 / std : double.MaxValue;
            return result;
        }

        /// <summary>
        /// For each reference point the nearest candidate within the radius after the transform
        /// that maps refOrigin to candOrigin (-1 if none); err is the summed squared distance.
        /// </summary>
        private static int[] Pair(List<SVVec2D> refPoints, List<SVVec2D> candidates, SVVec2D refOrigin, SVVec2D candOrigin,
                                  double scale, double theta, double radius, out double err)
        {
            var pairs = new int[refPoints.Count];
            err = 0;
            for (int k = 0; k < refPoints.Count; k++)
            {
                // Places reference point k in the image under the hypothesis; refOrigin lands
                // exactly on candOrigin.
                SVVec2D t = candOrigin + Rotate(refPoints[k] - refOrigin, theta) * scale;
                pairs[k] = -1;
                // Starting at radius² excludes farther candidates. Because of <=, a point exactly
                // on the radius counts, and among equal distances the later candidate wins.
                double best = radius * radius;
                for (int j = 0; j < candidates.Count; j++)
                {
                    SVVec2D d = candidates[j] - t;
                    double dist = d.X * d.X + d.Y * d.Y;
                    if (dist <= best)
                    {
                        best = dist;
                        pairs[k] = j;
                    }
                }
                // Unmatched points add nothing, so err is only comparable between hypotheses with
                // the same match count, which is how Match uses it.
                if (pairs[k] >= 0)
                    err += best;
            }
            return pairs;
        }

        /// <summary>
        /// Standard rotation by rad: x toward y for positive angles.
        /// </summary>
        private static SVVec2D Rotate(SVVec2D p, double rad)
        {
            double c = Math.Cos(rad), s = Math.Sin(rad);
            return new SVVec2D(c * p.X - s * p.Y, s * p.X + c * p.Y);
        }

        /// <summary>
        /// Converts radians to degrees folded into (-180, 180]. Example: 270° gives -90°, and -180°
        /// gives 180°.
        /// </summary>
        private static double NormDeg(double rad)
        {
            double deg = rad * 180 / Math.PI;
            while (deg > 180)
                deg -= 360;
            while (deg <= -180)
                deg += 360;
            return deg;
        }
    }
}
