/*
 * Declares the managed view of a COM image display control: one dispatch interface the host calls
 * to load an image, set zoom, false color and optimization modes, choose mouse button actions and
 * manage overlay graphics, and one event interface through which the control calls back. Both
 * interfaces are imported rather than implemented in managed code, so each call is routed through
 * IDispatch by the DispId on its member, and the GUIDs must match the control's type library.
 * Overlay graphics are addressed by int IDs in the remove, vertex query and vertex update calls
 * and in the interaction, draw and move events. The five delegate types at the end repeat the
 * parameter lists of the five event methods one for one, so managed handlers can be attached to
 * those events.
 */
namespace SVImageDispXLib
{
    /// <summary>
    /// ComImport and the GUID bind this interface to the control's existing dispinterface. Because
    /// it is IDispatch-only, the runtime calls members by their DispId, not by vtable slot, so the
    /// order of members here does not matter, but changing a GUID or a DispId breaks the binding.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("36A3A59A-9F85-4AE4-83FE-B4E53EDFCE72")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface _DSVImageDispX
    {
        /// <summary>
        /// DispId -552 is the standard OLE stock id for the about box, so a container can offer an
        /// About command for the control without knowing anything else about this interface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(-552)]
        void AboutBox();

        /// <summary>
        /// Every member carries PreserveSig and InternalCall, so the runtime supplies the call and
        /// the declared type is what the caller receives. The int results of these methods are not
        /// checked anywhere in this file, so callers must inspect them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        int UpdateCtrl();

        /// <summary>
        /// The image handle travels as a 32-bit int, so any handle passed here must fit in that
        /// width.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        int AssignImage32(int hImage);

        /// <summary>
        /// The ref byte is marshaled as a single by-reference byte, not as an array, so the
        /// declaration carries no buffer length.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        int AssignImageObj(ref byte pImgObj);

        /// <summary>
        /// The mode is a plain int with no enum declared here; GetOptimizationMode is the matching
        /// query and returns the same int type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        int SetOptimizationMode(int lMode);

        /// <summary>
        /// The zoom factor is a double while the position is given as whole int coordinates;
        /// GetZoomFactor returns the factor as a double.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        int SetZoom(double dZoomFactor, int lZoomPosX, int lZoomPosY);

        /// <summary>
        /// Takes no arguments and returns an int result like the other setters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        int SetZoomPortrait();

        /// <summary>
        /// Over IDispatch the bool travels as a VARIANT_BOOL. ShowGOOs and ShowIGOOs are separate
        /// switches, each with its own query (IsShowGOOs and IsShowIGOOs).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        int ShowGOOs(bool bShow);

        /// <summary>
        /// Pairs with GetFalseColorMode, which returns the same int type; no mode values are
        /// defined in this file.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        int SetFalseColorMode(int lMode);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        int GetOptimizationMode();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        int GetFalseColorMode();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        double GetZoomFactor();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        bool IsShowGOOs();

        /// <summary>
        /// Each of the three mouse setters takes an int action code and has its own getter. The
        /// MouseClick event also reports an action as an int, but no codes are defined here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        int SetMouseLBtnAction(int lAction);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        int SetMouseRBtnAction(int lAction);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        int SetMouseWheelAction(int lAction);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        int GetMouseLBtnAction();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        int GetMouseRBtnAction();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        int GetMouseWheelAction();

        /// <summary>
        /// ShowInfoText, ShowUserLimitCtrls and ShowOptimizationCombo follow the same pattern: a
        /// bool setter that returns an int and an IsShow query that returns a bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        int ShowInfoText(bool bShow);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        bool IsShowInfoText();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        int ShowUserLimitCtrls(bool bShow);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        bool IsShowUserLimitCtrls();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        int ShowOptimizationCombo(bool bShow);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        bool IsShowOptimizationCombo();

        /// <summary>
        /// The OLE_COLOR alias means each uint uses the 0x00BBGGRR layout, so pure red is
        /// 0x000000FF and not the 0xFFFF0000 ARGB form used by System.Drawing.Color. Convert with
        /// ColorTranslator.ToOle and cast the result to uint before passing it. The rectangle is
        /// given as an origin plus a width and height.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        int AddIGOORect(int lPosX, int lPosY, int lWidth, int lHeight, [System.Runtime.InteropServices.ComAliasNameAttribute("stdole.OLE_COLOR")] uint BorderColor, int lBorderWidth, [System.Runtime.InteropServices.ComAliasNameAttribute("stdole.OLE_COLOR")] uint FillColor);

        /// <summary>
        /// Removes one overlay object by its int ID; RemoveAllIGOOs takes no ID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        int RemoveIGOO(int llID);

        /// <summary>
        /// Unlike AddIGOORect, the line is given by its two end points rather than an origin and a
        /// size. Its color uses the same 0x00BBGGRR OLE_COLOR layout.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        int AddIGOOLine(int lPt1X, int lPt1Y, int lPt2X, int lPt2Y, [System.Runtime.InteropServices.ComAliasNameAttribute("stdole.OLE_COLOR")] uint LineColor, int lLineWidth);

        /// <summary>
        /// The result is marshaled as a VARIANT and surfaces as object, with no element type
        /// declared. The caller must check its runtime type before casting it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object GetIGOOVertices(int lID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        int RemoveAllIGOOs();

        /// <summary>
        /// Over IDispatch the bool travels as a VARIANT_BOOL; IsShowIGOOs is the matching query.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        int ShowIGOOs(bool bShow);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        bool IsShowIGOOs();

        /// <summary>
        /// The vertices go in as a VARIANT-marshaled object, the same form in which GetIGOOVertices
        /// returns them. hPrivate is an opaque int, and the bool flag travels as a VARIANT_BOOL.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(34)]
        int AddUserIGOO([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vaVertices, int hPrivate, bool bUserControlledInteractivePts);

        /// <summary>
        /// AboutBox and this method are the only members with no result, so a caller gets no return
        /// code here for a bad ID or index. Positions are ints: a value of 10.6 from a UserIGOOMove
        /// handler becomes 10 after an (int) cast, or 11 after Math.Round.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(35)]
        void UserIGOOUpdateVertex(int lID, int lIdx, int lNewPosX, int lNewPosY);

        /// <summary>
        /// The cross hairs are placed by a center point and one int size rather than by a
        /// rectangle. Their color uses the same OLE_COLOR layout.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(36)]
        int AddIGOOCrossHairs(int lCenterX, int lCenterY, int lSize, [System.Runtime.InteropServices.ComAliasNameAttribute("stdole.OLE_COLOR")] uint LineColor, int lLineWidth);

        /// <summary>
        /// Takes two int radii, two OLE_COLOR values in 0x00BBGGRR form and a bool flag in a single
        /// call, and returns an int result like the other setters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        int SetGlobalIGOOFeatures(int lIPtDrawRadius, int lIPtMinHitTestRadius, [System.Runtime.InteropServices.ComAliasNameAttribute("stdole.OLE_COLOR")] uint IPtFillColor, [System.Runtime.InteropServices.ComAliasNameAttribute("stdole.OLE_COLOR")] uint IPtBorderColor, bool bResizeOnZoom);
    }
    
    /// <summary>
    /// Event interface
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("F22F4B68-1A23-4EBA-B4B2-D494911DFAEA")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface _DSVImageDispXEvents
    {
        
        /// <summary>
        /// FSource marks this as a method the control raises on its sinks. The error text arrives
        /// as a BSTR marshaled to a managed string, matching the Exception delegate's parameters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        [System.Runtime.InteropServices.TypeLibFuncAttribute(System.Runtime.InteropServices.TypeLibFuncFlags.FSource)]
        void Exception(int lErrorCode, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string strErrorString);
        
        /// <summary>
        /// Two separate int coordinate pairs arrive, one named for the mouse and one for the image,
        /// so a handler can use either pair without converting it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(51)]
        [System.Runtime.InteropServices.TypeLibFuncAttribute(System.Runtime.InteropServices.TypeLibFuncFlags.FSource)]
        void MouseClick(int lMouseAction, int lMousePosX, int lMousePosY, int lImgPosX, int lImgPosY);
        
        /// <summary>
        /// Reports an int action code together with the int ID of the overlay object involved; no
        /// action codes are defined in this file.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(52)]
        [System.Runtime.InteropServices.TypeLibFuncAttribute(System.Runtime.InteropServices.TypeLibFuncFlags.FSource)]
        void IGOOInteraction(int lAction, int lID);
        
        /// <summary>
        /// The device context arrives as a 32-bit int, so wrap it with new IntPtr(hDC) before
        /// passing it to an API such as Graphics.FromHdc. Separate X and Y zoom doubles are
        /// supplied, so any scaling must be applied to each axis on its own.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(53)]
        [System.Runtime.InteropServices.TypeLibFuncAttribute(System.Runtime.InteropServices.TypeLibFuncFlags.FSource)]
        void UserIGOODraw(int lID, int hDC, int RefPtX, int RefPtY, double dZoomX, double dZoomY, int hPrivate);
        
        /// <summary>
        /// Positions arrive as doubles, while UserIGOOUpdateVertex takes ints, so a handler that
        /// feeds these values back must round or truncate them. The handler also receives a point
        /// index and an opaque hPrivate int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(54)]
        void UserIGOOMove(int lID, int lPtIdx, double dNewPosX, double dNewPosY, int hPrivate);
    }
    
    /// <summary>
    /// Delegate to handle the "Exception" event.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DSVImageDispXEvents_ExceptionEventHandler(
                    int lErrorCode, 
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] 
                    string strErrorString);
    
    /// <summary>
    /// Delegate to handle the "MouseClick" event.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DSVImageDispXEvents_MouseClickEventHandler(
                    int lMouseAction, 
                    int lMousePosX, 
                    int lMousePosY, 
                    int lImgPosX, 
                    int lImgPosY);
    
    /// <summary>
    /// Delegate to handle the "IGOOInteraction" event.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DSVImageDispXEvents_IGOOInteractionEventHandler(
                    int lAction, 
                    int lID);
    
    /// <summary>
    /// Delegate to handle the "UserIGOODraw" event.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DSVImageDispXEvents_UserIGOODrawEventHandler(
                    int lID, 
                    int hDC, 
                    int RefPtX, 
                    int RefPtY, 
                    double dZoomX, 
                    double dZoomY, 
                    int hPrivate);
    
    /// <summary>
    /// Delegate to handle the "UserIGOOMove" event.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DSVImageDispXEvents_UserIGOOMoveEventHandler(
                    int lID, 
                    int lPtIdx, 
                    double dNewPosX, 
                    double dNewPosY, 
                    int hPrivate);
}
