/*
 * Holds dark-image settings for the reader: DarkImageOffset reads 16-bit and 8-bit offsets from an
 * XML config when constructed, passing 900 and 10 as defaults, and ArrayReaderCapabilities groups
 * it with a correction flag and a virtual dark-image file name.
 */
using CYVELIA.SVLib;

namespace CYVELIA.Hal.Interfaces
{
  public class DarkImageOffset
  {
    public DarkImageOffset(SVXMLConfigFile xmlConfig)
    {
      uint offs;
      xmlConfig.Read("DarkImageOffset16Bit", out offs, 900u);
      // The offs variable is reused, so each value must be stored before the next Read overwrites
      // it.
      DarkImageOffset16Bit = offs;
      xmlConfig.Read("DarkImageOffset8Bit", out offs, 10u);
      DarkImageOffset8Bit = offs;
    }
    
    public uint DarkImageOffset16Bit
    {
      get;
      private set;
    }

    public uint DarkImageOffset8Bit
    {
      get;
      private set;
    }
  }

  /// <summary>
  /// Describes the specific capabilities of the ArrayReader implementation of the HAL
  /// </summary>
  public class ArrayReaderCapabilities
  {
    public bool DarkImageCorrection { get; set; }
    public DarkImageOffset DarkImageOffset { get; set; }
    public string VirtualDarkImageFilename { get; set; }
  }
}
