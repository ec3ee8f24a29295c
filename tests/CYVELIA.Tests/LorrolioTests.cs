/*
 * Exercises image handling on a 40 x 30 16-bit ramp whose pixel at (x, y) holds y * 100 + x, so
 * every expected value can be computed from its coordinates. The tests cover a region copy saved
 * as TIFF and loaded again, 16-to-8-bit scaling with clipping, and a TIFF written in two strips
 * and then read back. Pixel16 and Pixel8 read single pixels through an ROI using its line and
 * pixel byte strides. SetUp gives each test a fresh GUID-named temp folder, and TearDown deletes
 * it recursively.
 */
using System;
using System.Drawing;
using System.IO;
using CYVELIA.Imaging;
using CYVELIA.LORROLIO;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    [TestFixture]
    public class LorrolioTests
    {
        private string _dir;

        [SetUp]
        public void SetUp()
        {
            // A GUID in the name keeps tests that run at the same time from writing into the same
            // folder.
            _dir = Path.Combine(Path.GetTempPath(), "LorrolioTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_dir, true);
        }

        private static unsafe CSVImage CreateRamp(uint w, uint h)
        {
            var img = new CSVImage();
            img.Create(w, h, 16, 1, true);
            using (CSVImageROI roi = img.GetROI())
            {
                // Addresses come from the ROI's line and pixel strides, not from width * 2, so any
                // row padding is respected; the largest value written is 29 * 100 + 39 = 2939,
                // which fits in a ushort.
                byte* p = roi.GetWriteAccess();
                for (uint y = 0; y < h; y++)
                    for (uint x = 0; x < w; x++)
                        *(ushort*)(p + y * roi.GetNextLineBytes() + x * roi.GetNextPixelBytes()) = (ushort)(y * 100 + x);
            }
            return img;
        }

        private static unsafe ushort Pixel16(CSVImage img, uint x, uint y)
        {
            using (CSVImageROI roi = img.GetROI())
                return *(ushort*)(roi.GetReadAccess() + y * roi.GetNextLineBytes() + x * roi.GetNextPixelBytes());
        }

        [Test]
        public void RoiCopySurvivesATiffRoundTrip()
        {
            using (CSVImage src = CreateRamp(40, 30))
            using (CSVImage part = new CSVImage())
            using (CSVImage loaded = new CSVImage())
            {
                Assert.AreNotEqual(0, src.GetHandle());
                // The copy starts at source (5, 7), so loaded (0, 0) is 7 * 100 + 5 = 705 and
                // loaded (19, 9) is source (24, 16), giving 1624.
                part.Create(new CSVImageROI(new Point(5, 7), 20, 10, src));
                string file = Path.Combine(_dir, "part.tif");
                part.SaveToFile(file, eSVImageFileFormat.TIFF);

                Assert.IsTrue(loaded.IsEmpty());
                loaded.Create(file);
                Assert.AreEqual(20, loaded.GetWidth());
                Assert.AreEqual(10, loaded.GetHeight());
                Assert.AreEqual(16, loaded.GetImageHeader().NofBitsPerChannel);
                Assert.AreEqual(7 * 100 + 5, Pixel16(loaded, 0, 0));
                Assert.AreEqual(16 * 100 + 24, Pixel16(loaded, 19, 9));

                // The x start of 30 plus the width of 20 reaches 50, beyond the source width of
                // 40, so the ROI constructor throws.
                var ex = Assert.Throws<CSVException>(() => new CSVImageROI(new Point(30, 0), 20, 10, src));
                StringAssert.Contains("outside", ex.Message);
            }
        }

        private static unsafe byte Pixel8(CSVImage img, uint x, uint y)
        {
            using (CSVImageROI roi = img.GetROI())
                return *(roi.GetReadAccess() + y * roi.GetNextLineBytes() + x);
        }

        [Test]
        public void Grey16To8ScalesTheGivenRangeAndClipsOutside()
        {
            using (CSVImage src = CreateRamp(40, 30))   // pixel = y * 100 + x
            {
                CSVImage dst;
                // Values from 1000 to 2000 are spread over 0..255: the midpoint 1500 gives 128,
                // and values outside the range clip to 0 or 255.
                SVConversion.Grey16To8(src, out dst, 1000, 2000);
                Assert.AreEqual(8, dst.GetImageHeader().NofBitsPerChannel);
                Assert.AreEqual(40, dst.GetWidth());
                Assert.AreEqual(0, Pixel8(dst, 0, 5));      // 500, below the range
                Assert.AreEqual(128, Pixel8(dst, 0, 15));   // 1500, the middle
                Assert.AreEqual(255, Pixel8(dst, 5, 25));   // 2505, above the range
                // The out image belongs to the caller, so it is disposed here explicitly.
                dst.Dispose();

                // an 8-bit source goes through the 8-bit table, one byte per pixel
                CSVImage eight, back;
                // Range 0..4095 covers every ramp value (at most 2939), so none is clipped.
                SVConversion.Grey16To8(src, out eight, 0, 4095);
                // An 8-bit source scaled over 0..255 must map each byte to itself, and two pixels
                // are compared to confirm it.
                SVConversion.Grey16To8(eight.GetROI(), out back, 0, 255);
                Assert.AreEqual(Pixel8(eight, 39, 29), Pixel8(back, 39, 29));
                Assert.AreEqual(Pixel8(eight, 17, 20), Pixel8(back, 17, 20));
                eight.Dispose();
                back.Dispose();
            }
        }

        [Test]
        public void TiffWriterAppendsLinesThatTheReaderReadsBack()
        {
            string file = Path.Combine(_dir, "slide.tif");
            using (CSVImage src = CreateRamp(40, 30))
            {
                using (var writer = new SVTIFFWriter(file, SVTIFFWriter.eCompression.LZW))
                {
                    // The header states the full 40 x 30 size first; the two writes of 10 and 20
                    // lines then add up to those 30 rows.
                    writer.WriteTIFFHeader(40, 30, 16);
                    writer.WriteImageData(src.GetROI(0, 0, 40, 10));
                    writer.WriteImageData(src.GetROI(0, 10, 40, 20));
                    // Close is called explicitly before the using block disposes the writer, so
                    // the file is complete before the reader opens it.
                    writer.Close();
                }
                using (var reader = new SVTIFFReader(file))
                using (CSVImage img = new CSVImage())
                {
                    SVTIFFHeader header = reader.ReadTIFFHeader();
                    Assert.AreEqual(40, header.ImageWidthPix);
                    Assert.AreEqual(30, header.ImageHeightPix);
                    Assert.AreEqual(16, header.BitsPerChannel);
                    // The target is sized from the header before ReadImgData fills it; (3, 9) lies
                    // in the first written strip and (39, 29) in the second.
                    img.Create(header.ImageWidthPix, header.ImageHeightPix, header.BitsPerChannel, 1, false);
                    reader.ReadImgData(img.GetROI());
                    Assert.AreEqual(Pixel16(src, 3, 9), Pixel16(img, 3, 9));
                    Assert.AreEqual(Pixel16(src, 39, 29), Pixel16(img, 39, 29));
                }
            }
        }
    }
}
