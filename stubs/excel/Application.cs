// Stand-in for Microsoft Excel's Application (COM automation), which cannot run here: the workbooks
// it opens are read and written with NPOI (.xls, .xlsx) or read from SpreadsheetML 2003 (.xml).
namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        private readonly NpoiWorkbooks _workbooks = new NpoiWorkbooks();

        public Workbooks Workbooks
        {
            get { return _workbooks; }
        }

        /// <summary>
        /// No window and no user here: these switches only keep the values set.
        /// </summary>
        public bool UserControl { get; set; }

        public bool DisplayAlerts { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Closes every open workbook without saving it.
        /// </summary>
        public void Quit()
        {
            _workbooks.CloseAll();
        }
    }
}
