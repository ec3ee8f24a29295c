// Stand-in for Microsoft Excel's Workbooks collection (COM automation): the workbooks opened from
// files, read with NPOI or, for SpreadsheetML 2003, with SpreadsheetMLReader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    internal class NpoiWorkbooks : Workbooks
    {
        private readonly List<NpoiWorkbook> _open = new List<NpoiWorkbook>();

        /// <summary>
        /// Only Filename counts here: the file is read as it is. A file that is open already gives
        /// the open workbook, as in Excel.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
                             object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter,
                             object Editable, object Notify, object Converter, object AddToMru, object Local,
                             object CorruptLoad)
        {
            string fullName = System.IO.Path.GetFullPath(Filename);
            NpoiWorkbook workbook = _open.FirstOrDefault(x => string.Equals(x.FullName, fullName, StringComparison.OrdinalIgnoreCase));
            if (workbook == null)
            {
                workbook = new NpoiWorkbook(this, fullName);
                _open.Add(workbook);
            }
            return workbook;
        }

        public IEnumerator GetEnumerator()
        {
            return _open.ToList().GetEnumerator();
        }

        internal void Remove(NpoiWorkbook workbook)
        {
            _open.Remove(workbook);
        }

        internal void CloseAll()
        {
            _open.Clear();
        }
    }
}
