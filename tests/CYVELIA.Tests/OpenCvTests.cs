/*
 * Tests the OpenCV wrapper functions on small images generated in memory. Make fills a new
 * single-channel CSVImage row by row through unsafe pointers, stepping by the line stride from
 * GetNextLineBytes. At reads a single pixel back the same way. Each test builds an input whose
 * expected result can be worked out by hand. The inputs cover thresholding a ramp, opening a
 * square with a speck, matching a cut-out of seeded noise, labelling squares, remapping with
 * constant offset maps, shading correction, nearest-neighbour pairing with a rigid transform,
 * rotation, and an OpenCV error that comes back as a COCVException.
 */
using System;
using System.Drawing;
using System.IO;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.LORROLIO;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The OpenCV wrapper (048) over the native shim, on small generated images.
    /// </summary>
    [TestFixture]
    public class OpenCvTests
    {
        private static unsafe CSVImage Make(int w, int h, uint bits, Func<int, int, double> value)
        {
            var img = new CSVImage();
            img.Create((uint)w, (uint)h, bits, 1, true);
            CSVImageROI roi = img.GetROI();
            for (int y = 0; y < h; y++)
            {
                // A row starts at the image's start plus the stride times y. The stride can differ
                // from the width times the pixel size.
                byte* row = roi.GetWriteAccess() + roi.GetNextLineBytes() * y;
                for (int x = 0; x < w; x++)
                {
                    // Any depth other than 8 bits is written as 16-bit, and the value is truncated
                    // by the cast.
                    if (bits == 8) row[x] = (byte)value(x, y);
                    else ((ushort*)row)[x] = (ushort)value(x, y);
                }
            }
            return img;
        }

        private static unsafe double At(CSVImage img, int x, int y)
        {
            CSVImageROI roi = img.GetROI();
            byte* row = roi.GetReadAccess() + roi.GetNextLineBytes() * y;
            return roi.GetNofBitsPerChannel() == 8 ? row[x] : ((ushort*)row)[x];
        }

        private static bool InSquare(int x, int y, int x0, int y0, int size)
        {
            // The square is half-open: x0 to x0 + size − 1.
            return x >= x0 && x < x0 + size && y >= y0 && y < y0 + size;
        }

        [Test]
        public void ThresholdBinarizesAboveTheThreshold()
        {
            // The ramp is 256 x 2 with each pixel's value equal to its x.
            CSVImage ramp = Make(256, 2, 8, (x, y) => x), bin;
            SVBinarize.Threshold(ramp, out bin, 100, 255, SVBinarize.eThresholdMode.BINARIZE);
            // The threshold is strict, so the value 100 itself maps to 0.
            Assert.AreEqual(0, At(bin, 100, 0));
            Assert.AreEqual(255, At(bin, 101, 1));
            // Columns 101 to 255 pass, which is 155 pixels per row, times 2 rows.
            Assert.AreEqual(155 * 2, SVStatistics.CountNonZero(bin));
        }

        [Test]
        public void SixteenBitThresholdInvertsUpToTheThresholdAndRefusesModesWithoutAnEightBitForm()
        {
            // The ramp is 0, 1000, …, 7000.
            CSVImage ramp = Make(8, 1, 16, (x, y) => 1000 * x), bin;
            SVBinarize.Threshold(ramp, out bin, 3000, 255, SVBinarize.eThresholdMode.BINARIZE_INV);
            Assert.AreEqual(8, bin.GetImageHeader().NofBitsPerChannel);
            // In the inverted mode the value 3000 at x = 3 is not above the threshold and becomes
            // 255. The value 4000 at x = 4 becomes 0. The result is 8-bit.
            Assert.AreEqual(255, At(bin, 3, 0));
            Assert.AreEqual(0, At(bin, 4, 0));
            // TO_ZERO on a 16-bit image throws instead of producing a result.
            Assert.Throws<COCVException>(() => SVBinarize.Threshold(ramp, out bin, 3000, 255, SVBinarize.eThresholdMode.TO_ZERO));
        }

        [Test]
        public void OpeningRemovesSpecksAndKeepsASquare()
        {
            // The input is a 10 x 10 square at 5/5 and one lone pixel at 30/30.
            CSVImage img = Make(40, 40, 8, (x, y) => InSquare(x, y, 5, 5, 10) || (x == 30 && y == 30) ? 255 : 0), opened;
            // The 3 x 3 erosion removes the lone pixel, and the dilation that follows restores the
            // full square of 100 pixels.
            SVMorphology.Open(img, out opened, 3, 3, SVMorphology.eShape.RECT);
            Assert.AreEqual(0, At(opened, 30, 30));
            Assert.AreEqual(100, SVStatistics.CountNonZero(opened));
        }

        [Test]
        public void TemplateMatchingFindsThePatternAtItsOffset()
        {
            // The fixed seed makes the noise, and so the match, the same on every run.
            var rnd = new Random(7);
            var noise = new byte[64 * 64];
            rnd.NextBytes(noise);
            CSVImage img = Make(64, 64, 8, (x, y) => noise[y * 64 + x]);
            using (var templ = new CSVImage())
            {
                // The template is a copy of the 16 x 16 block at 20/12, so it matches exactly
                // there.
                templ.Create(img.GetROI(20, 12, 16, 16));
                using (var matcher = new SVPatternMatching(templ.GetROI(), SVPatternMatching.eSearchMethod.CCOEFF_NORMED, 0.5))
                {
                    SVPatternMatching.FoundPattern[] found = matcher.Process(img, true);
                    Assert.AreEqual(1, found.Length);
                    // Pos is the template's centre.
                    Assert.AreEqual(28, found[0].Pos.X, 1e-9);
                    Assert.AreEqual(20, found[0].Pos.Y, 1e-9);
                    // An exact copy gives a normalised correlation of 1.
                    Assert.AreEqual(1, found[0].Quality, 1e-4);
                }
            }
        }

        [Test]
        public void LabellingCountsSpotsWithTheirAreasAndKeepsThemAfterDispose()
        {
            // The input has squares of 3, 10 and 5 pixels at 40/2, 5/10 and 30/25, plus a lone
            // pixel at 55/35.
            CSVImage img = Make(60, 40, 8, (x, y) =>
                InSquare(x, y, 40, 2, 3) || InSquare(x, y, 5, 10, 10) || InSquare(x, y, 30, 25, 5) || (x == 55 && y == 35) ? 255 : 0);
            // Blobs must have an area between 2 and 1000 pixels.
            SVBlobberResultOpenCV result = SVBlobberOpenCV.Label(new CSVImageROI(new Point(), img.GetWidth(), img.GetHeight(), img), 2, 1000);
            var blobs = result.GetBlobList();
            // The result is disposed before the blobs are read, to show that the list outlives it.
            result.Dispose();

            // Ordered by first pixel in raster order; the single pixel is below the minimum area.
            Assert.AreEqual(3, blobs.Count);
            Assert.AreEqual(new[] { 9.0, 100.0, 25.0 }, new[] { blobs[0].Area, blobs[1].Area, blobs[2].Area });
            // The square at 5/10 has a bounding box of 5/10, 10 x 10.
            Assert.AreEqual(new Rectangle(5, 10, 10, 10), (Rectangle)blobs[1].Ferret);
            // The centre is (5 + 14) / 2 = 9.5 and (10 + 19) / 2 = 14.5.
            Assert.AreEqual(new PointF(9.5f, 14.5f), (PointF)blobs[1].CenterOfGravity);
            // The contour runs through the pixel centres: 4 x 9 = 36, compactness 36² / 100.
            Assert.AreEqual(12.96, blobs[1].Compactness, 1e-9);
            // A square's spread is the same in every direction, so its eccentricity is 0.
            Assert.AreEqual(0, blobs[1].Eccentricity, 1e-9);
        }

        [Test]
        public void RemapMovesByTheMapFilesAndClipsTheBorder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "opencv-remap-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // Offset maps: every pixel is taken from 3 columns further right.
                CSVImage offX, offY = new CSVImage();
                offY.Create(32, 8, 32, 1, true);
                // The constant 8-bit image of 3s is converted at scale 1 into the X offset map.
                SVGeometry.ConvertScale(Make(32, 8, 8, (x, y) => 3), out offX, 1, 0);
                var rawIO = new SVRawIO();
                // The maps go to raw files, because SVRemap reads them from the file names in its
                // properties.
                rawIO.Write(Path.Combine(dir, "x.raw"), offX);
                rawIO.Write(Path.Combine(dir, "y.raw"), offY);

                var props = new SVRemap.Properties
                {
                    MapThumbFileNameX = Path.Combine(dir, "x.raw"),
                    MapThumbFileNameY = Path.Combine(dir, "y.raw"),
                    BorderClippingXPix = 2,
                    BorderClippingYPix = 2,
                };
                CSVImage src = Make(32, 8, 8, (x, y) => 5 * x + 1), dst = new CSVImage();
                using (var remap = new SVRemap(props, src))
                    remap.Run(src, dst);

                // Clipping 2 pixels on each side leaves 32 − 4 = 28 by 8 − 4 = 4. For example,
                // dst(10, 1) is src(15, 3) = 76.
                Assert.AreEqual(28, dst.GetWidth());
                Assert.AreEqual(4, dst.GetHeight());
                // dst(x, y) = src(x + 2 + 3, y + 2)
                Assert.AreEqual(5 * (10 + 5) + 1, At(dst, 10, 1));
            }
            finally
            {
                // The temp folder is removed even when an assertion fails.
                Directory.Delete(dir, true);
            }
        }

        [Test]
        public void ShadingCorrectionFlattensItsReference()
        {
            // The reference rises 16 per column, from 1000 to 2008.
            CSVImage reference = Make(64, 16, 16, (x, y) => 1000 + 16 * x), corrected;
            using (CSVImage coeffs = SVShadingCorrection.CalcCoeffsFromRefImage(reference, 1))
                SVShadingCorrection.DoCorrection(reference.GetROI(), coeffs, out corrected);
            // Every column must come out at the brightest value, 1000 + 16·63 = 2008, within 2.
            foreach (int x in new[] { 0, 20, 63 })
                Assert.AreEqual(1000 + 16 * 63, At(corrected, x, 7), 2);
        }

        [Test]
        public void ShadingCorrectionBrightensAPixelNeedingAGainAboveEightAsMuchAsItCan()
        {
            // gain 9 at the dark pixel: beyond the 16-bit coefficient's range, so the largest one
            CSVImage reference = Make(4, 1, 16, (x, y) => x == 0 ? 1000 : 9000), corrected;
            using (CSVImage coeffs = SVShadingCorrection.CalcCoeffsFromRefImage(reference, 1))
                SVShadingCorrection.DoCorrection(reference.GetROI(), coeffs, out corrected);
            // The dark pixel gets the largest coefficient, 65535 / 8192, which is just under 8. So
            // 1000 × 65535 >> 13 = 65535000 / 8192 = 7999.
            Assert.AreEqual(1000 * 65535 >> 13, At(corrected, 0, 0));
            // The brightest pixel gets gain 1 and keeps 9000.
            Assert.AreEqual(9000, At(corrected, 1, 0));
        }

        [Test]
        public void IcpStepPairsNearestPointsAndRecoversTheRigidTransform()
        {
            var src = new System.Collections.Generic.List<Point> { new Point(0, 0), new Point(100, 0), new Point(0, 50), new Point(80, 90) };
            // dst = R(90 degrees) * src + (10, 20)
            var dst = new System.Collections.Generic.List<Point>();
            foreach (Point p in src)
                dst.Add(new Point(-p.Y + 10, p.X + 20));
            // Reversing dst makes the nearest partner of each point sit at the mirrored index.
            dst.Reverse();
            var moved = new System.Collections.Generic.List<Point>();
            foreach (Point p in src)
                moved.Add(new Point(-p.Y + 11, p.X + 19));

            var idx = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
            var dist = new System.Collections.Generic.List<System.Collections.Generic.List<double>>();
            SVMachineLearning.KNNSearch(dst, moved, 1, ref idx, ref dist);
            // idx[0] holds, for each moved point, the index of its nearest dst point: 3, 2, 1, 0
            // because of the reversal.
            Assert.AreEqual(new[] { 3, 2, 1, 0 }, idx[0].ToArray());
            Assert.AreEqual(Math.Sqrt(2), dist[0][0], 1e-9);

            float[,] R = null;
            float[] T = null;
            // dst is passed in reverse, which puts it back in src order, so that point i pairs
            // with point i.
            SVMachineLearning.FindBestTransform(src, new System.Collections.Generic.List<Point> { dst[3], dst[2], dst[1], dst[0] }, ref R, ref T);
            Assert.AreEqual(0, R[0, 0], 1e-5);
            // R = [[0, −1], [1, 0]] is the 90-degree rotation used to build dst.
            Assert.AreEqual(-1, R[0, 1], 1e-5);
            Assert.AreEqual(1, R[1, 0], 1e-5);
            Assert.AreEqual(10, T[0], 1e-3);
            Assert.AreEqual(20, T[1], 1e-3);
        }

        [Test]
        public void RotationAboutTheCentreTurnsAndAnOpenCvErrorComesBackAsCOCVException()
        {
            // A single bright pixel sits at 15/10 in a 20 x 20 image, whose centre is 10/10.
            CSVImage img = Make(20, 20, 8, (x, y) => x == 15 && y == 10 ? 255 : 0), rotated;
            // 90 degrees counter-clockwise on screen: (15, 10) about (10, 10) goes to (10, 5).
            SVGeometry.RotateCenter(img, out rotated, 90, SVGeometry.eInterpolationMode.NNEIGH);
            // Nearest-neighbour interpolation keeps the pixel at full 255.
            Assert.AreEqual(255, At(rotated, 10, 5));

            CSVImage sobel;
            // Sobel is called with the even kernel size 4, which OpenCV rejects.
            var ex = Assert.Throws<COCVException>(() => SVFiltering.Sobel(img, out sobel, 1, 0, 4));
            // ErrorID carries OpenCV's error code and Message carries its text.
            Assert.AreEqual(-211, ex.ErrorID);
            StringAssert.Contains("kernel size", ex.Message);
        }
    }
}
