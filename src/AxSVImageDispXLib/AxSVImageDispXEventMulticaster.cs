/*
 * Receives the control's event calls through the _DSVImageDispXEvents interface. It wraps each
 * call's arguments in the matching event-data object and passes that to the owning host's RaiseOn
 * method, with the host as sender.
 */
namespace AxSVImageDispXLib
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClassInterfaceType.None means COM sees only the implemented event interface on this object.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxSVImageDispXEventMulticaster : SVImageDispXLib._DSVImageDispXEvents
    {
        /// <summary>
        /// The host whose RaiseOn methods receive every event. It is set once, by the constructor.
        /// </summary>
        private AxSVImageDispX parent;

        public AxSVImageDispXEventMulticaster(AxSVImageDispX parent)
        {
            this.parent = parent;
        }

        public virtual void Exception(int lErrorCode, string strErrorString)
        {
            this.parent.RaiseOnException(this.parent, new _DSVImageDispXEvents_ExceptionEvent(lErrorCode, strErrorString));
        }

        public virtual void MouseClick(int lMouseAction, int lMousePosX, int lMousePosY, int lImgPosX, int lImgPosY)
        {
            // The mouse action code, the two mouse coordinates and the two image coordinates go
            // into the event data in the same order the control supplies them.
            this.parent.RaiseOnMouseClickEvent(this.parent, new _DSVImageDispXEvents_MouseClickEvent(lMouseAction, lMousePosX, lMousePosY, lImgPosX, lImgPosY));
        }

        public virtual void IGOOInteraction(int lAction, int lID)
        {
            this.parent.RaiseOnIGOOInteraction(this.parent, new _DSVImageDispXEvents_IGOOInteractionEvent(lAction, lID));
        }

        public virtual void UserIGOODraw(int lID, int hDC, int refPtX, int refPtY, double dZoomX, double dZoomY, int hPrivate)
        {
            this.parent.RaiseOnUserIGOODraw(this.parent, new _DSVImageDispXEvents_UserIGOODrawEvent(lID, hDC, refPtX, refPtY, dZoomX, dZoomY, hPrivate));
        }

        /// <summary>
        /// The new position arrives as doubles, whereas UserIGOOUpdateVertex takes int coordinates.
        /// </summary>
        public virtual void UserIGOOMove(int lID, int lPtIdx, double dNewPosX, double dNewPosY, int hPrivate)
        {
            this.parent.RaiseOnUserIGOOMove(this.parent, new _DSVImageDispXEvents_UserIGOOMoveEvent(lID, lPtIdx, dNewPosX, dNewPosY, hPrivate));
        }
    }
}
