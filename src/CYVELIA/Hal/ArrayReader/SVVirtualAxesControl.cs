/*
 * Simulates a three-axis motion controller with a tray, keeping axis positions in memory instead
 * of driving hardware. Target positions are stored as soon as a move is requested. The Start*
 * methods only set a status, and a 500 ms timer callback later sets it back and raises the
 * matching done event. The blocking variants sleep 500 ms and leave the status alone. Open must
 * run first because it creates the timer, and Close disposes it.
 */
using System;
using System.Threading;
using System.Diagnostics;
using CYVELIA.Hal.Interfaces;

namespace CYVELIA.Hal.ArrayReader
{
  public class SVVirtualAxesControl : AxesControl
  {
    /// <summary>
    /// Axis count; positions are indexed by the integer value of eAxis, so only values 0 to 2 are
    /// valid here and in IsAxisAvailable.
    /// </summary>
    private static readonly int NOF_AXES = 3;


    /// <summary>
    /// Positions in mm, updated when a move is requested, so GetCurPos already returns the target
    /// while the status is still MOVING.
    /// </summary>
    private double[] m_CurPosAbsMm = new double[NOF_AXES];
    /// <summary>
    /// Internal states, mapped to the public status in GetStatus; REF_MOVING is reported there as
    /// MOVING.
    /// </summary>
    private enum eStatus
    {
      READY,
      MOVING,
      REF_MOVING,
      TRAY_OPENING,
      TRAY_CLOSING,
      TRAY_IS_OPEN,
    };
    private eStatus m_CurStatus;
    bool m_bLightBarrier;
    private System.Threading.Timer m_Timer;

    /// <summary>
    /// The arguments are not used; the timer first fires after 500 ms and then every 500 ms.
    /// </summary>
    override public void Open(ITransportLayer tranportLayer, AxesControlCalibration calibData, AxesControlConfig axisConfig)
    {
      for (int axis = 0; axis < NOF_AXES; axis++)
        m_CurPosAbsMm[axis] = 0.0;
      m_bLightBarrier = true;
      m_Timer   = new System.Threading.Timer(OnTimer, null, 500, 500);
      m_CurStatus = eStatus.READY;
    }
    
    /// <summary>
    /// Returning to READY after the timer is gone means a move still pending never raises its done
    /// event.
    /// </summary>
    override public void Close()
    {
      if (m_Timer != null)
      {
        m_Timer.Dispose();
      }
      m_Timer = null;
      m_CurStatus = eStatus.READY;
    }

    override public bool IsAxisAvailable(eAxis axis)
    {
      return ((int)axis < NOF_AXES);
    }

    /// <summary>
    /// The same 0.1 factor is returned for every axis.
    /// </summary>
    override public double GetMmPerStepsFactor(AxesControl.eAxis axis)
    {
      return 0.1;
    }

    /// <summary>
    /// Positions go to zero at once, and REF_MOVING makes the next timer tick raise EventRefDone.
    /// </summary>
    override public void StartMoveRef()
    {
      for (int axis = 0; axis < NOF_AXES; axis++)
        m_CurPosAbsMm[axis] = 0.0;
      m_CurStatus = eStatus.REF_MOVING;
    }

    override public void MoveRefTarget()
    {
      for (int axis = 0; axis < NOF_AXES; axis++)
        m_CurPosAbsMm[axis] = 0.0;
      m_CurStatus = eStatus.REF_MOVING;
    }

    /// <summary>
    /// Unlike the other moves, this blocking reference neither checks nor changes the status and
    /// raises no event.
    /// </summary>
    override public void MoveRef()
    {
      for (int axis = 0; axis < NOF_AXES; axis++)
        m_CurPosAbsMm[axis] = 0.0;
      Thread.Sleep(500);
    }

    override public void StartMovePosAbs(AxesControl.eAxis axis,
                                                double newPosMm)
    {
      // Only READY passes, so a move is also rejected while the tray is opening, open or closing.
      if (m_CurStatus != eStatus.READY)
        throw new Exception("busy");
      m_CurPosAbsMm[(int)axis] = newPosMm;
      Trace.WriteLine(string.Format("{1}: StartMovePosAbs={0}", newPosMm, this.ToString()));
      m_CurStatus = eStatus.MOVING;
    }

    /// <summary>
    /// Blocking variant: the status stays READY and no done event is raised.
    /// </summary>
    override public void MovePosAbs(AxesControl.eAxis axis, 
                                                double newPosMm)
    {
      if (m_CurStatus != eStatus.READY)
        throw new Exception("busy");
      m_CurPosAbsMm[(int)axis] = newPosMm;
      Trace.WriteLine(string.Format("{1}: MovePosAbs={0}", newPosMm, this.ToString()));
      Thread.Sleep(500);
    }

    override public void StartMovePosRel(AxesControl.eAxis axis, 
                                                  double distanceMm)
    {
      if (m_CurStatus != eStatus.READY)
        throw new Exception("busy");
      m_CurPosAbsMm[(int)axis] += distanceMm;
      Trace.WriteLine(string.Format("{1}: StartMovePosRel={0}", distanceMm, this.ToString()));
      m_CurStatus = eStatus.MOVING;
    }

    override public void MovePosRel(AxesControl.eAxis axis, 
                                                double distanceMm)
    {
      if (m_CurStatus != eStatus.READY)
        throw new Exception("busy");
      m_CurPosAbsMm[(int)axis] += distanceMm;
      Trace.WriteLine(string.Format("{1}: MovePosRel={0}", distanceMm, this.ToString()));
      Thread.Sleep(500);
    }

    /// <summary>
    /// Axes are written in order; an array of {5, 7} sets axes 0 and 1 and leaves axis 2 unchanged,
    /// while an array longer than three throws partway through.
    /// </summary>
    override public void StartMovePosAbs(double[] aPosMm)
    {
      if (m_CurStatus != eStatus.READY)
        throw new Exception("busy");
      for (int axis = 0; axis < aPosMm.Length; axis++)
      {
        Trace.WriteLine(string.Format("{2}: StartMovePosAbs[{0}]={1}", axis, aPosMm[axis], this.ToString()));
        m_CurPosAbsMm[axis] = aPosMm[axis];
      }
      m_CurStatus = eStatus.MOVING;
    }

    override public void MovePosAbs(double[] aPosMm)
    {
      if (m_CurStatus != eStatus.READY)
        throw new Exception("busy");
      for (int axis = 0; axis < aPosMm.Length; axis++)
      {
        Trace.WriteLine(string.Format("{2}: MoveAbs[{0}]={1}", axis, aPosMm[axis], this.ToString()));
        m_CurPosAbsMm[axis] = aPosMm[axis];
      }
      Thread.Sleep(500);
    }


    override public void StartMovePosRel(double[] aDistanceMm)
    {
      if (m_CurStatus != eStatus.READY)
        throw new Exception("busy");
      for (int axis = 0; axis < aDistanceMm.Length; axis++)
      {
        // Adds to the stored value, e.g. 2.0 plus 1.5 gives 3.5.
        m_CurPosAbsMm[axis] += aDistanceMm[axis];
        Trace.WriteLine(string.Format("{2}: StartMovePosRel[{0}]={1}", axis, aDistanceMm[axis], this.ToString()));
      }
      m_CurStatus = eStatus.MOVING;
    }

    override public void MovePosRel(double[] aDistanceMm)
    {
      if (m_CurStatus != eStatus.READY)
        throw new Exception("busy");
      for (int axis = 0; axis < aDistanceMm.Length; axis++)
      {
        m_CurPosAbsMm[axis] += aDistanceMm[axis];
      }
      Thread.Sleep(500);
    }

    /// <summary>
    /// With READY set, the next tick finds nothing to complete and raises no event; the positions
    /// keep their targets.
    /// </summary>
    override public void Abort()
    {
      m_CurStatus = eStatus.READY;
    }

    override public double GetCurPos(AxesControl.eAxis axis)
    {
      return m_CurPosAbsMm[(int)axis];
    }

    override public double GetMaxPos(AxesControl.eAxis axis)
    {
      return double.PositiveInfinity;
    }

    /// <summary>
    /// The axis argument is ignored; any motion or tray state counts as busy for all axes.
    /// </summary>
    override public bool IsBusy(AxesControl.eAxis axis)
    {
      return (m_CurStatus != eStatus.READY);
    }

    override public void EnableAxesPower(bool bPower)
    {
    }

    override public CYVELIA.Hal.Interfaces.AxesControl.eMotorControlStatus GetStatus()
    {
      switch (m_CurStatus)
      {
        case eStatus.READY:
          return eMotorControlStatus.READY;
        case eStatus.MOVING:
        case eStatus.REF_MOVING:
          return eMotorControlStatus.MOVING;
        case eStatus.TRAY_CLOSING:
          return eMotorControlStatus.TRAY_CLOSING;
        case eStatus.TRAY_OPENING:
          return eMotorControlStatus.TRAY_OPENING;
        case eStatus.TRAY_IS_OPEN:
          return eMotorControlStatus.TRAY_OPEN;
        default:
          return eMotorControlStatus.AXES_ERROR;
      }
    }

    override public void EnableLightBarrier(bool bEnable)
    {
      m_bLightBarrier = bEnable;
    }

    override public bool IsLightBarrierEnabled()
    {
      return m_bLightBarrier;
    }

    override public void OpenTray()
    {
      if (m_CurStatus != eStatus.READY)
        throw new Exception("busy");
      m_CurStatus = eStatus.TRAY_OPENING;
    }

    /// <summary>
    /// bDoReference is ignored; closing from READY still passes through TRAY_CLOSING and raises
    /// EventTrayClosed.
    /// </summary>
    override public void CloseTray(bool bDoReference)
    {
      if ((m_CurStatus != eStatus.READY) &&
          (m_CurStatus != eStatus.TRAY_IS_OPEN))
        throw new Exception("busy");
      m_CurStatus = eStatus.TRAY_CLOSING;
    }

    /// <summary>
    /// Runs on a thread-pool thread, so a Start* call completes between 0 and 500 ms later,
    /// depending on when the next tick falls. The status is changed before each event is raised, so
    /// handlers already see the new state and can start the next move. READY and TRAY_IS_OPEN are
    /// left as they are.
    /// </summary>
    public void OnTimer(Object stateInfo)
    {
      switch (m_CurStatus)
      {
        case eStatus.MOVING:
          m_CurStatus = eStatus.READY;
          EventMoveDone(this, null);
          break;
        case eStatus.REF_MOVING:
          m_CurStatus = eStatus.READY;
          EventRefDone(this, null);
          break;
        case eStatus.TRAY_OPENING:
          // Opening ends in TRAY_IS_OPEN rather than READY, so moves and OpenTray throw "busy"
          // until CloseTray runs.
          m_CurStatus = eStatus.TRAY_IS_OPEN;
          EventTrayOpened(this, null);
          break;
        case eStatus.TRAY_CLOSING:
          m_CurStatus = eStatus.READY;
          EventTrayClosed(this, null);
          break;
      }
    }
  }
}
