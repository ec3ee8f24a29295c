/*
 * Measures how far one tile image is shifted against its neighbour and how reliable that shift is.
 * Match converts both images to 32 bit and builds an edge image for each with
 * CreateFilteredEdgeImage. It then correlates a thin centred strip of image2 inside a wider strip
 * of image1, sized by CalcMatchSampleROI and CalcMatchAreaROI. The first hit becomes an Offset
 * relative to the centre of the wider strip, and its quality is multiplied by
 * CalcMatchedAreaWeight, computed on the overlapping parts of the 32-bit images. With no hit, the
 * result keeps a zero Offset and zero Quality.
 */
using System;
using System.Drawing;
using System.Linq;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.SVReader;
using ImagingProxy = CYVELIA.SVReader.ImagingProxy;
using CYVELIA.Lib.Logging;
using SVAPI = CYVELIA.LORROLIO;

namespace CYVELIA.ArrayReaderImaging.Stitching.Registration
{
	/// <summary>
	/// Implements registration of tiles with pattern matching. It uses pattern matching of filtered images
	/// by Sobel filter. Then multiplyes result by averaged weighted of the same areas of the both tiles
	///  (found by subtation the filtered image from the both tiles).
	/// </summary>
	public class TMOnFIlteredEdgesAndFilterWeights : IRegistration
    {
        /// <summary>
        /// Throws only when an image is too small; a missing match is not an error and shows as
        /// Quality 0.
        /// </summary>
        public RegistrationResult Match(RegistrationParameters parameters, SVAPI.CSVImage image1, SVAPI.CSVImage image2)
        {
            Size maxDisplacemnt = parameters.MaxDisplacementPix;
            Size searchRegion = parameters.MatchRegion;
            ulong width1 = image1.GetWidth();
            ulong height1 = image1.GetHeight();
            ulong width2 = image2.GetWidth();
            ulong height2 = image2.GetHeight();

            // The sample strip is the image length minus the displacement on both sides, so the
            // images must exceed twice MaxDisplacementPix to leave any strip.
            if ((long)width1 <= maxDisplacemnt.Width*2 ||
                (long)height1 <= maxDisplacemnt.Height*2 ||
                (long)width2 < maxDisplacemnt.Width*2 ||
                (long)height2 <= maxDisplacemnt.Height*2)
                throw new Exception("Overlap area is too small!");


            var result = new RegistrationResult();
            using (SVAPI.CSVImage image1_Bits32 = CSVImageFactory.Create())
            using (SVAPI.CSVImage image2_Bits32 = CSVImageFactory.Create())
            using (SVAPI.CSVImage image1_Sobel = CSVImageFactory.Create())
            using (SVAPI.CSVImage image2_Sobel = CSVImageFactory.Create())
            {
                // The Tmp aliases exist because C# does not allow a using variable to be passed as
                // an out argument.
                SVAPI.CSVImage image1_Bits32_Tmp = image1_Bits32;
                SVAPI.CSVImage image2_Bits32_Tmp = image2_Bits32;
                SVAPI.CSVImage image1_Sobel_Tmp = image1_Sobel;
                SVAPI.CSVImage image2_Sobel_Tmp = image2_Sobel;

                // 32-bit single-channel buffers of the input sizes receive the converted pixels.
                image1_Bits32_Tmp.Create(image1.GetWidth(), image1.GetHeight(), 32, 1, true);
                image2_Bits32_Tmp.Create(image2.GetWidth(), image2.GetHeight(), 32, 1, true);

                //Convert input images to 32 bits
                ImagingProxy.SVGeometry.ConvertScale(image1, out image1_Bits32_Tmp, 1.0, 0.0);
                ImagingProxy.SVGeometry.ConvertScale(image2, out image2_Bits32_Tmp, 1.0, 0.0);

                // The edge buffers copy the 32-bit headers, so they match the converted images in
                // size and depth.
                image1_Sobel_Tmp.Create(image1_Bits32_Tmp.GetImageHeader(), true);
                image2_Sobel_Tmp.Create(image2_Bits32_Tmp.GetImageHeader(), true);

                //Filtering images by edges (remove background information)
                CreateFilteredEdgeImage(image1_Bits32_Tmp, out image1_Sobel_Tmp);
                CreateFilteredEdgeImage(image2_Bits32_Tmp, out image2_Sobel_Tmp);
                // The sample is cut from image2 and searched for in image1's area. For 1000×400
                // images with MaxDisplacementPix (50, 20) and a MatchRegion height of 100, the
                // sample is 900×100 at (50, 150) and the area is 1000×140 at (0, 130).
                Rectangle matchSampleROI	= CalcMatchSampleROI(new Size((int)image2_Sobel_Tmp.GetWidth(), (int)image2_Sobel_Tmp.GetHeight()), maxDisplacemnt, searchRegion);
                Rectangle matchAreaROI		= CalcMatchAreaROI(new Size((int)image1_Sobel_Tmp.GetWidth(), (int)image1_Sobel_Tmp.GetHeight()), maxDisplacemnt, searchRegion);

                using (SVAPI.CSVImageROI imageROI2_Sobel = image2_Sobel_Tmp.GetROI(
                    (uint)matchSampleROI.X,
                    (uint)matchSampleROI.Y,
                    (uint)matchSampleROI.Width,
                    (uint)matchSampleROI.Height))
                using (SVAPI.CSVImageROI imageROI1_Sobel = image1_Sobel_Tmp.GetROI(
                         (uint)matchAreaROI.X,
                         (uint)matchAreaROI.Y,
                         (uint)matchAreaROI.Width,
                         (uint)matchAreaROI.Height))
                using (var matching = new SVPatternMatching(imageROI2_Sobel, SVPatternMatching.eSearchMethod.CrossCorr_norm, parameters.MinQuality))
                {
                    SVPatternMatching.FoundPattern[] foundPatterns = matching.Process(imageROI1_Sobel, true);// We will select fpund area manually because in the case of incorrect SVPatternMatching.Start parameter of return image does not exist
                    if (foundPatterns != null && foundPatterns.Count() > 0)
                    {
                        // Only the first found pattern is used; any others are ignored.
                        SVPatternMatching.FoundPattern foundPattern = foundPatterns.ElementAt(0);
                        // Offset is the area centre minus the found position: a 1000×140 area and
                        // Pos (480, 75) give (20, -5). Math.Round rounds exact halves to the even
                        // neighbour.
                        result.Offset = new Size(
                            (int)Math.Round(matchAreaROI.Width / 2.0 - foundPattern.Pos.X),
                            (int)Math.Round(matchAreaROI.Height / 2.0 - foundPattern.Pos.Y)
                        );

                        //Define overlapped area for weighted calculation
                        Size realOverlapSize = new Size((int)((long)width1 - Math.Abs(result.Offset.Width)), (int)((long)height1 - Math.Abs(result.Offset.Height)));
                        // On an axis where the offset is negative, the overlap starts at |offset|
                        // in image1; where it is positive, it starts at the offset in image2.
                        // Offset (20, -5) on 1000×400 images gives a 980×395 overlap at (0, 5) in
                        // image1 and (20, 0) in image2.
                        Size overlapOffset1 = new Size(result.Offset.Width >= 0 ? 0 : Math.Abs(result.Offset.Width), result.Offset.Height >= 0 ? 0 : Math.Abs(result.Offset.Height));

                        Size overlapOffset2 = new Size(result.Offset.Width <= 0 ? 0 : result.Offset.Width, result.Offset.Height <= 0 ? 0 : result.Offset.Height);

                        using (SVAPI.CSVImage overlap1 = CSVImageFactory.Create())
                        using (SVAPI.CSVImage overlap2 = CSVImageFactory.Create())
                        {
                            // The overlaps are cut from the 32-bit images, not the edge images, so
                            // the weight works on intensities.
                            overlap1.Create(image1_Bits32_Tmp.GetROI((uint)overlapOffset1.Width,
                                                                     (uint)overlapOffset1.Height,
                                                                     (uint)realOverlapSize.Width,
                                                                     (uint)realOverlapSize.Height));
                            overlap2.Create(image2_Bits32_Tmp.GetROI((uint)overlapOffset2.Width,
                                                                  (uint)overlapOffset2.Height,
                                                                  (uint)realOverlapSize.Width,
                                                                  (uint)realOverlapSize.Height));

                            // The weight is a ratio and is not limited to at most 1. If the raw
                            // difference has no pixels, it counts as one pixel.
                            var weight = CalcMatchedAreaWeight(overlap1, overlap2);

                            // MinQuality was only handed to the matcher; this weighted Quality is
                            // not compared with it again.
                            result.Quality = foundPattern.Quality * weight;
                        }
                    }
                }
            }
            //Clean up memory
            System.GC.Collect();
            return result;
        }

        /// <summary>
        /// Builds the edge image: the Sobel result of the 32-bit input minus a dilated mask of the
        /// pixels in the 55000 to 65535 range, so edges in and around those pixels are suppressed.
        /// The result is written through the out parameter.
        /// </summary>
        private void CreateFilteredEdgeImage(SVAPI.CSVImage inputImage32, out SVAPI.CSVImage image_Sobel)
        {
            using (SVAPI.CSVImage noiseRemovingMask = CSVImageFactory.Create())
            {
                SVAPI.CSVImage noiseRemovingMask_Tmp = noiseRemovingMask;
                noiseRemovingMask_Tmp.Create(inputImage32.GetImageHeader(), true);
                ImagingProxy.SVBinarize.Threshold(inputImage32, out noiseRemovingMask_Tmp, 55000, 65535, SVBinarize.eThresholdMode.ThreshBinary);//Remove saturated values
                SVMorphology.Dilate(noiseRemovingMask_Tmp, out noiseRemovingMask_Tmp, 3, 3, SVMorphology.eShape.Rect);//Dilate a little bit: Increase hople of noise removing
                ImagingProxy.SVFiltering.Sobel(inputImage32, out image_Sobel, 1, 0, 5);
                ImagingProxy.SVArithmetic.Sub(image_Sobel, out image_Sobel, noiseRemovingMask_Tmp);
            }
        }

        /// <summary>
        /// The numerator counts pixels with a strong Sobel response (above 32000) in both overlaps,
        /// after removing each overlap's pixels above 55000 and keeping what remains above 5000.
        /// The denominator counts pixels where overlap1 minus overlap2 exceeds 5000. For example,
        /// 300 counted edge pixels against 1200 differing raw pixels gives 0.25.
        /// </summary>
        private double CalcMatchedAreaWeight(SVAPI.CSVImage overlap1, SVAPI.CSVImage overlap2)
        {
            using (SVAPI.CSVImage difference = CSVImageFactory.Create())
            using (SVAPI.CSVImage edge1 = CSVImageFactory.Create())
            using (SVAPI.CSVImage edge2 = CSVImageFactory.Create())
            using (SVAPI.CSVImage edges1And2 = CSVImageFactory.Create())
            using (SVAPI.CSVImage edgesParts1And2 = CSVImageFactory.Create())
            using (SVAPI.CSVImage sum = CSVImageFactory.Create())
            {
                SVAPI.CSVImage edge1_Tmp = edge1;
                SVAPI.CSVImage edge2_Tmp = edge2;
                SVAPI.CSVImage edges1And2_Tmp = edges1And2;
                SVAPI.CSVImage edgesParts1And2_Tmp = edgesParts1And2;
                SVAPI.CSVImage sum_Temp = sum;
                SVAPI.CSVImage difference_Temp = difference;

                difference_Temp.Create(overlap1.GetImageHeader(), true);
                edgesParts1And2_Tmp.Create(overlap1.GetImageHeader(), true);
                sum_Temp.Create(overlap2.GetImageHeader(), true);
                edge1_Tmp.Create(overlap1.GetImageHeader(), true);
                edge2_Tmp.Create(overlap1.GetImageHeader(), true);
                edges1And2_Tmp.Create(overlap2.GetImageHeader(), true);

                // Whatever their names, edgesParts1And2 holds the Sobel image of overlap1 and sum
                // holds that of overlap2.
                ImagingProxy.SVFiltering.Sobel(overlap1, out edgesParts1And2_Tmp, 1, 0, 5);
                ImagingProxy.SVFiltering.Sobel(overlap2, out sum_Temp, 1, 0, 5);

                ImagingProxy.SVBinarize.Threshold(edgesParts1And2_Tmp, out edgesParts1And2_Tmp, 32000, 65535, SVBinarize.eThresholdMode.ThreshBinary);
                ImagingProxy.SVBinarize.Threshold(sum_Temp, out sum_Temp, 32000, 65535, SVBinarize.eThresholdMode.ThreshBinary);

                // The And keeps only the pixels that are strong in both edge images.
                ImagingProxy.SVArithmetic.And(edgesParts1And2_Tmp, out edges1And2_Tmp, sum_Temp);

                ImagingProxy.SVBinarize.Threshold(overlap1, out edge1_Tmp, 55000, 65535, SVBinarize.eThresholdMode.ThreshBinary);
                ImagingProxy.SVBinarize.Threshold(overlap2, out edge2_Tmp, 55000, 65535, SVBinarize.eThresholdMode.ThreshBinary);

                // Subtracting each overlap's bright-pixel mask drops shared edges that lie on
                // those pixels.
                ImagingProxy.SVArithmetic.Sub(edges1And2_Tmp, out difference_Temp, edge1_Tmp);
                ImagingProxy.SVArithmetic.Sub(difference_Temp, out difference_Temp, edge2_Tmp);

                ImagingProxy.SVBinarize.Threshold(difference_Temp, out difference_Temp, 5000, 65535, SVBinarize.eThresholdMode.ThreshBinary);

                // The count must be taken here, because the next step overwrites difference_Temp
                // with the raw difference.
                double valBlackPixels_Filtered = SVStatistics.CountNonZero(difference_Temp);
                ImagingProxy.SVArithmetic.Sub(overlap1, out difference_Temp, overlap2);
                ImagingProxy.SVBinarize.Threshold(difference_Temp, out difference_Temp, 5000, 65535, SVBinarize.eThresholdMode.ThreshBinary);
                double valBlackPixels_Raw = SVStatistics.CountNonZero(difference_Temp);

                return valBlackPixels_Filtered/Math.Max(valBlackPixels_Raw, 1);
            }
        }

        /// <summary>
        /// A landscape image (width &gt; height) gets a strip spanning its width minus
        /// MaxDisplacementPix on each side, MatchRegion.Height tall and centred vertically. Other
        /// images, squares included, get the transposed strip using MatchRegion.Width. Centring
        /// adds 0.5 before the int cast, so non-negative halves round up: (401 - 100) / 2 = 150.5
        /// becomes 151.
        /// </summary>
        private Rectangle CalcMatchSampleROI(Size inputImageSize, Size maxDisplacement, Size neededPixelSize)
        {
            int roiWidth;
            int roiHeight;
            int xStart;
            int yStart;

            if (inputImageSize.Width > inputImageSize.Height)
            {
                roiHeight = neededPixelSize.Height;
                roiWidth = inputImageSize.Width - (maxDisplacement.Width*2);
                xStart = maxDisplacement.Width;
                yStart = ((int)(((inputImageSize.Height - roiHeight) / 2.0)+0.5));
            }
            else
            {
                roiWidth = neededPixelSize.Width;
                roiHeight = inputImageSize.Height - (maxDisplacement.Height*2);
                yStart = maxDisplacement.Height;
                xStart = ((int)(((inputImageSize.Width - roiWidth) / 2.0) + 0.5));
            }
            return new Rectangle(xStart, yStart, roiWidth, roiHeight);
        }

        /// <summary>
        /// Uses the same orientation rule as the sample, but the strip spans the full image length
        /// and is widened by MaxDisplacementPix on both sides, which is how far the sample can
        /// slide. For example, 100 + 2·20 = 140 rows on a 400-row image start at row 130.
        /// </summary>
        private Rectangle CalcMatchAreaROI(Size inputImageSize, Size maxDisplacement, Size neededPixelSize)
        {
            int roiWidth;
            int roiHeight;
            int xStart;
            int yStart;

            if (inputImageSize.Width > inputImageSize.Height)
            {
                roiHeight = neededPixelSize.Height + maxDisplacement.Height * 2;
                roiWidth = inputImageSize.Width;
                xStart = 0;
                yStart = ((int)(((inputImageSize.Height - roiHeight) / 2.0) + 0.5));
            }
            else
            {
                roiWidth = neededPixelSize.Width + maxDisplacement.Width * 2;
                roiHeight = inputImageSize.Height;
                xStart = ((int)(((inputImageSize.Width - roiWidth) / 2.0) + 0.5));
                yStart = 0;
            }
            return new Rectangle(xStart, yStart, roiWidth, roiHeight);
        }
    }
}
