namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// The instrument models
  /// </summary>
  public enum Model
  {
    /// <summary>
    /// Indicates an undefined model
    /// </summary>
    Undefined,
    /// <summary>
    /// Clair
    /// </summary>
    Clair,
    /// <summary>
    /// Flair
    /// </summary>
    Flair,
    /// <summary>
    /// Car - autoloading
    /// </summary>
    CAR,
    /// <summary>
    /// Clair Reflex
    /// </summary>
    ClairReflex,
    Drum,
    UsbVarioLS,
    Micro,
    REAL_COUNTER
  }
}
