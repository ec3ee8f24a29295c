using System;
using System.Collections.Generic;
using System.Drawing;

namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Describes available stage positions
  /// </summary>
  public enum StageSpecialPosition
  {
    /// <summary>
    /// The four fixed positions accepted by StartMoveSpecialPosition. Which of them a stage offers
    /// is listed in SpecialPositions.
    /// </summary>
    Referencing,       //!< Start referencing procedure
    ReferenceTarget,   //!< Move to absorption target holder
    TrayOpen,          //!< Move to shuttle loading positions
    TrayClose          //!< Move to working position (observation)
  };

  /// <summary>
  /// Interface to handle the movement
  /// </summary>
  public interface IMovementControl
  {
    /// <summary>
    /// Transforms between array coordinates of an array reader and XYZStage coordinates
    /// </summary>
    IReaderCoordTransformation CoordTransformer { get; }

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
    /// Tests the given position to be valid
    /// </summary>
    /// <param name="xyPosMm">The position to test</param>
    /// <returns>No return value</returns>
    /// <exception cref="ArgumentException">Throws if position is invalid</exception>
    void IsValidPosXY(PointF xyPosMm);

    /// <summary>
    /// Tests the given position to be valid
    /// </summary>
    /// <param name="zPosMm">The position to test</param>
    /// <returns>No return value</returns>
    /// <exception cref="ArgumentException">Throws if position is invalid</exception>
    void IsValidPosZ(float zPosMm);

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
    /// Available special positions for the stage
    /// </summary>
    List<StageSpecialPosition> SpecialPositions { get; }

    /// <summary>
    /// Setup the coordinate transformation
    /// </summary>
    /// <param name="config"></param>
    void SetupAxesCoordTransformer(IReaderCoordTransformationConfig config);

    /// <summary>
    /// Setup the coordinate transformation
    /// </summary>
    /// <param name="refPosXMm">reference position of X axis</param>
    /// <param name="refPosYMm">reference position of Y axis</param>
    /// <param name="refPosZMm">reference position of Z axis</param>
    void SetupAxesCoordTransformer(double refPosXMm, double refPosYMm, double refPosZMm);

    /// <summary>
    /// Start to move the stage to a special position
    /// </summary>
    /// <param name="posId">The special position</param>
    /// <param name="done">Callback which is triggered after movement</param>
    void StartMoveSpecialPosition(StageSpecialPosition posId, MoveDone done);

    /// <summary>
    /// Position for sample loading or tray open
    /// </summary>
    /// <param name="loadDone"></param>
    void StartLoad(MoveDone loadDone);

    /// <summary>
    /// Start to unload position for sample, cartridge removal or tray close
    /// </summary>
    /// <param name="unloadDone"></param>
    void StartUnload(MoveDone unloadDone);
  }
}
