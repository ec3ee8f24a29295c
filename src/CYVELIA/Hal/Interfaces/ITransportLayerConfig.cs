namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// The settings of a transport layer (serial port, TCP, ...). Each transport layer casts it to
  /// its own config type.
  /// </summary>
  public interface ITransportLayerConfig
  {
  }
}
