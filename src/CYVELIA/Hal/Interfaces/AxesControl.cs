using System;
using CYVELIA.SVLib;

namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Controls the X-, Y- and Z-axis motors and the tray movement
  /// </summary>
  public abstract class AxesControl
  {
    /// <summary>
    /// Signature of the OnError event. It receives the exception the implementation reports through
    /// EventError.
    /// </summary>
    public delegate void ErrorHandler(Exception err);

    public enum eAxis
    {
      X,
      Y,
      Z
    }

    /// <summary>
    /// The order of these values must not change, and new values must only be appended. The enum
    /// value is stored to disk as instrument state, so reordering would change how saved states
    /// read back.
    /// </summary>
    public enum eMotorControlStatus
    {
      READY,

      //ATTENTION: Be careful with extentions in this enum as it is stored to HDD for "Instrument state" at the beginning of COMM scan
      MOVING,
      TRAY_CLOSING,
      TRAY_OPENING,
      TRAY_OPEN,
      POWER_OFF,
      AXES_ERROR,
      /// <summary>
      /// GetStatus never returns this value, so callers comparing status results do not need to
      /// handle it.
      /// </summary>
      REF_TARGET_POS, //!!! never returned for GetStatus
      Undefined,
      Warmup
    } ;

    #region HAL Interface Methods

    /// <summary>
    /// Call at the beginning of application to initialize this class.
    /// <param name="tranportLayer">transport layer to establish link to motor board</param>
    /// <param name="calibData">Contains calibration relevant values</param>
    /// <param name="axisConfig">Contains configuration relevant values</param>
    /// <exception cref="SVException"> throws exception if communication is not possible</exception>
    /// </summary>
    public abstract void Open(ITransportLayer tranportLayer, AxesControlCalibration calibData, AxesControlConfig axisConfig);

    /// <summary>
    /// Closes the connection to the Axes.
    /// </summary>
    public abstract void Close();

    /// <summary>
    /// Check if the specific axis is supported for the used reader
    /// </summary>
    /// <returns>true if available</returns>
    public abstract bool IsAxisAvailable(eAxis axis);

    /// <summary>
    /// Gets Mm2FullStep factor of given axis. Has to be same as in corresponding Controller Board.
    /// </summary>
    /// <param name="axis">axis identifier</param>
    /// <returns>factor to calculate positions in full steps out of positions with dimension mm</returns>
    public abstract double GetMmPerStepsFactor(eAxis axis);


    /// <summary>
    /// Starts reference movement
    /// If movement is finished event OnRefDone is triggered
    /// </summary>
    public abstract void StartMoveRef();

    /// <summary>
    /// Reference movement, i.e. all axes will be moved to the mechanical references position (and not to the one for objecttable target) 
    ///
    /// The call is a blocking call. Upon return all axes will be at the reference position. 
    /// </summary>
    public abstract void MoveRef();

    /// <summary>
    /// Starts movement of given axis to given position
    /// If movement is finished event OnMoveDone is triggered
    /// </summary>
    /// <param name="axis">selects axis</param>
    /// <param name="newPosMm">new destination of selected axis</param>
    public abstract void StartMovePosAbs(eAxis axis, double newPosMm);


    /// <summary>
    /// Blocking call for moving a given axis to given position
    /// </summary>
    /// <param name="axis">selects axis</param>
    /// <param name="newPosMm">new destination of selected axis</param>
    public abstract void MovePosAbs(eAxis axis, double newPosMm);

    /// <summary>
    /// Starts movement relative to current position of given axis by given distance
    /// If movement is finished event OnMoveDone is triggered
    /// </summary>       
    /// <param name="axis">selects axis</param>
    /// <param name="distanceMm">distance to move relative from current position on selected axis</param>
    public abstract void StartMovePosRel(eAxis axis, double distanceMm);

    /// <summary>
    /// Blocking call for moving the selected axis of a given distance
    /// </summary>       
    /// <param name="axis">selects axis</param>
    /// <param name="distanceMm">distance to move relative from current position on selected axis</param>
    public abstract void MovePosRel(eAxis axis, double distanceMm);

    /// <summary>
    /// Starts movement of x-, y- and z-axis to given positions
    /// If movement is finished event OnMoveDone is triggered
    /// </summary> 
    /// <param name="aPosMm">array of floats containing the new destinations of the axes.</param>
    public abstract void StartMovePosAbs(double[] aPosMm);

    /// <summary>
    /// Convinence function for StartMovePosAbs with given positions as SVVec2D. Here XY axes are meant but not Z.
    /// </summary>
    /// <param name="posMm"></param>
    public void StartMovePosAbs(SVVec2D posMm)
    {
      // Only X and Y are passed, so this two-element array reaches the abstract overload with no Z
      // entry. Implementations must accept arrays shorter than three.
      StartMovePosAbs(new double[] { posMm.X, posMm.Y });
    }

    /// <summary>
    /// Blocking call for moving the x-, y- and z-axis to given positions
    /// </summary>
    /// <param name="aPosMm">array of floats containing the new destinations of the axes.</param>
    public abstract void MovePosAbs(double[] aPosMm);

    /// <summary>
    /// Convinence function for MovePosAbs with given positions as SVVec2D. Here XY axes are meant but not Z.
    /// </summary>
    /// <param name="posMm"></param>
    public void MovePosAbs(SVVec2D posMm)
    {
      // As in StartMovePosAbs(SVVec2D), only X and Y are passed and Z is left out.
      MovePosAbs(new double[] { posMm.X, posMm.Y });
    }

    /// <summary>
    /// Starts movement of axes relative to current position by given distances
    /// If movement is finished event OnMoveDone is triggered
    /// </summary>
    /// <param name="aDistanceMm">array of floats containing the distances to move on each axis</param>
    public abstract void StartMovePosRel(double[] aDistanceMm);

    /// <summary>
    /// Blocking call to move the axes relative to current position by the given distances
    /// </summary>
    /// <param name="aDistanceMm">array of floats containing the distances to move on each axis</param>
    public abstract void MovePosRel(double[] aDistanceMm);

    /// <summary>
    /// Abort movement
    /// </summary>
    public abstract void Abort();

    /// <summary>
    /// Gets current position of given axis
    /// </summary>
    /// <param name="axis">axis</param>
    /// <returns>axis position in Millimeter</returns>
    public abstract double GetCurPos(eAxis axis);

    /// <summary>
    /// Gets max position of given axis
    /// </summary>
    /// <param name="axis">identifier of axis</param>
    /// <returns>position in Millimeter of given axis</returns>
    public abstract double GetMaxPos(eAxis axis);

    /// <summary>
    /// Checks whether the given axis is currently moving
    /// </summary>
    /// <param name="axis">axis</param>
    /// <returns></returns>
    public abstract bool IsBusy(eAxis axis);

    /// <summary>
    /// Gets the current status of the motor board
    /// </summary>
    /// <returns></returns>
    public abstract eMotorControlStatus GetStatus();

    /// <summary>
    /// Moves z axis and open flaps of tray.
    /// </summary>
    public abstract void OpenTray();

    /// <summary>
    /// Closes flaps of tray and move z axis to working position.
    /// </summary>                
    public abstract void CloseTray(bool bDoReference);

    /// <summary>
    /// Moves the axes to the position for hardware calibration, i.e. an absorption target positioned at the exact location of the tray
    /// </summary>
    public virtual void MoveRefTarget()
    {
      // The base class throws here. Only subclasses that override this method support moving to
      // the reference target.
      throw new NotImplementedException("Method not implemented");
    }
    /// <summary>
    /// The default does nothing. Subclasses without switchable axis power inherit a silent no-op.
    /// </summary>
    public virtual void EnableAxesPower(bool bPower)
    {
      
    }

    /// <summary>
    /// Switches the light barrier off and on.
    /// Switching on of the light barrier is not immediately effective but asynchronous part of constructor. Therefore, the actual status is returned.
    /// </summary>
    /// <param name="bEnable"></param>
    public virtual void EnableLightBarrier(bool bEnable)
    {
      
    }

    /// <summary>
    /// True if light barrier enabled.
    /// </summary>
    /// <returns></returns>
    public virtual bool IsLightBarrierEnabled()
    {
      // The default reports the barrier as enabled, which matches the no-op EnableLightBarrier
      // above. An override of one should override the other too.
      return true;
    }

    #endregion // HAL Interface Methods

    #region EventHandling

    /// <summary>
    /// Subclasses raise these events only through the protected Event* helpers below, because C#
    /// lets only the declaring class invoke an event.
    /// </summary>
    public event EventHandler OnExternalTrayOpening;

    public event EventHandler OnExternalTrayClosing;

    public event EventHandler OnTrayOpened;

    public event EventHandler OnTrayClosed;

    public event EventHandler OnRefDone;

    public event EventHandler OnMoveDone;

    public event ErrorHandler OnError;

    /// <summary>
    /// Each helper checks for null first, so raising an event with no subscribers does nothing
    /// instead of throwing.
    /// </summary>
    protected void EventTrayOpened(object sender, EventArgs e)
    {
      if (OnTrayOpened != null)
        OnTrayOpened(sender, e);
    }

    protected void EventTrayClosed(object sender, EventArgs e)
    {
      if (OnTrayClosed != null)
        OnTrayClosed(sender, e);
    }

    protected void EventRefDone(object sender, EventArgs e)
    {
      if (OnRefDone != null)
        OnRefDone(sender, e);
    }


    protected void EventMoveDone(object sender, EventArgs e)
    {
      if (OnMoveDone != null)
        OnMoveDone(sender, e);
    }


    protected void EventError(Exception err)
    {
      if (OnError != null)
        OnError(err);
    }

    protected void EventExternalTrayOpening(object sender, EventArgs e)
    {
      if (OnExternalTrayOpening != null)
        OnExternalTrayOpening(sender, e);
    }

    protected void EventExternalTrayClosing(object sender, EventArgs e)
    {
      if (OnExternalTrayClosing != null)
        OnExternalTrayClosing(sender, e);
    }

    #endregion // EventHandling
  }
}
