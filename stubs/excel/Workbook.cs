// Stand-in for Microsoft Excel's Workbook (COM automation): the workbook type the plug-ins use, over
// the _Workbook members of 054; NpoiWorkbook holds the cells in an NPOI workbook.
using System;
using System.IO;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public interface Workbook : _Workbook
    {
    }

    internal class NpoiWorkbook : Workbook
    {
        private readonly NpoiWorkbooks _owner;
        // A SpreadsheetML (XML) workbook is read only: it is held in an in-memory workbook.
        private readonly bool _readOnly;

        internal NpoiWorkbook(NpoiWorkbooks owner, string fileName)
        {
            _owner = owner;
            FullName = Path.GetFullPath(fileName);
            if (SpreadsheetMLReader.IsSpreadsheetML(FullName))
            {
                Book = SpreadsheetMLReader.Read(FullName);
                _readOnly = true;
            }
            else
            {
                using (FileStream stream = File.OpenRead(FullName))
                {
                    Book = WorkbookFactory.Create(stream);
                }
            }
        }

        internal IWorkbook Book { get; private set; }

        public string FullName { get; private set; }

        public string Name
        {
            get { return Path.GetFileName(FullName); }
        }

        public Sheets Sheets
        {
            get { return new NpoiSheets(this); }
        }

        public Sheets Worksheets
        {
            get { return new NpoiSheets(this); }
        }

        /// <summary>
        /// The saved file asks the spreadsheet program to calculate all formulas when it opens
        /// it (NPOI 2.4.1's evaluator fails at random under Mono).
        /// </summary>
        public void Save()
        {
            if (_readOnly)
            {
                throw new NotSupportedException(string.Format("\"{0}\" is opened read only", Name));
            }
            for (int i = 0; i < Book.NumberOfSheets; i++)
            {
                Book.GetSheetAt(i).ForceFormulaRecalculation = true;
            }
            using (FileStream stream = new FileStream(FullName, FileMode.Create, FileAccess.Write))
            {
                Book.Write(stream);
            }
        }

        /// <summary>
        /// Saves first only when SaveChanges is true, then forgets the workbook.
        /// </summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (SaveChanges is bool && (bool) SaveChanges)
            {
                Save();
            }
            _owner.Remove(this);
        }
    }
}
