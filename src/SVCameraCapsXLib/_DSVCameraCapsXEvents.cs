/*
 * Describes the component's outgoing event interface and the delegate type that .NET handlers use
 * for its single Exception event.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace SVCameraCapsXLib {
    [ComImport()]
    [Guid("723A9CF5-92FB-4958-868A-B75578E9650C")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DSVCameraCapsXEvents {
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [TypeLibFunc(TypeLibFuncFlags.FSource)]
        [DispId(1)]
        void Exception(
            int lErrorCode, 
            [MarshalAs(UnmanagedType.BStr)] string strErrorString);
    }
    /// <summary>
    /// Its parameters mirror Exception exactly, which lets the sink helper pass the code and text
    /// straight through.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DSVCameraCapsXEvents_ExceptionEventHandler(
        int lErrorCode, 
        [MarshalAs(UnmanagedType.BStr)] string strErrorString);
}
