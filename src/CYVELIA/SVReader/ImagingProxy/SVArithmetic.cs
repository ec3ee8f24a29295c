using CYVELIA.LORROLIO;

namespace CYVELIA.SVReader.ImagingProxy
{
  /// <summary>
  /// Interface between .NET and native C++ image formats.
  /// </summary>
  public static class SVArithmetic
  {
    #region Public methods

    /// <summary>
    /// Add a constant value to an image, clip to 255
    /// </summary>
    /// <param name="src">Source image</param>
    /// <param name="dst">Destination image</param>
    /// <param name="value">value to add</param>
    public static void Add(CSVImage src, out CSVImage dst, double value)
    {
      Imaging.OpenCV.SVArithmetic.Add(src, out dst, value);
      CSVImageFactory.AddImage(dst);
    }

    /// <summary>
    /// Add an image to an image, clip to 255
    /// </summary>
    /// <param name="src">Source image</param>
    /// <param name="dst">Destination image</param>
    /// <param name="imgAdd">image to add</param>
    public static void Add(CSVImage src, out CSVImage dst, CSVImage imgAdd)
    {
      // The added image is not registered; only the new destination is.
      Imaging.OpenCV.SVArithmetic.Add(src, out dst, imgAdd);
      CSVImageFactory.AddImage(dst);
    }

    /// <summary>
    /// Subtract a constant value from an image
    /// </summary>
    /// <param name="src">Source image</param>
    /// <param name="dst">Destination image</param>
    /// <param name="value">value to subtract</param>
    public static void Sub(CSVImage src, out CSVImage dst, double value)
    {
      Imaging.OpenCV.SVArithmetic.Sub(src, out dst, value);
      CSVImageFactory.AddImage(dst);
    }

    /// <summary>
    /// Subtract an image from an image
    /// </summary>
    /// <param name="src">Source image</param>
    /// <param name="dst">Destination image</param>
    /// <param name="imgSub">image to subtract</param>
    public static void Sub(CSVImage src, out CSVImage dst, CSVImage imgSub)
    {
      Imaging.OpenCV.SVArithmetic.Sub(src, out dst, imgSub);
      CSVImageFactory.AddImage(dst);
    }

    /// <summary>
    /// AND operator: dst = src1 AND src2
    /// </summary>
    /// <param name="src">Source image</param>
    /// <param name="dst">Destination image</param>
    /// <param name="imgAnd">image to be AND</param>
    public static void And(CSVImage src, out CSVImage dst, CSVImage imgAnd)
    {
      // The result is the pixelwise AND of the two images.
      Imaging.OpenCV.SVArithmetic.And(src, out dst, imgAnd);
      CSVImageFactory.AddImage(dst);
    }

    /// <summary>
    /// Invert the source image: dst = 255 - src
    /// </summary>
    /// <param name="src">Source image</param>
    /// <param name="dst">Destination image</param>
    public static void Invert(CSVImage src, out CSVImage dst)
    {
      // The inverse is taken against 255; for example, a pixel of 200 becomes 55.
      Imaging.OpenCV.SVArithmetic.Invert(src, out dst);
      CSVImageFactory.AddImage(dst);
    }

    /// <summary>
    /// Adds two images using saturation: dst = |src1 * alpha + src2 * beta + value| clipped tp (0, 255)
    /// </summary>
    /// <param name="roiSrc1">Source1 image ROI</param>
    /// <param name="alpha">Weight for source 1</param>
    /// <param name="roiSrc2">Source2 image ROI</param>
    /// <param name="beta">Weight for source 2</param>
    /// <param name="value">Offset value</param>
    /// <param name="dst">Destination image</param>
    public static void AddWeighted(CSVImageROI roiSrc1, double alpha, CSVImageROI roiSrc2, double beta,
      double value, out CSVImage dst)
    {
      Imaging.OpenCV.SVArithmetic.AddWeighted(roiSrc1, alpha, roiSrc2, beta, value, out dst);
      CSVImageFactory.AddImage(dst);
    }

    #endregion Public methods
  }
}
