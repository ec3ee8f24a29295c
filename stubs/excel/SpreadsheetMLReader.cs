// Part of the Excel stand-in: reads an XML Spreadsheet 2003 file (what the scan job's .xsl writes
// and Excel opens) into an in-memory NPOI workbook. Only sheet names and cell data are read.
using System.Globalization;
using System.IO;
using System.Xml;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    internal static class SpreadsheetMLReader
    {
        private const string Ns = "urn:schemas-microsoft-com:office:spreadsheet";

        internal static bool IsSpreadsheetML(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName))
            {
                char[] start = new char[64];
                int n = reader.Read(start, 0, start.Length);
                return new string(start, 0, n).TrimStart('\uFEFF', ' ', '\t', '\r', '\n').StartsWith("<");
            }
        }

        internal static IWorkbook Read(string fileName)
        {
            XmlDocument doc = new XmlDocument {XmlResolver = null};
            doc.Load(fileName);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("ss", Ns);

            IWorkbook book = new XSSFWorkbook();
            foreach (XmlElement xmlSheet in doc.SelectNodes("/ss:Workbook/ss:Worksheet", ns))
            {
                ISheet sheet = book.CreateSheet(xmlSheet.GetAttribute("Name", Ns));
                int rowIndex = 0;
                foreach (XmlElement xmlRow in xmlSheet.SelectNodes("ss:Table/ss:Row", ns))
                {
                    // ss:Index (1-based) skips ahead; without it the row follows the one before.
                    rowIndex = Index(xmlRow, rowIndex);
                    IRow row = sheet.CreateRow(rowIndex - 1);
                    int columnIndex = 0;
                    foreach (XmlElement xmlCell in xmlRow.SelectNodes("ss:Cell", ns))
                    {
                        // A cell's ss:MergeAcross is not counted here, so the next cell without
                        // ss:Index goes one column to the right; Excel places that cell after the
                        // merged span.
                        columnIndex = Index(xmlCell, columnIndex);
                        XmlElement data = xmlCell["Data", Ns];
                        if (data == null)
                        {
                            continue;
                        }
                        ICell cell = row.CreateCell(columnIndex - 1);
                        switch (data.GetAttribute("Type", Ns))
                        {
                            case "Number":
                                cell.SetCellValue(double.Parse(data.InnerText, CultureInfo.InvariantCulture));
                                break;
                            case "Boolean":
                                cell.SetCellValue(data.InnerText.Trim() == "1");
                                break;
                            default:
                                // DateTime and Error data are kept as text here, whereas Excel
                                // reads a DateTime cell as a date value.
                                cell.SetCellValue(data.InnerText);
                                break;
                        }
                    }
                }
            }
            return book;
        }

        private static int Index(XmlElement element, int previous)
        {
            string index = element.GetAttribute("Index", Ns);
            return index.Length > 0 ? int.Parse(index, CultureInfo.InvariantCulture) : previous + 1;
        }
    }
}
