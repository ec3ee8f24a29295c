/*
 * Builds a scan job result on disk with the same result classes a scan uses, then opens it in the
 * view mode inside a shown form and checks what the wells list, results list, channel box and
 * image display show. Each test gets a fresh temp root with the shipped Experiments folder copied
 * in, and the job is written under its Results folder. The order matters: Environment sets up the
 * data layers, WriteJob puts the assay and Job1 where they point, and only then are Init and Start
 * called on the mode.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Modes.Scan;
using CYVELIA.SVReader.Modes.View;
using CYVELIA.SVReader.Utils.Mode;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The view mode: a stored scan job, written with the result classes the scan
    /// writes with, is opened and shown per well and channel.
    /// </summary>
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class ViewTests
    {
        private string _root;
        private string _results;

        [SetUp]
        public void SetUp()
        {
            // A GUID keeps each test's root apart, and TearDown removes it with everything under
            // it.
            _root = Path.Combine(Path.GetTempPath(), "viewtests_" + Guid.NewGuid().ToString("N"));
            _results = Path.Combine(_root, "Results");
            // Only the Experiments folder is copied; the Example assay that WriteJob fetches from
            // the standard layer comes from it.
            ShippedData.CopyTo(_root, "Experiments");
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// The parameter layer covers Results/&lt;jobId&gt;/Parameters and keeps its results in the
        /// shared Results folder, while the standard layer covers the copied data.
        /// </summary>
        private ViewModeEnvironment Environment(string jobId)
        {
            var std = ShippedData.StdDataLayer(_root);
            var parameters = new DataLayer2(Path.Combine(_results, jobId, "Parameters"), _results);
            return new ViewModeEnvironment(std, parameters, 1);
        }

        /// <summary>
        /// Job1 with well A1 (two channels, analysed with the Example assay, the image of channel 1
        /// stored) and well A2 (failed, no spots).
        /// </summary>
        private void WriteJob(ViewModeEnvironment env)
        {
            string folder = Path.Combine(_results, "Job1");
            Directory.CreateDirectory(folder);
            // Hands the Example assay from the standard layer to the results layer; both wells
            // below name this assay.
            env.ResultsDataLayer.AssayCopyToDatalayer(env.StdDataLayer.AssayGet("Example"));

            var job = new SVScanJobResult("Job1", "ExampleSlide", new DateTime(2026, 12, 14, 1, 2, 3));
            var a1 = new SVExperimentResult("A1", "Example");
            for (int ch = 1; ch <= 2; ch++)
            {
                var channel = new SVExperimentChannelResult("A1", "Example", ch.ToString())
                {
                    ImageResolutionPixPerMm = 40,
                    Transform = new SVMatrix2D { M00 = 40, M11 = 40, M02 = 30, M12 = 30 }
                };
                // Each channel gets the same nine headers, and every spot's features below follow
                // them in order, one value per header.
                foreach (string header in new[] { SVExperimentChannelResult.POS_X, SVExperimentChannelResult.POS_Y, SVExperimentChannelResult.SPOT_MEAN, SVExperimentChannelResult.FOUND, SVExperimentChannelResult.POS_NOM_X, SVExperimentChannelResult.POS_NOM_Y, SVExperimentChannelResult.DIAMETER, SVExperimentChannelResult.RECT, SVExperimentChannelResult.CONTOUR })
                {
                    channel.AddResultItemsHeader(header);
                }
                for (int i = 0; i < 3; i++)
                {
                    var item = new SVExperimentResultItem("S" + (i + 1));
                    // For spot i in channel ch, PosX is 30 + 20i (30, 50, 70) and SpotMean is
                    // 100.5·ch + i, so channel 1 gives 100.5, 101.5, 102.5 and channel 2 starts at
                    // 201. The rectangle is the 8-pixel box around the spot's position, and the
                    // contour is a one-point list.
                    item.Features.AddRange(new object[] { 30 + 20 * i, 30, 100.5 * ch + i, true, 30 + 20 * i, 30, 8, new System.Drawing.Rectangle(26 + 20 * i, 26, 8, 8), new System.Collections.ArrayList { new System.Drawing.Point(26 + 20 * i, 26) } });
                    channel.AddResultItem(item);
                }
                a1.Add(channel);
            }
            using (var image = new CSVImage())
            {
                // A 120 by 80 image is written for channel 1 only, so channel 2 has none and the
                // display must come up empty for it.
                image.Create(120, 80, 16, 1, true);
                image.SaveToFile(Path.Combine(folder, "Job1_A1_ChannelConfig1.tif"), eSVImageFileFormat.TIFF);
            }
            // a1[0] is channel 1, the first added; only the bare file name is stored, and the file
            // sits in the job folder.
            a1[0].StoredImageFileName = "Job1_A1_ChannelConfig1.tif";
            var a2 = new SVExperimentResult("A2", "Example");
            // Well A2's only channel carries an error ID and no spots, which the wells list shows
            // as Error and the results list as no rows.
            a2.Add(new SVExperimentChannelResult("A2", "Example", "1") { ErrorID = 3 });
            job.ExperimentResults.Add(a1);
            job.ExperimentResults.Add(a2);
            job.SaveToXmlFile(Path.Combine(folder, "Job1.xml"));
        }

        private static T Find<T>(Control gui, string name) where T : Control
        {
            // Searches the whole control tree by name; Single throws unless exactly one control
            // has that name, so a renamed or duplicated control fails the test here.
            return (T)gui.Controls.Find(name, true).Single();
        }

        private static string[] Row(ListViewItem item)
        {
            // The first sub-item is the item's own text, so a row reads as the visible line with
            // the well or spot ID first.
            return item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
        }

        private static bool ShowsGrid(SVImageDisplayControl display)
        {
            // Renders the image view into a bitmap of its own size and scans every pixel until one
            // is strongly green with red and blue in a middle band, the colour the caller's
            // message calls light green; otherwise false.
            var view = display.Controls.OfType<CYVELIA.Lib.Imaging.SVImageView>().Single();
            using (var bmp = new System.Drawing.Bitmap(view.Width, view.Height))
            {
                view.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height));
                for (int y = 0; y < bmp.Height; y++)
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        var c = bmp.GetPixel(x, y);
                        if (c.G > 200 && c.R > 120 && c.R < 170 && c.B > 120 && c.B < 170) return true;
                    }
            }
            return false;
        }

        [Test]
        public void ViewMode_LoadsStoredJobAndGivesItsResultRowsPerWellAndChannel()
        {
            ViewModeEnvironment env = Environment("Job1");
            WriteJob(env);

            var mode = new SVViewMode();
            mode.Init("Job1", env);
            using (var form = new Form())
            {
                var gui = new SVViewModeGUI { Dock = DockStyle.Fill };
                form.Controls.Add(gui);
                form.Show();
                // The form is shown before Start so the GUI's controls exist, and DoEvents lets
                // pending messages run before the lists are read.
                mode.Start(new ModeParams(env.StdDataLayer), gui);
                Application.DoEvents();

                var wells = Find<ListView>(gui, "m_lstWells");
                // Wells keep the job's order: A1 is OK and A2, with its error ID, is Error.
                Assert.That(wells.Items.Cast<ListViewItem>().Select(Row), Is.EqualTo(new[] { new[] { "A1", "Example", "OK" }, new[] { "A2", "Example", "Error" } }));

                // well A1, channel 1: its rows, its image with the grid of its three spots
                var results = Find<ListView>(gui, "m_lstResults");
                // Eight columns: SpotID plus the first seven headers; the rectangle and contour
                // features get no column.
                Assert.That(results.Columns.Cast<ColumnHeader>().Select(c => c.Text),
                            Is.EqualTo(new[] { "SpotID", "PosX", "PosY", "SpotMean", "Found", "PosNomX", "PosNomY", "Diameter" }));
                Assert.That(results.Items.Cast<ListViewItem>().Select(Row), Is.EqualTo(new[]
                {
                    new[] { "S1", "30", "30", "100.500000", "True", "30", "30", "8" },
                    new[] { "S2", "50", "30", "101.500000", "True", "50", "30", "8" },
                    new[] { "S3", "70", "30", "102.500000", "True", "70", "30", "8" }
                }));
                var display = Find<SVImageDisplayControl>(gui, "m_ImageDisplay");
                Assert.IsNotNull(display.Image);
                Assert.IsTrue(ShowsGrid(display), "the found spots' grid cells (light green) on the image");

                // channel 2 of A1 has its own rows and no stored image
                var channels = Find<ComboBox>(gui, "m_cboChannel");
                Assert.That(channels.Items.Cast<string>(), Is.EqualTo(new[] { "ChannelConfig1", "ChannelConfig2" }));
                // The rows and image change at once, without DoEvents; 201.000000 is channel 2's
                // first SpotMean, 100.5·2 + 0.
                channels.SelectedIndex = 1;
                Assert.AreEqual("201.000000", results.Items[0].SubItems[3].Text);
                Assert.IsNull(display.Image);

                // the failed well has no rows
                wells.Items[1].Selected = true;
                // The rows are checked only after DoEvents has let the selection change be
                // handled.
                Application.DoEvents();
                Assert.AreEqual(0, results.Items.Count);

                bool back = false;
                // The handler is attached before the click so the BACK step is caught; Dispose
                // runs inside the using, before the form goes.
                mode.OnFinished += (s, e) => back = e.NextStep == eModeNextStep.BACK;
                Find<Button>(gui, "m_btnBack").PerformClick();
                Assert.IsTrue(back);
                mode.Dispose();
            }
        }
    }
}
