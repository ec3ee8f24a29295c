/*
 * Declares the worksheet members for activating, selecting, renaming and addressing its cells.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [TypeIdentifier]
    [ComImport]
    [Guid("000208D8-0000-0000-C000-000000000046")]
    public interface _Worksheet
    {
        [DispId(304)]
        [LCIDConversion(0)]
        void Activate();

        Range Columns
        {
            [DispId(241)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        string Name
        {
            [DispId(110)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;

            // Setting Name renames the sheet in the workbook.
            [DispId(110)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        /// <summary>
        /// IndexerName makes this indexer appear as a property named Range. Cell2 is optional, so a
        /// single cell or an A1-style reference in Cell1 is enough.
        /// </summary>
        [IndexerName("Range")]
        Range this[[MarshalAs(UnmanagedType.Struct)][In] object Cell1, [Optional][MarshalAs(UnmanagedType.Struct)][In] object Cell2]
        {
            [DispId(197)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Replace is optional. The plugin passes Missing.Value to omit it.
        /// </summary>
        [DispId(235)]
        [LCIDConversion(1)]
        void Select([Optional][MarshalAs(UnmanagedType.Struct)][In] object Replace);
    }
}
