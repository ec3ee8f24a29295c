/*
 * Declares Excel's collection of open workbooks. It is enumerable, which is how the plugin finds
 * an open workbook by Name, and it is used to open files.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [DefaultMember("_Default")]
    [TypeIdentifier]
    [Guid("000208DB-0000-0000-C000-000000000046")]
    [ComImport]
    public interface Workbooks : IEnumerable
    {
        /// <summary>
        /// Only Filename is required, and each omitted optional argument takes Excel's default.
        /// LCIDConversion(15) places a locale id after all fifteen declared parameters.
        /// </summary>
        [LCIDConversion(15)]
        [DispId(1923)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Workbook Open([MarshalAs(UnmanagedType.BStr)][In] string Filename, [Optional][MarshalAs(UnmanagedType.Struct)][In] object UpdateLinks, [Optional][MarshalAs(UnmanagedType.Struct)][In] object ReadOnly, [Optional][MarshalAs(UnmanagedType.Struct)][In] object Format, [Optional][MarshalAs(UnmanagedType.Struct)][In] object Password, [Optional][MarshalAs(UnmanagedType.Struct)][In] object WriteResPassword, [Optional][MarshalAs(UnmanagedType.Struct)][In] object IgnoreReadOnlyRecommended, [Optional][MarshalAs(UnmanagedType.Struct)][In] object Origin, [Optional][MarshalAs(UnmanagedType.Struct)][In] object Delimiter, [Optional][MarshalAs(UnmanagedType.Struct)][In] object Editable, [Optional][MarshalAs(UnmanagedType.Struct)][In] object Notify, [Optional][MarshalAs(UnmanagedType.Struct)][In] object Converter, [Optional][MarshalAs(UnmanagedType.Struct)][In] object AddToMru, [Optional][MarshalAs(UnmanagedType.Struct)][In] object Local, [Optional][MarshalAs(UnmanagedType.Struct)][In] object CorruptLoad);
    }
}
