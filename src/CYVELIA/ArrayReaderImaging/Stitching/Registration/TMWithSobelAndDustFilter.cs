/*
 * Estimates the pixel offset between two overlapping tile images and scores the match. Both images
 * are converted to 32-bit, bright dust specks are blurred and subtracted, and Sobel edge images
 * are computed; the central part of image2's edge image, trimmed by the maximum displacement on
 * every side, is searched for in image1's edge image. The first hit gives the offset, and its
 * correlation quality is scaled by how closely the strong-edge counts of the two overlapping
 * regions agree. When nothing reaches MinQuality the result is returned unset.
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
    /// Template matching on image with dust filter and sobel edge detection.
    /// This implementation should be good for match gray and dark image.
    /// </summary>
    public class TMWithSobelAndDustFilter : IRegistration
    {
        #region IRegistration Members

        /// <summary>
        /// Images too small to leave a template after trimming MaxDisplacementPix from both sides
        /// throw a plain Exception before any image is allocated.
        /// </summary>
        public RegistrationResult Match(RegistrationParameters parameters, CSVImage image1, CSVImage image2)
        {
            // assert
            if (image1.GetWidth() <= (ulong) parameters.MaxDisplacementPix.Width*2 ||
                image1.GetHeight() <= (ulong) parameters.MaxDisplacementPix.Height*2 ||
                image2.GetWidth() < (ulong) parameters.MaxDisplacementPix.Width*2 ||
                image2.GetHeight() <= (ulong) parameters.MaxDisplacementPix.Height*2)
                throw new Exception("TMWithSobelAndDustFilter: Overlap area is too small.");

            // Returned unchanged when the matcher finds nothing.
            var result = new RegistrationResult();
            CSVImage gray1 = CSVImageFactory.Create();
            CSVImage gray2 = CSVImageFactory.Create();
            CSVImage destination1 = CSVImageFactory.Create();
            CSVImage destination2 = CSVImageFactory.Create();
            CSVImage dust1 = CSVImageFactory.Create();
            CSVImage dust2 = CSVImageFactory.Create();
            try
            {
                // generate images for dust filter
                dust1.Create(image1.GetWidth(), image1.GetHeight(), 32, 1, true);
                dust2.Create(image2.GetWidth(), image2.GetHeight(), 32, 1, true);

                // convert to 32 bit images
                gray1.Create(image1.GetWidth(), image1.GetHeight(), 32, 1, true);
                gray2.Create(image2.GetWidth(), image2.GetHeight(), 32, 1, true);

                // generate destination image for registration
                destination1.Create(image1.GetWidth(), image1.GetHeight(), 32, 1, true);
                destination2.Create(image2.GetWidth(), image2.GetHeight(), 32, 1, true);

                // convert to 32 bpp
                SVGeometry.ConvertScale(image1, out gray1, 1, 0);
                // Scale 1 and shift 0 keep pixel values unchanged, so the 55000 threshold below
                // applies to the raw intensities.
                SVGeometry.ConvertScale(image2, out gray2, 1, 0);

                // perform dust filter
                SVBinarize.Threshold(gray1, out dust1, 55000, 65535, ThresholdMode.TO_ZERO);
                // Only values above 55000 survive the TO_ZERO threshold; blurring with a kernel
                // size of 9 spreads them into a halo, and subtracting that from the gray image
                // lowers bright specks and their surroundings before edges are taken, so dust does
                // not dominate the edge match.
                SVFiltering.SmoothGaussian(dust1, out dust1, 9);
                SVArithmetic.Sub(gray1, out gray1, dust1);
                // Dust images are released here once subtracted; the finally block below does not
                // cover them.
                dust1.Dispose();

                SVBinarize.Threshold(gray2, out dust2, 55000, 65535, ThresholdMode.TO_ZERO);
                SVFiltering.SmoothGaussian(dust2, out dust2, 9);
                SVArithmetic.Sub(gray2, out gray2, dust2);
                dust2.Dispose();

                // determine sobel edge images
                SVFiltering.Sobel(gray1, out destination1, 1, 0, 5);
                SVFiltering.Sobel(gray2, out destination2, 1, 0, 5);

                // generate ROI to exclude black 
                using (
                    CSVImageROI temp =
                        destination2.GetROI((uint) parameters.MaxDisplacementPix.Width,
                                            (uint) parameters.MaxDisplacementPix.Height,
                                            (uint) (gray2.GetWidth() - ((ulong) parameters.MaxDisplacementPix.Width*2)),
                                            (uint) (gray2.GetHeight() - ((ulong) parameters.MaxDisplacementPix.Height*2))))
                {
                    // perform matching
                    using (
                        var spm = new SVPatternMatching(temp, SVPatternMatching.eSearchMethod.CCOEFF_NORMED,
                                                        parameters.MinQuality))
                    {
                        // The template is image2's edge image trimmed by MaxDisplacementPix on
                        // every side, so it is centred in image2 and can move by up to that amount
                        // inside image1's edge image.
                        SVPatternMatching.FoundPattern[] patterns = spm.Process(destination1, true);

                        // no result found, return
                        if (patterns == null || !patterns.Any())
                            return result;

                        // Only the first returned pattern is used; the offset is image1's centre
                        // minus the match position, e.g. a 200-pixel-wide image1 and Pos.X of 110
                        // give Width = round(100 - 110) = -10.
                        SVPatternMatching.FoundPattern pattern = patterns.ElementAt(0);
                        result.Offset = new Size((int) Math.Round(((double) gray1.GetWidth()/2) - pattern.Pos.X),
                                                 (int) Math.Round((gray1.GetHeight()/2.0) - pattern.Pos.Y));

                        // Overlap shared by both images after the shift: with Width -10 and an
                        // image width of 200 the region is 190 wide. Sizes come from image1 and
                        // are applied to both ROIs.
                        Size matchRegionSize = new Size((int) (image1.GetWidth() - (ulong) Math.Abs(result.Offset.Width)),
                                                        (int) (image1.GetHeight() - (ulong) Math.Abs(result.Offset.Height)));

                        // A negative offset moves the start inside image1 and a positive one
                        // inside image2, so for Width -10 the ROIs start at x 10 in image1 and x 0
                        // in image2 and cover the same content.
                        Size start1 = new Size(result.Offset.Width >= 0 ? 0 : Math.Abs(result.Offset.Width),
                                               result.Offset.Height >= 0 ? 0 : Math.Abs(result.Offset.Height));

                        Size start2 = new Size(result.Offset.Width <= 0 ? 0 : result.Offset.Width,
                                               result.Offset.Height <= 0 ? 0 : result.Offset.Height);

                        CSVImage match1 = CSVImageFactory.Create();
                        CSVImage match2 = CSVImageFactory.Create();
                        try
                        {
                            match1.Create(destination1.GetROI((uint) start1.Width,
                                                              (uint) start1.Height,
                                                              (uint) matchRegionSize.Width,
                                                              (uint) matchRegionSize.Height));

                            match2.Create(destination2.GetROI((uint) start2.Width, (uint) start2.Height,
                                                              (uint) matchRegionSize.Width,
                                                              (uint) matchRegionSize.Height));

                            // Counts only strong edges; the quality is scaled by the ratio of the
                            // edge counts, so it stays in the 0 to 1 range.
                            SVBinarize.Threshold(match1, out match1, 32000.0, 65535.0, ThresholdMode.TO_ZERO);
                            SVBinarize.Threshold(match2, out match2, 32000.0, 65535.0, ThresholdMode.TO_ZERO);

                            // calculate final quality with edge ratio - 1 is better
                            int match1Edges = SVStatistics.CountNonZero(match1);
                            int match2Edges = SVStatistics.CountNonZero(match2);
                            int maxEdges = Math.Max(match1Edges, match2Edges);
                            double edgeRatio = maxEdges == 0 ? 0.0 : (double) Math.Min(match1Edges, match2Edges)/maxEdges;
                            result.Quality = pattern.Quality*edgeRatio;
                        }
                        finally
                        {
                            // Match images are freed even if thresholding or counting throws.
                            match1.Dispose();
                            match2.Dispose();
                        }

                        SVLogger.Debug(
                            "Stitching, TMWithSobelAndDustFilter Quality=" +
                            result.Quality.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }
            finally
            {
                // Runs on the early return above as well, releasing the edge and gray images.
                destination1.Dispose();
                destination2.Dispose();
                gray1.Dispose();
                gray2.Dispose();
            }
            return result;
        }

        #endregion
    }
}
