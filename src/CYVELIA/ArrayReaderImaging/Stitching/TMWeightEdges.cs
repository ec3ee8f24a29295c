using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using System;
using System.Drawing;
using System.Linq;
using CYVELIA.Imaging.OpenCV;

namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// This is just a try to make matching on filtered images better--> It was not
    /// </summary>
    public class TMWeightEdges : IRegistration
    {
        /// <summary>
        /// Both images are scaled to 8 bit. The right image without a border of the maximum displacement
        /// is taken as template and searched in the left image.
        /// The position of best matching is transformed to the offset that aligns the images where they overlap.
        /// The match quality is weighted by the number of strong horizontal gradient pixels in the overlap.
        /// </summary>
        /// <param name="parameters">Define some parameters for the best source of your images</param>
        /// <param name="image1">The image of the left position</param>
        /// <param name="image2">The image of the right position</param>
        /// <returns>Containing the offset needed to align the images.</returns>
        public RegistrationResult Match(RegistrationParameters parameters, CSVImage image1, CSVImage image2)
        {
            // Check for images must have at least twice the size of the displacement to secure a non-empty match
            if (image1.GetWidth() <= (ulong)parameters.MaxDisplacementPix.Width * 2
                || image1.GetHeight() <= (ulong)parameters.MaxDisplacementPix.Height * 2
                || image2.GetWidth() < (ulong)parameters.MaxDisplacementPix.Width * 2
                || image2.GetHeight() <= (ulong)parameters.MaxDisplacementPix.Height * 2)
            {
                // The size check runs before any buffer is allocated.
                throw new Exception("Overlap area is too small!");
            }
            RegistrationResult result = new RegistrationResult();
            using (var image1Buffer = new CSVImage())
            using (var image2Buffer = new CSVImage())
            {
                CSVImage image1_8Bit = image1Buffer;
                CSVImage image2_8Bit = image2Buffer;
                image1_8Bit.Create(image1.GetWidth(), image1.GetHeight(), 8, 1, true);
                image2_8Bit.Create(image2.GetWidth(), image2.GetHeight(), 8, 1, true);
                // Dividing by 256 maps 16-bit values into 8 bits. For example, 51200 becomes 200.
                SVGeometry.ConvertScale(image1, out image1_8Bit, 1.0 / 256.0);
                SVGeometry.ConvertScale(image2, out image2_8Bit, 1.0 / 256.0);
             
                // The template is image2 without a border of the max displacement on each side. A
                // 300 px wide image with displacement 20 gives a 260 px template starting at x =
                // 20.
                using (var templateROI = image2_8Bit.GetROI(
                    (uint)parameters.MaxDisplacementPix.Width,
                    (uint)parameters.MaxDisplacementPix.Height,
                    (uint)((long)image2_8Bit.GetWidth() - parameters.MaxDisplacementPix.Width*2),
                    (uint)((long)image2_8Bit.GetHeight() - parameters.MaxDisplacementPix.Height * 2)))
                using (var matchMethod = new SVPatternMatching(templateROI, SVPatternMatching.eSearchMethod.SqSumDiffNormed, parameters.MinQuality))
                {
                    // The first entry of the match result is taken as the best match.
                    var matchResult = matchMethod.Process(image1_8Bit, true);
                    // With no match, the result keeps its default offset and quality.
                    if (matchResult != null && matchResult.Count() > 0)
                    {
                        var bestMatch = matchResult.ElementAt(0);
                        // The offset is half the image size minus the match position. For width
                        // 300 and match X 140 this is 150 - 140 = 10.
                        result.Offset =  new Size(
                            (int)Math.Round(((double)image1_8Bit.GetWidth()) / 2 - bestMatch.Pos.X), 
                            (int)Math.Round(((double)image1_8Bit.GetHeight()) / 2 - bestMatch.Pos.Y));

                        // The overlap shrinks by the absolute offset. An offset of 10 on a 300 px
                        // image leaves 290 px.
                        Size cropSize = new Size(
                            (int)((int)image1.GetWidth() - Math.Abs(result.Offset.Width)),
                            (int)((int)image1.GetHeight() - Math.Abs(result.Offset.Height)));

                        // A negative offset moves the crop start inside image1, and a positive one
                        // moves it inside image2 (see cropStart). Both crops then cover the same
                        // overlap.
                        Point leftTop = new Point(
                            result.Offset.Width >= 0 ? 0 : Math.Abs(result.Offset.Width),
                            result.Offset.Height >= 0 ? 0 : Math.Abs(result.Offset.Height)
                        );

                        Point cropStart = new Point(
                            result.Offset.Width < 0 ? 0 : result.Offset.Width,
                            result.Offset.Height < 0 ? 0 : result.Offset.Height
                        );

                        #region Count of non zero filtered areas
                        using (var filteredCropped = new CSVImage())
                        using (var filteredSinkCropped = new CSVImage())
                        using (var croppedBuffer = new CSVImage())
                        using (var sinkCroppedBuffer = new CSVImage())
                        {
                            CSVImage cropped = croppedBuffer;
                            CSVImage sinkCropped = sinkCroppedBuffer;

                            // create cropped images
                            filteredCropped.Create(
                                image1_8Bit.GetROI((uint)leftTop.X, (uint)leftTop.Y, (uint)cropSize.Width, (uint)cropSize.Height)
                            );
                            filteredSinkCropped.Create(
                                image2_8Bit.GetROI((uint)cropStart.X, (uint)cropStart.Y, (uint)cropSize.Width, (uint)cropSize.Height)
                            );

                            // create filter result images
                            cropped.Create(filteredCropped.GetWidth(), filteredCropped.GetHeight(), 32, 1, false);
                            sinkCropped.Create(filteredSinkCropped.GetWidth(), filteredSinkCropped.GetHeight(), 32, 1, false);

                            // filter
                            SVFiltering.Sobel(filteredCropped, out cropped, 1, 0, 5);
                            SVFiltering.Sobel(filteredSinkCropped, out sinkCropped, 1, 0, 5);

                            // binarize: 0 - up to 2000, else: set to max value == 65535
                            SVBinarize.Threshold(cropped, out cropped, 2000, 65535, SVBinarize.eThresholdMode.Binary);
                            SVBinarize.Threshold(sinkCropped, out sinkCropped, 2000, 65535, SVBinarize.eThresholdMode.Binary);
                            
                            // count all non zero pixel
                            var countLeft = SVStatistics.CountNonZero(cropped);
                            var countTop = SVStatistics.CountNonZero(sinkCropped);

                            // The best match quality is scaled by the ratio of the counts of
                            // strong-gradient pixels in the two crops.
                            var maxCount = Math.Max(countLeft, countTop);
                            result.Quality = maxCount == 0 ? 0.0 : matchResult.ElementAt(0).Quality * ((double)Math.Min(countLeft, countTop) / maxCount);
                        }
                        #endregion
                    }
                }
            }
            GC.Collect();
            return result;
        }
    }
}
