/*
 * Declares the component's method interface as dispatch-only. Every call goes through
 * IDispatch::Invoke with the member's DispId, so the order of members here does not matter, but
 * each DispId must match the component's. SVCameraCapsXClass repeats these methods with the same
 * DispIds.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace SVCameraCapsXLib {
    [ComImport()]
    [Guid("C0131B4D-9C03-4C8E-A3F1-AB654547CFC6")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DSVCameraCapsX {
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(-552)]
        void AboutBox();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1)]
        void AssignCamera32(int hCamera);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        void UpdateCtrl();
        /// <summary>
        /// Names are marshalled as BSTRs. ShowCapItem also takes an item name inside the group, and
        /// ShowCapItemByID selects the item by a numeric ID instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        void ShowCapGroup([MarshalAs(UnmanagedType.BStr)] string strGroupName, bool bShow);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(4)]
        void ShowCapItem(
            [MarshalAs(UnmanagedType.BStr)] string strGroupName, 
            [MarshalAs(UnmanagedType.BStr)] string strCapName, 
            bool bShow);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        void ShowCapItemByID(int lCapID, bool bShow);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string FormatErrorString([In()] int lErrorCode);
    }
}
