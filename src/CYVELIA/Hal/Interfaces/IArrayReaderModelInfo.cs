namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Describes the array reader model that a factory detected, and where its data lie.
  /// </summary>
  public interface IArrayReaderModelInfo
  {
  }
}
