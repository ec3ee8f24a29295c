using CYVELIA.LORROLIO;

namespace CYVELIA.SVReader.ImagingProxy
{
  /// <summary>
  /// Interface between .NET and native C++ image formats.
  /// </summary>
  public static class SVBinarize
  {
    #region Public methods

    public static void Threshold(CSVImage src, out CSVImage dst, double threshold,
      double maxValue,
      Imaging.OpenCV.SVBinarize.eThresholdMode mode)
    {
      // The result is registered after the native call returns; if that call throws, nothing is
      // registered.
      Imaging.OpenCV.SVBinarize.Threshold(src, out dst, threshold, maxValue, mode);
      CSVImageFactory.AddImage(dst);
    }

    #endregion Public methods
  }
}
