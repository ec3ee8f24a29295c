/*
 * Builds one analysis workbook per scan job. Process transforms the job's XML result with its XSLT
 * into a data workbook and copies the configured template next to it. It then pastes each
 * channel's data range into per-well sheets of the copy, writes the channel parameters, selects
 * the result sheet and saves. Both workbooks are opened in the shared Excel instance, and a
 * failure deletes them and rethrows as SVException.
 */
#region

using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Interop.Excel;
using CYVELIA.AR.PlugIn;
using CYVELIA.AR.PlugIn.Workbook;
using CYVELIA.Lib.Logging;
using CYVELIA.SVLib;
using Workbook.Properties;

#endregion

namespace CYVELIA.WorkbookAnalysis
{
	using Workbook = Microsoft.Office.Interop.Excel.Workbook;

	[Export]
	public class SingleWorkbookAnalysisPlugin : AbstractWorkbookAnalysisPlugin
	{
		#region IPlugin Members

		public override string Text
		{
			get { return "Single Workbook Analysis"; }
		}

		public override Image Icon
		{
			get { return Resources.window_spreadsheet_edit_32x32; }
		}

		public override string Description
		{
			get { return "Perform Single Workbook Analysis"; }
		}

		#endregion

		#region IWorkbookPlugin Members

		protected override bool Process()
		{
			// Requires an item of exact type WorkbookAnalysisConfig among the context's configs.
			WorkbookAnalysisConfig config = _context.PluginConfigs.FirstOrDefault(item => item.GetType() == typeof(WorkbookAnalysisConfig)) as WorkbookAnalysisConfig;
			if (config == null)
			{
				throw new ArgumentNullException("config");
			}
			
			string xmlResultFileName = Path.Combine(_context.ResultWorkbookPath, _context.ScanJobId + ".xml");
			string xslResultFileName = Path.Combine(_context.ResultWorkbookPath, _context.ScanJobId + ".xsl");
			string resultWorkbookFileName = Path.Combine(_context.ResultWorkbookPath, _context.ScanJobId + "_workbook.xml");
			
			string templateWorkbookFileName = Path.Combine(_context.WorkbooksPath, config.TemplateWorkbookName);
			string destinationWorkbookFileName = Path.Combine(_context.ResultWorkbookPath, _context.ScanJobId + "_" + config.TemplateWorkbookName);
			Workbook dataWorkbook = null;
			Workbook resultWorkbook = null;
			try
			{
				// Workbooks left open by an earlier run of the same job are closed first, because
				// the transform and File.Copy below overwrite their files.
				var workbookColl = _excelInstance.Workbooks.Cast<Workbook>();
				dataWorkbook = workbookColl.FirstOrDefault(x => x.Name == _context.ScanJobId + "_workbook.xml");
				if (dataWorkbook != null)
				{
					dataWorkbook.Close();
				}

				resultWorkbook = workbookColl.FirstOrDefault(x => x.Name == _context.ScanJobId + "_" + config.TemplateWorkbookName);
				if (resultWorkbook != null)
				{
					resultWorkbook.Close();
				}

				XmlToWorkbook(xmlResultFileName, xslResultFileName, resultWorkbookFileName);

				Workbooks workbooks = _excelInstance.Workbooks;
				dataWorkbook = ExcelWorkbookHelper.OpenWorkbook(workbooks, resultWorkbookFileName);
				// Copied with overwrite, so each run starts from a fresh template.
				File.Copy(templateWorkbookFileName, destinationWorkbookFileName, true);
				resultWorkbook = ExcelWorkbookHelper.OpenWorkbook(workbooks, destinationWorkbookFileName);

				string startingColumn = GetColumnFromCell(config.PasteStartingCell);
				string startingRow = GetRowFromCell(config.PasteStartingCell);

				var groups = _context.GetWorkbookData();
				foreach (var group in groups)
				{
					for (int i = 0; i < group.Value.Count(); i++)
					{
						var item = group.Value.ElementAt(i);
						string channel = "ChannelConfig" + item.ChannelId;
						Range copyfrom = GetCopyData(item,  dataWorkbook, item.WellId, channel);
						if (copyfrom != null)
						{
							string pasteto = config.PasteWorksheetName + "_" + item.WellId;
							// Each channel in a group gets its own block 26 columns right of the
							// previous one on the well's sheet. Starting at A1, index 0 pastes at
							// A1, 1 at AA1 and 2 at BA1, and the single-cell destination takes the
							// full size of the source.
							string ncolumn = AddOffsetToColumn(startingColumn, 26*i);
							Range copyto = ExcelWorkbookHelper.GetWorksheetRange(resultWorkbook, pasteto, ncolumn + startingRow,
																		  ncolumn + startingRow);
							ExcelWorkbookHelper.Copy(copyfrom, copyto);
						}
					}
				}
				// Parameters come from the first group's channels only; channel i fills column i +
				// 2, so the first channel goes in column B, beside the names in A.
				var channelList = groups.FirstOrDefault().Value.ToList();
				for (int i = 0; i < channelList.Count; i++)
				{
					var item = channelList[i];
					InsertParameterData(item.ChannelId, config, resultWorkbook, i, (i + 2));
				}
				Worksheet wks = ExcelWorkbookHelper.GetWorksheet(resultWorkbook, config.ResultWorksheetName);
				wks.Select(Missing.Value);
				resultWorkbook.Save();
			}
			catch (Exception ex)
			{
				// On any failure both workbooks are closed and their files deleted, and the error
				// gets a message keyed by this class name.
				ExcelWorkbookHelper.DeleteWorkbook(dataWorkbook);
				ExcelWorkbookHelper.DeleteWorkbook(resultWorkbook);
				SVException newEx = ex as SVException ?? new SVException(ex.Message, ex);
				newEx.Data["SingleWorkbookAnalysisPlugin"] = string.Format("Analysis workbook \"{0}\" couldn't be created.", destinationWorkbookFileName);
				throw newEx;
			}
			finally
			{
				// Runs after success and failure alike; a close error is ignored, such as when the
				// catch block already closed the workbook.
				if (dataWorkbook != null && config.KeepDataWorkbookOpen == eActive.NO)
				{
					try
					{
						dataWorkbook.Close();
					}
					catch
					{
					}
				}
			}
			return true;
		}

		#endregion
	}
}
