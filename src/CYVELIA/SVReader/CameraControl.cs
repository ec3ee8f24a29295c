using System;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader
{
  /// <summary>
  /// define system actions
  /// </summary>
  public class ActionCamera : SVAction
  {
    #region Member

    private readonly CSVCamera m_Camera;

    #endregion Member

    #region Constructors

    public ActionCamera(CSVCamera camera) : base()
    {
      m_Camera = camera;
    }

    #endregion Constructors

    #region Properties

    public CSVCamera Camera
    {
      get { return m_Camera; }
    }

    #endregion Properties
  }

  /// <summary>
  /// Camera have capture a image
  /// </summary>
  public class ActionCameraFrameCaptured : ActionCamera
  {
    #region Member

    private readonly CSVEventFrameCaptured m_Args;

    #endregion Member

    #region Constructors

    /// <summary>
    /// The capture arguments are kept as given so handlers can read the frame data through Args.
    /// </summary>
    public ActionCameraFrameCaptured(CSVCamera camera, CSVEventFrameCaptured args)
      : base(camera)
    {
      m_Args = args;
    }

    #endregion Constructors

    #region Properties

    public CSVEventFrameCaptured Args
    {
      get { return m_Args; }
    }

    #endregion Properties
  }

  /// <summary>
  /// Exposure or acq timed out
  /// </summary>
  public class ActionCameraCaptureTimeout : ActionCamera
  {
    #region Constructors

    public ActionCameraCaptureTimeout(CSVCamera camera)
      : base(camera)
    {
    }

    #endregion Constructors
  }

  /// <summary>
  /// Error in camera action
  /// </summary>
  public class ActionCameraError : ActionCamera
  {
    #region Member

    private readonly Exception m_Error;

    #endregion Member

    #region Constructors

    /// <summary>
    /// Intialize a new instance of the ActionCameraError class.
    /// </summary>
    /// <param name="camera"></param>
    /// <param name="err"></param>
    public ActionCameraError(CSVCamera camera, Exception err)
      : base(camera)
    {
      m_Error = err;
    }

    #endregion Constructors

    #region Properties

    public Exception Error
    {
      get { return m_Error; }
    }

    #endregion Properties
  }
}
