/*
 * Tests the imager that ImagerFactory builds on a virtual array reader, over a private copy of the
 * shipped data. CreateImager builds the parameters from one scan area on one mount and a single
 * FITC true-green channel. It can also take shading coefficients, keyed by that channel's
 * illumination id, and switches shading correction on only when they are given. The reader is kept
 * in a field, so TearDown disposes it before deleting the folder. Errors come in through a
 * callback into a locked list. A separate test checks how the area selection control matches area
 * ids against a plate holder file written during the test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Imager;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.PlateHolderClasses;
using CYVELIA.SVReader.RackClasses;
using NUnit.Framework;
using SelviRel.Imager;
using WinFormsControls.AreaSelection;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The SelviRel imager (037) on the virtual reader of the shipped config, created the way
    /// 001 SVScanJob2 creates it.
    /// </summary>
    [TestFixture]
    public class ImagerTests
    {
        private string m_root;
        private IArrayReader m_reader;

        [SetUp]
        public void SetUp()
        {
            m_root = Path.Combine(Path.GetTempPath(), "imagertests_" + Guid.NewGuid().ToString("N"));
            ShippedData.CopyTo(m_root);
        }

        [TearDown]
        public void TearDown()
        {
            // Tests that never call CreateImager leave the reader null.
            if (m_reader != null)
                m_reader.Dispose();
            m_reader = null;
            Directory.Delete(m_root, true);
        }

        private IImager CreateImager(RectangleF areaMm, List<Exception> errors, CSVImage shadingCoeffs = null)
        {
            m_reader = ArrayReaderFactory.Create(m_root, null, (step, info, done, result) => { }, EArrayReaderHALMode.Virtual);
            // The mount is 80 x 30 mm with its corner at 10/10 mm, and its rotation uses a default
            // config.
            var mount = new PlateHolderMount(1, new RectangleF(10, 10, 80, 30), new AlgoRotateConfig());
            // areaMm is the part of the mount to scan. Flip and registration use default configs.
            var scanArea = new RackScanArea("A1", mount, areaMm, new AlgoFlipConfig(), 0, false, RackLayout.AreaTypeEnum.Rectangle);
            var channels = new List<IChannelConfig>
            {
                new ChannelConfig(ChannelHelpers.HalId2IllumId(IlluminationId.FITCTrueGreen), 0.5, 10)
            };
            var coeffs = new Dictionary<string, CSVImage>();
            if (shadingCoeffs != null)
                coeffs.Add(ChannelHelpers.HalId2IllumId(IlluminationId.FITCTrueGreen), shadingCoeffs);
            var imgPars = new SelviRelImagerParams(
                channels,
                coeffs,
                new Dictionary<string, SVRemap.Properties>(),
                scanArea,
                m_reader,
                algorithmCfg: new AlgoRegistrationConfig()) { DoShadingCorrection = shadingCoeffs != null };
            // The callback locks the list because errors may be reported from another thread, and
            // the polling assert in the failure test reads it under the same lock.
            return ImagerFactory.Create(imagerParams: imgPars, onError: ex => { lock (errors) errors.Add(ex); });
        }

        [Test]
        public void ScansAnAreaTileByTileAndGivesTheStitchedImage()
        {
            var errors = new List<Exception>();
            // The area is 8 x 2 mm.
            IImager imager = CreateImager(new RectangleF(2, 2, 8, 2), errors);
            var tiles = new List<TileScanEventArgs>();
            bool acqFinished = false;
            imager.OnTileScanned += (s, e) => tiles.Add(e);
            imager.OnImagerImageAcqFinished += () => acqFinished = true;

            ImagerScanResult result = imager.DoScanArea();

            Assert.That(errors, Is.Empty);
            Assert.That(tiles.Count, Is.GreaterThan(1));
            // Equality with Range(0, TileCount) means every tile number from 0 to TileCount − 1
            // was reported exactly once and in order.
            Assert.That(tiles.Select(t => t.CurrentTileNumber), Is.EqualTo(Enumerable.Range(0, tiles[0].TileCount)));
            Assert.That(acqFinished);
            // One image per channel, of the area's size at 200 pixels per mm.
            CSVImage image = result.ScannedImages.Single();
            // At 200 pixels per mm, 8 mm gives 1600 pixels and 2 mm gives 400.
            Assert.That(image.GetWidth(), Is.EqualTo(1600));
            Assert.That(image.GetHeight(), Is.EqualTo(400));

            // The same imager scans again (as the assay teach-in does) and waits for its own stitching.
            Assert.That(imager.DoScanArea().ScannedImages.Single().GetWidth(), Is.EqualTo(1600));
        }

        [Test]
        public void AFailingPreprocessingEndsTheScanWithItsError()
        {
            var errors = new List<Exception>();
            // shading coefficients of another size than the camera's image: the correction throws
            var coeffs = new CSVImage();
            // These are 10 x 10 16-bit coefficients.
            coeffs.Create(10, 10, 16, 1, true);
            IImager imager = CreateImager(new RectangleF(2, 2, 8, 2), errors, coeffs);

            // Running the scan on a task lets a hang show up as a timeout instead of blocking the
            // test run.
            var scan = System.Threading.Tasks.Task.Run(() => imager.DoScanArea());

            Assert.That(scan.Wait(60000), "the scan waits for the failed tile");
            // A failed scan returns no images.
            Assert.That(scan.Result.ScannedImages, Is.Null);
            // The error may be reported after DoScanArea returns, so the count is polled for up to
            // 5 seconds, every 50 ms. Exactly one COCVException is expected.
            Assert.That(() => { lock (errors) return errors.OfType<COCVException>().Count(); }, Is.EqualTo(1).After(5000, 50));
        }

        [Test]
        public void AreaSelectionMatchesIdsByRowAndNumberAndKeepsOneAreaSelected()
        {
            string svph = Path.Combine(m_root, "holder.svph");
            // The holder has 4 x 2 mounts, giving areas A1 to B4.
            File.WriteAllText(svph, "<PlateHolder><Layout OffsetXMm=\"0\" OffsetYMm=\"0\" NofMountsX=\"4\" NofMountsY=\"2\" " +
                "MountDistXMm=\"30\" MountDistYMm=\"40\" MountSizeXMm=\"26\" MountSizeYMm=\"36\" /></PlateHolder>");
            using (var control = new UcAreaSelection { Size = new Size(400, 300) })
            {
                control.UpdateLayoutConfig(new PlateholderLayoutConfig(new PlateHolder("holder", svph)));

                control.SelectArea("B03");
                // B03 matches area B3, so a leading zero in the number is ignored.
                Assert.That(control.GetSelectedAreas(), Is.EqualTo(new[] { "B3" }));
                control.SelectArea("A1");
                // Selecting A1 replaces B3, so only one area stays selected.
                Assert.That(control.GetSelectedAreas(), Is.EqualTo(new[] { "A1" }));
                // A name that is no area id matches none and selects nothing.
                control.SelectArea("*");
                Assert.That(control.GetSelectedAreas(), Is.Empty);
            }
        }
    }
}
