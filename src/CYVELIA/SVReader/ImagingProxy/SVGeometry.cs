/*
 * Wraps the OpenCV resize, rotate, scale-conversion and flip operations for CSVImage, forwarding
 * every argument unchanged and passing each output image to CSVImageFactory.AddImage once the
 * native call has assigned it.
 */
using System.Drawing;
using CYVELIA.LORROLIO;
using CYVELIA.Imaging.OpenCV;

namespace CYVELIA.SVReader.ImagingProxy
{
  /// <summary>
  /// Interface between .NET and native C++ image formats.
  /// </summary>
  public static class SVGeometry
  {
    #region Public methods

    

    /// <summary>
    /// Takes the target size in pixels; the overload below takes a single scale factor instead.
    /// </summary>
    public static void Resize(CSVImage src, out CSVImage dst, uint sizeX, uint sizeY, Imaging.OpenCV.SVGeometry.eInterpolationMode interPMode)
    {
      Imaging.OpenCV.SVGeometry.Resize(src, out dst, sizeX, sizeY, interPMode);
      CSVImageFactory.AddImage(dst);
    }

    public static void Resize(CSVImage src, out CSVImage dst, double scale, Imaging.OpenCV.SVGeometry.eInterpolationMode interPMode)
    {
      Imaging.OpenCV.SVGeometry.Resize(src, out dst, scale, interPMode);
      CSVImageFactory.AddImage(dst);
    }

    /// <summary>
    /// Rotates about the given center by angle and scales by scale, with all values interpreted by
    /// the OpenCV layer.
    /// </summary>
    public static void Rotate(CSVImage src, out CSVImage dst, PointF center, double angle, double scale, Imaging.OpenCV.SVGeometry.eInterpolationMode interPMode)
    {
      Imaging.OpenCV.SVGeometry.Rotate(src, out dst, center, angle, scale, interPMode);
      CSVImageFactory.AddImage(dst);
    }

    /// <summary>
    /// scaleFactor and shift are forwarded as given; no range or type check happens here.
    /// </summary>
    public static void ConvertScale(CSVImage src, out CSVImage dst, double scaleFactor, double shift)
    {
      Imaging.OpenCV.SVGeometry.ConvertScale(src, out dst, scaleFactor, shift);
      CSVImageFactory.AddImage(dst);
    }

    /// <summary>
    /// Takes the OpenCV layer's own eFlipMode, not AlgoFlipConfig.eFlipMode, so a caller holding
    /// the config value must convert it first.
    /// </summary>
    public static void Flip(CSVImage src, out CSVImage dst, Imaging.OpenCV.SVGeometry.eFlipMode flipMode)
    {
      Imaging.OpenCV.SVGeometry.Flip(src, out dst, flipMode);
      CSVImageFactory.AddImage(dst);
    }

    public static void RotateCenter(CSVImage src, out CSVImage dst, double angle, Imaging.OpenCV.SVGeometry.eInterpolationMode interPMode)
    {
      Imaging.OpenCV.SVGeometry.RotateCenter(src, out dst, angle, interPMode);
      CSVImageFactory.AddImage(dst);
    }


    #endregion Public methods
  }
}
