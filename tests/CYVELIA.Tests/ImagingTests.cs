/*
 * Runs the image analysis algorithms on synthetic images whose content is known exactly. Fill,
 * Disc and Pixel write and read pixels of single-channel 8 or 16 bit CSVImage objects through a
 * ROI, addressing rows by the line stride. Each test writes its XML config into a per-test
 * temporary folder, builds the algorithm's config objects from it, draws an image and compares the
 * algorithm's output with what was drawn. Covered are the brightness check limits, FFT stitching
 * of displaced tiles, orientation detection of a rotated marker pattern, spot finding followed by
 * array analysis, a spot at the image border and the average offset optimizer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using CYVELIA.ArrayReaderImaging;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.ArrayReaderImaging.Stitching;
using CYVELIA.ArrayReaderImaging.Stitching.Controller;
using CYVELIA.ArrayReaderImaging.Stitching.Registration;
using CYVELIA.Imaging;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    /// <summary>
    /// Image analysis (038): orientation detection, spot finding and array analysis, brightness
    /// check and stitching, on generated images.
    /// </summary>
    [TestFixture]
    public class ImagingTests
    {
        /// <summary>
        /// The temporary folder is created in SetUp and deleted with its contents in TearDown, so
        /// config files and debug images never outlive a test.
        /// </summary>
        private string _folder;

        [SetUp]
        public void SetUp()
        {
            _folder = Path.Combine(Path.GetTempPath(), "ImagingTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Returns the full path, which the config readers take as the file to open.
        /// </summary>
        private string WriteFile(string name, string content)
        {
            string file = Path.Combine(_folder, name);
            File.WriteAllText(file, content);
            return file;
        }

        /// <summary>
        /// Sets every pixel of the whole image to value(x, y). An 8 bit image stores one byte per
        /// pixel. Any other depth is written as two bytes per pixel. The value is cast to byte or
        /// ushort, so values beyond the type's range are truncated rather than clamped.
        /// </summary>
        private static unsafe void Fill(CSVImage img, Func<int, int, int> value)
        {
            using (CSVImageROI roi = img.GetROI())
            {
                byte* data = roi.GetWriteAccess();
                // The line stride is read from the ROI and can exceed width times bytes per pixel.
                // Indexing with y * line skips any padding at the end of a row.
                uint line = roi.GetNextLineBytes(), bits = roi.GetNofBitsPerChannel();
                for (int y = 0; y < (int)roi.GetHeight(); y++)
                    for (int x = 0; x < (int)roi.GetWidth(); x++)
                    {
                        int v = value(x, y);
                        if (bits == 8)
                            data[y * line + x] = (byte)v;
                        else
                            *(ushort*)(data + y * line + x * 2) = (ushort)v;
                    }
            }
        }

        /// <summary>
        /// Paints every pixel whose distance from (cx, cy) is at most r. The loop bounds are
        /// clamped to the image, so a disc near or over the border is drawn only partly. For
        /// example, cx = 12 and r = 9 cover x from 3 to 21.
        /// </summary>
        private static unsafe void Disc(CSVImage img, int cx, int cy, int r, int value)
        {
            using (CSVImageROI roi = img.GetROI())
            {
                byte* data = roi.GetWriteAccess();
                uint line = roi.GetNextLineBytes();
                for (int y = Math.Max(0, cy - r); y <= Math.Min((int)roi.GetHeight() - 1, cy + r); y++)
                    for (int x = Math.Max(0, cx - r); x <= Math.Min((int)roi.GetWidth() - 1, cx + r); x++)
                        if ((x - cx) * (x - cx) + (y - cy) * (y - cy) <= r * r)
                        {
                            if (roi.GetNofBitsPerChannel() == 8)
                                data[y * line + x] = (byte)value;
                            else
                                *(ushort*)(data + y * line + x * 2) = (ushort)value;
                        }
            }
        }

        /// <summary>
        /// Reads one pixel with the same stride and depth rules as Fill, and widens it to int so 8
        /// and 16 bit images compare alike.
        /// </summary>
        private static unsafe int Pixel(CSVImage img, int x, int y)
        {
            using (CSVImageROI roi = img.GetROI())
            {
                byte* data = roi.GetReadAccess();
                uint line = roi.GetNextLineBytes();
                return roi.GetNofBitsPerChannel() == 8 ? data[y * line + x] : *(ushort*)(data + y * line + x * 2);
            }
        }

        [Test]
        public void BrightnessCheck_RefusesDarkImage_AcceptsExposedOne()
        {
            // The check is active with limits of 30 and 95 percent and 95 as the histogram
            // percent. Subsampling of 1 means every pixel counts.
            string file = WriteFile("assay.xml",
                "<Assay><BrightnessCheck><Settings Active=\"True\" MinimumBrightnessPercent=\"30\" MaximumBrightnessPercent=\"95\" " +
                "HistogrammPercent=\"95\" OverrideMaximumPixelValue=\"0\" SubSampleX=\"1\" SubSampleY=\"1\" /></BrightnessCheck></Assay>");
            var config = new AlgoBrightnessCheckConfig(new SVXMLConfigFile(file, "Assay"));
            using (var img = new CSVImage())
            {
                img.Create(200, 100, 8, 1, true);
                // The same image is refilled three times. Values 20 to 29 must be refused with a
                // "too dark" message, 150 to 159 accepted, and 250 to 254 refused again.
                Fill(img, (x, y) => 20 + (x % 10));
                var ex = Assert.Throws<AlgoBrightnessCheckException>(() => AlgoBrightnessCheck.Analyze(img, config));
                StringAssert.Contains("too dark", ex.Message);

                Fill(img, (x, y) => 150 + (x % 10));
                AlgoBrightnessCheck.Analyze(img, config);

                Fill(img, (x, y) => 250 + (x % 5));
                Assert.Throws<AlgoBrightnessCheckException>(() => AlgoBrightnessCheck.Analyze(img, config));
            }
        }

        /// <summary>
        /// Tiles cut at displaced positions from one image are registered by the FFT controller
        /// (through the factory, as the imager does) and composed back into that image.
        /// </summary>
        [Test]
        public void Stitching_FftController_RestoresImageFromDisplacedTiles()
        {
            // Tiles are 300 px wide, their pitch is 220 px, so neighbours overlap by 80 px. md is
            // the largest displacement the registration searches.
            const int tile = 300, pitch = 220, md = 20;
            // The fixed seed makes the disc pattern the same on every run, so a failure can be
            // reproduced.
            var random = new Random(5);
            using (var source = new CSVImage())
            {
                source.Create(800, 600, 16, 1, true);
                // The background follows a repeating pattern between 3000 and 3499. The 500 random
                // discs of radius 3 to 11 add the structure the registration matches on.
                Fill(source, (x, y) => 3000 + (x * 7 + y * 13) % 500);
                for (int i = 0; i < 500; i++)
                    Disc(source, random.Next(800), random.Next(600), random.Next(3, 12), random.Next(10000, 50000));

                // The grid is 3 by 2 tiles with one channel. The composed result is cut to 560 by
                // 380 px.
                var tileParameter = new TileParameter
                {
                    Channels = 1, CountX = 3, CountY = 2, DistX = pitch, DistY = pitch,
                    UserImageSize = new Size(560, 380), BackgroundIsDark = true,
                    MaxDisplacement = new Size(md, md), MatchRegion = new Size(60, 60), CutterAreaSize = new Size(50, 50),
                    RegistrationType = RegistrationType.Fft
                };
                // A debug file template exists only for channel 0. The test later expects six
                // files for that channel, one per tile.
                var templates = new Dictionary<int, SVReader.DebugFileNameTemplate>
                {
                    { 0, new SVReader.DebugFileNameTemplate(Path.Combine(_folder, "tiles"), "T_", true) }
                };
                // The displacements are indexed [row, column], and all of them lie within md = 20.
                int[,] dx = { { 0, 4, -3 }, { 5, -2, 6 } }, dy = { { 0, -4, 3 }, { 2, 6, -5 } };
                var positions = new Point[6];
                using (StitchingControllerBase controller = StitchingControllerFactory.Create(tileParameter, templates))
                {
                    Assert.IsInstanceOf<StitchingFFTController>(controller);
                    for (int y = 0; y < 2; y++)
                        for (int x = 0; x < 3; x++)
                        {
                            // The id from IdFromXY is used directly as the index into positions,
                            // so ids are expected to run from 0 to 5.
                            int id = Tile.IdFromXY(x, y, 3);
                            // Tile x = 2 in row y = 1 is cut at (30 + 440 + 6, 30 + 220 - 5),
                            // which is (476, 245).
                            positions[id] = new Point(30 + x * pitch + dx[y, x], 30 + y * pitch + dy[y, x]);
                            // Each tile image is built from a 300 by 300 ROI of source at the
                            // tile's position and added under its id.
                            using (var roi = new CSVImageROI(positions[id], tile, tile, source))
                            using (var img = new CSVImage())
                            {
                                img.Create(roi);
                                controller.AddTile(new List<CSVImage> { img }, id);
                            }
                        }

                    Dictionary<int, List<string>> files;
                    // files maps channel to the list of debug files written. sinks holds one
                    // result per channel.
                    var sinks = controller.CreateResultImages(out files, "A1");
                    Assert.AreEqual(6, files[0].Count);
                    CSVImage result = sinks[0].ResultImage;
                    Assert.AreEqual(560, (int)result.GetWidth());
                    Assert.AreEqual(380, (int)result.GetHeight());

                    // stitched size: from the first tile's kept area to the farthest tile's
                    var stitched = new Size(positions.Max(p => p.X) - positions[0].X + tile - 2 * md,
                                            positions.Max(p => p.Y) - positions[0].Y + tile - 2 * md);
                    // The result is centred in the stitched area. The origin is (30 + 20 + 73, 30
                    // + 20 + 53), which is (123, 103) in source.
                    var origin = new Point(positions[0].X + md + (stitched.Width - 560) / 2,
                                           positions[0].Y + md + (stitched.Height - 380) / 2);
                    int differing = 0;
                    // Every third pixel in both directions is compared, and each must equal the
                    // source exactly.
                    for (int y = 0; y < 380; y += 3)
                        for (int x = 0; x < 560; x += 3)
                            if (Pixel(result, x, y) != Pixel(source, origin.X + x, origin.Y + y))
                                differing++;
                    Assert.AreEqual(0, differing);
                    // The result image is disposed here because the test took it out of the sink.
                    result.Dispose();
                }
            }
        }

        /// <summary>
        /// The same scale is used for the marker geometry, the spot layout and the analysis
        /// constructors, so mm and px convert the same way everywhere.
        /// </summary>
        private const double PxPerMm = 100;

        /// <summary>
        /// Four marker centres in mm, with the first at the pattern's origin.
        /// </summary>
        private static readonly double[,] MarkersMm = { { 0, 0 }, { 2.5, 0 }, { 0, 1.6 }, { 1.8, 2.2 } };

        /// <summary>
        /// Writes Shape0 to Shape3 as circles of 0.3 mm diameter. Invariant culture keeps the
        /// decimal point a dot whatever the machine's locale.
        /// </summary>
        private string WriteSlideConfig(string fittingMethod, string blobMethod)
        {
            string shapes = "";
            for (int i = 0; i < MarkersMm.GetLength(0); i++)
                shapes += string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "<Shape{0} ShapeType=\"CIRCLE\" PosMm.X=\"{1}\" PosMm.Y=\"{2}\" DiameterMm=\"0.3\" />", i, MarkersMm[i, 0], MarkersMm[i, 1]);
            return WriteFile("slide.xml",
                "<MicroArray><ReferencePattern><Features MarkerType=\"DARK\" />" +
                "<Tolerances ScalePercent=\"5\" RotationPercent=\"5\">" +
                "<CIRCLE PositionMm=\"0.1\" SizePercent=\"30\" SimpleCompactnessMax=\"20\" EccentricityMax=\"0.8\" />" +
                "<RECT PositionMm=\"0.1\" SizePercent=\"30\" SimpleCompactnessMin=\"0\" SimpleCompactnessMax=\"20\" EccentricityMin=\"0\" EccentricityMax=\"0.8\" />" +
                "</Tolerances><Shapes>" + shapes + "</Shapes></ReferencePattern>" +
                "<OrientationDetection><Settings Active=\"True\" BlobMethod=\"" + blobMethod + "\" RefPatternFittingMethod=\"" + fittingMethod + "\" " +
                "AdvancedMaxMissingSpots=\"1\" BinThresholdPercent=\"50\" JoinRadius=\"0\" OpeningNeighborhoodSizeXY=\"3\" BlobAreaMin=\"100\" />" +
                "</OrientationDetection></MicroArray>");
        }

        /// <summary>
        /// Dark markers on a bright slide, rotated by 3 degrees about the first marker, which lies
        /// at (150.5, 120.25) px.
        /// </summary>
        [TestCase("Classic", "Classic")]
        [TestCase("Classic", "HoughCircle")]
        [TestCase("Advanced", "Classic")]
        public void OrientationDetection_FindsMarkersAtKnownRotationAndOffset(string fittingMethod, string blobMethod)
        {
            var xml = new SVXMLConfigFile(WriteSlideConfig(fittingMethod, blobMethod), "MicroArray");
            var refPattern = new MicroArrayRefPattern2(xml);
            var config = new AlgoOrientationDetectionConfig(xml);
            Assert.AreEqual(4, refPattern.NOfShapes);

            // Each marker is rotated about the first marker and shifted by offset. Marker (2.5, 0)
            // mm becomes 250 px along x and lands near (400.16, 133.33) px.
            double angle = 3 * Math.PI / 180;
            var offset = new SVVec2D(150.5, 120.25);
            var centres = new List<SVVec2D>();
            for (int i = 0; i < MarkersMm.GetLength(0); i++)
            {
                double mx = MarkersMm[i, 0] * PxPerMm, my = MarkersMm[i, 1] * PxPerMm;
                centres.Add(new SVVec2D(offset.X + Math.Cos(angle) * mx - Math.Sin(angle) * my,
                                        offset.Y + Math.Sin(angle) * mx + Math.Cos(angle) * my));
            }
            using (var img = new CSVImage())
            using (var debugImages = new SVImageBuffer())
            {
                img.Create(600, 500, 8, 1, true);
                // Dark discs of radius 15 px, which is 0.3 mm across at 100 px per mm, on a
                // background of 200.
                Fill(img, (x, y) =>
                {
                    foreach (var c in centres)
                        if ((x - c.X) * (x - c.X) + (y - c.Y) * (y - c.Y) <= 15 * 15)
                            return 30;
                    return 200;
                });

                var result = new AlgoOrientationDetection(PxPerMm, refPattern, config).Analyze(img, debugImages, false);

                Assert.Greater(result.NOfFoundPatterns, 0);
                AlgoOrientationDetectionFoundPattern found = result.GetFoundPattern(0);
                // The drawing rotates by +3 degrees, and the detector is expected to report -3
                // within 0.3. Scale must be 1 within 0.01, and the top-left position must be the
                // first marker's centre within 1 px.
                Assert.AreEqual(-3.0, found.RotationDeg, 0.3);
                Assert.AreEqual(1.0, found.ScalingFactor, 0.01);
                Assert.AreEqual(offset.X, found.PositionTL.X, 1.0);
                Assert.AreEqual(offset.Y, found.PositionTL.Y, 1.0);
            }
        }

        /// <summary>
        /// A 4 x 3 array of bright spots (0.5 mm pitch) with known intensities, some off their
        /// nominal place: spot finding finds each spot, and the array analysis measures its mean
        /// and the background's, as the experiment execution (001) joins them.
        /// </summary>
        [Test]
        public void SpotFindingAndArrayAnalysis_GiveGeneratedSpotIntensities()
        {
            // A 4 by 3 spot layout with 0.5 mm pitch and bright markers. Spots may measure from
            // 0.1 to 0.3 mm.
            string file = WriteFile("assay.xml",
                "<MicroArray><Layout NofSpotsX=\"4\" NofSpotsY=\"3\" SpotDistMmX=\"0.5\" SpotDistMmY=\"0.5\" />" +
                "<ReferencePattern><Features MarkerType=\"BRIGHT\" /><Tolerances>" +
                "<CIRCLE PositionMm=\"0.1\" SizePercent=\"30\" SimpleCompactnessMax=\"20\" EccentricityMax=\"0.8\" />" +
                "<RECT PositionMm=\"0.1\" SizePercent=\"30\" SimpleCompactnessMin=\"0\" SimpleCompactnessMax=\"20\" EccentricityMin=\"0\" EccentricityMax=\"0.8\" />" +
                "</Tolerances><Shapes /></ReferencePattern>" +
                "<Spots><Spot Id=\"A\" Name=\"Control\" Number=\"0\" /></Spots>" +
                "<SpotFinding><Settings Active=\"True\" /></SpotFinding>" +
                "<MicroArrayAnalysis><Settings Active=\"True\" MinSpotSizeMm=\"0.1\" MaxSpotSizeMm=\"0.3\" /></MicroArrayAnalysis></MicroArray>");
            var microArray = new MicroArray(file);
            var xml = new SVXMLConfigFile(file, "MicroArray");
            var spotFindingConfig = new AlgoSpotFindingConfig(xml);
            var analysisConfig = new AlgoArrayAnalysisConfig(xml);
            Assert.AreEqual("Control", microArray.Spots.List[0].Name);

            var origin = new SVVec2D(100, 80);
            // tf combines the translation to origin with a scaling by PxPerMm. The nominal spot
            // positions are the layout's grid points mapped through it.
            SVMatrix2D tf = new SVMatrix2D(origin).Multiply(new SVMatrix2D(new SVVec2D(), 0, PxPerMm));
            var nominal = new List<SVVec2D>();
            foreach (SVVec2D p in microArray.Layout.SpotGrid.Points)
                nominal.Add(tf.Transform(p));
            Assert.AreEqual(12, nominal.Count);

            var actual = new List<Point>();
            using (var img = new CSVImage())
            using (var debugImages = new SVImageBuffer())
            {
                img.Create(400, 300, 16, 1, true);
                Fill(img, (x, y) => 2000);
                for (int i = 0; i < nominal.Count; i++)
                {
                    // Spots are shifted from their nominal place by i % 3 - 1 px in x and by 0 or
                    // 2 px in y. Spot 5 moves by (+1, +2).
                    actual.Add(new Point((int)nominal[i].X + (i % 3) - 1, (int)nominal[i].Y + (i % 2) * 2));
                    // Intensities grow by 3000 per spot. The last spot (i = 11) is 43000, still
                    // within 16 bits.
                    Disc(img, actual[i].X, actual[i].Y, 9, 10000 + 3000 * i);
                }
                var image = new SVReader.ImagePlus(img, PxPerMm);

                var spotFinding = new AlgoSpotFinding(spotFindingConfig, microArray.Layout, microArray.ReferencePattern,
                                                      microArray.ReferencePattern.MarkerType, analysisConfig);
                List<AlgoSpotFinding.Result> found = spotFinding.Analyze(new List<SVReader.ImagePlus> { image }, tf, null);

                // The list starts with the nominal positions, and each found spot replaces its
                // entry, so the analysis measures where the spots really are.
                var positions = new List<SVVec2D>(nominal);
                for (int i = 0; i < found.Count; i++)
                {
                    Assert.IsTrue(found[i].Found, "spot " + i);
                    // Each found centre must lie within 1.5 px of where the disc was drawn.
                    Assert.AreEqual(actual[i].X, found[i].Pos.X, 1.5, "spot " + i);
                    Assert.AreEqual(actual[i].Y, found[i].Pos.Y, 1.5, "spot " + i);
                    positions[i] = found[i].Pos;
                }

                var analysis = new AlgoArrayAnalysis(microArray.Layout, 0, PxPerMm, analysisConfig, spotFindingConfig.SpotShape);
                List<AlgoArrayAnalysis.Result> results = analysis.Analyze(img, positions, found, false, debugImages);
                Assert.AreEqual(12, results.Count);
                // means are relative to the largest 16 bit value
                for (int i = 0; i < results.Count; i++)
                {
                    // Spot 0 is expected near 10000 / 65535 ≈ 0.153 with a 2 percent tolerance.
                    // The background is 2000 / 65535 ≈ 0.031 within 100 counts.
                    Assert.AreEqual((10000 + 3000 * i) / 65535.0, results[i].SpotMean, 0.02 * (10000 + 3000 * i) / 65535.0, "spot " + i);
                    Assert.AreEqual(2000 / 65535.0, results[i].BkgMean, 100 / 65535.0, "spot " + i);
                }
            }
        }

        /// <summary>
        /// A spot closer to the left and top image border than half the mask size: its ROI is cut
        /// at the border, and the masks must be cut alike.
        /// </summary>
        [Test]
        public void ArrayAnalysis_MeasuresSpotAtImageBorder()
        {
            // A single-spot layout, so the analysis returns exactly one result.
            string file = WriteFile("border.xml",
                "<MicroArray><Layout NofSpotsX=\"1\" NofSpotsY=\"1\" SpotDistMmX=\"0.5\" SpotDistMmY=\"0.5\" />" +
                "<MicroArrayAnalysis><Settings Active=\"True\" MinSpotSizeMm=\"0.1\" MaxSpotSizeMm=\"0.3\" /></MicroArrayAnalysis></MicroArray>");
            var layout = new MicroArrayLayout(new SVXMLConfigFile(file, "MicroArray"));
            var analysisConfig = new AlgoArrayAnalysisConfig(new SVXMLConfigFile(file, "MicroArray"));
            using (var img = new CSVImage())
            {
                img.Create(200, 200, 16, 1, true);
                Fill(img, (x, y) => 2000);
                // The disc reaches from x 3 to 21 and y 5 to 23, a few pixels from the left and
                // top edges.
                Disc(img, 12, 14, 9, 20000);

                var analysis = new AlgoArrayAnalysis(layout, 0, PxPerMm, analysisConfig, MicroArrayRefPattern2.ShapeType.CIRCLE);
                // No spot finding results and no debug image buffer are passed. Only the position
                // (12, 14) is given.
                List<AlgoArrayAnalysis.Result> results = analysis.Analyze(img, new List<SVVec2D> { new SVVec2D(12, 14) }, null, true, null);

                Assert.AreEqual(1, results.Count);
                // The measured means must still match the drawn values: 20000 within 200 counts
                // and 2000 within 100.
                Assert.AreEqual(20000 / 65535.0, results[0].SpotMean, 200 / 65535.0);
                Assert.AreEqual(2000 / 65535.0, results[0].BkgMean, 100 / 65535.0);
            }
        }

        /// <summary>
        /// 2 x 2 tiles, each registered 3 px right and 2 px down of its top and left neighbour:
        /// the last tile lies (6, 4) px from its nominal place, whichever neighbour it is placed by.
        /// </summary>
        [Test]
        public void Stitching_AverageOffset_PlacesTileByBothNeighbours()
        {
            // Tiles are indexed [x, y] and placed nominally 100 px apart.
            var tiles = new Tile[2, 2];
            for (int y = 0; y < 2; y++)
                for (int x = 0; x < 2; x++)
                {
                    tiles[x, y] = new Tile(Tile.IdFromXY(x, y, 2), new Point(x * 100, y * 100));
                    if (x > 0)
                        tiles[x, y].AddEgde(Tile.eTileNeighbor.Left, new Edge(Tile.IdFromXY(x - 1, y, 2), new Point()) { RegistrationResult = new RegistrationResult { Offset = new Size(3, 2) } });
                    if (y > 0)
                        tiles[x, y].AddEgde(Tile.eTileNeighbor.Top, new Edge(Tile.IdFromXY(x, y - 1, 2), new Point()) { RegistrationResult = new RegistrationResult { Offset = new Size(3, 2) } });
                }

            new ArrayReaderImaging.Stitching.Optimizer.AverageOffsetOptimization().Optimize(tiles);

            Assert.AreEqual(new Size(3, 2), tiles[1, 0].Offset);
            Assert.AreEqual(new Size(3, 2), tiles[0, 1].Offset);
            // Tile (1, 1) gets (3, 2) + (3, 2) from its left neighbour (1, 0) and the same sum
            // from its top neighbour (0, 1). Both give (6, 4), so their average is (6, 4).
            Assert.AreEqual(new Size(6, 4), tiles[1, 1].Offset);
        }
    }
}
