/*
 * Hosts a COM ActiveX control in Windows Forms through AxHost and exposes its methods and its
 * Exception event to .NET callers. AttachInterfaces stores the live control in ocx, and every
 * public method checks ocx before forwarding its arguments to it. CreateSink connects a
 * multicaster to the control's event interface, and RaiseOnException passes each incoming event on
 * to the Exception subscribers. DetachSink disconnects that connection.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxSVCameraCapsXLib
{
  /// <summary>
  /// The ClsidAttribute GUID names the COM class to create and matches the string given to the base
  /// constructor.
  /// </summary>
  [DesignTimeVisible(true), DefaultEvent("Exception"), AxHost.ClsidAttribute("{207e41c6-9e67-4b6c-a714-f827b1d1c329}")]
  public class AxSVCameraCapsX : AxHost
  {
    /// <summary>
    /// Stays null until AttachInterfaces succeeds, so a member called before then throws
    /// InvalidActiveXStateException instead of a null reference error.
    /// </summary>
    private SVCameraCapsXLib._DSVCameraCapsX ocx = null;
    private AxSVCameraCapsXEventMulticaster eventMulticaster = null;
    /// <summary>
    /// Holds the connection point link so that DetachSink can disconnect the same sink later.
    /// </summary>
    private AxHost.ConnectionPointCookie cookie = null;

    public event _DSVCameraCapsXEvents_ExceptionEventHandler Exception;

    public AxSVCameraCapsX() : base("207e41c6-9e67-4b6c-a714-f827b1d1c329")
    {
      // Routes the host's about-box request to AboutBox, which forwards it to the control.
      this.SetAboutBoxDelegate(new AboutBoxDelegate(AboutBox));
    }

    public virtual void AboutBox()
    {
      // Every forwarding method follows this pattern, naming itself in the exception so the
      // failing call can be identified.
      if (ocx == null) throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
      ocx.AboutBox();
    }

    public virtual void AssignCamera32(int hCamera)
    {
      if (ocx == null) throw new AxHost.InvalidActiveXStateException("AssignCamera32", AxHost.ActiveXInvokeKind.MethodInvoke);
      ocx.AssignCamera32(hCamera);
    }

    public virtual void UpdateCtrl()
    {
      if (ocx == null) throw new AxHost.InvalidActiveXStateException("UpdateCtrl", AxHost.ActiveXInvokeKind.MethodInvoke);
      ocx.UpdateCtrl();
    }

    public virtual void ShowCapGroup(string strGroupName, bool bShow)
    {
      if (ocx == null) throw new AxHost.InvalidActiveXStateException("ShowCapGroup", AxHost.ActiveXInvokeKind.MethodInvoke);
      ocx.ShowCapGroup(strGroupName, bShow);
    }

    public virtual void ShowCapItem(string strGroupName, string strCapName, bool bShow)
    {
      if (ocx == null) throw new AxHost.InvalidActiveXStateException("ShowCapItem", AxHost.ActiveXInvokeKind.MethodInvoke);
      ocx.ShowCapItem(strGroupName, strCapName, bShow);
    }

    public virtual void ShowCapItemByID(int lCapID, bool bShow)
    {
      if (ocx == null) throw new AxHost.InvalidActiveXStateException("ShowCapItemByID", AxHost.ActiveXInvokeKind.MethodInvoke);
      ocx.ShowCapItemByID(lCapID, bShow);
    }

    /// <summary>
    /// Asks the control to turn an error code into text, for example the lErrorCode carried by an
    /// Exception event.
    /// </summary>
    public virtual string FormatErrorString(int lErrorCode)
    {
      if (ocx == null) throw new AxHost.InvalidActiveXStateException("FormatErrorString", AxHost.ActiveXInvokeKind.MethodInvoke);
      string _retVal = ocx.FormatErrorString(lErrorCode);
      return _retVal;
    }

    protected override void CreateSink() 
    {
      try 
      {
        // Create an instance of the EventMulticaster class to hook up the events
        // from the ActiveX control to the .NET control.
        eventMulticaster = new AxSVCameraCapsXEventMulticaster(this);
        
        // Hook up the event handler with the connection point
        cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(SVCameraCapsXLib._DSVCameraCapsXEvents));
      }
      catch (System.Exception) 
      {
      }
    }

    protected override void DetachSink() 
    {
      try 
      {
        // Disconnect the event handler from the connection point
        cookie.Disconnect();
      }
      catch (System.Exception) 
      {
      }
    }

    protected override void AttachInterfaces() 
    {
      try 
      {
        // Casts the created control to its dispatch interface. If this fails, the exception is
        // swallowed and ocx stays null.
        ocx = (SVCameraCapsXLib._DSVCameraCapsX) GetOcx();
      }
      catch (System.Exception) 
      {
      }
    }

    internal void RaiseOnException(object sender, _DSVCameraCapsXEvents_ExceptionEvent e)
    {
      // Raises the event only if at least one handler is subscribed.
      if (Exception != null) Exception(sender, e);
    }
  }

  /// <summary>
  /// Carries the error code and its message text from the control to Exception handlers.
  /// </summary>
  public class _DSVCameraCapsXEvents_ExceptionEvent
  {
    public int lErrorCode;
    public string strErrorString;

    public _DSVCameraCapsXEvents_ExceptionEvent(int lErrorCode, string strErrorString)
    {
      this.lErrorCode = lErrorCode;
      this.strErrorString = strErrorString;
    }
  }

  public delegate void _DSVCameraCapsXEvents_ExceptionEventHandler(object sender, _DSVCameraCapsXEvents_ExceptionEvent e);
}
