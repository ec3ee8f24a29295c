/*
 * Wraps the OpenCV smoothing and Sobel filters, passing all arguments unchanged and handing each
 * result image to CSVImageFactory.AddImage.
 */
using CYVELIA.LORROLIO;
using CYVELIA.Imaging.OpenCV;


namespace CYVELIA.SVReader.ImagingProxy
{
  /// <summary>
  /// Interface between .NET and native C++ image formats.
  /// </summary>
  public static class SVFiltering
  {
    #region Public methods

    public static void Smooth(CSVImage src, out CSVImage dst, Imaging.OpenCV.SVFiltering.eSmoothType smoothType, int param1, int param2, double param3, double param4)
    {
      Imaging.OpenCV.SVFiltering.Smooth(src, out dst, smoothType, param1, param2, param3, param4);
      // Runs only after the native call returns, since that call assigns dst; if the filter
      // throws, nothing is handed on.
      CSVImageFactory.AddImage(dst);
    }

    /// <summary>
    /// apertureWidth goes straight to the native Gaussian filter; no size check happens here.
    /// </summary>
    public static void SmoothGaussian(CSVImage src, out CSVImage dst, int apertureWidth)
    {
      Imaging.OpenCV.SVFiltering.SmoothGaussian(src, out dst, apertureWidth);
      CSVImageFactory.AddImage(dst);
    }

    public static void Sobel(CSVImage src, out CSVImage dst, int xOrder, int yOrder, int apertureWidth)
    {
      Imaging.OpenCV.SVFiltering.Sobel(src, out dst, xOrder, yOrder, apertureWidth);
      CSVImageFactory.AddImage(dst);
    }

    #endregion Public methods
  }
}
