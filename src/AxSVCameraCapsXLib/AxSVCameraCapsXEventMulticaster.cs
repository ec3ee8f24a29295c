/*
 * Implements the control's COM event interface and forwards each Exception callback to the owning
 * AxSVCameraCapsX wrapper, packing the code and text into an event object.
 */
using System.Runtime.InteropServices;
using SVCameraCapsXLib;

namespace AxSVCameraCapsXLib;

[ClassInterface(ClassInterfaceType.None)]
public class AxSVCameraCapsXEventMulticaster : _DSVCameraCapsXEvents
{
    private AxSVCameraCapsX parent;

    public AxSVCameraCapsXEventMulticaster(AxSVCameraCapsX parent)
    {
        this.parent = parent;
    }

    public virtual void Exception(int lErrorCode, string strErrorString)
    {
        var exceptionEvent = new _DSVCameraCapsXEvents_ExceptionEvent(lErrorCode, strErrorString);
        // The parent is passed as the sender.
        parent.RaiseOnException(parent, exceptionEvent);
    }
}
