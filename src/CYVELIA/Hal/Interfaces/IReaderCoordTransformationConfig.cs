namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// The settings of a transformation between array reader and XYZ stage coordinates
  /// (see IMovementControl.SetupAxesCoordTransformer).
  /// </summary>
  public interface IReaderCoordTransformationConfig
  {
  }
}
