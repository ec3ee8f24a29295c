/*
 * Defines illumination identifiers, whose last member ChannelHelpers uses as the clamp limit, and
 * an Id/intensity pair.
 */
using CYVELIA.SVLib;

namespace CYVELIA.Hal.Interfaces
{
  public enum IlluminationId
  {
    ClairRed,
    AlexaRed,
    AlexaBlue,
    Cy3Cy5Red,
    Cy3Cy5Green,
    FITCRed,
    FITCTrueGreen,
    FITCBlue,
    ClairReflex
  }

  public class Illumination
  {
    public string Id;
    public double Intensity { get; set; }
  }
}
