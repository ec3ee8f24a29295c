using System;
using System.Linq;
using System.Drawing;
using CYVELIA.LORROLIO;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.SVLib;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// "Tamplate Matching with weighted filtered edges ROI sample". This registration class
    /// cut out as big as possible ROI from smaller image and try to
    /// match with larger image using OpenCV TemplateMatching.
    /// </summary>
    public class TMWeightFilteredEdges : IRegistration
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
            // Each image must be more than twice the maximum displacement in both axes, because
            // the sample is cut inward by that displacement on each side. For example, a
            // displacement of 50 needs a width above 100. The cast to long lets the unsigned size
            // be compared with the signed product.
            if((long)image1.GetWidth() <= parameters.MaxDisplacementPix.Width * 2 ||
                (long)image1.GetHeight() <= parameters.MaxDisplacementPix.Height * 2 ||
                (long)image2.GetWidth() <= parameters.MaxDisplacementPix.Width * 2 ||
                (long)image2.GetHeight() <= parameters.MaxDisplacementPix.Height * 2)
            {
                throw new Exception("Overlap area is too small!");
            }

            RegistrationResult result = new RegistrationResult();
            using (CSVImage img1 = new CSVImage())
            using (CSVImage img2 = new CSVImage())
            {
                // The using variables cannot be passed as out arguments, so aliases are taken. The
                // objects they point to are still disposed by the using blocks.
                CSVImage f32img1 = img1, f32img2 = img2;

                // One-channel 32 bit buffers are allocated at full input size so the conversion
                // has a target of matching dimensions.
                f32img1.Create(image1.GetWidth(), image1.GetHeight(), 32, 1, true);
                f32img2.Create(image2.GetWidth(), image2.GetHeight(), 32, 1, true);

                SVGeometry.ConvertScale(image1, out f32img1, 1, 0);
                SVGeometry.ConvertScale(image2, out f32img2, 1, 0);

                // The sample comes from image2 and the search area from image1. The sample is a
                // band MatchRegion thick along the longer axis. The search band is widened by
                // twice the displacement, so the sample can slide by up to the displacement either
                // way.
                Rectangle inputSampleRoi = CalcMatchSampleROI(new Size((int)f32img2.GetWidth(), (int)f32img2.GetHeight()), parameters.MaxDisplacementPix, parameters.MatchRegion);
                Rectangle matchedAreaRoi = CalcMatchAreaROI(new Size((int)f32img1.GetWidth(), (int)f32img1.GetHeight()), parameters.MaxDisplacementPix, parameters.MatchRegion);

                using (CSVImageROI sample = f32img2.GetROI((uint)inputSampleRoi.X, (uint)inputSampleRoi.Y, (uint)inputSampleRoi.Width, (uint)inputSampleRoi.Height))
                using (CSVImageROI matchArea = f32img1.GetROI((uint)matchedAreaRoi.X, (uint)matchedAreaRoi.Y, (uint)matchedAreaRoi.Width, (uint)matchedAreaRoi.Height))
                using (SVPatternMatching match = new SVPatternMatching(sample, SVPatternMatching.eSearchMethod.CV_TM_CCOEFF_NORMED, parameters.MinQuality))
                {
                    // Only the first found pattern is used, and it is taken as the best match.
                    SVPatternMatching.FoundPattern[] foundPatterns = match.Process(matchArea, true);

                    if (foundPatterns != null && foundPatterns.Count() > 0)
                    {
                        SVPatternMatching.FoundPattern foundPattern = foundPatterns.ElementAt(0);
                        // The offset is the distance of the found position from the centre of the
                        // search area. For example, an area width of 400 with the pattern at X 180
                        // gives an offset of 20.
                        result.Offset = new Size((int)Math.Round(matchedAreaRoi.Width / 2.0 - foundPattern.Pos.X), (int)Math.Round(matchedAreaRoi.Height / 2.0 - foundPattern.Pos.Y));
                        // The overlap is image1 reduced by the absolute offset in each axis. For
                        // example, a width of 1000 with an offset of -20 gives 980.
                        result.RecomendedCut = new Size((int)((long)image1.GetWidth() - Math.Abs(result.Offset.Width)), (int)((long)image1.GetHeight() - Math.Abs(result.Offset.Height)));
                        // A negative offset moves the overlap start in image1 and a positive one
                        // moves it in image2, so both crops cover the same scene.
                        result.OverlapShiftTopLeft = new Size(result.Offset.Width < 0 ? Math.Abs(result.Offset.Width) : 0, result.Offset.Height < 0 ? Math.Abs(result.Offset.Height) : 0);
                        result.OverlapShiftRightBottom = new Size(result.Offset.Width > 0 ? result.Offset.Width : 0, result.Offset.Height > 0 ? result.Offset.Height : 0);

                        using (CSVImage overlap1 = new CSVImage())
                        using (CSVImage overlap2 = new CSVImage())
                        {
                            CSVImage ov1 = overlap1, ov2 = overlap2;
                            ov1.Create(f32img1.GetROI((uint)result.OverlapShiftTopLeft.Width, (uint)result.OverlapShiftTopLeft.Height, (uint)result.RecomendedCut.Width, (uint)result.RecomendedCut.Height));
                            ov2.Create(f32img2.GetROI((uint)result.OverlapShiftRightBottom.Width, (uint)result.OverlapShiftRightBottom.Height, (uint)result.RecomendedCut.Width, (uint)result.RecomendedCut.Height));

                            // The correlation score is scaled by the edge-area ratio. Quality
                            // stays 0 when no pattern is found.
                            result.Quality = foundPattern.Quality * CalcMatchedAreaWeight(ov1, ov2);
                        }
                    }
                }

                f32img1.Dispose();
                f32img2.Dispose();
            }

            // A full collection runs after every match, which adds cost to each call.
            GC.Collect();

            return result;
        }

        /// <summary>
        /// Function count out for how much area of small image exist match part of bigger image.
        /// </summary>
        /// <param name="overlap1">Bigger image part (sorrounded image tile).</param>
        /// <param name="overlap2">Small image (typically corrected image tile).</param>
        /// <returns>Count for what percess of samle image is found in overlap1.</returns>
        private double CalcMatchedAreaWeight(CSVImage overlap1, CSVImage overlap2)
        {
            double targetSampledArea;
            double singleSampledArea;

            using (CSVImage dst = new CSVImage())
            using (CSVImage grad1 = new CSVImage())
            using (CSVImage grad2 = new CSVImage())
            using (CSVImage gradBinMask = new CSVImage())
            using (CSVImage threshMask = new CSVImage())
            using (CSVImage threshMask2 = new CSVImage())
            {
                CSVImage im = dst, grad_im1 = grad1, grad_im2 = grad2, grad_binmasked = gradBinMask, thresh_mask = threshMask, thresh_mask2 = threshMask2;
                im.Create(overlap1.GetImageHeader(), true);
                grad_im1.Create(overlap1.GetImageHeader(), true);
                grad_im2.Create(overlap2.GetImageHeader(), true);
                grad_binmasked.Create(overlap2.GetImageHeader(), true);
                thresh_mask.Create(overlap1.GetImageHeader(), true);
                thresh_mask2.Create(overlap1.GetImageHeader(), true);

                // A horizontal Sobel with a kernel of 5, binarized at 32000, keeps only strong
                // vertical edges. The And keeps the edges present in both overlaps.
                SVFiltering.Sobel(overlap1, out grad_im1, 1, 0, 5);
                SVFiltering.Sobel(overlap2, out grad_im2, 1, 0, 5);
                CSVImage prevGrad1 = grad_im1, prevGrad2 = grad_im2;
                SVBinarize.Threshold(grad_im1, out grad_im1, 32000, 65535, SVBinarize.eThresholdMode.CV_THRESH_BINARY);
                SVBinarize.Threshold(grad_im2, out grad_im2, 32000, 65535, SVBinarize.eThresholdMode.CV_THRESH_BINARY);
                ReleaseReplaced(prevGrad1, grad_im1);
                ReleaseReplaced(prevGrad2, grad_im2);
                SVArithmetic.And(grad_im1, out grad_binmasked, grad_im2);

                // Pixels at or above 55000 are treated as saturated and removed from the common
                // edge mask for either image.
                SVBinarize.Threshold(overlap1, out thresh_mask, 55000, 65535, SVBinarize.eThresholdMode.CV_THRESH_BINARY);
                SVBinarize.Threshold(overlap2, out thresh_mask2, 55000, 65535, SVBinarize.eThresholdMode.CV_THRESH_BINARY);
                SVArithmetic.Sub(grad_binmasked, out dst, thresh_mask);
                CSVImage prevDst = dst;
                SVArithmetic.Sub(dst, out dst, thresh_mask2);
                ReleaseReplaced(prevDst, dst);

                // Binarizing again after the subtractions counts only the pixels that are still
                // set.
                prevDst = dst;
                SVBinarize.Threshold(dst, out dst, 5000, 65535, SVBinarize.eThresholdMode.CV_THRESH_BINARY);
                ReleaseReplaced(prevDst, dst);

                targetSampledArea = SVStatistics.CountNonZero(dst);

                // The denominator counts pixels where overlap1 minus overlap2 is above 5000.
                prevDst = dst;
                SVArithmetic.Sub(overlap1, out dst, overlap2);
                ReleaseReplaced(prevDst, dst);
                prevDst = dst;
                SVBinarize.Threshold(dst, out dst, 5000, 65535, SVBinarize.eThresholdMode.CV_THRESH_BINARY);
                ReleaseReplaced(prevDst, dst);
                singleSampledArea = SVStatistics.CountNonZero(dst);

                grad_im1.Dispose();
                grad_im2.Dispose();
                grad_binmasked.Dispose();
                thresh_mask.Dispose();
                thresh_mask2.Dispose();
                dst.Dispose();
            }

            // This ratio is not clamped to the range 0 to 1. Without differing pixels the divisor
            // counts as one pixel.
            return targetSampledArea / Math.Max(singleSampledArea, 1);
        }

        private static void ReleaseReplaced(CSVImage previous, CSVImage current)
        {
            if (!ReferenceEquals(previous, current))
            {
                previous.Dispose();
            }
        }

        /// <summary>
        /// Create bounding rectangle determine in which part of input image
        /// will be choosen matching sample.
        /// </summary>
        /// <param name="inputImageSize">size of image which contained sample</param>
        /// <param name="maxDisplacement">maximum displacement for showing one image to another</param>
        /// <param name="neededPixelSize">minimal size of sample</param>
        /// <returns>bounding rectangle determine in which part of input image will be choosen matching sample</returns>
        private Rectangle CalcMatchSampleROI(Size inputImageSize, Size maxDisplacement, Size neededPixelSize)
        {
            // In a landscape image the sample spans the full width less the displacement on both
            // sides and is centred vertically with height MatchRegion. Otherwise the axes swap.
            // For example, 1000x300 with displacement 50 and region 100 gives x 50, w 900, y 100,
            // h 100.
            int w, h, x, y;

            if (inputImageSize.Width > inputImageSize.Height)
            {
                h = neededPixelSize.Height;
                w = inputImageSize.Width - maxDisplacement.Width * 2;
                x = maxDisplacement.Width;
                y = (int)((inputImageSize.Height - h) / 2.0 + 0.5);
            }
            else
            {
                w = neededPixelSize.Width;
                h = inputImageSize.Height - maxDisplacement.Height * 2;
                y = maxDisplacement.Height;
                x = (int)((inputImageSize.Width - w) / 2.0 + 0.5);
            }

            return new Rectangle(x, y, w, h);
        }

        /// <summary>
        /// Create bounding rectangle determine size of image part of input image which will be used
        /// for match input sample.
        /// </summary>
        /// <param name="inputImageSize">size of image which contained sample</param>
        /// <param name="maxDisplacement">maximum displacement for showing one image to another</param>
        /// <param name="neededPixelSize">minimal size of sample</param>
        /// <returns>bounding rectangle determine size of image part of input image which will be used
        /// for match input sample</returns>
        private Rectangle CalcMatchAreaROI(Size inputImageSize, Size maxDisplacement, Size neededPixelSize)
        {
            // The search band keeps the full long axis and is MatchRegion plus twice the
            // displacement thick, centred. For example, 1000x300 with displacement 50 and region
            // 100 gives h 200, y 50.
            int w, h, x, y;

            if (inputImageSize.Width > inputImageSize.Height)
            {
                h = neededPixelSize.Height + maxDisplacement.Height * 2;
                w = inputImageSize.Width;
                x = 0;
                y = (int)((inputImageSize.Height - h) / 2.0 + 0.5);
            }
            else
            {
                h = inputImageSize.Height;
                w = neededPixelSize.Width + maxDisplacement.Width * 2;
                x = (int)((inputImageSize.Width - w) / 2.0 + 0.5);
                y = 0;
            }

            return new Rectangle(x, y, w, h);
        }
    }
}
