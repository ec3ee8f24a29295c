/*
 * Registers two overlapping images by template matching and scores the match by how well their
 * edges agree. Match copies both inputs into 32-bit images, cuts a template strip from the second
 * and a larger search strip from the first, and takes the best hit's position as the offset. It
 * then crops the overlapping parts, and CalcMatchedAreaWeight scales the match quality by a ratio
 * of shared edge pixels to differing pixels. Strip orientation follows the image shape: wide
 * images use horizontal strips, all others vertical ones.
 */
namespace CYVELIA.ArrayReaderImaging.Stitching.Registration
{
    using CYVELIA.Imaging;
    using CYVELIA.LORROLIO;
    using CYVELIA.SVLib;
    using CYVELIA.SVReader;
    using ImagingProxy = CYVELIA.SVReader.ImagingProxy;
    using System;
    using System.Drawing;
    using System.Linq;
    using FoundPattern = CYVELIA.Imaging.OpenCV.SVPatternMatching.FoundPattern;

    public class TMWeightFilteredEdges : IRegistration
    {
        public RegistrationResult Match(RegistrationParameters parameters, CSVImage image1, CSVImage image2)
        {
            // The images must be larger than twice the maximum displacement on each axis, because
            // the strips give up that margin.
            if (image1.GetWidth() <= (ulong)(parameters.MaxDisplacementPix.Width * 2) ||
                image1.GetHeight() <= (ulong)(parameters.MaxDisplacementPix.Height * 2) ||
                image2.GetWidth() < (ulong)(parameters.MaxDisplacementPix.Width * 2) ||
                image2.GetHeight() <= (ulong)(parameters.MaxDisplacementPix.Height * 2))
            {
                throw new Exception("Overlap area is too small!");
            }
            RegistrationResult result = new RegistrationResult();
            using (CSVImage image3Handle = CSVImageFactory.Create())
            using (CSVImage image4Handle = CSVImageFactory.Create())
            {
                CSVImage image3 = image3Handle;
                CSVImage image4 = image4Handle;
                // 32-bit single-channel buffers for the converted copies; ConvertScale with scale
                // 1 and shift 0 leaves the pixel values unchanged.
                image3.Create(image1.GetWidth(), image1.GetHeight(), 0x20, 1, true);
                image4.Create(image2.GetWidth(), image2.GetHeight(), 0x20, 1, true);
                ImagingProxy.SVGeometry.ConvertScale(image1, out image3, 1.0, 0.0);
                ImagingProxy.SVGeometry.ConvertScale(image2, out image4, 1.0, 0.0);

                // The template comes from image2 and the search area from image1; the area exceeds
                // the template by twice MaxDisplacementPix on each axis, so the template can shift
                // up to MaxDisplacementPix either way.
                Rectangle rectangle = CalcMatchSampleROI(new Size((int)image4.GetWidth(), (int)image4.GetHeight()), parameters.MaxDisplacementPix, parameters.MatchRegion);
                Rectangle rectangle2 = CalcMatchAreaROI(new Size((int)image3.GetWidth(), (int)image3.GetHeight()), parameters.MaxDisplacementPix, parameters.MatchRegion);
                using (CSVImageROI imgRoi = image4.GetROI((uint)rectangle.X, (uint)rectangle.Y, (uint)rectangle.Width, (uint)rectangle.Height))
                using (CSVImageROI roi2 = image3.GetROI((uint)rectangle2.X, (uint)rectangle2.Y, (uint)rectangle2.Width, (uint)rectangle2.Height))
                using (CYVELIA.Imaging.OpenCV.SVPatternMatching matching = new CYVELIA.Imaging.OpenCV.SVPatternMatching(imgRoi, CYVELIA.Imaging.OpenCV.SVPatternMatching.eSearchMethod.R_SQUARE_NORMALIZED, parameters.MinQuality))
                {
                    // Only the first found pattern is used; if none reaches MinQuality, the result
                    // stays as newly constructed.
                    FoundPattern[] patternArray = matching.Process(roi2, true);

                    if ((patternArray != null) && (patternArray.Count<FoundPattern>() > 0))
                    {
                        FoundPattern pattern = patternArray.ElementAt<FoundPattern>(0);

                        // The offset is the search area's half size minus the found position; e.g.
                        // a 1000-wide area with Pos.X 497 gives a width offset of round(500 - 497)
                        // = 3.
                        result.Offset = new Size((int)Math.Round((double)(((double)rectangle2.Width / 2.0) - pattern.Pos.X)), (int)Math.Round((double)(((double)rectangle2.Height / 2.0) - pattern.Pos.Y)));

                        // The overlap shrinks on each axis by the absolute value of the offset.
                        Size size = new Size((int)(image1.GetWidth() - Math.Abs(result.Offset.Width)), (int)(image1.GetHeight() - Math.Abs(result.Offset.Height)));

                        // A negative offset component moves the start of the first image's crop by
                        // that distance, and a positive one moves the start of the second's; e.g.
                        // offset (3, -2) crops image1 from (0, 2) and image2 from (3, 0), both
                        // (w-3) x (h-2).
                        Size size2 = new Size((result.Offset.Width >= 0) ? 0 : Math.Abs(result.Offset.Width), (result.Offset.Height >= 0) ? 0 : Math.Abs(result.Offset.Height));
                        Size size3 = new Size((result.Offset.Width <= 0) ? 0 : result.Offset.Width, (result.Offset.Height <= 0) ? 0 : result.Offset.Height);

                        using (CSVImage image5 = CSVImageFactory.Create())
                        using (CSVImage image6 = CSVImageFactory.Create())
                        {
                            image5.Create(image3.GetROI((uint)size2.Width, (uint)size2.Height, (uint)size.Width, (uint)size.Height));
                            image6.Create(image4.GetROI((uint)size3.Width, (uint)size3.Height, (uint)size.Width, (uint)size.Height));

                            // Final quality is the match quality times the edge-agreement weight,
                            // so it can exceed the raw match score.
                            result.Quality = pattern.Quality * CalcMatchedAreaWeight(image5, image6);
                        }
                    }
                }

                image3.Dispose();
                image4.Dispose();
            }
            GC.Collect();
            return result;
        }

        /// <summary>
        /// Returns a ratio of two pixel counts. The first counts pixels where both overlaps have
        /// strong x-gradients and neither is bright; the second counts pixels where overlap1 minus
        /// overlap2 exceeds 5000. E.g. 1200 shared edge pixels against 300 differing ones gives
        /// 4.0.
        /// </summary>
        private double CalcMatchedAreaWeight(CSVImage overlap1, CSVImage overlap2)
        {
            double count;
            double num2;
            using (CSVImage imageHandle = CSVImageFactory.Create())
            using (CSVImage image2Handle = CSVImageFactory.Create())
            using (CSVImage image3Handle = CSVImageFactory.Create())
            using (CSVImage image4Handle = CSVImageFactory.Create())
            using (CSVImage image5Handle = CSVImageFactory.Create())
            using (CSVImage image6Handle = CSVImageFactory.Create())
            {
                CSVImage image = imageHandle;
                CSVImage image2 = image2Handle;
                CSVImage image3 = image3Handle;
                CSVImage image4 = image4Handle;
                CSVImage image5 = image5Handle;
                CSVImage image6 = image6Handle;

                // Gives the output images headers that match the overlaps before the filter calls
                // write into them.
                image2.Create(overlap1.GetImageHeader(), true);
                image4.Create(overlap1.GetImageHeader(), true);
                image5.Create(overlap2.GetImageHeader(), true);
                image3.Create(overlap1.GetImageHeader(), true);
                image6.Create(overlap1.GetImageHeader(), true);
                image.Create(overlap2.GetImageHeader(), true);

                // First x-derivative with a 5x5 Sobel kernel on each overlap; the results are then
                // thresholded at 32000 to mark strong edges.
                ImagingProxy.SVFiltering.Sobel(overlap1, out image4, 1, 0, 5);
                ImagingProxy.SVFiltering.Sobel(overlap2, out image5, 1, 0, 5);
                CSVImage sobel1 = image4, sobel2 = image5;
                ImagingProxy.SVBinarize.Threshold(image4, out image4, 32000.0, 65535.0, CYVELIA.Imaging.OpenCV.SVBinarize.eThresholdMode.V_BINARY);
                ImagingProxy.SVBinarize.Threshold(image5, out image5, 32000.0, 65535.0, CYVELIA.Imaging.OpenCV.SVBinarize.eThresholdMode.V_BINARY);
                // An out call may return a new image object; ReleaseReplaced then disposes the
                // superseded one so intermediate images are not left undisposed.
                ReleaseReplaced(sobel1, image4);
                ReleaseReplaced(sobel2, image5);

                // The AND keeps only edge pixels present in both overlaps.
                ImagingProxy.SVArithmetic.And(image4, out image, image5);
                // Masks of pixels above 55000 in each overlap, which are then removed from the
                // shared edges.
                ImagingProxy.SVBinarize.Threshold(overlap1, out image2, 55000.0, 65535.0, CYVELIA.Imaging.OpenCV.SVBinarize.eThresholdMode.V_BINARY);
                ImagingProxy.SVBinarize.Threshold(overlap2, out image3, 55000.0, 65535.0, CYVELIA.Imaging.OpenCV.SVBinarize.eThresholdMode.V_BINARY);

                // After both bright masks are removed, thresholding above 5000 leaves the shared
                // edge pixels that are counted.
                ImagingProxy.SVArithmetic.Sub(image, out image6, image2);
                CSVImage previous = image6;
                ImagingProxy.SVArithmetic.Sub(image6, out image6, image3);
                ReleaseReplaced(previous, image6);
                previous = image6;
                ImagingProxy.SVBinarize.Threshold(image6, out image6, 5000.0, 65535.0, CYVELIA.Imaging.OpenCV.SVBinarize.eThresholdMode.V_BINARY);
                ReleaseReplaced(previous, image6);
                count = CYVELIA.Imaging.OpenCV.SVStatistics.CountNonZero(image6);
                previous = image6;
                // Second count: pixels where overlap1 minus overlap2 is above 5000.
                ImagingProxy.SVArithmetic.Sub(overlap1, out image6, overlap2);
                ReleaseReplaced(previous, image6);
                previous = image6;
                ImagingProxy.SVBinarize.Threshold(image6, out image6, 5000.0, 65535.0, CYVELIA.Imaging.OpenCV.SVBinarize.eThresholdMode.V_BINARY);
                ReleaseReplaced(previous, image6);
                num2 = CYVELIA.Imaging.OpenCV.SVStatistics.CountNonZero(image6);

                image.Dispose();
                image2.Dispose();
                image3.Dispose();
                image4.Dispose();
                image5.Dispose();
                image6.Dispose();
            }
            // If the overlaps differ nowhere above 5000 the divisor counts as one pixel.
            return (count / Math.Max(num2, 1));
        }

        /// <summary>
        /// Disposes previous only when an operation returned a different object, so a result
        /// written in place is not disposed while still in use.
        /// </summary>
        private static void ReleaseReplaced(CSVImage previous, CSVImage current)
        {
            if (!ReferenceEquals(previous, current))
            {
                previous.Dispose();
            }
        }

        /// <summary>
        /// Template rectangle for a wide image: a strip MatchRegion high, centred vertically and
        /// trimmed by MaxDisplacementPix at both ends; other images use the transposed layout. E.g.
        /// 1000x200, displacement 20x10 and match height 50 give (20, 75, 960, 50).
        /// </summary>
        private Rectangle CalcMatchSampleROI(Size inputImageSize, Size maxDisplacement, Size neededPixelSize)
        {
            int width;
            int height;
            int x;
            int y;

            if (inputImageSize.Width > inputImageSize.Height)
            {
                height = neededPixelSize.Height;
                width = inputImageSize.Width - (maxDisplacement.Width * 2);
                x = maxDisplacement.Width;
                y = (int)(((double)(inputImageSize.Height - height) / 2.0) + 0.5);
            }
            else
            {
                width = neededPixelSize.Width;
                height = inputImageSize.Height - (maxDisplacement.Height * 2);
                y = maxDisplacement.Height;
                x = (int)(((double)(inputImageSize.Width - width) / 2.0) + 0.5);
            }

            return new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Search rectangle: the full length of the image, and MatchRegion plus twice the
        /// displacement across it, centred; the same example gives (0, 65, 1000, 70).
        /// </summary>
        private Rectangle CalcMatchAreaROI(Size inputImageSize, Size maxDisplacement, Size neededPixelSize)
        {
            int width;
            int height;
            int x;
            int y;

            if (inputImageSize.Width > inputImageSize.Height)
            {
                height = neededPixelSize.Height + (maxDisplacement.Height * 2);
                width = inputImageSize.Width;
                x = 0;
                y = (int)(((double)(inputImageSize.Height - height) / 2.0) + 0.5);
            }
            else
            {
                width = neededPixelSize.Width + (maxDisplacement.Width * 2);
                height = inputImageSize.Height;
                x = (int)(((double)(inputImageSize.Width - width) / 2.0) + 0.5);
                y = 0;
            }

            return new Rectangle(x, y, width, height);
        }
    }
}
