/*
 * Declares the workbook members for closing, saving and naming an open workbook and reaching its
 * sheets.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [Guid("000208DA-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [ComImport]
    public interface _Workbook
    {
        /// <summary>
        /// All three arguments are optional. Without SaveChanges, Excel's usual handling of unsaved
        /// changes applies.
        /// </summary>
        [DispId(277)]
        [LCIDConversion(3)]
        void Close([Optional][MarshalAs(UnmanagedType.Struct)][In] object SaveChanges, [Optional][MarshalAs(UnmanagedType.Struct)][In] object Filename, [Optional][MarshalAs(UnmanagedType.Struct)][In] object RouteWorkbook);

        /// <summary>
        /// FullName includes the path. Name holds only the file name, which is what the plugin
        /// compares when it finds open workbooks.
        /// </summary>
        string FullName
        {
            [DispId(289)]
            [LCIDConversion(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string Name
        {
            [DispId(110)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(283)]
        [LCIDConversion(0)]
        void Save();

        /// <summary>
        /// Sheets includes chart sheets, while Worksheets returns only worksheets.
        /// </summary>
        Sheets Sheets
        {
            [DispId(485)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        Sheets Worksheets
        {
            [DispId(494)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
