/*
 * Process looks up the WorkbookAnalysisConfig among the plugin configs and builds a data workbook
 * from the scan job's XML file and stylesheet. It opens that workbook in the shared Excel
 * instance. For each named group of workbook data, and for each item in it, it copies the template
 * workbook to a file named after the group and channel, opens the copy and pastes the item's
 * source range at the configured cell. It then inserts parameter data and selects the result
 * sheet. Every opened copy is saved only after all items are done. On any failure, every workbook
 * opened so far is deleted and the error is rethrown as an SVException.
 */
#region "using statements"
using System.ComponentModel.Composition;
using System.Reflection;
using Workbook.Properties;
#endregion
#region "using statements"
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;

using Microsoft.Office.Interop.Excel;

using CYVELIA.SVLib;
using CYVELIA.AR.PlugIn;
using CYVELIA.AR.PlugIn.Workbook;

using Excel = Microsoft.Office.Interop.Excel;
#endregion

namespace CYVELIA.WorkbookAnalysis
{
    [Export]
    public class WorkbookAnalysisPlugin : AbstractWorkbookAnalysisPlugin
    {
        public override string Text
        {
            get { return "Workbook Analysis"; }
        }

        public override System.Drawing.Image Icon
        {
            get { return Resources.window_spreadsheet_edit_32x32; }
        }

        public override string Description
        {
            get { return "Perform Workbook Analysis"; }
        }

        protected override bool Process()
        {
            // The match is on the exact runtime type, so an instance of a subclass of
            // WorkbookAnalysisConfig would not be found.
            WorkbookAnalysisConfig config = _context.PluginConfigs.FirstOrDefault(item => item.GetType() == typeof(WorkbookAnalysisConfig)) as WorkbookAnalysisConfig;

            if (config == null)
            {
                // This check runs before the try, so the catch and finally below can rely on
                // config being non-null.
                throw new ArgumentNullException("config");
            }

            // For ResultWorkbookPath "R" and ScanJobId "42", these three paths are "R\42.xml",
            // "R\42.xsl" and "R\42_workbook.xml".
            string xmlFilePath = Path.Combine(_context.ResultWorkbookPath, _context.ScanJobId + ".xml");
            string stylesheetFilePath = Path.Combine(_context.ResultWorkbookPath, _context.ScanJobId + ".xsl");
            string dataWorkbookPath = Path.Combine(_context.ResultWorkbookPath, _context.ScanJobId + "_workbook.xml");
            // This is declared outside the try so the catch can name the last analysis workbook
            // attempted. It stays empty if the failure happens before the first copy.
            string analysisWorkbookPath = "";

            Excel.Workbook dataWorkbook = null;
            // The dictionary is keyed by full path, so a repeated path replaces the earlier entry.
            Dictionary<string, Excel.Workbook> analysisWorkbooks = new Dictionary<string, Excel.Workbook>();

            try
            {
                // The Cast query is deferred, so each FirstOrDefault on it re-reads Excel's
                // current collection, including the lookup inside the loop.
                IEnumerable<Excel.Workbook> workbooks;

                // Close the data workbook if it's already open
                workbooks = _excelInstance.Workbooks.Cast<Excel.Workbook>();
                dataWorkbook = workbooks.FirstOrDefault(x => x.Name == _context.ScanJobId + "_workbook.xml");

                if (dataWorkbook != null)
                {
                    // An open copy is closed first so XmlToWorkbook can regenerate the file and
                    // the reopen below loads the new content.
                    dataWorkbook.Close();
                }

                XmlToWorkbook(xmlFilePath, stylesheetFilePath, dataWorkbookPath);

                Excel.Workbooks Workbooks = _excelInstance.Workbooks;

                dataWorkbook = ExcelWorkbookHelper.OpenWorkbook(Workbooks, dataWorkbookPath);

                Dictionary<string, IEnumerable<WorkbookDataItem>> WorkbookData = _context.GetWorkbookData();

                foreach (KeyValuePair<string, IEnumerable<WorkbookDataItem>> item in WorkbookData)
                {
                    string name = item.Key;
                    string analysisWorkbookTemplatePath = Path.Combine(_context.WorkbooksPath, config.TemplateWorkbookName);

                    // Count() and ElementAt(i) may walk the sequence again on each pass. The index
                    // i also goes to InsertParameterData.
                    for (int i = 0; i < item.Value.Count(); i++)
                    {
                        WorkbookDataItem anItem = item.Value.ElementAt(i);
                        string channelConfigValue = "ChannelConfig" + anItem.ChannelId;

                        // For TemplateWorkbookName "Template.xlsx", group "A" and ChannelId 3,
                        // extn is ".xlsx" and the copy is "R\42_Template_A_ChannelConfig3.xlsx". A
                        // name without a dot makes index -1, and Substring then throws.
                        int index = config.TemplateWorkbookName.LastIndexOf(".");
                        string extn = config.TemplateWorkbookName.Substring(index);
                        string analysisWorkbookTemplateDestFileName = config.TemplateWorkbookName.Replace(extn, "_" + name + "_" + channelConfigValue + extn);
                        analysisWorkbookPath = Path.Combine(_context.ResultWorkbookPath, _context.ScanJobId + "_" + analysisWorkbookTemplateDestFileName);

                        // Close the analysis workbook if it's already open
                        Excel.Workbook analysisWorkbook = workbooks.FirstOrDefault(x => x.Name == _context.ScanJobId + "_" + analysisWorkbookTemplateDestFileName);
                        if (analysisWorkbook != null)
                        {
                            analysisWorkbook.Close();
                        }

                        // The copy must come after the close above. The overwrite flag replaces
                        // output from an earlier run.
                        File.Copy(analysisWorkbookTemplatePath, analysisWorkbookPath, true);

                        // The workbook is opened and recorded before GetCopyData, so it is saved
                        // or deleted even when no source data exists.
                        analysisWorkbooks[analysisWorkbookPath] = ExcelWorkbookHelper.OpenWorkbook(Workbooks, analysisWorkbookPath);

                        Range sourceRange = GetCopyData(anItem, dataWorkbook, name, channelConfigValue);

                        if (sourceRange != null)
                        {
                            analysisWorkbook = analysisWorkbooks[analysisWorkbookPath];
                            // The same cell is passed as both corners, giving a single-cell paste
                            // anchor.
                            Range destinationRange = ExcelWorkbookHelper.GetWorksheetRange(analysisWorkbook, config.PasteWorksheetName, config.PasteStartingCell, config.PasteStartingCell);

                            ExcelWorkbookHelper.Copy(sourceRange, destinationRange);

                            InsertParameterData(anItem.ChannelId, config, analysisWorkbook, i, 2);

                            _Worksheet resultSheet = ExcelWorkbookHelper.GetWorksheet(analysisWorkbook, config.ResultWorksheetName);
                            // Missing.Value leaves Select's optional Replace argument at Excel's
                            // default.
                            resultSheet.Select(Missing.Value);
                        }
                    }
                }

                foreach (Excel.Workbook analysisWorkbook in analysisWorkbooks.Values)
                {
                    analysisWorkbook.Save();
                }
            }
            catch (Exception e)
            {
                // Delete the workbooks created so far
                ExcelWorkbookHelper.DeleteWorkbook(dataWorkbook);

                foreach (Excel.Workbook analysisWorkbook in analysisWorkbooks.Values)
                {
                    ExcelWorkbookHelper.DeleteWorkbook(analysisWorkbook);
                }

                // An SVException is reused as it is. Any other exception is wrapped, with the
                // original kept as the inner exception.
                SVException ex = e as SVException ?? new SVException(e.Message, e);

                ex.Data["WorkbookAnalysisPlugin"] = string.Format("Analysis workbook \"{0}\" couldn't be created.", analysisWorkbookPath);
                throw ex;
            }
            finally
            {
                if (dataWorkbook != null && config.KeepDataWorkbookOpen == eActive.NO)
                {
                    try
                    {
                        // A failing close is swallowed so it cannot replace the returned result or
                        // the exception rethrown above.
                        dataWorkbook.Close();
                    }
                    catch
                    {
                    }
                }
            }
            return true;
        }
    }
}
