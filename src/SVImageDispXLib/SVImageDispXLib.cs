/*
 * Exposes a COM-created display control to managed code and sends its events back to managed
 * delegates. SVImageDispXClass has no managed bodies: the runtime supplies each extern method and
 * forwards the call to the underlying COM object. Events flow the other way. The control calls
 * methods on a _DSVImageDispXEvents_SinkHelper, which hands each call to the matching delegate
 * field when one is set and otherwise drops it. The sink's delegates and cookie are public fields,
 * so whatever connects a sink must assign the handlers before events arrive, or those events are
 * lost.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SVImageDispXLib {
/// <summary>
/// ComImport makes `new` create the COM object named by the Guid rather than a managed instance.
/// ClassInterfaceType.None means callers reach it only through the interfaces it implements. The
/// ComSourceInterfaces string is a list of event interfaces separated by nulls and ended by a
/// double null; here it lists the single interface the sink helper implements.
/// </summary>
[ComImport, ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("SVImageDispXLib._DSVImageDispXEvents\0\0"), TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl), Guid("C5D14812-2AF8-4C99-9AA0-3C91CC842D2B")]
public class SVImageDispXClass : _DSVImageDispX, SVImageDispX, _DSVImageDispXEvents_Event {
/// <summary>
/// Negative dispatch IDs are reserved by OLE for standard members, so this one must keep its value
/// for hosts to find the about box.
/// </summary>
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(-552)]public extern virtual void AboutBox();
/// <summary>
/// PreserveSig keeps the declared signature, so each int here comes back as the method's own
/// result. It is not a hidden HRESULT that gets turned into an exception.
/// </summary>
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]public extern virtual int UpdateCtrl();
/// <summary>
/// The image arrives as a 32-bit int value, so the caller's value is passed through with no
/// conversion.
/// </summary>
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]public extern virtual int AssignImage32(int hImage);
/// <summary>
/// A ref byte is marshalled as a pointer. Passing the first element of a buffer gives the native
/// side that buffer's address, but only while the call runs.
/// </summary>
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(4)]public extern virtual int AssignImageObj(ref Byte pImgObj);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(5)]public extern virtual int SetOptimizationMode(int lMode);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(6)]public extern virtual int SetZoom(double dZoomFactor, int lZoomPosX, int lZoomPosY);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(7)]public extern virtual int SetZoomPortrait();
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(9)]public extern virtual int ShowGOOs(bool bShow);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(10)]public extern virtual int SetFalseColorMode(int lMode);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(11)]public extern virtual int GetOptimizationMode();
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(12)]public extern virtual int GetFalseColorMode();
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(13)]public extern virtual double GetZoomFactor();
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(14)]public extern virtual bool IsShowGOOs();
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(15)]public extern virtual int SetMouseLBtnAction(int lAction);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(16)]public extern virtual int SetMouseRBtnAction(int lAction);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(17)]public extern virtual int SetMouseWheelAction(int lAction);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(18)]public extern virtual int GetMouseLBtnAction();
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(19)]public extern virtual int GetMouseRBtnAction();
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(20)]public extern virtual int GetMouseWheelAction();
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(21)]public extern virtual int ShowInfoText(bool bShow);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(22)]public extern virtual bool IsShowInfoText();
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(23)]public extern virtual int ShowUserLimitCtrls(bool bShow);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(24)]public extern virtual bool IsShowUserLimitCtrls();
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(25)]public extern virtual int ShowOptimizationCombo(bool bShow);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(26)]public extern virtual bool IsShowOptimizationCombo();
/// <summary>
/// OLE_COLOR values are 32-bit and ordered 0x00BBGGRR for plain colors, so pure red is 0x000000FF,
/// not 0xFF0000.
/// </summary>
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(27)]public extern virtual int AddIGOORect(int lPosX, int lPosY, int lWidth, int lHeight, [In, ComAliasName("stdole.OLE_COLOR")] uint BorderColor, int lBorderWidth, [In, ComAliasName("stdole.OLE_COLOR")] uint FillColor);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(28)]public extern virtual int RemoveIGOO(int llID);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(29)]public extern virtual int AddIGOOLine(int lPt1X, int lPt1Y, int lPt2X, int lPt2Y, [In, ComAliasName("stdole.OLE_COLOR")] uint LineColor, int lLineWidth);
/// <summary>
/// UnmanagedType.Struct marshals the result as a VARIANT, so the managed object's runtime type
/// depends on what the control puts in it and must be checked before casting.
/// </summary>
[ return:MarshalAs(UnmanagedType.Struct)]
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(30)]public extern virtual object GetIGOOVertices(int lID);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(31)]public extern virtual int RemoveAllIGOOs();
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(32)]public extern virtual int ShowIGOOs(bool bShow);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(33)]public extern virtual bool IsShowIGOOs();
/// <summary>
/// vaVertices is converted to a VARIANT on the way in, so the managed array or value passed must be
/// a type COM can express.
/// </summary>
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(34)]public extern virtual int AddUserIGOO([MarshalAs(UnmanagedType.Struct), In] object vaVertices, int hPrivate, bool bUserControlledInteractivePts);
/// <summary>
/// Unlike its neighbours, this returns void, so a caller gets no result code to check after moving
/// a vertex.
/// </summary>
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(35)]public extern virtual void UserIGOOUpdateVertex(int lID, int lIdx, int lNewPosX, int lNewPosY);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(36)]public extern virtual int AddIGOOCrossHairs(int lCenterX, int lCenterY, int lSize, [In, ComAliasName("stdole.OLE_COLOR")] uint LineColor, int lLineWidth);
[PreserveSig, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(37)]public extern virtual int SetGlobalIGOOFeatures(int lIPtDrawRadius, int lIPtMinHitTestRadius, [In, ComAliasName("stdole.OLE_COLOR")] uint IPtFillColor, [In, ComAliasName("stdole.OLE_COLOR")] uint IPtBorderColor, bool bResizeOnZoom);
}

/// <summary>
/// Each method forwards one incoming event to its delegate only if that delegate is non-null. This
/// lets a sink exist with any subset of handlers attached.
/// </summary>
[ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]public sealed class _DSVImageDispXEvents_SinkHelper : _DSVImageDispXEvents {
public _DSVImageDispXEvents_ExceptionEventHandler m_ExceptionDelegate = null;
public _DSVImageDispXEvents_MouseClickEventHandler m_MouseClickDelegate = null;
public _DSVImageDispXEvents_IGOOInteractionEventHandler m_IGOOInteractionDelegate = null;
public _DSVImageDispXEvents_UserIGOODrawEventHandler m_UserIGOODrawDelegate = null;
public _DSVImageDispXEvents_UserIGOOMoveEventHandler m_UserIGOOMoveDelegate = null;
/// <summary>
/// This field starts at 0 and is never changed inside this class; only code that holds the sink can
/// store a different value.
/// </summary>
public int m_dwCookie = 0;
/// <summary>
/// The handler runs synchronously inside the incoming call, so an exception it throws leaves this
/// method and goes back to whoever raised the event.
/// </summary>
public void Exception(int code, string message) {
if (m_ExceptionDelegate != null) m_ExceptionDelegate(code, message);
else return;
}


public void MouseClick(int arg1, int arg2, int arg3, int arg4, int arg5) {
if (m_MouseClickDelegate != null) m_MouseClickDelegate(arg1, arg2, arg3, arg4, arg5);
else return;
}


public void IGOOInteraction(int arg1, int arg2) {
if (m_IGOOInteractionDelegate != null) m_IGOOInteractionDelegate(arg1, arg2);
else return;
}


/// <summary>
/// The arguments are passed in exactly the order received, and the delegate type fixes the mix of
/// int and double parameters, so changing either one breaks the event signature.
/// </summary>
public void UserIGOODraw(int arg1, int arg2, int arg3, int arg4, double arg5, double arg6, int arg7) {
if (m_UserIGOODrawDelegate != null) m_UserIGOODrawDelegate(arg1, arg2, arg3, arg4, arg5, arg6, arg7);
else return;
}


public void UserIGOOMove(int arg1, int arg2, double arg3, double arg4, int arg5) {
if (m_UserIGOOMoveDelegate != null) m_UserIGOOMoveDelegate(arg1, arg2, arg3, arg4, arg5);
else return;
}


/// <summary>
/// Because the constructor is internal, only code in this assembly can create sinks. These
/// assignments repeat the field initializers, so a new sink forwards nothing until delegates are
/// assigned.
/// </summary>
internal _DSVImageDispXEvents_SinkHelper () {
m_dwCookie = 0;
m_ExceptionDelegate = null;
m_MouseClickDelegate = null;
m_IGOOInteractionDelegate = null;
m_UserIGOODrawDelegate = null;
m_UserIGOOMoveDelegate = null;
}


}
}
