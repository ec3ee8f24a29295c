using System.Drawing;

namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Triggered after move was done
  /// </summary>
  /// <param name="result">The result of operation</param>
  public delegate void MoveDone(OperationResult result);

  /// <summary>
  /// Interface for a movable XYZ stage
  /// </summary>
  public interface IXYZStage
  {
    /// <summary>
    /// The movement range of the XY axes
    /// </summary>
    RectangleF RangeXYMm { get; }

    /// <summary>
    /// The movement range of the Z axis
    /// </summary>
    SizeF RangeZMm { get; }

    /// <summary>
    /// Gets and sets the current position of the XY axes
    /// </summary>
    PointF PositionXYMm { get; }

    /// <summary>
    /// Gets and sets the current position of the Z axis
    /// </summary>
    float PositionZMm { get; }

    /// <summary>
    /// Moves the XY axes from current position to new position
    /// </summary>
    /// <param name="xyPosMm">new position</param>
    /// <param name="done">Callback which is triggered after movement</param>
    void StartMoveXY(PointF xyPosMm, MoveDone done);

    /// <summary>
    /// Moves the Z axis from current position to new position
    /// </summary>
    /// <param name="zPosMm">new position</param>
    /// <param name="done">Callback which is triggered after movement</param>
    void StartMoveZ(float zPosMm, MoveDone done);

    /// <summary>
    /// Moves the axes from current position to new position
    /// </summary>
    /// <param name="xyPosMm">new position of XY axes</param>
    /// <param name="zPosMm">new position of Z axis</param>
    /// <param name="done">Callback which is triggered after movement</param>
    void StartMoveXYZ(PointF xyPosMm, float zPosMm, MoveDone done);

    /// <summary>
    /// Moves the XY axes from current position to new position
    /// </summary>
    /// <param name="xyPosMm">new position</param>
    void MoveXY(PointF xyPosMm);

    /// <summary>
    /// Moves the Z axis from current position to new position
    /// </summary>
    /// <param name="zPosMm">new position</param>
    void MoveZ(float zPosMm);

    /// <summary>
    /// Moves the axes from current position to new position
    /// </summary>
    /// <param name="xyPosMm">new position of XY axes</param>
    /// <param name="zPosMm">new position of Z axis</param>
    void MoveXYZ(PointF xyPosMm, float zPosMm);

    /// <summary>
    /// Aborts a running movement
    /// </summary>
    void AbortMove();

    /// <summary>
    /// Start to move the stage to a special position
    /// </summary>
    /// <param name="posId">The special position</param>
    /// <param name="done">Callback which is triggered after movement</param>
    void StartMoveSpecialPosition(StageSpecialPosition posId, MoveDone done);
  }
}
