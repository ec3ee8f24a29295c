/*
 * Connects .NET handlers for an exception event to a COM connection point. The constructor keeps
 * the COM object as a connection point container, and the first handler added looks up the
 * connection point. Each handler gets its own sink helper, registered with Advise and kept in a
 * list. Removing a handler calls Unadvise with that helper's cookie, and the last removal releases
 * the connection point so a later add starts over. Adds and removes lock on the instance itself.
 */
using System;
namespace SVCameraCapsXLib {
  using System.Threading;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using System.Collections;
  internal sealed partial class  _DSVCameraCapsXEvents_EventProvider : _DSVCameraCapsXEvents_Event, IDisposable {
    
    private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
    
    private ArrayList m_aEventSinkHelpers;
    
    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
    
    /// <summary>
    /// Runs only while the connection point is null. It asks the container for the point matching
    /// the interface id built below and starts a new, empty helper list.
    /// </summary>
    private void Init () {
      System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
      System.Guid CONNECTIONPOINT_IID = new System.Guid(new byte[] {
              (byte)0xf5,
              (byte)0x9c,
              (byte)0x3a,
              (byte)0x72,
              (byte)0xfb,
              (byte)0x92,
              (byte)0x58,
              (byte)0x49,
              (byte)0x86,
              (byte)0x8a,
              (byte)0xb7,
              (byte)0x55,
              (byte)0x78,
              (byte)0xe9,
              (byte)0x65,
              (byte)0xc});
      this.m_ConnectionPointContainer.FindConnectionPoint(ref CONNECTIONPOINT_IID, out pCP);
      this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
      this.m_aEventSinkHelpers = new ArrayList();
    }
    
    public void add_Exception (_DSVCameraCapsXEvents_ExceptionEventHandler h) {
      _DSVCameraCapsXEvents_SinkHelper tempSinkHelper = default(_DSVCameraCapsXEvents_SinkHelper);
      int cookie = 0;
      Monitor.Enter(this);
      try {
        if ((this.m_ConnectionPoint == null)) {
          this.Init();
        }
        tempSinkHelper = new _DSVCameraCapsXEvents_SinkHelper();
        // Advise runs before the helper is stored, so if it throws, the list stays unchanged and
        // the finally block still releases the lock.
        this.m_ConnectionPoint.Advise(tempSinkHelper, out cookie);
        tempSinkHelper.m_dwCookie = cookie;
        tempSinkHelper.m_ExceptionDelegate = h;
        this.m_aEventSinkHelpers.Add(tempSinkHelper);
      }
      finally {
        Monitor.Exit(this);
      }
    }
    
    public void remove_Exception (_DSVCameraCapsXEvents_ExceptionEventHandler h) {
      _DSVCameraCapsXEvents_SinkHelper tempSinkHelper = default(_DSVCameraCapsXEvents_SinkHelper);
      Monitor.Enter(this);
      try {
        // The list is null before the first add and after the last removal, so a remove then does
        // nothing.
        if ((this.m_aEventSinkHelpers != null)) {
          int count = this.m_aEventSinkHelpers.Count;
          int index = 0;
          if ((0 < count)) {
            do  {
              tempSinkHelper = ((_DSVCameraCapsXEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
              // Only the first helper whose delegate equals h is removed, so a handler added twice
              // needs two removes.
              if (((tempSinkHelper.m_ExceptionDelegate != null) 
                          && (tempSinkHelper.m_ExceptionDelegate.Equals(h) == true))) {
                this.m_aEventSinkHelpers.RemoveAt(index);
                this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                // count was read before RemoveAt, so 1 means the list is now empty. Both fields
                // are then cleared so the next add calls Init again.
                if ((count == 1)) {
                  Marshal.ReleaseComObject(this.m_ConnectionPoint);
                  this.m_ConnectionPoint = null;
                  this.m_aEventSinkHelpers = null;
                }
                break;
              }
              index = (index + 1);
            }
            while ((index < count));
          }
        }
      }
      finally {
        Monitor.Exit(this);
      }
    }
    
    public _DSVCameraCapsXEvents_EventProvider(object connectionContainer) {
      this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(connectionContainer));
    }
    
    public void Dispose() {
      this.Finalize();
      GC.SuppressFinalize(this);
    }
  }
}
