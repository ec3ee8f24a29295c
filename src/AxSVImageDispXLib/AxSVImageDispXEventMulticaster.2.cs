namespace AxSVImageDispXLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Drawing.Design;
using SVImageDispXLib;

    /// <summary>
    /// SVImageDispXEventMulticaster
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxSVImageDispXEventMulticaster : _DSVImageDispXEvents
    {
        
        /// <summary>
        /// The parent control.
        /// </summary>
        private AxSVImageDispX parent;
        
        /// <summary>
        /// Creates the new event multicaster object.
        /// </summary>
        public AxSVImageDispXEventMulticaster(AxSVImageDispX parent)
        {
            // Every event method calls into this reference, so a null parent makes each
            // notification throw NullReferenceException.
            this.parent = parent;
         }
        
        /// <summary>
        /// Exception
        /// </summary>
        public virtual void Exception(int lErrorCode, string strErrorString)
        {
            _DSVImageDispXEvents_ExceptionEvent e = new _DSVImageDispXEvents_ExceptionEvent(lErrorCode, strErrorString);
            // The parent is passed as sender so handlers see the hosting control rather than this
            // sink object.
            parent.RaiseOnException(parent, e);
        }
        
        /// <summary>
        /// MouseClick
        /// </summary>
        public virtual void MouseClick(int lMouseAction, int lMousePosX, int lMousePosY, int lImgPosX, int lImgPosY)
        {
            _DSVImageDispXEvents_MouseClickEvent e = new _DSVImageDispXEvents_MouseClickEvent(lMouseAction, lMousePosX, lMousePosY, lImgPosX, lImgPosY);
            parent.RaiseOnMouseClickEvent(parent, e);
        }
        
        /// <summary>
        /// IGOOInteraction
        /// </summary>
        public virtual void IGOOInteraction(int lAction, int lID)
        {
            _DSVImageDispXEvents_IGOOInteractionEvent e = new _DSVImageDispXEvents_IGOOInteractionEvent(lAction, lID);
            parent.RaiseOnIGOOInteraction(parent, e);
        }
        
        /// <summary>
        /// UserIGOODraw
        /// </summary>
        public virtual void UserIGOODraw(int lID, int hDC, int refPtX, int refPtY, double dZoomX, double dZoomY, int hPrivate)
        {
            // The handle values arrive as int and are passed on unchanged, and each draw call
            // builds a new event object.
            _DSVImageDispXEvents_UserIGOODrawEvent e = new _DSVImageDispXEvents_UserIGOODrawEvent(lID, hDC, refPtX, refPtY, dZoomX, dZoomY, hPrivate);
            parent.RaiseOnUserIGOODraw(parent, e);
        }
        
        /// <summary>
        /// UserIGOOMove
        /// </summary>
        public virtual void UserIGOOMove(int lID, int lPtIdx, double dNewPosX, double dNewPosY, int hPrivate)
        {
            // The point index and new positions are forwarded as received, with no range check
            // here.
            _DSVImageDispXEvents_UserIGOOMoveEvent e = new _DSVImageDispXEvents_UserIGOOMoveEvent(lID, lPtIdx, dNewPosX, dNewPosY, hPrivate);
            parent.RaiseOnUserIGOOMove(parent, e);
        }
    }
}
