using System;
using CYVELIA.LORROLIO;

namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// One illumination channel of an image sensor. Its ID is the numeric string that ChannelHelpers
  /// converts to and from IlluminationId.
  /// </summary>
  public interface IChannel
  {
    /// <summary>
    /// The channel ID
    /// </summary>
    string ID { get; }
    /// <summary>
    /// The channel description
    /// </summary>
    string Description { get; }
    /// <summary>
    /// The illumination intensity. Range: [0.0 .. 1.0]
    /// </summary>
    double Intensity { get; }
    /// <summary>
    /// The exposure time of the channel in [ms]
    /// </summary>
    double ExposureTimeMs { get; }
  }

  public class ChannelHelpers
  {
    public static IlluminationId HalId2IllumId(string halId)
    {
      // The ID must be a decimal integer, because int.Parse throws on anything else. Out-of-range
      // numbers are clamped instead of rejected: "-3" maps to ClairRed and "42" maps to
      // ClairReflex.
      int illumNo = int.Parse(halId);
      if (illumNo < 0) illumNo = 0;
      if (illumNo > (int) IlluminationId.ClairReflex) illumNo = (int) IlluminationId.ClairReflex;
      return (IlluminationId) illumNo;
    }

    /// <summary>
    /// The reverse conversion writes the enum's integer value, so ClairReflex becomes "8".
    /// </summary>
    public static string HalId2IllumId(IlluminationId illumId)
    {
      return (((int) illumId)).ToString();
    }
  }
}
