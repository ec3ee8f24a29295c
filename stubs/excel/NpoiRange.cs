// Stand-in for Microsoft Excel's Range (COM automation): a block of cells of one NPOI sheet,
// 0-based inside, addressed 1-based from its top-left cell as in Excel.
using System;
using System.Collections;
using System.Globalization;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    internal class NpoiRange : Range
    {
        private readonly NpoiWorksheet _worksheet;

        internal NpoiRange(NpoiWorksheet worksheet, int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            _worksheet = worksheet;
            FirstRow = firstRow;
            FirstColumn = firstColumn;
            LastRow = lastRow;
            LastColumn = lastColumn;
        }

        internal int FirstRow { get; private set; }
        internal int FirstColumn { get; private set; }
        internal int LastRow { get; private set; }
        internal int LastColumn { get; private set; }

        public Worksheet Worksheet
        {
            get { return _worksheet; }
        }

        /// <summary>
        /// One cell gives its value; more give a 1-based [row, column] array, as Excel does. Setting
        /// writes the value into every cell.
        /// </summary>
        public object Value2
        {
            get
            {
                if (FirstRow == LastRow && FirstColumn == LastColumn)
                {
                    return GetValue(FirstRow, FirstColumn);
                }
                Array values = Array.CreateInstance(typeof (object), new[] {LastRow - FirstRow + 1, LastColumn - FirstColumn + 1}, new[] {1, 1});
                for (int r = FirstRow; r <= LastRow; r++)
                {
                    for (int c = FirstColumn; c <= LastColumn; c++)
                    {
                        values.SetValue(GetValue(r, c), r - FirstRow + 1, c - FirstColumn + 1);
                    }
                }
                return values;
            }
            set
            {
                for (int r = FirstRow; r <= LastRow; r++)
                {
                    for (int c = FirstColumn; c <= LastColumn; c++)
                    {
                        SetValue(r, c, value);
                    }
                }
            }
        }

        /// <summary>
        /// The cell at RowIndex, ColumnIndex (1-based) counted from the top-left cell; it may lie
        /// outside the range.
        /// </summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get { return Cell(RowIndex, ColumnIndex); }
            set { Cell(RowIndex, ColumnIndex).Value2 = value is NpoiRange ? ((NpoiRange) value).Value2 : value; }
        }

        /// <summary>
        /// Copies the values (a formula's calculated value) to Destination's top-left cell onwards.
        /// </summary>
        public object Copy(object Destination)
        {
            NpoiRange dest = (NpoiRange) Destination;
            for (int r = FirstRow; r <= LastRow; r++)
            {
                for (int c = FirstColumn; c <= LastColumn; c++)
                {
                    // Only values go over: formulas arrive as their results and no formatting is
                    // copied, unlike Excel's Copy.
                    dest.SetValue(dest.FirstRow + r - FirstRow, dest.FirstColumn + c - FirstColumn, GetValue(r, c));
                }
            }
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            for (int r = FirstRow; r <= LastRow; r++)
            {
                for (int c = FirstColumn; c <= LastColumn; c++)
                {
                    yield return new NpoiRange(_worksheet, r, c, r, c);
                }
            }
        }

        private NpoiRange Cell(object rowIndex, object columnIndex)
        {
            int r = FirstRow + Convert.ToInt32(rowIndex) - 1;
            int c = FirstColumn + Convert.ToInt32(columnIndex) - 1;
            return new NpoiRange(_worksheet, r, c, r, c);
        }

        private object GetValue(int row, int column)
        {
            IRow sheetRow = _worksheet.Sheet.GetRow(row);
            ICell cell = sheetRow == null ? null : sheetRow.GetCell(column);
            if (cell == null)
            {
                return null;
            }
            // A formula gives the result NPOI has cached, which nothing here recalculates after a
            // write, whereas Excel computes it.
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                // Error cells give null here, whereas Excel returns an error cell's code as an
                // int.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Like a value typed into Excel: text that reads as a number becomes a number, text
        /// starting with '=' a formula.
        /// </summary>
        private void SetValue(int row, int column, object value)
        {
            IRow sheetRow = _worksheet.Sheet.GetRow(row) ?? _worksheet.Sheet.CreateRow(row);
            ICell cell = sheetRow.GetCell(column) ?? sheetRow.CreateCell(column);
            string text = value as string;
            double number;
            if (value == null)
            {
                cell.SetCellType(CellType.Blank);
            }
            else if (value is bool)
            {
                cell.SetCellValue((bool) value);
            }
            else if (text == null)
            {
                cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            else if (text.StartsWith("="))
            {
                cell.SetCellFormula(text.Substring(1));
            }
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                cell.SetCellValue(number);
            }
            else
            {
                cell.SetCellValue(text);
            }
        }
    }
}
