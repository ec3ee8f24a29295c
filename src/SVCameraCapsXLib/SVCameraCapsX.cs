/*
 * Wraps a COM component for .NET. SVCameraCapsXClass is imported by its CLSID, so creating it with
 * new activates the COM object. Each extern method is implemented by the runtime, which forwards
 * the call to that object by the DispId it carries. The hidden sink helper receives the
 * component's Exception event callbacks and passes them to a .NET delegate.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace SVCameraCapsXLib {
    /// <summary>
    /// Callback object handed to the component. Its Exception method runs when the event fires and
    /// does nothing while no delegate is attached.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DSVCameraCapsXEvents_SinkHelper : _DSVCameraCapsXEvents {
        public _DSVCameraCapsXEvents_ExceptionEventHandler m_ExceptionDelegate;
        /// <summary>
        /// The constructor sets this to 0, and this class never reads it.
        /// </summary>
        public int m_dwCookie;
        public void Exception(int lErrorCode, string strErrorString) {
            // Because of the null check, an event raised before a handler is attached is dropped
            // without error.
            if ((this.m_ExceptionDelegate != null)) {
                this.m_ExceptionDelegate(lErrorCode, strErrorString);
            }
        }
        internal _DSVCameraCapsXEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_ExceptionDelegate = null;
        }
    }
    /// <summary>
    /// The trailing \0\0 ends the null-separated list of source interfaces, so only
    /// _DSVCameraCapsXEvents is advertised for events.
    /// </summary>
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("207E41C6-9E67-4B6C-A714-F827B1D1C329")]
    [ComSourceInterfaces("SVCameraCapsXLib._DSVCameraCapsXEvents\0\0")]
    public class SVCameraCapsXClass : _DSVCameraCapsX, SVCameraCapsX, _DSVCameraCapsXEvents_Event {
        /// <summary>
        /// None of these methods has a managed body. The runtime routes each call by its DispId, so
        /// these DispIds must match those on _DSVCameraCapsX.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(-552)]
        public virtual extern void AboutBox();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1)]
        public virtual extern void AssignCamera32(int hCamera);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        public virtual extern void UpdateCtrl();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        public virtual extern void ShowCapGroup([MarshalAs(UnmanagedType.BStr)] string strGroupName, bool bShow);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(4)]
        public virtual extern void ShowCapItem(
            [MarshalAs(UnmanagedType.BStr)] string strGroupName, 
            [MarshalAs(UnmanagedType.BStr)] string strCapName, 
            bool bShow);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        public virtual extern void ShowCapItemByID(int lCapID, bool bShow);
        /// <summary>
        /// The error code goes out as a plain int, and the text comes back as a BSTR converted to a
        /// .NET string.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string FormatErrorString([In()] int lErrorCode);
    }
}
