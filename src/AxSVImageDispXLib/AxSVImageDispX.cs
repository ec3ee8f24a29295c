/*
 * Hosts an ActiveX image display control in a Windows Forms window and forwards each public method
 * to the control's dispatch interface, held in ocx. AxHost calls AttachInterfaces to fill ocx from
 * GetOcx, and calls CreateSink to connect an AxSVImageDispXEventMulticaster to the control's event
 * connection point; DetachSink closes that connection again. Calls from the control reach the
 * multicaster, which calls the internal RaiseOn methods here, and these invoke the handlers added
 * through the five public events. Until ocx is set, every wrapper method throws
 * InvalidActiveXStateException with its own name and does not call the control.
 */
namespace AxSVImageDispXLib
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// DesignTimeVisible lets the forms designer show the control. ClsidAttribute carries the same
    /// class id that the constructor passes to AxHost, which uses it to create the COM control.
    /// </summary>
    [DesignTimeVisible(true), AxHost.ClsidAttribute("{c5d14812-2af8-4c99-9aa0-3c91cc842d2b}")]
    public class AxSVImageDispX : AxHost
    {
        /// <summary>
        /// The control's dispatch interface. It is null until AttachInterfaces casts it
        /// successfully, and every wrapper method checks it before calling through.
        /// </summary>
        private SVImageDispXLib._DSVImageDispX ocx;
        /// <summary>
        /// The callback object that the control's connection point calls. CreateSink creates it
        /// with a reference back to this host.
        /// </summary>
        private AxSVImageDispXEventMulticaster eventMulticaster;
        /// <summary>
        /// The connection point registration made in CreateSink. DetachSink ends the registration
        /// through this object.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie;
        /// <summary>
        /// Backing delegates for the five public events. Each one is null while no handler is
        /// attached, and the RaiseOn methods test for that before invoking.
        /// </summary>
        private _DSVImageDispXEvents_ExceptionEventHandler ExceptionEvent;
        private _DSVImageDispXEvents_MouseClickEventHandler MouseClickEventEvent;
        private _DSVImageDispXEvents_IGOOInteractionEventHandler IGOOInteractionEvent;
        private _DSVImageDispXEvents_UserIGOODrawEventHandler UserIGOODrawEvent;
        private _DSVImageDispXEvents_UserIGOOMoveEventHandler UserIGOOMoveEvent;

        /// <summary>
        /// Passes the class id to AxHost, which creates the ActiveX control from it. The
        /// constructor also routes AxHost's about-box request to the AboutBox method.
        /// </summary>
        public AxSVImageDispX() : 
            base("c5d14812-2af8-4c99-9aa0-3c91cc842d2b")
        {
            this.SetAboutBoxDelegate(new AboutBoxDelegate(this.AboutBox));
        }

        /// <summary>
        /// The add and remove accessors run under a lock on this instance, set by
        /// MethodImplOptions.Synchronized. Concurrent subscribers therefore cannot overwrite each
        /// other's Combine or Remove. Removing a handler that was never added leaves the list
        /// unchanged, and removing the last handler sets the field back to null.
        /// </summary>
        public event _DSVImageDispXEvents_ExceptionEventHandler Exception
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.ExceptionEvent = (_DSVImageDispXEvents_ExceptionEventHandler)Delegate.Combine(this.ExceptionEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.ExceptionEvent = (_DSVImageDispXEvents_ExceptionEventHandler)Delegate.Remove(this.ExceptionEvent, value);
            }
        }

        /// <summary>
        /// This event is named MouseClickEvent so that it does not hide the MouseClick event
        /// inherited from Control. Its handlers receive the control's own click data, not
        /// MouseEventArgs. Adding and removing handlers is locked in the same way as for Exception.
        /// </summary>
        public event _DSVImageDispXEvents_MouseClickEventHandler MouseClickEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.MouseClickEventEvent = (_DSVImageDispXEvents_MouseClickEventHandler)Delegate.Combine(this.MouseClickEventEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.MouseClickEventEvent = (_DSVImageDispXEvents_MouseClickEventHandler)Delegate.Remove(this.MouseClickEventEvent, value);
            }
        }

        /// <summary>
        /// Same locked add and remove pattern, feeding RaiseOnIGOOInteraction.
        /// </summary>
        public event _DSVImageDispXEvents_IGOOInteractionEventHandler IGOOInteraction
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.IGOOInteractionEvent = (_DSVImageDispXEvents_IGOOInteractionEventHandler)Delegate.Combine(this.IGOOInteractionEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.IGOOInteractionEvent = (_DSVImageDispXEvents_IGOOInteractionEventHandler)Delegate.Remove(this.IGOOInteractionEvent, value);
            }
        }

        /// <summary>
        /// Same locked add and remove pattern, feeding RaiseOnUserIGOODraw.
        /// </summary>
        public event _DSVImageDispXEvents_UserIGOODrawEventHandler UserIGOODraw
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.UserIGOODrawEvent = (_DSVImageDispXEvents_UserIGOODrawEventHandler)Delegate.Combine(this.UserIGOODrawEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.UserIGOODrawEvent = (_DSVImageDispXEvents_UserIGOODrawEventHandler)Delegate.Remove(this.UserIGOODrawEvent, value);
            }
        }

        /// <summary>
        /// Same locked add and remove pattern, feeding RaiseOnUserIGOOMove.
        /// </summary>
        public event _DSVImageDispXEvents_UserIGOOMoveEventHandler UserIGOOMove
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.UserIGOOMoveEvent = (_DSVImageDispXEvents_UserIGOOMoveEventHandler)Delegate.Combine(this.UserIGOOMoveEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.UserIGOOMoveEvent = (_DSVImageDispXEvents_UserIGOOMoveEventHandler)Delegate.Remove(this.UserIGOOMoveEvent, value);
            }
        }

        /// <summary>
        /// Throws if the control's interface was never attached. Otherwise it asks the control to
        /// show its about box. AxHost also reaches this method through the delegate that the
        /// constructor registered.
        /// </summary>
        public virtual void AboutBox()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.AboutBox();
        }

        /// <summary>
        /// Like every int-returning wrapper below, this returns the control's result code
        /// unchanged. The wrapper neither checks the code nor turns it into an exception.
        /// </summary>
        public virtual int UpdateCtrl()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("UpdateCtrl", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.UpdateCtrl();
            return num;
        }

        /// <summary>
        /// hImage is passed as a plain int with no checking here, so its meaning is decided only by
        /// the control.
        /// </summary>
        public virtual int AssignImage32(int hImage)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("AssignImage32", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.AssignImage32(hImage);
            return num;
        }

        /// <summary>
        /// pImgObj is passed by reference, so the control gets the caller's variable rather than
        /// its value, and any value the control writes there comes back to the caller.
        /// </summary>
        public virtual int AssignImageObj(ref byte pImgObj)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("AssignImageObj", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.AssignImageObj(ref pImgObj);
            return num;
        }

        /// <summary>
        /// The mode is an int the wrapper does not range-check. GetOptimizationMode reads the
        /// current mode back from the control.
        /// </summary>
        public virtual int SetOptimizationMode(int lMode)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetOptimizationMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.SetOptimizationMode(lMode);
            return num;
        }

        /// <summary>
        /// The zoom factor and the two position values go to the control untouched. GetZoomFactor
        /// returns the factor the control then reports.
        /// </summary>
        public virtual int SetZoom(double dZoomFactor, int lZoomPosX, int lZoomPosY)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetZoom", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.SetZoom(dZoomFactor, lZoomPosX, lZoomPosY);
            return num;
        }

        /// <summary>
        /// Takes no arguments. Any zoom it sets is visible afterwards through GetZoomFactor.
        /// </summary>
        public virtual int SetZoomPortrait()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetZoomPortrait", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.SetZoomPortrait();
            return num;
        }

        /// <summary>
        /// The Show and IsShow methods come in pairs. The setter passes the bool through and
        /// returns the control's code, and the getter reads the flag back from the control rather
        /// than from a cached field.
        /// </summary>
        public virtual int ShowGOOs(bool bShow)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("ShowGOOs", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.ShowGOOs(bShow);
            return num;
        }

        /// <summary>
        /// GetFalseColorMode reads this mode back. Values are not checked before the call.
        /// </summary>
        public virtual int SetFalseColorMode(int lMode)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetFalseColorMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.SetFalseColorMode(lMode);
            return num;
        }

        public virtual int GetOptimizationMode()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetOptimizationMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.GetOptimizationMode();
            return num;
        }

        public virtual int GetFalseColorMode()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetFalseColorMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.GetFalseColorMode();
            return num;
        }

        public virtual double GetZoomFactor()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetZoomFactor", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            double num = this.ocx.GetZoomFactor();
            return num;
        }

        public virtual bool IsShowGOOs()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("IsShowGOOs", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool flag = this.ocx.IsShowGOOs();
            return flag;
        }

        /// <summary>
        /// The left-button, right-button and wheel actions are int codes stored and read back only
        /// by the control. The Get methods return whatever the control holds, not a value cached
        /// here.
        /// </summary>
        public virtual int SetMouseLBtnAction(int lAction)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetMouseLBtnAction", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.SetMouseLBtnAction(lAction);
            return num;
        }

        public virtual int SetMouseRBtnAction(int lAction)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetMouseRBtnAction", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.SetMouseRBtnAction(lAction);
            return num;
        }

        public virtual int SetMouseWheelAction(int lAction)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetMouseWheelAction", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.SetMouseWheelAction(lAction);
            return num;
        }

        public virtual int GetMouseLBtnAction()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetMouseLBtnAction", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.GetMouseLBtnAction();
            return num;
        }

        public virtual int GetMouseRBtnAction()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetMouseRBtnAction", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.GetMouseRBtnAction();
            return num;
        }

        public virtual int GetMouseWheelAction()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetMouseWheelAction", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.GetMouseWheelAction();
            return num;
        }

        public virtual int ShowInfoText(bool bShow)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("ShowInfoText", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.ShowInfoText(bShow);
            return num;
        }

        public virtual bool IsShowInfoText()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("IsShowInfoText", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool flag = this.ocx.IsShowInfoText();
            return flag;
        }

        public virtual int ShowUserLimitCtrls(bool bShow)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("ShowUserLimitCtrls", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.ShowUserLimitCtrls(bShow);
            return num;
        }

        public virtual bool IsShowUserLimitCtrls()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("IsShowUserLimitCtrls", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool flag = this.ocx.IsShowUserLimitCtrls();
            return flag;
        }

        public virtual int ShowOptimizationCombo(bool bShow)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("ShowOptimizationCombo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.ShowOptimizationCombo(bShow);
            return num;
        }

        public virtual bool IsShowOptimizationCombo()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("IsShowOptimizationCombo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool flag = this.ocx.IsShowOptimizationCombo();
            return flag;
        }

        /// <summary>
        /// Positions, sizes and widths are ints, and colors are uint values that the wrapper passes
        /// on without inspecting. The control's int result is returned as is.
        /// </summary>
        public virtual int AddIGOORect(int lPosX, int lPosY, int lWidth, int lHeight, uint borderColor, int lBorderWidth, uint fillColor)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("AddIGOORect", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.AddIGOORect(lPosX, lPosY, lWidth, lHeight, borderColor, lBorderWidth, fillColor);
            return num;
        }

        /// <summary>
        /// The int argument is handed to the control unchanged. Whatever the control does with an
        /// unknown value shows only in the returned code.
        /// </summary>
        public virtual int RemoveIGOO(int llID)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("RemoveIGOO", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.RemoveIGOO(llID);
            return num;
        }

        public virtual int AddIGOOLine(int lPt1X, int lPt1Y, int lPt2X, int lPt2Y, uint lineColor, int lLineWidth)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("AddIGOOLine", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.AddIGOOLine(lPt1X, lPt1Y, lPt2X, lPt2Y, lineColor, lLineWidth);
            return num;
        }

        /// <summary>
        /// Returns the control's result as a bare object with no conversion, so the caller must
        /// cast it to whatever the control actually supplies.
        /// </summary>
        public virtual object GetIGOOVertices(int lID)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetIGOOVertices", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            object vertices = this.ocx.GetIGOOVertices(lID);
            return vertices;
        }

        /// <summary>
        /// Unlike RemoveIGOO, this takes no argument and acts on the whole set held by the control.
        /// </summary>
        public virtual int RemoveAllIGOOs()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("RemoveAllIGOOs", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.RemoveAllIGOOs();
            return num;
        }

        public virtual int ShowIGOOs(bool bShow)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("ShowIGOOs", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.ShowIGOOs(bShow);
            return num;
        }

        public virtual bool IsShowIGOOs()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("IsShowIGOOs", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool flag = this.ocx.IsShowIGOOs();
            return flag;
        }

        /// <summary>
        /// vaVertices is handed to the control as an untyped object, and hPrivate as an int. The
        /// UserIGOODraw and UserIGOOMove event data each carry a field named hPrivate as well.
        /// </summary>
        public virtual int AddUserIGOO(object vaVertices, int hPrivate, bool bUserControlledInteractivePts)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("AddUserIGOO", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.AddUserIGOO(vaVertices, hPrivate, bUserControlledInteractivePts);
            return num;
        }

        /// <summary>
        /// This is the only wrapper besides AboutBox that returns nothing, so the caller gets no
        /// result code from the control.
        /// </summary>
        public virtual void UserIGOOUpdateVertex(int lID, int lIdx, int lNewPosX, int lNewPosY)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("UserIGOOUpdateVertex", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.UserIGOOUpdateVertex(lID, lIdx, lNewPosX, lNewPosY);
        }

        /// <summary>
        /// The center, size, color and width are forwarded unchanged. The int result is the
        /// control's.
        /// </summary>
        public virtual int AddIGOOCrossHairs(int lCenterX, int lCenterY, int lSize, uint lineColor, int lLineWidth)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("AddIGOOCrossHairs", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.AddIGOOCrossHairs(lCenterX, lCenterY, lSize, lineColor, lLineWidth);
            return num;
        }

        /// <summary>
        /// Forwards the radii, the two colors and the resize flag in one call. The wrapper keeps no
        /// copy of these settings.
        /// </summary>
        public virtual int SetGlobalIGOOFeatures(int lIPtDrawRadius, int lIPtMinHitTestRadius, uint iPtFillColor, uint iPtBorderColor, bool bResizeOnZoom)
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetGlobalIGOOFeatures", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int num = this.ocx.SetGlobalIGOOFeatures(lIPtDrawRadius, lIPtMinHitTestRadius, iPtFillColor, iPtBorderColor, bResizeOnZoom);
            return num;
        }

        /// <summary>
        /// AxHost calls this once the control exists. It builds the multicaster and registers it on
        /// the control's _DSVImageDispXEvents connection point. If either step throws, the
        /// exception is discarded, so no control events arrive and handlers on the public events
        /// never run.
        /// </summary>
        protected override void CreateSink()
        {
            try
            {
                this.eventMulticaster = new AxSVImageDispXEventMulticaster(this);
                this.cookie = new AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(SVImageDispXLib._DSVImageDispXEvents));
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Ends the connection point registration made in CreateSink. Any exception from Disconnect
        /// is caught and dropped.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                this.cookie.Disconnect();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Casts the object from GetOcx to the control's dispatch interface. If the cast throws,
        /// ocx stays null, and every wrapper method then throws InvalidActiveXStateException.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                this.ocx = (SVImageDispXLib._DSVImageDispX)this.GetOcx();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// This is internal so that the multicaster can raise the event. The null check skips the
        /// call when no handler is attached; otherwise every handler runs in the order it was
        /// added, with the sender chosen by the multicaster.
        /// </summary>
        internal void RaiseOnException(object sender, _DSVImageDispXEvents_ExceptionEvent e)
        {
            if (this.ExceptionEvent != null)
            {
                this.ExceptionEvent(sender, e);
            }
        }

        /// <summary>
        /// Called by the multicaster for each click. It invokes MouseClickEventEvent only when a
        /// handler exists.
        /// </summary>
        internal void RaiseOnMouseClickEvent(object sender, _DSVImageDispXEvents_MouseClickEvent e)
        {
            if (this.MouseClickEventEvent != null)
            {
                this.MouseClickEventEvent(sender, e);
            }
        }

        /// <summary>
        /// Same null-checked invocation for IGOOInteraction handlers.
        /// </summary>
        internal void RaiseOnIGOOInteraction(object sender, _DSVImageDispXEvents_IGOOInteractionEvent e)
        {
            if (this.IGOOInteractionEvent != null)
            {
                this.IGOOInteractionEvent(sender, e);
            }
        }

        /// <summary>
        /// Same null-checked invocation for UserIGOODraw handlers.
        /// </summary>
        internal void RaiseOnUserIGOODraw(object sender, _DSVImageDispXEvents_UserIGOODrawEvent e)
        {
            if (this.UserIGOODrawEvent != null)
            {
                this.UserIGOODrawEvent(sender, e);
            }
        }

        /// <summary>
        /// Same null-checked invocation for UserIGOOMove handlers.
        /// </summary>
        internal void RaiseOnUserIGOOMove(object sender, _DSVImageDispXEvents_UserIGOOMoveEvent e)
        {
            if (this.UserIGOOMoveEvent != null)
            {
                this.UserIGOOMoveEvent(sender, e);
            }
        }
    }
}
