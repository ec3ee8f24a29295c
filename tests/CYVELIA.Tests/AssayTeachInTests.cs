/*
 * Tests the assay teach-in against a private copy of the shipped data. SetUp copies that data into
 * a new temp folder and TearDown deletes it, so each test may save assays without touching the
 * others. The reference pattern test draws a synthetic slide, points the virtual camera at it and
 * sets the static Globals before it builds the imager. It then runs the step under a message loop
 * until the step finishes or reports an error, and checks the saved pattern. The other tests drive
 * the file selection page and the mode through their controls, or save config objects and read
 * them back through the data layer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.LORROLIO;
using CYVELIA.SVCARCommon;
using CYVELIA.SVReader;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes.TeachIn;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.FileSelection;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.FileSelection.Model;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.ReferencePattern;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.SpotAnalysis.Model;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;
using NUnit.Framework;
using SelviRel.Imager;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The assay teach-in: the reference pattern step takes the slide's image on the
    /// virtual reader, finds the assay's reference marks in it and saves the pattern at the place
    /// found.
    /// </summary>
    [TestFixture]
    public class AssayTeachInTests
    {
        private string _root;

        [SetUp]
        public void SetUp()
        {
            // The GUID suffix gives every test its own folder, so a folder left behind by an
            // earlier run cannot clash with this one.
            _root = Path.Combine(Path.GetTempPath(), "assayteachin_" + Guid.NewGuid().ToString("N"));
            ShippedData.CopyTo(_root);
        }

        [TearDown]
        public void TearDown()
        {
            // The recursive delete also removes every assay and slide the test wrote.
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// A slide as the virtual camera's sensor sees it (200 pixels per mm): the four bright
        /// reference marks of the example assay (0.3 mm, at 0/0, 4.5/0, 0/3.2 and 3.6/3.8 mm from
        /// the first) with the first at the given pixel.
        /// </summary>
        private static void GenerateSlide(string path, Point firstMark)
        {
            using (var bmp = new Bitmap(1392, 1040, PixelFormat.Format24bppRgb))
            using (var g = Graphics.FromImage(bmp))
            {
                // The dark grey background leaves the marks as the only bright areas of the image.
                g.Clear(Color.FromArgb(17, 17, 17));
                // Each mark's position in mm is scaled by 200 pixels per mm and added to the first
                // mark's pixel. With the first mark at (200, 150), the mark at 4.5/0 mm lands at
                // (1100, 150) and the one at 3.6/3.8 mm lands at (920, 910), both inside the 1392
                // x 1040 image.
                foreach (var markMm in new[] { new PointF(0, 0), new PointF(4.5f, 0), new PointF(0, 3.2f), new PointF(3.6f, 3.8f) })
                {
                    float x = firstMark.X + markMm.X * 200, y = firstMark.Y + markMm.Y * 200;
                    // Subtracting 30 centres the 60-pixel circle on the mark's point. At 200
                    // pixels per mm, 60 pixels is the 0.3 mm mark size.
                    g.FillEllipse(new SolidBrush(Color.FromArgb(230, 230, 230)), x - 30, y - 30, 60, 60);
                }
                bmp.Save(path, ImageFormat.Png);
            }
        }

        [Test]
        public void ReferencePattern_FindsTheMarksOfAGeneratedSlideAndSavesThem()
        {
            // the marks lie 0.25 mm right of and 0.15 mm below where the example assay has them
            string slide = Path.Combine(_root, "Slides", "Shifted.png");
            // At 200 pixels per mm, pixel (200, 150) is 1.0 mm and 0.75 mm from the image corner.
            // These are the reference point offsets asserted further down.
            GenerateSlide(slide, new Point(200, 150));
            ShippedData.UseVirtualCamera(_root, slide);
            // The device config is loaded between pointing the camera at the slide and creating
            // the reader.
            ShippedData.LoadDeviceConfig();
            // The progress callback ignores every report. The reader runs in virtual mode, so it
            // serves the generated slide.
            IArrayReader reader = ArrayReaderFactory.Create(_root, null, (step, info, done, result) => { }, EArrayReaderHALMode.Virtual);
            var gui = new ReferencePatternGUI();
            var referencePattern = new SVReferencePattern();
            try
            {
                // The Globals are set inside the try, so the finally block clears the reader even
                // when a later step throws.
                Globals.HalArrayReader = reader;
                // The empty shading and remap dictionaries give the imager no coefficients or
                // remap properties to apply.
                Globals.ShadingCorrectionCoeffs = new Dictionary<string, CSVImage>();
                Globals.RemapProperties = new Dictionary<string, SVRemap.Properties>();
                Globals.SysConfig = new SystemConfig(_root, _root);

                var dataLayer = ShippedData.StdDataLayer(_root);
                DataLayer2.Assay assay = dataLayer.AssayGet("Example");
                var experimentConfig = assay.GetExperimentConfig();
                var rack = dataLayer.RackGet("ExampleSlide");
                // The scan area is A1 of the example rack, and the registration settings come from
                // the assay itself.
                var imagerParams = new SelviRelImagerParams(experimentConfig.Channels, Globals.ShadingCorrectionCoeffs,
                    Globals.RemapProperties, rack.GetScanArea("A1", 1), reader, algorithmCfg: assay.GetAlgoRegistrationConfig());
                var errors = new List<Exception>();
                // The imager reports into the same list as the step's OnError, so the wait loop
                // below stops on the first error from either one.
                IImager imager = ImagerFactory.Create(imagerParams, errors.Add);

                // the page as the wizard shows it: its handle exists, the worker calls into it
                bool? registerOk = null;
                // registerOk keeps the last Enabled value raised. It stays null if the event never
                // fires, so the assert below can tell "never raised" apart from "disabled".
                gui.NextButtonEnabledChanged += (s, e) => registerOk = e.Enabled;
                gui.AcceptButtonEnabledChanged += (s, e) => { };
                gui.CreateControl();
                // Reading Handle forces the window handle to exist. CreateControl alone does not
                // create it for a control that is not visible.
                IntPtr handle = gui.Handle;

                bool finished = false;
                referencePattern.OnFinished += () => finished = true;
                referencePattern.OnError += errors.Add;
                // Init hands the step its assay, page and imager, and must come before Start.
                referencePattern.Init(assay, gui, imager);
                referencePattern.Start(rack.GetScanArea("A1", 1));
                // The loop ends on finish, on the first error or after 60 seconds, whichever comes
                // first.
                DateTime end = DateTime.Now.AddSeconds(60);
                while (!finished && errors.Count == 0 && DateTime.Now < end)
                {
                    // DoEvents pumps the message queue so calls marshalled onto the page's thread
                    // can run. The 20 ms sleep keeps the loop from spinning.
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                // Errors are asserted before finished, so a failure shows the exception instead of
                // only a timeout.
                Assert.That(errors, Is.Empty);
                Assert.IsTrue(finished, "reference pattern detection did not end");
                // One more DoEvents runs any call queued just before the finish, such as the one
                // that raises NextButtonEnabledChanged.
                Application.DoEvents();
                Assert.AreEqual(true, registerOk, "the marks are not registered");

                // The pattern is written into the assay's experiment config, which the next line
                // fetches again through AssayGet.
                referencePattern.SaveReferencePattern();

                // the saved pattern: four marks, the reference point at the first mark's place
                var saved = dataLayer.AssayGet("Example").GetExperimentConfig().MicroArray.ReferencePattern;
                Assert.AreEqual(4, saved.NOfShapes);
                Assert.AreEqual(1.0, saved.ReferencePointOffsetMm.X, 0.02);
                Assert.AreEqual(0.75, saved.ReferencePointOffsetMm.Y, 0.02);
                // Sorting by X + 10·Y gives the marks a fixed order whatever order they were saved
                // in: (0,0)→0, (4.5,0)→4.5, (0,3.2)→32, (3.6,3.8)→41.6.
                var marks = Enumerable.Range(0, saved.NOfShapes).Select(i => saved.GetShape(i).ReferencePositionMm).OrderBy(v => v.X + 10 * v.Y).ToList();
                Assert.AreEqual(0, marks[0].X, 0.02); Assert.AreEqual(0, marks[0].Y, 0.02);
                Assert.AreEqual(4.5, marks[1].X, 0.02); Assert.AreEqual(0, marks[1].Y, 0.02);
                Assert.AreEqual(0, marks[2].X, 0.02); Assert.AreEqual(3.2, marks[2].Y, 0.02);
                Assert.AreEqual(3.6, marks[3].X, 0.02); Assert.AreEqual(3.8, marks[3].Y, 0.02);
            }
            finally
            {
                // The step is de-initialised before the page it calls into is disposed. The reader
                // is taken out of Globals before it is disposed.
                referencePattern.DeInit();
                gui.Dispose();
                Globals.HalArrayReader = null;
                reader.Dispose();
                // Clearing LORROLIO_DEVICE_CONFIG and loading the device config again restores the
                // config for later tests.
                Environment.SetEnvironmentVariable("LORROLIO_DEVICE_CONFIG", null);
                ShippedData.LoadDeviceConfig();
            }
        }

        [Test]
        public void New_StartsFromTheShippedNewAssayFilesAndCancelRemovesIt()
        {
            IArrayReader reader = ArrayReaderFactory.Create(_root, null, (step, info, done, result) => { }, EArrayReaderHALMode.Virtual);
            var wizard = new TeachInWizardGUI();
            var mode = new AssayTeachInMode();
            var errors = new List<Exception>();
            // The mode's errors are collected and asserted after the page's Next.
            mode.OnError += (s, e) => errors.Add(e.Error);
            try
            {
                Globals.HalArrayReader = reader;
                Globals.SysConfig = new SystemConfig(_root, _root);
                string p(string name) => Path.Combine(_root, name);
                var dataLayer = ShippedData.StdDataLayer(_root);
                // The wizard's control is created before the mode starts on it.
                wizard.CreateControl();
                mode.Start(new ModeParams(dataLayer), wizard);

                // the first page as a user works it: New, a name, Next
                var page = (FileSelectionGUI)wizard.Controls.Find("FileSelectionGUI", true)[0];
                // The list, toolbar and buttons are looked up by control name, searching the whole
                // control tree.
                var list = (ListView)page.Controls.Find("m_listAssayFiles", true)[0];
                ((ToolStrip)page.Controls.Find("m_toolStripArrayLayout", true)[0]).Items["m_stripBtnNew"].PerformClick();
                // The rename relies on New leaving exactly the new item selected in the list.
                list.SelectedItems[0].Text = "Fresh";
                // The handler is called directly with a null sender, as a click on Next would call
                // it.
                page.OnButtonNextClicked(null, EventArgs.Empty);

                Assert.That(errors, Is.Empty);
                var experimentConfig = dataLayer.AssayGet("Fresh").GetExperimentConfig();
                // A layout of 6 spots in X shows that the new assay's files were taken from the
                // shipped new-assay files.
                Assert.AreEqual(6, experimentConfig.MicroArray.Layout.NofSpotsX);

                // Abort stands for Cancel. Afterwards the Experiments/Fresh folder must be gone.
                mode.Abort();
                Assert.IsFalse(Directory.Exists(p("Experiments/Fresh")), "Cancel leaves the new assay");
            }
            finally
            {
                // The mode is disposed before the wizard it was started on.
                mode.Dispose();
                wizard.Dispose();
                Globals.HalArrayReader = null;
                reader.Dispose();
            }
        }

        [Test]
        public void SpotAnalysis_SaveKeepsTheSettingsOfEverySection()
        {
            // the page's settings as the spot analysis step joins them, all from one assay
            var dataLayer = ShippedData.StdDataLayer(_root);
            var experimentConfig = dataLayer.AssayGet("Example").GetExperimentConfig();
            // Four sections come from the one experiment config. The spot finding config is
            // wrapped in AlgoSpotFindingConfigStd, through which the test edits it.
            var configSet = new SpotAnalysisConfigSet(experimentConfig.MicroArray.Layout,
                experimentConfig.AlgoBrightnessCheckConfig, experimentConfig.AlgoOrientationDetectionConfig,
                experimentConfig.AlgoArrayAnalysisConfig, new AlgoSpotFindingConfigStd(experimentConfig.AlgoSpotFindingConfig));
            // One value is changed in each of two different sections, so the test fails if Save
            // writes back only some of the sections.
            configSet.AlgoSpotFindingConfigStd.MinMatchQuality = 0.35;
            configSet.AlgoArrayAnalysisConfig.MaxSpotSizeMm = 0.45;

            configSet.Save();

            // The assay is fetched again to read what Save stored.
            var saved = dataLayer.AssayGet("Example").GetExperimentConfig();
            Assert.AreEqual(0.35, saved.AlgoSpotFindingConfig.MinMatchQuality);
            Assert.AreEqual(0.45, saved.AlgoArrayAnalysisConfig.MaxSpotSizeMm);
        }

        [Test]
        public void ExperimentConfig_SaveKeepsTheSwitchedOffShadingCorrectionAndRemap()
        {
            var experimentConfig = ShippedData.StdDataLayer(_root).AssayGet("Example").GetExperimentConfig();
            experimentConfig.DoShadingCorrection = false;
            experimentConfig.DoRemap = false;

            experimentConfig.Save();

            // A new data layer is built, so the values come from the file and not from the object
            // that was just edited.
            var saved = ShippedData.StdDataLayer(_root).AssayGet("Example").GetExperimentConfig();
            Assert.IsFalse(saved.DoShadingCorrection);
            Assert.IsFalse(saved.DoRemap);
        }

        [Test]
        public void ExperimentConfig_FailingSaveKeepsThePreviousFile()
        {
            var experimentConfig = ShippedData.StdDataLayer(_root).AssayGet("Example").GetExperimentConfig();
            string file = Path.Combine(_root, "Experiments", "Example", "Example.svexp");
            // The file's text before the save is kept to compare against after the save fails.
            string before = File.ReadAllText(file);
            experimentConfig.DoRemap = false;
            // The null channel makes Save throw a NullReferenceException.
            experimentConfig.Channels.Add(null);   // a channel that cannot be saved

            Assert.Throws<NullReferenceException>(() => experimentConfig.Save());

            // The file must be unchanged, so Save must not replace it until the new content has
            // been produced.
            Assert.AreEqual(before, File.ReadAllText(file));
        }

        [Test]
        public void FileSelection_AnExistingAssayChosenAfterNewIsEdited()
        {
            var page = new FileSelectionGUI();
            // The control is created before Init fills the list.
            page.CreateControl();
            page.Init(ShippedData.StdDataLayer(_root));
            var list = (ListView)page.Controls.Find("m_listAssayFiles", true)[0];
            FileResult result = null;
            // result stays null if Finished is never raised, and then the asserts below fail with
            // a NullReferenceException.
            page.Finished += (s, e) => result = (FileResult)e.Result;

            ((ToolStrip)page.Controls.Find("m_toolStripArrayLayout", true)[0]).Items["m_stripBtnNew"].PerformClick();
            // New leaves its new item selected, so the selection is cleared before Example is
            // chosen.
            list.SelectedIndices.Clear();
            // Single throws unless exactly one item is named Example.
            list.Items.Cast<ListViewItem>().Single(i => i.Text == "Example").Selected = true;
            page.OnButtonNextClicked(null, EventArgs.Empty);

            Assert.AreEqual("Example", result.AssayName);
            // Picking an existing assay after New must yield EDIT_FILE, not the mode for a new
            // assay.
            Assert.AreEqual(eFileEditMode.EDIT_FILE, result.AssayEditMode);
            page.Dispose();
        }
    }
}
