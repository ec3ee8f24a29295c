/*
 * Estimates the translation between two overlapping tiles by template matching on
 * horizontal-gradient images after suppressing bright spots, then scores the match. Both inputs
 * are converted to 32-bit single channel. Pixels above 55000 are thresholded, blurred and
 * subtracted, and then the Sobel-X gradient of each image is taken. The centre of the second
 * gradient image, shrunk by the maximum displacement on every side, is searched for in the first.
 * The best hit gives the offset, cut size and overlap shifts, and the correlation is weighted by
 * how closely the edge-pixel counts of the two overlap windows agree.
 */
using System;
using System.Linq;
using System.Drawing;
using CYVELIA.LORROLIO;
using CYVELIA.Imaging.OpenCV;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// "Tamplate Matching with Sobel-X pre-filtering and Dust Filter ROI sample". This registration class
    /// cut out of small image central area reduced by the maximum displacement
    /// and try to match with larger image using OpenCV TemplateMatching.
    /// After that it count sample of Sobel-X success area of ROI to setup best putting.
    /// </summary>
    public class TMWithSobelAndDustFilter : IRegistration
    {
        /// <summary>
        /// Align given images in position specified in parameters and
        /// return one after another translation, rotation and scaling.
        /// </summary>
        /// <param name="parameters">Match parameters</param>
        /// <param name="image1">Image need to be transform</param>
        /// <param name="image2">Image typic to be fixed; any constant position</param>
        /// <returns>Match result</returns>
        public RegistrationResult Match(RegistrationParameters parameters, CSVImage image1, CSVImage image2)
        {
            // The sample is the second image minus MaxDisplacementPix on each side, so every
            // dimension must exceed twice the displacement or the ROI would be empty or negative.
            // The long casts make the unsigned sizes compare as signed values.
            if((long)image1.GetWidth() <= parameters.MaxDisplacementPix.Width * 2 ||
                (long)image1.GetHeight() <= parameters.MaxDisplacementPix.Height * 2 ||
                (long)image2.GetWidth() <= parameters.MaxDisplacementPix.Width * 2 ||
                (long)image2.GetHeight() <= parameters.MaxDisplacementPix.Height * 2)
            {
                throw new Exception("Overlap area is too small!");
            }

            RegistrationResult result = new RegistrationResult();
            // Variables declared in a using statement are read-only and cannot be passed as out
            // arguments, so the aliases below carry the results of the library calls while the
            // using blocks still own disposal.
            using (CSVImage img1 = new CSVImage())
            using (CSVImage img2 = new CSVImage())
            using (CSVImage grad_im1 = new CSVImage())
            using (CSVImage grad_im2 = new CSVImage())
            using (CSVImage im1 = new CSVImage())
            using (CSVImage im2 = new CSVImage())
            {
                CSVImage f32img1 = img1, f32img2 = img2;
                CSVImage grad_32_im1 = grad_im1, grad_32_im2 = grad_im2;
                CSVImage f32im1 = im1, f32im2 = im2;

                // All working buffers are allocated as 32-bit single channel at input size before
                // the filters write into them.
                f32img1.Create(image1.GetWidth(), image1.GetHeight(), 32, 1, true);
                f32img2.Create(image2.GetWidth(), image2.GetHeight(), 32, 1, true);
                grad_32_im1.Create(image1.GetWidth(), image1.GetHeight(), 32, 1, true);
                grad_32_im2.Create(image2.GetWidth(), image2.GetHeight(), 32, 1, true);
                f32im1.Create(image1.GetWidth(), image1.GetHeight(), 32, 1, true);
                f32im2.Create(image2.GetWidth(), image2.GetHeight(), 32, 1, true);

                SVGeometry.ConvertScale(image1, out f32img1, 1, 0);
                SVGeometry.ConvertScale(image2, out f32img2, 1, 0);

                // A mask of pixels above 55000 is blurred with kernel size 9 and subtracted from
                // the image, damping bright spots and their surroundings before gradients are
                // taken.
                SVBinarize.Threshold(f32img1, out grad_32_im1, 55000, 65535, SVBinarize.eThresholdMode.CV_THRESH_BINARY);
                SVFiltering.SmoothGaussian(grad_32_im1, out grad_32_im1, 9);
                SVArithmetic.Sub(f32img1, out f32img1, grad_32_im1);

                SVBinarize.Threshold(f32img2, out grad_32_im2, 55000, 65535, SVBinarize.eThresholdMode.CV_THRESH_BINARY);
                SVFiltering.SmoothGaussian(grad_32_im2, out grad_32_im2, 9);
                SVArithmetic.Sub(f32img2, out f32img2, grad_32_im2);

                // Sobel with dx=1, dy=0 and aperture 5 yields horizontal gradients, so matching
                // follows edges rather than brightness.
                SVFiltering.Sobel(f32img1, out f32im1, 1, 0, 5);
                SVFiltering.Sobel(f32img2, out f32im2, 1, 0, 5);

                // With a 640x480 image and displacement (100,50), the sample is a 440x380 region
                // starting at (100,50).
                using (CSVImageROI sample = f32im2.GetROI((uint)parameters.MaxDisplacementPix.Width, (uint)parameters.MaxDisplacementPix.Height, 
                    (uint)((long)f32im2.GetWidth() - parameters.MaxDisplacementPix.Width * 2), (uint)((long)f32im2.GetHeight() - parameters.MaxDisplacementPix.Height * 2)))
                using (SVPatternMatching match = new SVPatternMatching(sample, SVPatternMatching.eSearchMethod.CV_TM_CCOEFF_NORMED, parameters.MinQuality))
                {
                    // The whole first gradient image is searched and only the first returned
                    // pattern is used. With no hit, the result keeps its constructor defaults:
                    // zero offset and zero quality.
                    SVPatternMatching.FoundPattern[] foundPatterns = match.Process(f32im1, true);

                    if (foundPatterns != null && foundPatterns.Count() > 0)
                    {
                        SVPatternMatching.FoundPattern foundPattern = foundPatterns.ElementAt(0);
                        // Offset is the image centre minus the found position; e.g. width 640 and
                        // Pos.X 330 give 320 - 330 = -10.
                        result.Offset = new Size((int)Math.Round(f32img1.GetWidth() / 2.0 - foundPattern.Pos.X), (int)Math.Round(f32img1.GetHeight() / 2.0 - foundPattern.Pos.Y));
                        // The cut size is the input size reduced by the absolute offset on each
                        // axis, so an offset of -10 on a 640-wide image gives 630.
                        result.RecomendedCut = new Size((int)((long)image1.GetWidth() - Math.Abs(result.Offset.Width)), (int)((long)image1.GetHeight() - Math.Abs(result.Offset.Height)));
                        // A negative offset shifts the first image's window and a positive one
                        // shifts the second's, so both windows of cut size cover the same scene.
                        // With -10, the first window starts at x=10 and the second at x=0.
                        result.OverlapShiftTopLeft = new Size(result.Offset.Width < 0 ? Math.Abs(result.Offset.Width) : 0, result.Offset.Height < 0 ? Math.Abs(result.Offset.Height) : 0);
                        result.OverlapShiftRightBottom = new Size(result.Offset.Width > 0 ? result.Offset.Width : 0, result.Offset.Height > 0 ? result.Offset.Height : 0);

                        using (CSVImage overlap1 = new CSVImage())
                        using (CSVImage overlap2 = new CSVImage())
                        {
                            CSVImage ov1 = overlap1, ov2 = overlap2;
                            // The windows are copied from the gradient images, not the intensity
                            // images, so the counts below measure edges.
                            ov1.Create(f32im1.GetROI((uint)result.OverlapShiftTopLeft.Width, (uint)result.OverlapShiftTopLeft.Height, (uint)result.RecomendedCut.Width, (uint)result.RecomendedCut.Height));
                            ov2.Create(f32im2.GetROI((uint)result.OverlapShiftRightBottom.Width, (uint)result.OverlapShiftRightBottom.Height, (uint)result.RecomendedCut.Width, (uint)result.RecomendedCut.Height));

                            // Gradient values above 32000 become edge pixels.
                            SVBinarize.Threshold(ov1, out ov1, 32000, 65535, SVBinarize.eThresholdMode.CV_THRESH_BINARY);
                            SVBinarize.Threshold(ov2, out ov2, 32000, 65535, SVBinarize.eThresholdMode.CV_THRESH_BINARY);

                            int quality1 = SVStatistics.CountNonZero(ov1);
                            int quality2 = SVStatistics.CountNonZero(ov2);

                            // Correlation is multiplied by the ratio of the edge-pixel counts, so
                            // the quality stays in the 0 to 1 range.
                            int maxQuality = Math.Max(quality1, quality2);
                            // When neither window has edge pixels, quality is 0 instead of a
                            // division by zero. For example, correlation 0.9 with counts 800 and
                            // 1000 gives 0.72.
                            result.Quality = maxQuality == 0 ? 0.0 : foundPattern.Quality * ((double)Math.Min(quality1, quality2) / maxQuality);
                        }
                    }
                }
            }

            GC.Collect();

            return result;
        }
    }
}
