/*
 * Registers two overlapping tiles by template matching, then weights the match score by how alike
 * the strong-edge counts of the shared area are. Both inputs are scaled to 8 bits, and a template
 * is cut from image2 with the maximum displacement removed at every side. That template is
 * searched for in all of image1, and the offset comes from the match position relative to the
 * centre of image1. The shared area is then cropped from both 8-bit images and passed through a
 * horizontal Sobel filter and a threshold. The match quality is multiplied by the smaller edge
 * count over the larger one. Too-small inputs throw, and no match gives an empty result.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using CYVELIA.SVReader.ImagingProxy;
using SVBinarize = CYVELIA.SVReader.ImagingProxy.SVBinarize;
using SVGeometry = CYVELIA.SVReader.ImagingProxy.SVGeometry;
using SVFiltering = CYVELIA.SVReader.ImagingProxy.SVFiltering;
using SVArithmetic = CYVELIA.SVReader.ImagingProxy.SVArithmetic;
using ThresholdMode = CYVELIA.Imaging.OpenCV.SVBinarize.eThresholdMode;

namespace CYVELIA.ArrayReaderImaging.Stitching.Registration
{
    /// <summary>
    /// Template matching on image with edge detection.
    /// </summary>
    public class TMWeightEdges : IRegistration
    {
        #region IRegistration Members

        /// <summary>
        /// Match with and without edge detection. Especially images with dark background.
        /// </summary>
        public RegistrationResult Match(RegistrationParameters parameters, CSVImage image1, CSVImage image2)
        {
            // assert
            if (image1.GetWidth() <= (ulong) parameters.MaxDisplacementPix.Width*2 ||
                image1.GetHeight() <= (ulong) parameters.MaxDisplacementPix.Height*2 ||
                image2.GetWidth() < (ulong) parameters.MaxDisplacementPix.Width*2 ||
                image2.GetHeight() <= (ulong) parameters.MaxDisplacementPix.Height*2)
                throw new Exception("TMWeightEdges: Overlap area is too small.");

            // Same steps as TMWithSobelAndDustFilter, but the match uses plain 8-bit images and
            // the Sobel step runs only afterwards on the shared area, to weight the score.
            var result = new RegistrationResult();
            // All six work images are created before the try, so the finally block can dispose
            // each of them, including on the early return.
            CSVImage gray1 = CSVImageFactory.Create();
            CSVImage gray2 = CSVImageFactory.Create();
            CSVImage bpp1 = CSVImageFactory.Create();
            CSVImage bpp2 = CSVImageFactory.Create();
            CSVImage match1 = CSVImageFactory.Create();
            CSVImage match2 = CSVImageFactory.Create();
            try
            {
                // convert to 8 bit images
                gray1.Create(image1.GetWidth(), image1.GetHeight(), 8, 1, true);
                gray2.Create(image2.GetWidth(), image2.GetHeight(), 8, 1, true);

                // Divides 16-bit values by 256 to fit 8 bits; for example 65535 becomes about 255.
                SVGeometry.ConvertScale(image1, out gray1, (1.0/256.0), 0);
                SVGeometry.ConvertScale(image2, out gray2, (1.0/256.0), 0);

                // try to find pattern
                using (
                    CSVImageROI temp =
                        gray2.GetROI((uint) parameters.MaxDisplacementPix.Width,
                                     (uint) parameters.MaxDisplacementPix.Height,
                                     (uint) (gray2.GetWidth() - ((ulong) parameters.MaxDisplacementPix.Width*2)),
                                     (uint) (gray2.GetHeight() - ((ulong) parameters.MaxDisplacementPix.Height*2))))
                {
                    // The template is gray2 inset by the maximum displacement on each side; for
                    // example, width 1000 with a displacement of 50 gives a 900-pixel-wide
                    // template starting at x 50.
                    using (
                        var spm = new SVPatternMatching(temp, SVPatternMatching.eSearchMethod.CCOEFF_NORMED,
                                                        parameters.MinQuality))
                    {
                        SVPatternMatching.FoundPattern[] patterns = spm.Process(gray1, true);

                        // no result found, return
                        if (patterns == null || !patterns.Any())
                            return result;

                        // Only the first found pattern is used, even when several are returned.
                        SVPatternMatching.FoundPattern pattern = patterns.ElementAt(0);
                        // Traced on height: for gray1 height 800 and a match at Y 410, the offset
                        // height is 400 - 410 = -10.
                        result.Offset = new Size((int) Math.Round(((double) gray1.GetWidth()/2) - pattern.Pos.X),
                                                 (int) Math.Round((gray1.GetHeight()/2.0) - pattern.Pos.Y));

                        // Continuing the example, a height offset of -10 leaves 800 - 10 = 790
                        // shared rows.
                        Size matchRegionSize = new Size((int) (image1.GetWidth() - (ulong) Math.Abs(result.Offset.Width)),
                                                        (int) (image1.GetHeight() - (ulong) Math.Abs(result.Offset.Height)));

                        // With a height offset of -10, start1 is 10 and start2 is 0, so both
                        // 790-row crops cover the same scene.
                        Size start1 = new Size(result.Offset.Width >= 0 ? 0 : Math.Abs(result.Offset.Width),
                                               result.Offset.Height >= 0 ? 0 : Math.Abs(result.Offset.Height));

                        // Same start rule as in the dust-filter version, written with a strict
                        // comparison; both give 0 for a zero offset.
                        Size start2 = new Size(result.Offset.Width < 0 ? 0 : result.Offset.Width,
                                               result.Offset.Height < 0 ? 0 : result.Offset.Height);

                        // The crops come from the 8-bit copies, not from the original images.
                        match1.Create(gray1.GetROI((uint) start1.Width,
                                                   (uint) start1.Height,
                                                   (uint) matchRegionSize.Width,
                                                   (uint) matchRegionSize.Height));

                        match2.Create(gray2.GetROI((uint) start2.Width, (uint) start2.Height,
                                                   (uint) matchRegionSize.Width,
                                                   (uint) matchRegionSize.Height));

                        bpp1.Create(match1.GetWidth(), match1.GetHeight(), 8, 1, false);
                        bpp2.Create(match2.GetWidth(), match2.GetHeight(), 8, 1, false);
                        // The derivative order 1 in x and 0 in y with a 3x3 kernel responds to
                        // vertical edges.
                        SVFiltering.Sobel(match1, out bpp1, 1, 0, 3);
                        SVFiltering.Sobel(match2, out bpp2, 1, 0, 3);

                        // Keeps edge values of 16 and above before counting; the score is the
                        // match quality times the ratio of the edge counts of the two areas.
                        SVBinarize.Threshold(bpp1, out bpp1, 16, 255, ThresholdMode.TO_ZERO);
                        SVBinarize.Threshold(bpp2, out bpp2, 16, 255, ThresholdMode.TO_ZERO);

                        // calculate final quality with edge ratio - 1 is better
                        int match1Edges = SVStatistics.CountNonZero(bpp1);
                        // If neither area has any edge left, the score is 0 rather than a division
                        // by zero. For example, 300 and 400 edges with a pattern quality of 0.9
                        // give 0.9 * 0.75 = 0.675.
                        int match2Edges = SVStatistics.CountNonZero(bpp2);
                        int maxEdges = Math.Max(match1Edges, match2Edges);
                        result.Quality = maxEdges == 0
                                             ? 0.0
                                             : pattern.Quality*((double) Math.Min(match1Edges, match2Edges)/maxEdges);

                        // The invariant culture keeps the decimal separator the same on every
                        // locale.
                        SVLogger.Debug(
                            "Stitching, TMWeightEdges Quality=" + result.Quality.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }
            finally
            {
                // This block also runs on the early return when no pattern is found.
                gray1.Dispose();
                gray2.Dispose();
                bpp1.Dispose();
                bpp2.Dispose();
                match1.Dispose();
                match2.Dispose();
            }
            // At this point a match was found, so the result carries both the offset and the
            // weighted quality.
            return result;
        }

        #endregion
    }
}
