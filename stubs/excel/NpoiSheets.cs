// Stand-in for Microsoft Excel's Sheets collection (COM automation): the sheets of an NPOI
// workbook, by 1-based position or by name.
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    internal class NpoiSheets : Sheets
    {
        // Excel's error for an unknown sheet name or position.
        private const int DISP_E_BADINDEX = unchecked((int) 0x8002000B);

        private readonly NpoiWorkbook _workbook;

        internal NpoiSheets(NpoiWorkbook workbook)
        {
            _workbook = workbook;
        }

        public int Count
        {
            get { return _workbook.Book.NumberOfSheets; }
        }

        public object this[object Index]
        {
            get
            {
                string name = Index as string;
                ISheet sheet = null;
                if (name != null)
                {
                    sheet = _workbook.Book.GetSheet(name);
                }
                else if ((int) Index >= 1 && (int) Index <= Count)
                {
                    sheet = _workbook.Book.GetSheetAt((int) Index - 1);
                }
                if (sheet == null)
                {
                    throw new COMException("Invalid index.", DISP_E_BADINDEX);
                }
                return new NpoiWorksheet(_workbook, sheet);
            }
        }

        /// <summary>
        /// Adds Count (default 1) empty worksheets before the Before sheet, after the After sheet,
        /// or else before the active sheet; returns the last one added.
        /// </summary>
        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            IWorkbook book = _workbook.Book;
            int count = Count is int ? (int) Count : 1;
            NpoiWorksheet added = null;
            for (int i = 0; i < count; i++)
            {
                int position = After is NpoiWorksheet
                                   ? book.GetSheetIndex(((NpoiWorksheet) After).Sheet) + 1
                                   : Before is NpoiWorksheet ? book.GetSheetIndex(((NpoiWorksheet) Before).Sheet) : book.ActiveSheetIndex;
                int number = book.NumberOfSheets + 1;
                while (book.GetSheet("Sheet" + number) != null)
                {
                    number++;
                }
                ISheet sheet = book.CreateSheet("Sheet" + number);
                book.SetSheetOrder(sheet.SheetName, position);
                added = new NpoiWorksheet(_workbook, sheet);
                After = added;
            }
            return added;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return new NpoiWorksheet(_workbook, _workbook.Book.GetSheetAt(i));
            }
        }
    }
}
