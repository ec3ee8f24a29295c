/*
 * Runs the stitching pipeline end to end. Each test builds a StitchingStdController from a
 * registration, an optimizer, a brightness-checking cutter and the default composer, adds tiles
 * one by one by id, and takes the stitched image from CreateResultImages. The two fill-holes tests
 * take their tile sets, parameters, algorithm arrays and expected images from fields inherited
 * from TestBase. They pass only when the result matches the expected image pixel for pixel. The
 * Mivara pair reads 15 tiles from a file source that InitTestMivara sets up, and it only writes
 * the result to a TIFF file.
 */
using NUnit.Framework;
using NUnit.Framework.Constraints;
using CYVELIA.ArrayReaderImaging.ImageSink;
using CYVELIA.ArrayReaderImaging.ImageSource;
using CYVELIA.ArrayReaderImaging.Stitching.Composer;
using CYVELIA.ArrayReaderImaging.Stitching.Controller;
using CYVELIA.ArrayReaderImaging.Stitching.Cutter;
using CYVELIA.ArrayReaderImaging.Stitching.Optimizer;
using CYVELIA.ArrayReaderImaging.Stitching.Registration;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using System.Collections.Generic;
using System.Drawing;
namespace CYVELIA.ArrayReaderImaging.Stitching.Tests
{
    [TestFixture()]
    public class StitchingTests : TestBase
    {
        /// <summary>
        /// Must run before the Mivara stitching method, because that method reads its tiles through
        /// the field set here.
        /// </summary>
        public void InitTestMivara()
        {
            string folder = @"\\nas.example\public\Entwicklung\SVAR06\05-System\07-Measurements\171129_Stitching curiosity\Raw_Images\";

            string filenamePrefix = "Chip2_D2_Sample4_1_";
            _fileImageSourceDark = new FileImageSource(folder, filenamePrefix);
        }

        public void StitchingControlerTest_BackroundIsDark_Mivara()
        {
            // A 5 by 3 grid gives 15 tiles, which is why the loop below runs i from 0 to 14.
            TileParameter tileParameters = new TileParameter
            {
                Channels = 1,
                CountX = 5,
                CountY = 3,
                DistX = 676,
                DistY = 785,
                UserImageSize = new Size(3693, 2557),
                BackgroundIsDark = true,
                MaxDisplacement = new Size(50, 50),
                MatchRegion = new Size(50, 50),
                CutterAreaSize = new Size(130, 130)
            };
            // The components come in the same order as in the fill-holes tests: registration,
            // optimizer, cutter and composer, then null.
            StitchingStdController stitchingController =
                new StitchingStdController(
                    tileParameters,
                    new TMWithSobelAndDustFilter(),
                    new MinimumSpanningTreeOptimization(),
                    new CutterWithBrightnessCheck(), 
                    new DefaultComposer(),
                    null);
            for (int i = 0; i < 15; i++)
            {
                // Tile i from the source is added under id i; the Point and 5 arguments are the
                // same for every tile.
                CSVImage tileImage = _fileImageSourceDark.GetImage(i, new Point(), 5);
                // AddTile takes a list of images for each tile; each list here holds a single
                // image.
                List<CSVImage> tileImages = new List<CSVImage>();
                tileImages.Add(tileImage);
                stitchingController.AddTile(tileImages, i);
            }

            Dictionary<int, List<string>> originalImages;
            // Only the first entry of the returned results is used; originalImages is filled but
            // never checked.
            CSVImage resultImage = stitchingController.CreateResultImages(out originalImages, "")[0].ResultImage;
            // Nothing is asserted here; the TIFF in the temp folder is the only output.
            resultImage.SaveToFile(System.IO.Path.Combine(_tempFolder, "resultImage.tif"), eSVImageFileFormat.TIFF);
            // Disposed by hand because this method has no using block.
            resultImage.Dispose();
        }

        

        /// <summary>
        /// Sequential pairs the Values lists element by element; with one value in each, this runs
        /// once with registration 0 and optimizer 1.
        /// </summary>
        [Test, Sequential]
        public void TestFillHolesBrightBackground(
            [Values(0)] int registrationIndex,
            [Values(1)] int optimizerIndex)
        {
            StitchingStdController stitchingController =
                new StitchingStdController(
                    _tileParametersDark,
                    _registrationAlgos[registrationIndex],
                    _optimizationsAlgos[optimizerIndex],
                    new CutterWithBrightnessCheck(),
                    new DefaultComposer(),
                    null);

            // Each tuple holds a tile image and its x and y grid position.
            foreach (var tileTuple in _tilesBright)
            {
                List<CSVImage> tileImages = new List<CSVImage>();
                tileImages.Add(tileTuple.Item1);
                // IdFromXY turns the grid position into the tile id passed to AddTile, using the
                // bright parameters' CountX.
                int id = Tile.IdFromXY(tileTuple.Item2, tileTuple.Item3, _tileParametersBright.CountX);
                stitchingController.AddTile(tileImages, id);
            }

            Dictionary<int, List<string>> originalImages;
            // The using block disposes the stitched image once the comparison is done.
            using (CSVImage resultImage = stitchingController.CreateResultImages(out originalImages, "")[0].ResultImage)
            {

                using (CSVImage diffImage = new CSVImage())
                {
                    // diffImage is built from the expected image's header before the ROIs below
                    // wrap it.
                    diffImage.Create(_expectedImageBright.GetImageHeader(), true);
                    // Each ROI starts at the origin and spans its whole image.
                    using (CSVImageROI image1Roi = new CSVImageROI(
                        new Point(0, 0), _expectedImageBright.GetWidth(), _expectedImageBright.GetHeight(), _expectedImageBright))
                    {
                        using (CSVImageROI image2Roi = new CSVImageROI(
                            new Point(0, 0), resultImage.GetWidth(), resultImage.GetHeight(), resultImage))
                        {
                            using (CSVImageROI diffImageRoi = new CSVImageROI(
                                new Point(0, 0), diffImage.GetWidth(), diffImage.GetHeight(), diffImage))
                            {

                                // The outcome of the subtraction is read back from diffImage,
                                // which diffImageRoi wraps.
                                SVArithmetic.Sub(image1Roi, diffImageRoi, image2Roi);

                                int nonZeroCount = SVStatistics.CountNonZero(diffImage);

                                // Any non-zero pixel fails the test, so the stitched image must
                                // match the expected one exactly.
                                Assert.AreEqual(0, nonZeroCount);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs once with registration index 2 and optimizer index 1.
        /// </summary>
        [Test, Sequential]
        public void TestFillHolesDarkBackground(
            [Values(2)] int registrationIndex, 
            [Values(1)] int optimizerIndex)
        {
            // Apart from the registration index, tile set and expected image, this test is the
            // same as the bright-background test.
            StitchingStdController stitchingController =
                 new StitchingStdController(
                     _tileParametersDark,
                      _registrationAlgos[registrationIndex],
                      _optimizationsAlgos[optimizerIndex],
                      new CutterWithBrightnessCheck(),
                      new DefaultComposer(),
                      null);

            foreach (var tileTuple in _tilesDark)
            {
                List<CSVImage> tileImages = new List<CSVImage>();
                tileImages.Add(tileTuple.Item1);
                // Here the tile ids come from the same dark parameters that configure the
                // controller.
                int id = Tile.IdFromXY(tileTuple.Item2, tileTuple.Item3, _tileParametersDark.CountX);
                stitchingController.AddTile(tileImages, id);
            }

            Dictionary<int, List<string>> originalImages;
            using (CSVImage resultImage = stitchingController.CreateResultImages(out originalImages, "")[0].ResultImage)
            {
                using (CSVImage diffImage = new CSVImage())
                {
                    diffImage.Create(_expectedImageDark.GetImageHeader(), true);
                    using (CSVImageROI image1Roi = new CSVImageROI(
                        new Point(0, 0), _expectedImageDark.GetWidth(), _expectedImageDark.GetHeight(), _expectedImageDark))
                    {
                        using (CSVImageROI image2Roi = new CSVImageROI(
                            new Point(0, 0), resultImage.GetWidth(), resultImage.GetHeight(), resultImage))
                        {
                            using (CSVImageROI diffImageRoi = new CSVImageROI(
                                new Point(0, 0), diffImage.GetWidth(), diffImage.GetHeight(), diffImage))
                            {
                                SVArithmetic.Sub(image1Roi, diffImageRoi, image2Roi);

                                int nonZeroCount = SVStatistics.CountNonZero(diffImage);

                                // As in the bright test, only a pixel-exact match with the dark
                                // expected image passes.
                                Assert.AreEqual(0, nonZeroCount);
                            }
                        }
                    }
                }
            }
        }
    }
}
