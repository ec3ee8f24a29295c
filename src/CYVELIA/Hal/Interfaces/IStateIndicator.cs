namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Describes the instruments state.
  /// </summary>
  public enum StateIndicatorState
  {
    /// <summary>
    /// The instrument ready indication (green LED).
    /// </summary>
    Ready,
    /// <summary>
    /// The instrument measuring / busy indication. (blue LED).
    /// </summary>
    Busy,
    /// <summary>
    /// The instrument error / warning / note indication (red LED).
    /// </summary>
    Error,
    /// <summary>
    /// The instruments loading indication (blue LED flashes).
    /// </summary>
    Loading,
    /// <summary>
    /// The instrument initialises (yellow LED).
    /// </summary>
    Initialization,
    /// <summary>
    /// The instrument processes data (yellow LED).
    /// </summary>
    DataProcessing
  };

  /// <summary>
  /// Controls a state indicator. Used to display the instrument state.
  /// </summary>
  public interface IStateIndicator
  {
    /// <summary>
    /// Set the state to display and/ or read the current indicated state.
    /// </summary>
    StateIndicatorState State { get; set; }
  }
}
