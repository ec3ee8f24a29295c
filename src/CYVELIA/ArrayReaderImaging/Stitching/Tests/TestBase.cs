/*
 * Shared NUnit fixture that renders two synthetic 16-bit 700 x 500 images, one on a dark and one
 * on a bright background, into a fresh temp folder. It cuts each image into a 3 x 2 grid of
 * overlapping 300 x 300 tiles and returns matching tile parameters. Init runs before each test and
 * first creates the folder, since images and tiles are written there; it then builds images, tiles
 * and lists of four registration and four optimization algorithms. Cleanup disposes all source and
 * tile images and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using CYVELIA.ArrayReaderImaging.ImageSource;
using CYVELIA.ArrayReaderImaging.Stitching.Optimizer;
using CYVELIA.ArrayReaderImaging.Stitching.Registration;
using CYVELIA.LORROLIO;
using NUnit.Framework;
using CYVELIA.SVReader;

namespace CYVELIA.ArrayReaderImaging.Stitching.Tests
{
    public class TestBase
    {
        protected FileImageSource _fileImageSourceDark;
        /// <summary>
        /// Each entry holds a tile image with its grid x and y.
        /// </summary>
        protected List<Tuple<CSVImage, int, int>> _tilesDark;
        protected List<Tuple<CSVImage, int, int>> _tilesBright;
        protected CSVImage _expectedImageDark;
        protected CSVImage _expectedImageBright;
        protected TileParameter _tileParametersDark;
        protected TileParameter _tileParametersBright;
        protected string _tempFolder;
        protected List<IRegistration> _registrationAlgos;
        protected List<ITilePositionOptimization> _optimizationsAlgos;

        [SetUp]
        public void Init()
        {
            // A new GUID per setup keeps every run in its own folder.
            _tempFolder = Path.Combine(Path.GetTempPath(), "StitchingTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_tempFolder);
            // Must precede CreateTiles, which cuts the images loaded here.
            CreateExpectedImages();
            _tileParametersDark = CreateTiles(_expectedImageDark, true);
            _tileParametersBright = CreateTiles(_expectedImageBright, false);

            InitOptimizationAlgos();
            InitRegistrationAlgos();
        }

        /// <summary>
        /// Fills _registrationAlgos with four IRegistration implementations.
        /// </summary>
        public void InitOptimizationAlgos()
        {
            _registrationAlgos = new List<IRegistration>();
            _registrationAlgos.Add(new TMWeightEdges());
            _registrationAlgos.Add(new TMOnFIlteredEdgesAndFilterWeights());
            _registrationAlgos.Add(new TMWithSobelAndDustFilter());
            _registrationAlgos.Add(new TMWeightFilteredEdges());
        }

        /// <summary>
        /// Fills _optimizationsAlgos with four ITilePositionOptimization implementations.
        /// </summary>
        public void InitRegistrationAlgos()
        {
            _optimizationsAlgos = new List<ITilePositionOptimization>();
            _optimizationsAlgos.Add(new AverageOffsetOptimization());
            _optimizationsAlgos.Add(new MinimumSpanningTreeOptimization());
            _optimizationsAlgos.Add(new HighestRegQualityOptimization());
            _optimizationsAlgos.Add(new TopLeftOffsetOptimization());
        }

        [TearDown]
        public void Cleanup()
        {
            _expectedImageDark.DisposeIfNotNull();
            _expectedImageBright.DisposeIfNotNull();
            foreach (var image in _tilesDark)
            {
                image.Item1.DisposeIfNotNull();
            }
            foreach (var image in _tilesBright)
            {
                image.Item1.DisposeIfNotNull();
            }
            // The recursive delete also removes the generated TIFF images and the saved tiles.
            Directory.Delete(_tempFolder, true);
        }

        /// <summary>
        /// Creates the two source images for the tests.
        /// </summary>
        public void CreateExpectedImages()
        {
            GenerateImage(Path.Combine(_tempFolder, "imgBlack.tif"), true);
            GenerateImage(Path.Combine(_tempFolder, "imgWhite.tif"), false);

            _expectedImageDark = new CSVImage();

            _expectedImageDark.Create(Path.Combine(_tempFolder, "imgBlack.tif"));

            _expectedImageBright = new CSVImage();
            _expectedImageBright.Create(Path.Combine(_tempFolder, "imgWhite.tif"));
        }

        /// <summary>
        /// Writes a 16 bit 700 x 500 image: random discs on a dark or a bright background.
        /// </summary>
        public static unsafe void GenerateImage(string file, bool backgroundIsDark)
        {
            const int width = 700, height = 500;
            // Fixed seeds 1 and 2 give the same image on every run, distinct for dark and bright.
            var random = new Random(backgroundIsDark ? 1 : 2);
            using (var img = new CSVImage())
            {
                img.Create(width, height, 16, 1, true);
                using (CSVImageROI roi = img.GetROI())
                {
                    // Pixels are two bytes, and rows are stepped by lineBytes rather than width *
                    // 2.
                    byte* data = roi.GetWriteAccess();
                    uint lineBytes = roi.GetNextLineBytes();
                    // Background values are 2000 to 2499 on the dark image and 50000 to 50499 on
                    // the bright one.
                    for (int y = 0; y < height; y++)
                        for (int x = 0; x < width; x++)
                            *(ushort*)(data + y * lineBytes + x * 2) = (ushort)((backgroundIsDark ? 2000 : 50000) + random.Next(500));
                    // 400 discs of radius 3 to 11 at random centers, brighter than a dark
                    // background and darker than a bright one; the loop bounds clip discs at the
                    // border and later discs overwrite earlier ones.
                    for (int i = 0; i < 400; i++)
                    {
                        int cx = random.Next(width), cy = random.Next(height), r = random.Next(3, 12);
                        ushort value = (ushort)(backgroundIsDark ? random.Next(15000, 50000) : random.Next(1000, 30000));
                        for (int y = Math.Max(0, cy - r); y < Math.Min(height, cy + r); y++)
                            for (int x = Math.Max(0, cx - r); x < Math.Min(width, cx + r); x++)
                                if ((x - cx) * (x - cx) + (y - cy) * (y - cy) < r * r)
                                    *(ushort*)(data + y * lineBytes + x * 2) = value;
                    }
                }
                img.SaveToFile(file, eSVImageFileFormat.TIFF);
            }
        }

        /// <summary>
        /// cutting an image in tileCountX * tileCountY pieces of width * height pixels with a pitch of tileWidth * tileHeight --> overlapping
        /// </summary>
        /// <param name="img">source image</param>
        public TileParameter CreateTiles(CSVImage img, bool backgroundIsDark)
        {
            // Tiles are 300 x 300 but start every 200 pixels, so neighbors overlap by 100: x
            // starts at 0, 200, 400 ending at 700, y at 0 and 200 ending at 500, exactly covering
            // the image.
            int tileWidth = 200;
            int tileHeight = 200;
            uint tileCountX = 3;
            uint tileCountY = 2;
            uint width = 300;
            uint height = 300;
            if (backgroundIsDark)
            {
                _tilesDark = new List<Tuple<CSVImage, int, int>>();
            }
            else
            {
                _tilesBright = new List<Tuple<CSVImage, int, int>>();
            }
            Point startPoint = new Point(0, 0);
            for (int y = 0; y < tileCountY; y++)
            {
                // X restarts each row while Y keeps advancing.
                startPoint.X = 0;
                for (int x = 0; x < tileCountX; x++)
                {
                    using (var roi = new CSVImageROI(startPoint, width, height, img))
                    {
                        // cutImage outlives the ROI and is disposed in Cleanup through the tile
                        // list.
                        CSVImage cutImage = new CSVImage();
                        cutImage.Create(roi);
                        if (backgroundIsDark)
                        {
                            _tilesDark.Add(new Tuple<CSVImage, int, int>(cutImage, x, y));
                        }
                        else
                        {
                            _tilesBright.Add(new Tuple<CSVImage, int, int>(cutImage, x, y));
                        }
                        // Each tile is also saved as img_x_y.Tif in the temp folder.
                        cutImage.SaveToFile(Path.Combine(_tempFolder, "img_" + x + "_" + y + ".Tif"), eSVImageFileFormat.TIFF);
                    }
                    startPoint.X = startPoint.X + tileWidth;
                }
                startPoint.Y = startPoint.Y + tileHeight;
            }

            // DistX and DistY equal the 200 pitch and UserImageSize equals the 700 x 500 source
            // size.
            var tileParameters = new TileParameter
            {
                Channels = 1, CountX = (int)tileCountX, CountY = (int)tileCountY, DistX = tileWidth, DistY = tileHeight,
                UserImageSize = new Size(700, 500), BackgroundIsDark = backgroundIsDark,
                MaxDisplacement = new Size(20, 20), MatchRegion = new Size(60, 60), CutterAreaSize = new Size(50, 50)
            };

            return tileParameters;
        }
    }
}
