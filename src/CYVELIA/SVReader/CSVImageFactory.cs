using System.Collections.Generic;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader
{
  /// <summary>
  /// Class represents a factory for CSVImages.
  /// </summary>
  public static class CSVImageFactory
  {
    #region Member

    /// <summary>
    /// The list and the lock are declared, but nothing shown here adds to or reads from them.
    /// </summary>
    private static readonly List<ImageInfo> Images = new List<ImageInfo>();
    private static readonly object _lock = new object();

    #endregion

    #region Public methods

    /// <summary>
    /// Create a CSVImage and return it.
    /// </summary>
    /// <returns>The newly created CSVImage</returns>
    public static CSVImage Create()
    {
      var image = new CSVImage();
      // Every image made here passes through AddImage, so a single place handles registration for
      // all created images.
      AddImage(image);
      return image;
    }

    /// <summary>
    /// Create a CSVImage from a source image and return it.
    /// </summary>
    /// <param name="src">The source CSVImage instance</param>
    /// <returns>The newly created CSVImage as a copy of the source image</returns>
    public static CSVImage Create(CSVImage src)
    {
      var image = new CSVImage(src);
      AddImage(image);
      return image;
    }

    /// <summary>
    /// Called by every wrapper after it creates an image; at present its body is empty.
    /// </summary>
    public static void AddImage(CSVImage img)
    {
    }

    /// <summary>
    /// Always returns 0 in the form shown.
    /// </summary>
    public static int MonitorActiveImages()
    {
      int numActiveImages = 0;
      return numActiveImages;
    }

    #endregion Public methods


    #region Helpers

    private class ImageInfo
    {
      #region properties

      public string CallerInfo { get; set; }
      public CSVImage Image { get; set; }

      #endregion
    }

    #endregion Helpers
  }
}
