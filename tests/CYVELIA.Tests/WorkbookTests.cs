/*
 * Runs the workbook plug-ins that MEF finds in the test folder's *Workbook*.dll files, first
 * against a hand-made job folder and template, then through the reader's scan job finish with the
 * shipped data. RunPlugins writes the assay's WorkbookAnalysis settings, a template with a formula
 * sheet, the job XML and its stylesheet, composes the plug-ins, loads every config from the assay
 * and lets the one plug-in whose Load accepts the configs write the workbooks. The resulting .xlsx
 * files are read back with NPOI and checked cell by cell. Each test works in its own temp folder,
 * removed afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using CYVELIA.AR.PlugIn;
using CYVELIA.AR.PlugIn.Workbook;
using CYVELIA.SVLib;
using CYVELIA.SVReader;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Modes.Scan;
using CYVELIA.SVReader.Utils;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    /// <summary>
    /// The workbook plug-ins (054) found by MEF in *Workbook*.dll, configured from an assay file,
    /// run on a stored scan job with the shipped ScanJob.xsl and a small template.
    /// </summary>
    [TestFixture]
    public class WorkbookTests
    {
        /// <summary>
        /// Target for MEF's ImportMany: ComposePlugins fills both lists with the exports of these
        /// types found in the matching DLLs, replacing the null initialisers.
        /// </summary>
        private class Host
        {
            [ImportMany(typeof(IPluginConfig))] public List<IPluginConfig> Configs = null;
            [ImportMany(typeof(IWorkbookPlugin))] public List<IWorkbookPlugin> Plugins = null;
        }

        /// <summary>
        /// Context handed to CreateWorkbook: fixed paths and plug-in configs, spot data shaped as
        /// described below, and parameters built from the call's arguments.
        /// </summary>
        private class JobContext : IWorkbookContext
        {
            public string ScanJobId { get; set; }
            public string WorkbooksPath { get; set; }
            public string ResultWorkbookPath { get; set; }
            public IEnumerable<IPluginConfig> PluginConfigs { get; set; }

            // One well, A1, with two channels; 4 columns (ID, BkgMean, SpotMean, Name: the copy
            // takes the first 3) and 2 spot rows below the header.
            public Dictionary<string, IEnumerable<WorkbookDataItem>> GetWorkbookData()
            {
                return new Dictionary<string, IEnumerable<WorkbookDataItem>>
                {
                    {"A1", new[] {new WorkbookDataItem("1", "A1", 4, 2), new WorkbookDataItem("2", "A1", 4, 2)}}
                };
            }

            /// <summary>
            /// Each call yields a Channel entry holding configId and an Exposure of 100·(id + 1),
            /// so id 0 gives 100 and id 1 gives 200, the prm values the single workbook test reads
            /// in B2 and C2.
            /// </summary>
            public Dictionary<string, string> GetParameters(string configId, int id)
            {
                return new Dictionary<string, string> {{"Channel", configId}, {"Exposure", (100 * (id + 1)).ToString()}};
            }
        }

        private string _dir;

        [SetUp]
        public void SetUp()
        {
            _dir = Path.Combine(Path.GetTempPath(), "wbtest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(_dir, "Job1"));
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_dir, true);
        }

        private JobContext RunPlugins(string useSingleWorkbook)
        {
            // the assay's plug-in config, as the reader's SVExperimentConfig loads it
            var assay = new SVXMLConfigFile(Path.Combine(_dir, "Assay.svexp"), "Assay", true);
            assay.XmlPath = "WorkbookAnalysis";
            assay.Write("Active", true);
            // YES puts each well's channels into one workbook; NO gives one workbook per well and
            // channel, as the two tests check.
            assay.Write("UseSingleWorkbook", useSingleWorkbook);
            assay.Write("TemplateWorkbookName", "Template.xlsx");

            var template = new XSSFWorkbook();
            template.CreateSheet("Input_Data");
            template.CreateSheet("Input_Data_A1");
            template.CreateSheet("prm");
            // SpotMean - BkgMean of the first spot, channel 1 (multi mode: Input_Data)
            string paste = useSingleWorkbook == "YES" ? "Input_Data_A1" : "Input_Data";
            // The formula points at the sheet the data goes to in each mode; C2 - B2 is the first
            // spot's SpotMean minus BkgMean, with the job below 120.5 - 20.5 = 100 in channel 1.
            template.CreateSheet("Net Intensity").CreateRow(0).CreateCell(0).SetCellFormula(paste + "!C2-" + paste + "!B2");
            using (var fs = File.Create(Path.Combine(_dir, "Template.xlsx")))
                template.Write(fs);

            // Two channels of two spots with four attributes each, the shape GetWorkbookData
            // reports.
            File.WriteAllText(Path.Combine(_dir, "Job1", "Job1.xml"),
                "<ScanJobResult ID=\"Job1\"><AssayResult ID=\"A1\" Type=\"Assay\">" +
                "<ChannelConfig1><Item ID=\"1\" BkgMean=\"20.5\" SpotMean=\"120.5\" Name=\"P1\"/>" +
                "<Item ID=\"2\" BkgMean=\"21\" SpotMean=\"50\" Name=\"P2\"/></ChannelConfig1>" +
                "<ChannelConfig2><Item ID=\"1\" BkgMean=\"7\" SpotMean=\"9\" Name=\"P1\"/>" +
                "<Item ID=\"2\" BkgMean=\"8\" SpotMean=\"10\" Name=\"P2\"/></ChannelConfig2></AssayResult></ScanJobResult>");
            // The shipped stylesheet goes beside the job XML under the job's name.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScanJob.xsl"), Path.Combine(_dir, "Job1", "Job1.xsl"));

            var host = new Host();
            PluginComposer.ComposePlugins(AppDomain.CurrentDomain.BaseDirectory, "*Workbook*.dll", host);
            // foreach casts each config to IWorkbookPluginConfig; each is loaded from a fresh
            // reader over the same assay file, with the test folder as its base.
            foreach (IWorkbookPluginConfig config in host.Configs)
                config.Load(new SVXMLConfigFile(Path.Combine(_dir, "Assay.svexp"), "Assay"), _dir);

            var context = new JobContext
            {
                ScanJobId = "Job1", WorkbooksPath = _dir, ResultWorkbookPath = Path.Combine(_dir, "Job1"), PluginConfigs = host.Configs
            };
            // Where calls Load on every plug-in as ToList runs; exactly one must accept the
            // configs, and only that one writes the workbooks.
            var loaded = host.Plugins.Where(p => p.Load(host.Configs)).ToList();
            Assert.AreEqual(1, loaded.Count, "one plug-in matches the mode");
            loaded[0].CreateWorkbook(context);
            return context;
        }

        private static ISheet Sheet(IWorkbook wb, string name)
        {
            return wb.GetSheet(name);
        }

        private static object Cell(ISheet sheet, string address)
        {
            var r = new NPOI.SS.Util.CellReference(address);
            // A missing row or cell reads as null, which the tests use to check that a column was
            // not copied.
            ICell cell = sheet.GetRow(r.Row)?.GetCell(r.Col);
            if (cell == null) return null;
            // Formula cells give their stored numeric result; anything that is neither formula nor
            // number is read as text.
            if (cell.CellType == CellType.Formula || cell.CellType == CellType.Numeric)
                return cell.NumericCellValue;
            return cell.StringCellValue;
        }

        private static IWorkbook Open(string path)
        {
            using (var fs = File.OpenRead(path))
                return new XSSFWorkbook(fs);
        }

        [Test]
        public void SingleWorkbookGetsEachChannelSideBySideAndTheParameters()
        {
            RunPlugins("YES");

            // In single mode the output name is the job ID and the template name:
            // Job1_Template.xlsx.
            IWorkbook wb = Open(Path.Combine(_dir, "Job1", "Job1_Template.xlsx"));
            ISheet data = Sheet(wb, "Input_Data_A1");
            Assert.AreEqual("ID", Cell(data, "A1"));
            // B2 is channel 1's first BkgMean (20.5), and C3 its second SpotMean (50).
            Assert.AreEqual(20.5, Cell(data, "B2"));
            Assert.AreEqual(50.0, Cell(data, "C3"));
            Assert.IsNull(Cell(data, "D2"), "the last column is not copied");
            // Channel 1 fills A to C, and channel 2's columns start 26 on, so its SpotMean lands
            // in AC (index 2 + 26 = 28), holding the first spot's 9.
            Assert.AreEqual(9.0, Cell(data, "AC2"), "channel 2 starts 26 columns on");
            ISheet prm = Sheet(wb, "prm");
            // Row 2 of prm is the Exposure entry, one column per channel: B holds 100 for id 0 and
            // C holds 200 for id 1.
            Assert.AreEqual("Exposure", Cell(prm, "A2"));
            Assert.AreEqual(100.0, Cell(prm, "B2"));
            Assert.AreEqual(200.0, Cell(prm, "C2"));
            Assert.IsTrue(Sheet(wb, "Net Intensity").ForceFormulaRecalculation, "the template's formulas are calculated on opening");
            Assert.AreEqual(wb.GetSheetIndex("Net Intensity"), wb.ActiveSheetIndex);
        }

        [Test]
        public void MultiWorkbookModeWritesOneWorkbookPerWellAndChannel()
        {
            RunPlugins("NO");

            // Multi mode appends the well and channel to the name. B3 is the second spot's BkgMean
            // in ChannelConfig2 (8), and prm B1 reads the channel as the number 2.
            IWorkbook wb = Open(Path.Combine(_dir, "Job1", "Job1_Template_A1_ChannelConfig2.xlsx"));
            Assert.AreEqual(8.0, Cell(Sheet(wb, "Input_Data"), "B3"));
            Assert.AreEqual(2.0, Cell(Sheet(wb, "prm"), "B1"));
            Assert.IsTrue(File.Exists(Path.Combine(_dir, "Job1", "Job1_Template_A1_ChannelConfig1.xlsx")));
        }

        /// <summary>
        /// The reader's scan job finish: the shipped example assay, whose workbook
        /// analysis is active, gets its template filled from the job's wells and its channel's
        /// settings; switched off, no workbook is made.
        /// </summary>
        [Test]
        public void FinishedScanJobGetsTheExampleAssaysWorkbookWhenActive()
        {
            // The whole shipped data folder, with the Example assay and its files, goes into the
            // test folder.
            ShippedData.CopyTo(_dir);
            // SysConfig is global state, and Finish takes its results folder from it.
            Globals.SysConfig = new SystemConfig(_dir, _dir);
            var dataLayer = new DataLayer2(Path.Combine(_dir, "Experiments"), Path.Combine(_dir, "Results"));

            string Finish(string jobId)
            {
                var channel = new SVExperimentChannelResult("A1", "Example", "1");
                foreach (string header in new[] { "PosX", "BkgMean", "SpotMean", "Name" })
                    channel.AddResultItemsHeader(header);
                for (int k = 1; k <= 2; k++)
                {
                    var item = new SVExperimentResultItem(k.ToString());
                    // Two spots: PosX 301 and 302, BkgMean 20.5 and 41, SpotMean 100.25 and 200.5,
                    // names P1 and P2.
                    item.Features.AddRange(new object[] { 300 + k, 20.5 * k, 100.25 * k, "P" + k });
                    channel.AddResultItem(item);
                }
                var well = new SVExperimentResult("A1", "Example");
                well.Add(channel);
                var result = new SVScanJobResult(jobId, "ExampleSlide", DateTime.Now);
                result.ExperimentResults.Add(well);
                // as the reader's scan job finish writes them
                string folder = Path.Combine(Globals.SysConfig.ResultsDestPath, jobId);
                Directory.CreateDirectory(folder);
                result.SaveToXmlFile(Path.Combine(folder, jobId + ".xml"));
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScanJob.xsl"), Path.Combine(folder, jobId + ".xsl"));
                // The finish call builds the workbooks itself; for the Example assay its output is
                // <jobId>_Example.xlsx in the job folder.
                ScanJobWorkbookContext.CreateWorkbooks(jobId, folder, result.ExperimentResults, dataLayer);
                return Path.Combine(folder, jobId + "_Example.xlsx");
            }

            IWorkbook wb = Open(Finish("JobA"));
            ISheet data = Sheet(wb, "Input_Data_A1");
            Assert.AreEqual("ID", Cell(data, "A1"));
            Assert.AreEqual("SpotMean", Cell(data, "D1"));
            // Column A holds the ID and the features follow in header order, so B2 is the first
            // PosX (301) and D3 the second SpotMean, 100.25·2 = 200.5.
            Assert.AreEqual(301.0, Cell(data, "B2"));
            Assert.AreEqual(200.5, Cell(data, "D3"));
            ISheet prm = Sheet(wb, "prm");
            // B1 of prm holds the job ID; row 7 comes from the Example assay's channel settings.
            Assert.AreEqual("JobA", Cell(prm, "B1"));
            Assert.AreEqual("ExposureTimeMs", Cell(prm, "A7"));
            Assert.AreEqual(10.0, Cell(prm, "B7"));

            var assay = new SVXMLConfigFile(Path.Combine(_dir, "Experiments", "Example", "Example.svexp"), "Assay");
            assay.XmlPath = "WorkbookAnalysis";
            // Switching Active off in the copied assay file makes the next finish write no
            // workbook.
            assay.Write("Active", false);
            Assert.IsFalse(File.Exists(Finish("JobB")));
        }
    }
}
