/*
 * Registers two overlapping images and returns the offset between them together with a quality
 * score. Both images are converted to 32-bit, single-channel copies and turned into edge images
 * from a horizontal Sobel derivative, with a dilated mask of bright pixels subtracted. A strip
 * from the second edge image is searched for in a larger area of the first, sized so that it can
 * shift by up to MaxDisplacementPix in each direction, using normalized correlation coefficient
 * matching. The best hit becomes the offset, and its quality is multiplied by a weight computed on
 * the two image regions that the offset aligns. When nothing is found, the result keeps its
 * default values.
 */
using CYVELIA.Imaging.OpenCV;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using System;
using System.Drawing;
using System.Linq;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    public class TMOnFIlteredEdgesAndFilterWeights : IRegistration
    {
        public RegistrationResult Match(RegistrationParameters parameters, CSVImage image1, CSVImage image2)
        {

            // The sample strip is the image size minus twice the maximum displacement, so images
            // too small for that margin are rejected with an exception.
            if ((image1.GetWidth() <= parameters.MaxDisplacementPix.Width * 2) ||
                (image1.GetHeight() <= parameters.MaxDisplacementPix.Height * 2) ||
                (image2.GetWidth() < parameters.MaxDisplacementPix.Width * 2) ||
                (image2.GetHeight() <= parameters.MaxDisplacementPix.Height * 2))
            {
                throw new Exception("Overlap area is too small!");
            }


            RegistrationResult result = new RegistrationResult();

            using (CSVImage image1_32Image = new CSVImage())
            using (CSVImage image2_32Image = new CSVImage())
            using (CSVImage image1FilteredImage = new CSVImage())
            using (CSVImage image2FilteredImage = new CSVImage())
            {
                // Variables declared in a using statement cannot be passed as out arguments, so
                // each one is copied into a plain local that the image calls can take.
                CSVImage image1_32 = image1_32Image;
                CSVImage image2_32 = image2_32Image;
                CSVImage image1Filtered = image1FilteredImage;
                CSVImage image2Filtered = image2FilteredImage;

                // The 32-bit, single-channel buffers allow the Sobel and subtraction steps below
                // to produce values outside the input range.
                image1_32.Create(image1.GetWidth(), image1.GetHeight(), 32, 1, true);
                image2_32.Create(image2.GetWidth(), image2.GetHeight(), 32, 1, true);

                SVGeometry.ConvertScale(image1, out image1_32, 1, 0);
                SVGeometry.ConvertScale(image2, out image2_32, 1, 0);

                image1Filtered.Create(image1_32.GetImageHeader(), true);
                image2Filtered.Create(image2_32.GetImageHeader(), true);

                // Both images are filtered in the same way, so the correlation compares edge
                // structure and not raw brightness.
                CreateFilteredEdgeImage(image1_32, out image1Filtered);
                CreateFilteredEdgeImage(image2_32, out image2Filtered);


                // The sample comes from image2 and the search area from image1, and their sizes
                // differ by twice MaxDisplacementPix. This is the range over which the match can
                // slide.
                Rectangle sampleRoi = CalcMatchSampleROI(new Size((int)image2Filtered.GetWidth(), (int)image2Filtered.GetHeight()), parameters.MaxDisplacementPix, parameters.MatchRegion);
                Rectangle areaRoi = CalcMatchAreaROI(new Size((int)image1Filtered.GetWidth(), (int)image1Filtered.GetHeight()), parameters.MaxDisplacementPix, parameters.MatchRegion);   

                using (CSVImageROI sample = image2Filtered.GetROI((uint)sampleRoi.X, (uint)sampleRoi.Y, (uint)sampleRoi.Width, (uint)sampleRoi.Height))
                using (CSVImageROI matchArea = image1Filtered.GetROI((uint)areaRoi.X, (uint)areaRoi.Y, (uint)areaRoi.Width, (uint)areaRoi.Height))
                using (SVPatternMatching patternMatching = new SVPatternMatching(sample, SVPatternMatching.eSearchMethod.CCOEFF_NORMED, parameters.MinQuality))
                {
                    // With no hit, Offset and Quality keep whatever values a new
                    // RegistrationResult holds.
                    var match = patternMatching.Process(matchArea, true);
                    if ((match != null) && (match.Count() > 0))
                    {
                        var patternMatchingfirstResult = match.ElementAt(0);

                        // The offset is half the area size minus the match position, rounded.
                        // Example: an area of 1000 by 80 and a match at (497, 43) give an offset
                        // of (3, -3).
                        result.Offset = new Size((int)Math.Round((areaRoi.Width / 2.0 - patternMatchingfirstResult.Pos.X)), (int)Math.Round(areaRoi.Height / 2.0 - patternMatchingfirstResult.Pos.Y));

                        // Continuing the example, an offset of (3, -3) on a 1000 by 200 image1
                        // gives a 997 by 197 region. It starts at (0, 3) in image1 and at (3, 0)
                        // in image2. Both regions use image1's dimensions.
                        Size inputImageAreaSize = new Size((int)image1.GetWidth() - (int)Math.Abs(result.Offset.Width), (int)image1.GetHeight() - (int)Math.Abs(result.Offset.Height));
                        Size inputImageShift = new Size(result.Offset.Width >= 0 ? 0 : Math.Abs(result.Offset.Width), result.Offset.Height >= 0 ? 0 : Math.Abs(result.Offset.Height));
                        Size matchedImageShift = new Size(result.Offset.Width <= 0 ? 0 : result.Offset.Width, result.Offset.Height <= 0 ? 0 : result.Offset.Height);

                        using (CSVImage cvOutput1roi = new CSVImage())
                        using (CSVImage cvOutput2roi = new CSVImage())
                        {
                            cvOutput1roi.Create(image1_32.GetROI((uint)inputImageShift.Width, (uint)inputImageShift.Height, (uint)inputImageAreaSize.Width, (uint)inputImageAreaSize.Height));
                            cvOutput2roi.Create(image2_32.GetROI((uint)(matchedImageShift.Width), (uint)(matchedImageShift.Height), (uint)(inputImageAreaSize.Width), (uint)(inputImageAreaSize.Height)));

                            double matchAreaWeight = CalcMatchedAreaWeight(cvOutput1roi, cvOutput2roi);
                            // The final quality is the match score scaled by the overlap weight.
                            result.Quality = patternMatchingfirstResult.Quality * matchAreaWeight;
                        }
                    }
                }
            }
            // Forces a full garbage collection after each match, before the result is returned.
            GC.Collect();
            return result;
        }

        /// <summary>
        /// Builds the edge image that is used for matching. A horizontal Sobel derivative with
        /// kernel size 5 is taken, and a mask of pixels at or above 55000 in the input is
        /// subtracted from it. The mask is dilated with a 3 by 3 rectangle first, so the pixels
        /// next to those areas are removed as well.
        /// </summary>
        private void CreateFilteredEdgeImage(CSVImage inputImage32, out CSVImage image_Sobel)
        {
            using (CSVImage overexposedImage = new CSVImage())
            {
                CSVImage image_Overexposed = overexposedImage;
                image_Overexposed.Create(inputImage32.GetImageHeader(), true);

                SVBinarize.Threshold(inputImage32, out image_Overexposed, 55000, 65535, SVBinarize.eThresholdMode.Binary);
                SVMorphology.Dilate(image_Overexposed, out image_Overexposed, 3, 3, SVMorphology.eShape.Rectangle);

                SVFiltering.Sobel(inputImage32, out image_Sobel, 1, 0, 5);
                SVArithmetic.Sub(image_Sobel, out image_Sobel, image_Overexposed);
            }
        }
        /// <summary>
        /// Returns a weight for the aligned regions from counts of non-zero pixels. The value is
        /// not capped at 1. Example: 300 shared edge pixels and no differing pixels give 300 / 1 =
        /// 300.
        /// </summary>
        private double CalcMatchedAreaWeight(CSVImage overlap1, CSVImage overlap2)
        {
            double countVal, fullVal;

            using (CSVImage thresholdImage = new CSVImage())
            using (CSVImage inputOverexposedImage = new CSVImage())
            using (CSVImage outputOverexposedImage = new CSVImage())
            using (CSVImage outputAndImage = new CSVImage())
            using (CSVImage overlap1SobelImage = new CSVImage())
            using (CSVImage overlap2SobelImage = new CSVImage())
            {
                CSVImage cvThreshold = thresholdImage;
                CSVImage cvOvelap1Sobel = overlap1SobelImage;
                CSVImage cvOvelap2Sobel = overlap2SobelImage;
                CSVImage cvInputOutooverexposed = inputOverexposedImage;
                CSVImage cvOutputOutooverexposed = outputOverexposedImage;
                CSVImage cvOutputAnd = outputAndImage;

                cvThreshold.Create(overlap1.GetImageHeader(), true);
                cvOvelap1Sobel.Create(overlap1.GetImageHeader(), true);
                cvOvelap2Sobel.Create(overlap2.GetImageHeader(), true);

                cvInputOutooverexposed.Create(overlap1.GetImageHeader(), true);
                cvOutputOutooverexposed.Create(overlap1.GetImageHeader(), true);
                cvOutputAnd.Create(overlap2.GetImageHeader(), true);


                SVFiltering.Sobel(overlap1, out cvOvelap1Sobel, 1, 0, 5);
                SVFiltering.Sobel(overlap2, out cvOvelap2Sobel, 1, 0, 5);

                // The ratio is edge pixels present in both images and not overexposed in either,
                // divided by pixels that differ by more than 5000 between the images. If no pixel
                // differs, fullVal counts as one pixel.
                SVBinarize.Threshold(cvOvelap1Sobel, out cvOvelap1Sobel, 32000, 65535, SVBinarize.eThresholdMode.Binary);
                SVBinarize.Threshold(cvOvelap2Sobel, out cvOvelap2Sobel, 32000, 65535, SVBinarize.eThresholdMode.Binary);
                SVArithmetic.And(cvOvelap1Sobel, out cvOutputAnd, cvOvelap2Sobel);


                SVBinarize.Threshold(overlap1, out cvInputOutooverexposed, 55000, 65535, SVBinarize.eThresholdMode.Binary);
                SVBinarize.Threshold(overlap2, out cvOutputOutooverexposed, 55000, 65535, SVBinarize.eThresholdMode.Binary);
                // The bright-pixel masks of both regions are subtracted, so edge pixels inside
                // them drop out of the count.
                SVArithmetic.Sub(cvOutputAnd, out cvThreshold, cvInputOutooverexposed);
                SVArithmetic.Sub(cvThreshold, out cvThreshold, cvOutputOutooverexposed);

                // Binarizes again after the subtraction, so only the values that stay at or above
                // 5000 are counted.
                SVBinarize.Threshold(cvThreshold, out cvThreshold, 5000, 65535, SVBinarize.eThresholdMode.Binary);
                countVal = SVStatistics.CountNonZero(cvThreshold);

                // Unlike countVal, this count is taken on the raw 32-bit regions and not on their
                // edge images.
                SVArithmetic.Sub(overlap1, out cvThreshold, overlap2);
                SVBinarize.Threshold(cvThreshold, out cvThreshold, 5000, 65535, SVBinarize.eThresholdMode.Binary);
                fullVal = SVStatistics.CountNonZero(cvThreshold);

                return countVal / Math.Max(fullVal, 1);
            }
        }

        /// <summary>
        /// Picks the template strip from image2 along the longer side of the image. For a wide
        /// image the strip keeps MatchRegion.Height rows, centered vertically, and drops
        /// MaxDisplacement.Width columns at each end. Example: a 1000 by 200 image with a
        /// displacement of (20, 10) and a height of 60 gives (20, 70, 960, 60).
        /// </summary>
        private Rectangle CalcMatchSampleROI(Size inputImageSize, Size maxDisplacement, Size neededPixelSize)
        {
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
        /// Builds the search area in image1. It keeps the full long side and widens the short side
        /// by twice the displacement, centered. Example: for the same 1000 by 200 image the area is
        /// (0, 60, 1000, 80), which leaves 40 columns and 20 rows of room for the 960 by 60 sample
        /// to slide.
        /// </summary>
        private Rectangle CalcMatchAreaROI(Size inputImageSize, Size maxDisplacement, Size neededPixelSize)
        {
            int w, h, x, y;
            if (inputImageSize.Width > inputImageSize.Height)
            {
                int neededHeight = neededPixelSize.Height;
                h = neededHeight + maxDisplacement.Height * 2;
                w = inputImageSize.Width;
                x = 0;
                y = (int)((inputImageSize.Height - h) / 2.0 + 0.5);
            }
            else
            {
                int neededWidth = neededPixelSize.Width;
                h = inputImageSize.Height;
                w = neededWidth + maxDisplacement.Width * 2;
                x = (int)((inputImageSize.Width - w) / 2.0 + 0.5);
                y = 0;
            }

            return new Rectangle(x, y, w, h);
        }
    }
}
