/*
 * Declares Excel's cell-range COM interface for late-bound calls through IDispatch. Each member is
 * reached by the dispatch id in its DispId attribute, so those ids, not the names, must match
 * Excel. The Guid and TypeIdentifier let this local declaration be treated as equivalent to
 * Excel's own Range type.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [TypeIdentifier]
    [Guid("00020846-0000-0000-C000-000000000046")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Range : IEnumerable
    {
        /// <summary>
        /// Destination is optional. When it is omitted, Excel copies the range to the clipboard.
        /// </summary>
        [DispId(551)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Copy([Optional][MarshalAs(UnmanagedType.Struct)][In] object Destination);

        /// <summary>
        /// Value2 reads or writes cell values without the Currency and Date conversions that Value
        /// applies. A multi-cell range yields a two-dimensional array.
        /// </summary>
        object Value2
        {
            [DispId(1388)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.PreserveSig)]
            get;

            [DispId(1388)]
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        Worksheet Worksheet
        {
            [DispId(348)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.PreserveSig)]
            get;
        }

        /// <summary>
        /// Dispatch id 0 is the COM default member. Both indexes may be omitted.
        /// </summary>
        [IndexerName("_Default")]
        object this[[Optional][MarshalAs(UnmanagedType.Struct)][In] object RowIndex, [Optional][MarshalAs(UnmanagedType.Struct)][In] object ColumnIndex]
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.PreserveSig)]
            get;

            [DispId(0)]
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [param: In]
            [param: Optional]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
