using System;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader
{
  public abstract class AxesControl
  {
    #region typedefs

    /// <summary>
    /// XY and XYZ name groups of axes, so one value can stand for several axes at once.
    /// </summary>
    public enum eAxis
    {
      X,
      Y,
      Z,
      XY,
      XYZ
    }
    #endregion


  }

  /// <summary>
  /// Base type for the axis event messages; the subclasses differ only in type, and most carry no
  /// data.
  /// </summary>
  public class ActionAxesControl : SVAction
  {
    #region Constructors

    public ActionAxesControl()
    {
    }
    #endregion
  }

  /// <summary>
  /// Tray open finish
  /// </summary>
  public class ActionAxesControlTrayOpened : ActionAxesControl
  {
    #region Constructors

    public ActionAxesControlTrayOpened()
      : base()
    {
    }
    #endregion
  }

  /// <summary>
  /// Tray close finish
  /// </summary>
  public class ActionAxesControlTrayClosed : ActionAxesControl
  {
    #region Constructors

    public ActionAxesControlTrayClosed()
      : base()
    {
    }
    #endregion
  }

  /// <summary>
  /// A set of axes reference done
  /// </summary>
  public class ActionAxesControlRefDone : ActionAxesControl
  {
    #region Constructors
    public ActionAxesControlRefDone()
      : base()
    {
    }
    #endregion
  }

  /// <summary>
  /// A number of axes have finished with the move
  /// </summary>
  public class ActionAxesControlMoveDone : ActionAxesControl
  {
    #region Constructors


    /// <summary>
    /// Initialize a new instance of the ActionAxesControlMoveDone class.
    /// </summary>
    /// <param name="aAxesDone"></param>
    /// <param name="aPositionAbs"></param>
    public ActionAxesControlMoveDone(AxesControl.eAxis[] aAxesDone, double[] aPositionAbs)
      : base()
    {
    }
    #endregion
  }


  /// <summary>
  /// Axis move timeout
  /// </summary>
  public class ActionAxesControlMoveTimeout : ActionAxesControl
  {
    #region Constructors
    public ActionAxesControlMoveTimeout()
      : base()
    {
    }
    #endregion
  }

  /// <summary>
  /// Carries the exception that caused the axis fault; it may be null if the caller passes null.
  /// </summary>
  public class ActionAxesControlError : ActionAxesControl
  {
    #region Member
    private readonly Exception m_Error;
    #endregion

    #region Constructors
    /// <summary>
    /// Intialize a new instance of the ActionAxesControlError class for a fault that has 1 axis at error.
    /// </summary>
    /// <param name="err"></param>
    public ActionAxesControlError(Exception err)
      : base()
    {
      m_Error = err;
    }
    #endregion

    #region Properties
    public Exception Error
    {
      get { return m_Error; }
    }
    #endregion
  }
}
