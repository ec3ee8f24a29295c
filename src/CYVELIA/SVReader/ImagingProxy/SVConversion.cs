using CYVELIA.LORROLIO;
using CYVELIA.Imaging.OpenCV;

namespace CYVELIA.SVReader.ImagingProxy
{
  /// <summary>
  /// Interface between .NET and native C++ image formats.
  /// </summary>
  public static class SVConversion
  {
    #region Public methods

    /// <summary>
    /// Each conversion registers its new output, whether it is returned or passed out.
    /// </summary>
    public static CSVImage Grey8To16(CSVImage src)
    {
      var dst = Imaging.SVConversion.Grey8to16(src);
      CSVImageFactory.AddImage(dst);
      return dst;
    }

    public static CSVImage Grey16To8(CSVImageROI roi)
    {
      var dst = Imaging.SVConversion.Grey16To8(roi);
      CSVImageFactory.AddImage(dst);
      return dst;
    }

    public static void Grey16To8(CSVImageROI roi, out CSVImage dst)
    {
      Imaging.SVConversion.Grey16To8(roi, out dst);
      CSVImageFactory.AddImage(dst);
    }

    public static void Grey16To8(CSVImage src, out CSVImage dst)
    {
      Imaging.SVConversion.Grey16To8(src, out dst);
      CSVImageFactory.AddImage(dst);
    }

    public static void Grey16To8(CSVImage src, out CSVImage dst, uint srcMinPixVal, uint srcMaxPixVal)
    {
      Imaging.SVConversion.Grey16To8(src, out dst, srcMinPixVal, srcMaxPixVal);
      CSVImageFactory.AddImage(dst);
    }

    /// <summary>
    /// Aligns the Grey16 image "to left", i.e. significant bits are at the far left, result is not of type Grey8 but Grey16.
    /// </summary>
    /// <param name="src">The image to convert</param>
    /// <param name="dst">The converted image</param>
    /// <param name="fillLowerBitsWithNoise">Whether the lower unused 4 bits are filled with noise. If this parameter is 'false', they are set to zero.</param>
    public static void Grey16AlignToLeft(CSVImage src, out CSVImage dst, bool fillLowerBitsWithNoise)
    {
      Imaging.SVConversion.Grey16AlignToLeft(src, out dst, fillLowerBitsWithNoise);
      CSVImageFactory.AddImage(dst);
    }

    #endregion Public methods
  }
}
