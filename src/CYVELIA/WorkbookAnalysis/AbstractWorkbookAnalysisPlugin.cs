/*
 * Base class for the Excel workbook analysis plug-ins, plus a helper class for Excel automation.
 * Load finds the WorkbookAnalysisConfig and, when it is active, starts one Excel Application. That
 * Application is held in a static field, so every plug-in instance shares it. CreateWorkbook
 * stores the context in another static field and calls the subclass's Process with Excel hidden,
 * then shows Excel again. Subclasses use the protected helpers to turn XML into a workbook through
 * XSLT, split cell references, shift column letters, and pull data ranges and parameters into
 * sheets. ExcelWorkbookHelper opens, finds or adds, copies and deletes workbooks and sheets.
 */
#region

using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using Microsoft.Office.Interop.Excel;
using CYVELIA.AR.PlugIn;
using CYVELIA.AR.PlugIn.Workbook;
using CYVELIA.Lib.Logging;
using CYVELIA.SVLib;

#endregion

namespace CYVELIA.WorkbookAnalysis
{
	using Workbook = Microsoft.Office.Interop.Excel.Workbook;

	public abstract class AbstractWorkbookAnalysisPlugin : IWorkbookPlugin
	{
		private const int NewLetterDistance = 26;
		/// <summary>
		/// Index 0 holds Z so that a remainder of 0 in ConvertFromDecimal yields Z, and A to Z sit
		/// at 1 to 26: bijective base 26, where A is 1, Z is 26 and AA is 27.
		/// </summary>
		private const string Characters = "ZABCDEFGHIJKLMNOPQRSTUVWXYZ";
		
		/// <summary>
		/// Static, so all plug-in instances and subclasses share it; Load creates it only once and
		/// Unload quits it.
		/// </summary>
		protected static Application _excelInstance;
		protected static IWorkbookContext _context;
		private WorkbookAnalysisConfig _config;

		#region IPlugin Members

		public abstract string Text { get; }

		public abstract Image Icon { get; }

		public abstract string Description { get; }

		public bool Load(System.Collections.Generic.IEnumerable<IPluginConfig> configs)
		{
			try
			{
				if (configs != null)
				{
					// Only an item whose exact runtime type is WorkbookAnalysisConfig matches, and
					// the first such item wins.
					_config =
						configs.FirstOrDefault(item => item.GetType() == typeof (WorkbookAnalysisConfig)) as
						WorkbookAnalysisConfig;

					if (_config != null && _config.Active)
					{
						if (_excelInstance == null)
						{
							_excelInstance = new Application();
						}
						// Turns off user control and Excel's alert dialogs so the automated calls
						// are not held up by prompts.
						_excelInstance.UserControl = false;
						_excelInstance.DisplayAlerts = false;
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are only logged; Load still returns whatever Loaded reports.
				SVLogger.Error(ex.ToString());
			}

			return Loaded;
		}

		public bool Unload()
		{
			try
			{
				if (_excelInstance != null)
				{
					// Errors while quitting are ignored, and Unload always reports success.
					_excelInstance.Quit();
				}
			}
			catch (Exception)
			{
			}

			return true;
		}

		public void CreateWorkbook(IWorkbookContext context)
		{
			_context = context;
			try
			{
				try
				{
					// Excel stays hidden while Process fills the workbooks; the finally block
					// shows it again whether Process succeeded or threw.
					_excelInstance.Visible = false;
					Process();
				}
				catch (Exception ex)
				{
					SVException ex1 = ex as SVException;
					if (ex1 != null)
					{
						// The Data entry keyed by the class name carries a hint for the user: an
						// inner IOException means the file is held open elsewhere, and anything
						// else points at the configuration.
						ex1.Data["AbstractWorkbookAnalysisPlugin"] = ex1.InnerException is IOException
						                                             	? "Please close already opened workbook."
						                                             	: "Workbook can not be created or opened, please check workbook configuration.";
					}
					SVLogger.Error(ex.ToString());
					if (ex.InnerException != null)
					{
						SVLogger.Error(ex.InnerException + "\n" + ex.StackTrace);
					}
					throw;
				}
			}
			finally
			{
				try
				{
					_excelInstance.Visible = true;
				}
				catch (System.Runtime.InteropServices.COMException ex)
				{
					// A COM failure here is taken to mean Excel is missing; an exception thrown
					// from finally replaces any exception still propagating from the try block.
					SVException newex = new SVException(ex.Message, ex);
					newex.Data["AbstractWorkbookAnalysisPlugin"] =
						"Microsoft Excel does not seem to be installed or activated on this computer.";
					SVLogger.Error(newex.ToString());
					throw newex;
				}
			}
		}

		public bool Loaded
		{
			get
			{
				// True only with an Excel instance and an active config, and only in the matching
				// mode: WorkbookAnalysisPlugin itself loads when UseSingleWorkbook is NO, and any
				// other subclass loads when it is not NO.
				return _excelInstance != null && _config.Active &&
				       (_config.UseSingleWorkbook == eActive.NO) == (GetType() == typeof (WorkbookAnalysisPlugin));
			}
		}

		#endregion

		protected abstract bool Process();

		protected void XmlToWorkbook(string resultXmlFile, string resultXslFile, string workbookFile)
		{
			// Runs the XSLT stylesheet over the XML file and writes the output, with an XML
			// declaration, to workbookFile.
			XmlWriterSettings settings = new XmlWriterSettings {OmitXmlDeclaration = false};
			using (XmlWriter writer = XmlWriter.Create(workbookFile, settings))
			{
				using (XmlReader reader = XmlReader.Create(resultXmlFile))
				{
					XslCompiledTransform xslt = new XslCompiledTransform();
					xslt.Load(resultXslFile);

					xslt.Transform(reader, writer);
				}
			}
		}

		protected string GetColumnFromCell(string cell)
		{
			string res = "";
			char[] charArr = cell.ToCharArray();
			foreach (char ch in charArr)
			{
				// Keeps every character from 'A' through 'z' in order, so "AB12" gives "AB";
				// lower-case letters pass too.
				if (ch >= 'A' && ch <= 'z')
				{
					res += ch;
				}
			}
			return res;
		}

		protected string GetRowFromCell(string cell)
		{
			string res = "";
			char[] charArr = cell.ToCharArray();
			foreach (char ch in charArr)
			{
				// Keeps digits only, so "AB12" gives "12"; a reference with no digits gives an
				// empty string.
				if (ch >= '0' && ch <= '9')
				{
					res += ch;
				}
			}
			return res;
		}

		protected string AddOffsetToColumn(string column, int offset)
		{
			// "A" is 1, plus an offset of 26 gives 27, which converts back to "AA".
			int val = ConvertToDecimal(column);
			val += offset;
			string res = ConvertFromDecimal(val);
			return res;
		}

		private int ConvertToDecimal(string value)
		{
			StringBuilder svr = new StringBuilder(value);
			int ln = 0, ul = 0;
			while (svr.Length > 0)
			{
				// Searching from index 1 maps Z to 26 rather than to index 0. Letters are weighted
				// by powers of 26 from the right, so "AB" is 1*26 + 2 = 28, and an empty string
				// gives 0; only upper-case A to Z are found.
				int l = Array.IndexOf(Characters.ToCharArray(), svr[svr.Length - 1], 1);
				ul += l*(int) Math.Pow(NewLetterDistance, ln);
				svr.Length -= 1;
				++ln;
			}

			return ul;
		}

		private string ConvertFromDecimal(int value)
		{
			StringBuilder str = new StringBuilder();
			// The remainder picks the last letter, and the value is decremented before dividing.
			// For 27: 27 % 26 = 1 gives A, then (27-1)/26 = 1 gives A, so "AA". For 26: remainder
			// 0 gives Z and 25/26 = 0 ends the loop. Zero or negative values give an empty string.
			for (; value > 0; --value, value /= NewLetterDistance)
			{
				int l = value%NewLetterDistance;
				str.Insert(0, Characters[l]);
			}

			return str.ToString();
		}

		protected Range GetCopyData(WorkbookDataItem dataItem, Workbook workbook, string wellId, string channel)
		{
			// An item with no rows or no columns has nothing to copy, and callers skip a null
			// range.
			if (dataItem.Columns == 0 || dataItem.Rows == 0)
				return null;
			// The range spans Columns - 1 columns from A and Rows + 1 rows from row 1, so 5
			// columns and 10 rows give A1:D11. The sheet wellId_channel is added if the data
			// workbook lacks it.
			int coffset = Math.Max(0, dataItem.Columns - 2);
			string lcol = AddOffsetToColumn("A", coffset);
			int lrow = Math.Max(1, dataItem.Rows + 1);
			Range data = ExcelWorkbookHelper.GetWorksheetRange(workbook, wellId + "_" + channel, "A" + 1, lcol + lrow);

			return data;
		}

		/// <summary>
		/// Writes the context's parameters of the channel, one per row from row 1: the name in
		/// column A, the value in the given column (1-based) of the parameter worksheet.
		/// </summary>
		protected void InsertParameterData(string channelId, WorkbookAnalysisConfig config, Workbook workbook, int index, int column)
		{
			Worksheet sheet = ExcelWorkbookHelper.GetWorksheet(workbook, config.ParameterWorksheetName);
			// Range indexing from A1 is 1-based, so origin[1, 1] is A1. Each call rewrites the
			// names in column A.
			Range origin = sheet["A1", Missing.Value];
			int row = 1;
			foreach (var parameter in _context.GetParameters(channelId, index))
			{
				origin[row, 1] = parameter.Key;
				origin[row, column] = parameter.Value;
				row++;
			}
		}
	}

	internal static class ExcelWorkbookHelper
	{
		internal static Workbook OpenWorkbook(Workbooks workbooks, string workbookFileName)
		{
			// ReadOnly (third argument) and Notify (eleventh) are false, and every other option is
			// left to Excel's default.
			Workbook workbook = workbooks.Open
				(
					workbookFileName,
					Missing.Value,
					false,
					Missing.Value,
					Missing.Value,
					Missing.Value,
					Missing.Value,
					Missing.Value,
					Missing.Value,
					Missing.Value,
					false,
					Missing.Value,
					Missing.Value,
					Missing.Value,
					Missing.Value
				);
			if (workbook == null)
			{
				throw new SVException(string.Format("Workbook \"{0}\" can't be opened", workbookFileName));
			}
			return workbook;
		}

		/// <summary>
		/// The worksheet of that name; a missing one is added after the last sheet.
		/// </summary>
		internal static Worksheet GetWorksheet(Workbook workbook, string worksheetName)
		{
			Sheets sheets = workbook.Worksheets;
			for (int i = 1; i <= sheets.Count; i++)
			{
				Worksheet sheet = (Worksheet) sheets[i];
				// Names are compared with ==, an exact, case-sensitive match.
				if (sheet.Name == worksheetName)
				{
					return sheet;
				}
			}
			Worksheet added = (Worksheet) sheets.Add(Missing.Value, sheets[sheets.Count], Missing.Value, Missing.Value);
			added.Name = worksheetName;
			return added;
		}

		internal static Range GetWorksheetRange(Workbook workbook, string worksheetName, string cell1, string cell2)
		{
			return GetWorksheet(workbook, worksheetName)[cell1, cell2];
		}

		internal static void Copy(Range source, Range dest)
		{
			// At most two attempts: the first failure retries at once, and the second is wrapped
			// with both sheet names.
			int numberOfTries = 2;
			while (true)
			{
				try
				{
					source.Copy(dest);
					break;
				}
				catch (Exception ex)
				{
					if (--numberOfTries > 0)
					{
						continue;
					}
					throw new SVException(string.Format("Error during copying of sorce worksheet \"{0}\" to destination worksheet \"{1}\" ", source.Worksheet.Name, dest.Worksheet.Name), ex);
				}
			}
		}

		internal static void DeleteWorkbook(Workbook workbook)
		{
			try
			{
				if (workbook != null)
				{
					// Read before Close because the closed workbook can no longer be queried; a
					// null workbook does nothing, and failures while closing or deleting are
					// ignored.
					string fileName = workbook.FullName;
					workbook.Close(Missing.Value, Missing.Value, Missing.Value);
					File.Delete(fileName);
				}
			}
			catch
			{
			}
		}
	}
}
