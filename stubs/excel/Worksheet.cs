// Stand-in for Microsoft Excel's Worksheet (COM automation): the worksheet type the plug-ins use,
// over the _Worksheet members of 054, on one sheet of an NPOI workbook.
using System.Reflection;
using NPOI.HSSF.UserModel;
using NPOI.SS;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Microsoft.Office.Interop.Excel
{
    public interface Worksheet : _Worksheet
    {
    }

    internal class NpoiWorksheet : Worksheet
    {
        internal NpoiWorksheet(NpoiWorkbook workbook, ISheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
        }

        internal NpoiWorkbook Workbook { get; private set; }

        internal ISheet Sheet { get; private set; }

        public string Name
        {
            get { return Sheet.SheetName; }
            set { Workbook.Book.SetSheetName(Workbook.Book.GetSheetIndex(Sheet), value); }
        }

        /// <summary>
        /// All columns of the sheet.
        /// </summary>
        public Range Columns
        {
            get
            {
                SpreadsheetVersion version = Workbook.Book is HSSFWorkbook ? SpreadsheetVersion.EXCEL97 : SpreadsheetVersion.EXCEL2007;
                return new NpoiRange(this, 0, 0, version.LastRowIndex, version.LastColumnIndex);
            }
        }

        /// <summary>
        /// Cell1 is an address ("B2" or "A1:D11") or a Range; Cell2, when given, is the opposite
        /// corner.
        /// </summary>
        public Range this[object Cell1, object Cell2 = null]
        {
            get
            {
                NpoiRange first = ToRange(Cell1);
                if (Cell2 == null || Cell2 == Missing.Value)
                {
                    return first;
                }
                NpoiRange second = ToRange(Cell2);
                return new NpoiRange(this, first.FirstRow, first.FirstColumn, second.LastRow, second.LastColumn);
            }
        }

        public void Activate()
        {
            Workbook.Book.SetActiveSheet(Workbook.Book.GetSheetIndex(Sheet));
        }

        /// <summary>
        /// Makes the sheet the active and only selected one, so the saved file opens on it.
        /// </summary>
        public void Select(object Replace = null)
        {
            int index = Workbook.Book.GetSheetIndex(Sheet);
            Workbook.Book.SetActiveSheet(index);
            Workbook.Book.SetSelectedTab(index);
        }

        private NpoiRange ToRange(object cell)
        {
            NpoiRange range = cell as NpoiRange;
            if (range != null)
            {
                return range;
            }
            CellRangeAddress address = CellRangeAddress.ValueOf((string) cell);
            return new NpoiRange(this, address.FirstRow, address.FirstColumn, address.LastRow, address.LastColumn);
        }
    }
}
