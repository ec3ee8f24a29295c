using System.Drawing;
using CYVELIA.SVLib;

namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Transforms between coordinates of an array reader and a XYZ stage
  /// </summary>
  public interface IReaderCoordTransformation
  {
    /// <summary>
    /// Transforms x-coordinate from array reader to stage
    /// </summary>
    /// <param name="x">x-coordinate to transform</param>
    /// <returns>x-coordinate of stage</returns>
    double X(double x);

    /// <summary>
    /// Transforms x-coordinate from array reader to stage
    /// </summary>
    /// <param name="x">x-coordinate to transform</param>
    /// <returns>x-coordinate of array reader</returns>
    double XInv(double x);

    /// <summary>
    /// Transforms y-coordinate from array reader to stage
    /// </summary>
    /// <param name="y">y-coordinate to transform</param>
    /// <returns>y-coordinate of stage</returns>
    double Y(double y);

    /// <summary>
    /// Transforms y-coordinate from array reader to stage
    /// </summary>
    /// <param name="y">y-coordinate to transform</param>
    /// <returns>y-coordinate of array reader</returns>
    double YInv(double y);

    /// <summary>
    /// Transforms z-coordinate from array reader to stage
    /// </summary>
    /// <param name="z">z-coordinate to transform</param>
    /// <returns>z-coordinate of stage</returns>
    double Z(double z);

    /// <summary>
    /// Transforms z-coordinate from array reader to stage
    /// </summary>
    /// <param name="z">z-coordinate to transform</param>
    /// <returns>z-coordinate of array reader</returns>
    double ZInv(double z);

    /// <summary>
    /// Transforms a area from array reader to stage
    /// </summary>
    /// <param name="area">area to transform</param>
    /// <returns>area in stage coordinates</returns>
    RectangleF Area(RectangleF area);

    /// <summary>
    /// Transforms a area from array reader to stage
    /// </summary>
    /// <param name="area">area to transform</param>
    /// <returns>area in array reader coordinates</returns>
    RectangleF AreaInv(RectangleF area);
  }
}
