/*
 * Settings for the workbook analysis plug-ins, kept under the WorkbookAnalysis node of an
 * SVXMLConfigFile. Load reads each key on its own and then lists the template workbooks found in
 * the workbooks folder. Save writes the same keys back. The public properties carry display
 * attributes for a property grid, where ListConverter offers the listed template names for
 * TemplateWorkbookName. Active and UseSingleWorkbook decide which plug-in reports itself loaded.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using CYVELIA.AR.PlugIn.Workbook;
using CYVELIA.SVLib;

#endregion

namespace CYVELIA.WorkbookAnalysis
{
	[Export]
	public class WorkbookAnalysisConfig : IWorkbookPluginConfig
	{
		#region PluginConfig Members

		public void Load(SVXMLConfigFile xmlFile, string workbooksPath)
		{
			// Selects the node that all keys below are read from.
			xmlFile.XmlPath = "WorkbookAnalysis";
			try
			{
				// Each key has its own try block, so a key that fails to read is skipped and the
				// remaining keys are still read.
				xmlFile.Read("Active", out _active, false);
			}
			catch (Exception)
			{
			}
			try
			{
				xmlFile.Read("UseSingleWorkbook", out _useSingleWorkbook, eActive.YES);
			}
			catch (Exception)
			{
			}
			try
			{
				xmlFile.Read("TemplateWorkbookName", out _templateWorkbookName);
			}
			catch (Exception)
			{
			}
			try
			{
				xmlFile.Read("PasteWorksheetName", out _pasteWorksheetName);
			}
			catch (Exception)
			{
			}
			try
			{
				xmlFile.Read("PasteStartingCell", out _pasteStartingCell);
			}
			catch (Exception)
			{
			}
			try
			{
				xmlFile.Read("ParameterWorksheetName", out _parameterWorksheetName);
			}
			catch (Exception)
			{
			}
			try
			{
				xmlFile.Read("ResultWorksheetName", out _resultWorksheetName);
			}
			catch (Exception)
			{
			}
            try
            {
                xmlFile.Read("KeepDataWorkbookOpen", out _keepDataWorkbookOpen, eActive.NO);
            }
            catch (Exception)
            {
            }
			// Rebuilt on every Load from the folder passed in.
			List = WorkbooksGetAll(workbooksPath);
		}

		public void Save(SVXMLConfigFile xmlFile)
		{
			// Writes the same node and keys that Load reads, so a saved file loads back the same
			// settings.
			xmlFile.XmlPath = "WorkbookAnalysis";
			xmlFile.Write("Active", _active);
			xmlFile.Write("UseSingleWorkbook", _useSingleWorkbook);
			xmlFile.Write("TemplateWorkbookName", _templateWorkbookName);
			xmlFile.Write("PasteWorksheetName", _pasteWorksheetName);
			xmlFile.Write("PasteStartingCell", _pasteStartingCell);
			xmlFile.Write("ParameterWorksheetName", _parameterWorksheetName);
			xmlFile.Write("ResultWorksheetName", _resultWorksheetName);
			xmlFile.Write("KeepDataWorkbookOpen", _keepDataWorkbookOpen);
		}

		#endregion


		private bool _active;

		/// <summary>
		/// Initial values that a new object keeps until Load reads the keys.
		/// </summary>
		private string _pasteWorksheetName = "Input_Data";
		private string _pasteStartingCell = "A1";
		private string _parameterWorksheetName = "prm";
		private string _resultWorksheetName = "Net Intensity";
		private eActive _useSingleWorkbook;
		private string _templateWorkbookName;
		private eActive _keepDataWorkbookOpen;


		/// <summary>
		/// Hidden from the property grid; holds the template file names that Load fills and
		/// ListConverter offers.
		/// </summary>
		[Browsable(false)]
		public List<string> List { get; set; }

		/// <summary>
		/// Hidden from the grid; the plug-ins start Excel and report themselves loaded only when
		/// this is true.
		/// </summary>
		[Browsable(false)]
		public bool Active
		{
			get { return _active; }
			set { _active = value; }
		}

		[DisplayName("Use single Workbook")]
		[Description("Use the new format with one single workbook")]
		public eActive UseSingleWorkbook
		{
			get { return _useSingleWorkbook; }
			set { _useSingleWorkbook = value; }
		}

		[TypeConverter(typeof (ListConverter))]
		[DisplayName("Template Workbook Name")]
		[Description("The master template workbook associated with this assay")]
		public string TemplateWorkbookName
		{
			get { return _templateWorkbookName; }
			set { _templateWorkbookName = value; }
		}

		[Description("The name of the worksheet to paste the result data in")]
		[DisplayName("Paste Worksheet Name")]
		public string PasteWorksheetName
		{
			get { return _pasteWorksheetName; }
			set { _pasteWorksheetName = value; }
		}

		[Description("The starting cell to paste the result data in")]
		[DisplayName("Paste Starting Cell")]
		public string PasteStartingCell
		{
			get { return _pasteStartingCell; }
			set { _pasteStartingCell = value; }
		}

		[DisplayName("Parameter Worksheet Name")]
		[Description("The result worksheet to paste parameter data in")]
		public string ParameterWorksheetName
		{
			get { return _parameterWorksheetName; }
			set { _parameterWorksheetName = value; }
		}

		[DisplayName("Result Worksheet Name")]
		[Description("The result worksheet to activate when the data has been filled in")]
		public string ResultWorksheetName
		{
			get { return _resultWorksheetName; }
			set { _resultWorksheetName = value; }
		}

        [DisplayName("Keep Data Workbook Open")]
        [Description("Indicates whether the workbook with the microarray data should be kept open after pasting the data into the result workbook")]
        public eActive KeepDataWorkbookOpen
        {
            get { return _keepDataWorkbookOpen; }
            set { _keepDataWorkbookOpen = value; }
        }

        #region Nested type: ListConverter

        /// <summary>
        /// Offers List as a drop-down of standard values; because GetStandardValuesExclusive is not
        /// overridden, other names can still be typed.
        /// </summary>
        private class ListConverter : TypeConverter
		{
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				// context.Instance is the config shown in the grid, so the choices are that
				// object's List.
				List<string> values = (context.Instance as WorkbookAnalysisConfig).List;
				StandardValuesCollection coll = new StandardValuesCollection(values);
				return coll;
			}
		}

		#endregion

		private List<string> WorkbooksGetAll(string workbooksPath)
		{
			List<string> res = new List<string>();
			// A null, empty or missing folder yields an empty list instead of an error.
			if (string.IsNullOrEmpty(workbooksPath) || !Directory.Exists(workbooksPath))
			{
				return res;
			}

			try
			{
				DirectoryInfo dirInfo = new DirectoryInfo(workbooksPath);
				// The *.xls* pattern matches .xls and longer extensions that start with it, such
				// as .xlsx and .xlsm; only file names, not paths, are stored.
				FileInfo[] fileHandle = dirInfo.GetFiles("*.xls*");
				foreach (FileInfo fileInfo in fileHandle)
				{
					res.Add(fileInfo.Name);
				}
			}
			catch (Exception ex)
			{
				// Errors are only traced, and whatever was collected is still returned.
				Trace.Write("WorkbooksGetAll: " + ex.Message);
			}

			return res;
		}
	}
}
