/*
 * Declares the COM collection of a workbook's sheets, which can be enumerated, counted, indexed
 * and added to.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [TypeIdentifier]
    [Guid("000208D7-0000-0000-C000-000000000046")]
    [ComImport]
    public interface Sheets : IEnumerable
    {
        /// <summary>
        /// LCIDConversion(4) makes the runtime pass a locale id as a fifth argument after Type. All
        /// four declared arguments may be omitted.
        /// </summary>
        [LCIDConversion(4)]
        [DispId(181)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Add([Optional][MarshalAs(UnmanagedType.Struct)][In] object Before, [Optional][MarshalAs(UnmanagedType.Struct)][In] object After, [Optional][MarshalAs(UnmanagedType.Struct)][In] object Count, [Optional][MarshalAs(UnmanagedType.Struct)][In] object Type);

        int Count
        {
            [DispId(118)]
            get;
        }

        /// <summary>
        /// Index takes either a sheet name or a one-based position.
        /// </summary>
        object this[[MarshalAs(UnmanagedType.Struct)][In] object Index]
        {
            [DispId(170)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
    }
}
