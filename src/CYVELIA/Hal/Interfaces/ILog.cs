namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// An abstract logging interface
  /// </summary>
  public interface ILog
  {
    /// <summary>
    /// Log a message
    /// </summary>
    /// <param name="level"></param>
    /// <param name="message"></param>
    void Log(LogLevel level, string message);
  };

  /// <summary>
  /// Severity of a message passed to ILog.Log.
  /// </summary>
  public enum LogLevel
  {
    Error,
    Warning,
    Info
  };
}
