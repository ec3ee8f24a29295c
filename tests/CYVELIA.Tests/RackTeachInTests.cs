/*
 * Drives the rack teach-in user interface on the virtual array reader. The tests check three
 * things: a rack file survives a load and save, picking an existing rack after New opens it for
 * editing, and a jogged Z and a shifted area end up in the rack file. Each test gets its own copy
 * of the shipped data in a fresh temp folder, and SetUp points the global system config and the
 * global reader at that copy. Private controls are reached through Field, and WaitFor pumps the
 * message loop, because the controls live on the STA test thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVLib;
using CYVELIA.SVReader;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Modes.TeachIn;
using CYVELIA.SVReader.Modes.TeachIn.RackTeachIn;
using CYVELIA.SVReader.RackClasses;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The rack teach-in wizard in its window, on the virtual reader: rack file, layout, reference
    /// position with the live image.
    /// </summary>
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class RackTeachInTests
    {
        /// <summary>
        /// Temp folder holding this test's copy of the shipped data; a new GUID per test keeps runs
        /// apart.
        /// </summary>
        private string m_root;
        /// <summary>
        /// Rack folder as the system config reports it under m_root; the tests read and write their
        /// rack files here.
        /// </summary>
        private string m_racks;

        [SetUp]
        public void SetUp()
        {
            m_root = Path.Combine(Path.GetTempPath(), "rackteachin_" + Guid.NewGuid().ToString("N"));
            ShippedData.CopyTo(m_root);
            // Both folders the config takes are the copy, so nothing a test writes reaches the
            // shipped data.
            Globals.SysConfig = new SystemConfig(m_root, m_root);
            m_racks = Globals.SysConfig.RackPath;
            // Every test starts from this rack, so a missing copy fails here rather than deep
            // inside a test.
            Assert.That(File.Exists(Path.Combine(m_racks, "ExampleSlide.svmpd")), "the shipped example rack");
            // The progress callback does nothing; the virtual mode needs no hardware.
            Globals.HalArrayReader = ArrayReaderFactory.Create(m_root, null, (step, info, done, result) => { }, EArrayReaderHALMode.Virtual);
        }

        [TearDown]
        public void TearDown()
        {
            // The reader is disposed and the global cleared before the folder goes, so a later
            // test never finds a disposed reader in Globals.
            Globals.HalArrayReader.Dispose();
            Globals.HalArrayReader = null;
            Directory.Delete(m_root, true);
        }

        /// <summary>
        /// Reads a private instance field by name, walking up the base types because GetField with
        /// NonPublic does not return private fields declared on a base class. Throws
        /// MissingFieldException when no type in the chain has the field; a field of a type other
        /// than T fails at the cast.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (f != null) return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// Polls condition every 10 ms while pumping the message loop with DoEvents, so handlers
        /// queued for the controls on this thread can run; after 20 s Assert.Fail throws and ends
        /// the wait.
        /// </summary>
        private static void WaitFor(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Application.DoEvents();
                if (watch.ElapsedMilliseconds > 20000) Assert.Fail("timeout: " + what);
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Depth-first search from item for the first entry with the label that also has a property
        /// descriptor, which skips category rows; returns null when none matches.
        /// </summary>
        private static GridItem FindGridItem(GridItem item, string label)
        {
            if (item.Label == label && item.PropertyDescriptor != null) return item;
            return item.GridItems.Cast<GridItem>().Select(c => FindGridItem(c, label)).FirstOrDefault(c => c != null);
        }

        [Test]
        public void RackWithACommentAmongItsChannelSettingsIsSavedWhole()
        {
            string file = Path.Combine(m_racks, "Commented.svmpd");
            // Swaps the empty ChannelSettings element of the example rack for one that holds an
            // XML comment before the setting, e.g. ExposureTimeMs 20 and IlluminationId W.
            File.WriteAllText(file, File.ReadAllText(Path.Combine(m_racks, "ExampleSlide.svmpd")).Replace("<ChannelSettings />",
                "<ChannelSettings><!-- white light --><ChannelSetting1 ExposureTimeMs=\"20\" IlluminationId=\"W\" Intensity=\"40\" /></ChannelSettings>"));
            var dataLayer = new DataLayer2(Globals.SysConfig.ExperimentPath, m_racks, Globals.SysConfig.PlateHolderPath,
                Globals.SysConfig.ScanJobPath, Globals.SysConfig.TeachInPath, Globals.SysConfig.ResultsDestPath);

            Rack rack = dataLayer.RackGet("Commented");
            // Saved over the file it was read from, so the reads below see only what Save wrote.
            rack.Save(file);

            var saved = new SVXMLConfigFile(file, "Rack") { XmlPath = "ChannelSettings/ChannelSetting1" };
            Assert.That(saved.Read("ExposureTimeMs", 0.0), Is.EqualTo(20.0));
            Assert.That(saved.Read("IlluminationId", ""), Is.EqualTo("W"));
            // Reloading by name checks that the layout still reads back after the save, here 3
            // areas in X.
            Assert.That(dataLayer.RackGet("Commented").Config.RackLayout.NofAreasX, Is.EqualTo(3));
        }

        [Test]
        public void AnExistingRackChosenAfterNewIsEdited()
        {
            var dataLayer = new DataLayer2(Globals.SysConfig.ExperimentPath, m_racks, Globals.SysConfig.PlateHolderPath,
                Globals.SysConfig.ScanJobPath, Globals.SysConfig.TeachInPath, Globals.SysConfig.ResultsDestPath);
            using (var files = new SVRackFileSelectionGUI())
            {
                // Creating the control gives it a handle and its child controls without a form.
                files.CreateControl();
                files.OnRackTeachInStepStarted(dataLayer);
                RackFileResult result = null;
                // Stays null if Finished is not raised, and the asserts then fail with a
                // NullReferenceException.
                files.Finished += (s, e) => result = (RackFileResult)e.Result;

                // New, then the user picks the shipped rack instead
                Field<ToolStripButton>(files, "m_stripBtnNew").PerformClick();
                ListView list = Field<ListView>(files, "m_listRackFiles");
                // Cleared first so only the example rack is selected when Next is pressed.
                list.SelectedIndices.Clear();
                list.Items.Cast<ListViewItem>().Single(i => i.Text == "ExampleSlide").Selected = true;
                files.OnButtonNextClicked(null, EventArgs.Empty);

                Assert.AreEqual("ExampleSlide", result.RackName);
                // The rack picked after New must be opened for editing, not as a new file.
                Assert.AreEqual(CYVELIA.SVCARCommon.eFileEditMode.EDIT_FILE, result.RackEditMode);
            }
        }

        [Test]
        public void TeachInStoresTheChangedReferencePositionInTheRackFile()
        {
            // A copy is taught so the example rack stays as shipped; the last assert checks that.
            File.Copy(Path.Combine(m_racks, "ExampleSlide.svmpd"), Path.Combine(m_racks, "Teach.svmpd"));
            var dataLayer = new DataLayer2(Globals.SysConfig.ExperimentPath, m_racks, Globals.SysConfig.PlateHolderPath,
                Globals.SysConfig.ScanJobPath, Globals.SysConfig.TeachInPath, Globals.SysConfig.ResultsDestPath);
            ModeFinishedEventArgs finished = null;
            using (var form = new Form { Width = 1000, Height = 700 })
            using (var mode = new SVRackTeachInMode())
            {
                var gui = new TeachInWizardGUI { Dock = DockStyle.Fill };
                form.Controls.Add(gui);
                // Showing the form creates the handles that the wizard's controls and WaitFor's
                // message pump need.
                form.Show();
                mode.OnFinished += (s, e) => finished = e;
                // Init comes before Start, which gets the data layer and the wizard to show its
                // steps in.
                mode.Init();
                mode.Start(new ModeParams(dataLayer), gui);

                // rack file: choose the copy
                var files = gui.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<SVRackFileSelectionGUI>()).Single();
                ListView list = Field<ListView>(files, "m_listRackFiles");
                list.Items.Cast<ListViewItem>().Single(i => i.Text == "Teach").Selected = true;
                // The first Next leaves the rack file step with Teach selected; the second passes
                // the layout step unchanged.
                Field<Button>(gui, "m_btnNext").PerformClick();
                // layout: unchanged, on to the reference position
                Field<Button>(gui, "m_btnNext").PerformClick();

                var refPos = gui.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<SVRackReferencePosGUI>()).Single();
                GroupBox zStage = Field<GroupBox>(refPos, "_grpBoxZStage");
                ToolStripComboBox images = Field<ToolStripComboBox>(refPos, "_cboImageToDisp");
                // The Z group being enabled and an image being listed are taken as the axes at the
                // first area and the live image running.
                WaitFor(() => zStage.Enabled && images.Items.Count > 0, "axes at the first area and a live image");
                // X before the shift, so the 0.5 mm move below is checked relative to it.
                float xyBefore = Globals.HalArrayReader.MovementControl.PositionXYMm.X;

                // jog Z up one coarse step (1 mm)
                Field<ComboBox>(refPos, "_cboRackMoveSteps").SelectedItem = "COARSE";
                Field<Button>(refPos, "_btnRackUp").PerformClick();
                WaitFor(() => zStage.Enabled, "Z move");
                // One coarse step up from Z 0 gives 1 mm, within 0.01.
                Assert.That(Globals.HalArrayReader.MovementControl.PositionZMm, Is.EqualTo(1f).Within(0.01));

                // shift the first area by 0.5 mm in X: the stage follows, Z is taken as the offset
                PropertyGrid grid = Field<PropertyGrid>(refPos, "_propConfig");
                // Climbs from the selected entry to the grid's root so the search covers every
                // category.
                GridItem root = grid.SelectedGridItem;
                while (root.Parent != null) root = root.Parent;
                GridItem offsetX = FindGridItem(root, "OffsetXMm");
                // Setting the value through the descriptor bypasses the grid's own edit, so the
                // grid raises no PropertyValueChanged. The handler is therefore invoked directly
                // with the old value 4.0, and 4.5 minus 4.0 is the 0.5 mm the stage must move in
                // X.
                offsetX.PropertyDescriptor.SetValue(offsetX.Parent.Value, 4.5);
                refPos.GetType().GetMethod("PropConfig_PropertyValueChanged", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(refPos, new object[] { grid, new PropertyValueChangedEventArgs(offsetX, 4.0) });
                WaitFor(() => zStage.Enabled && Math.Abs(Globals.HalArrayReader.MovementControl.PositionXYMm.X - xyBefore - 0.5) < 0.01, "XY move");

                // The asserts expect OnFinished to have fired before PerformClick returns.
                Field<Button>(gui, "m_btnAccept").PerformClick();
                Assert.That(finished, Is.Not.Null);
                Assert.That(finished.NextStep, Is.EqualTo(eModeNextStep.FINISHED));
            }

            var saved = new SVXMLConfigFile(Path.Combine(m_racks, "Teach.svmpd"), "Rack");
            saved.XmlPath = "Layout";
            // OffsetXMm is the 4.5 set in the grid, and OffsetZMm is the 1 mm Z jog.
            Assert.That(saved.Read("OffsetXMm", 0.0), Is.EqualTo(4.5));
            Assert.That(saved.Read("OffsetZMm", 0.0), Is.EqualTo(1.0));
            // No backup file may remain beside the taught rack, and the example rack still holds
            // its shipped OffsetXMm of 4.
            Assert.That(File.Exists(Path.Combine(m_racks, "Teach.svmpd.backup")), Is.False);
            StringAssert.Contains("OffsetXMm=\"4\"", File.ReadAllText(Path.Combine(m_racks, "ExampleSlide.svmpd")));
        }
    }
}
