using System.Collections.Generic;
using System.Drawing;
using CYVELIA.LORROLIO;

namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Type of image sensor
  /// </summary>
  public enum ImageSensorType
  {
    /// <summary>
    /// Any sensor used to acquire images, e.g. of arrays
    /// </summary>
    Primary,
    /// <summary>
    /// Sensor used for barcode readout (currently unsupported)
    /// </summary>
    Barcode
  }

  /// <summary>
  /// Image sensor properties
  ///  </summary>
  public interface IImageSensor
  {
    /// <summary>
    /// The image sensor identifier
    /// </summary>
    string ID { get; set; }
    /// <summary>
    /// The image sensor type
    /// </summary>
    ImageSensorType Type { get; }
    /// <summary>
    /// Transforms a position in image pixel coordinates and dimension
    /// </summary>
    /// <param name="pos2D_mm">position to transform</param>
    /// <returns>position in sensor plane in stage coordinates and dimension</returns>
    PointF TransformPosToStage_mm(PointF pos2D_mm);
    /// <summary>
    /// Size of image sensor in millimeter based on all pixels and according pixel size
    /// </summary>
    SizeF Size_mm { get; }
    /// <summary>
    /// List of all available resolutions (both axis) of this image sensor
    /// </summary>
    Dictionary<int, double> AvailableResolutions { get; }
    /// <summary>
    /// Channels of this sensor
    /// </summary>
    List<IChannel> Channels { get; }
    /// <summary>
    /// Returns exposure time rance (in [1ms]) to enable advanced adjustment of exposure times
    /// </summary>
    /// <param name="doubleMin">Returns min. exposure time in milliseconds</param>
    /// <param name="doubleMax">Returns max exposure time in milliseconds (16 sec)</param>
    /// <param name="step">Returns required step (always =1 since this routine always returns ms)</param>
    void GetExposureTimeMsRange(out double doubleMin, out double doubleMax, out double step);
    /// <summary>
    /// Starts the snap acquisition
    /// </summary>
    /// <param name="time_ms">Exposure time in ms</param>
    /// <param name="illuminations">List of Illumination(s) with id and intensity</param>
    /// <param name="imageQuality">Image quality</param>
    /// <param name="acquisitionExposureDone">Callback to signal acquisition exposure is done</param>
    /// <param name="acquisitionDone">Callback to signal acquisition is done</param>
    void StartSnap(double time_ms, List<Illumination> illuminations, ImageQuality imageQuality,
                          AcquisitionExposureDone acquisitionExposureDone, AcquisitionDone acquisitionDone);
    /// <summary>
    /// Aborts an acquisition
    /// </summary>
    void AbortAcquisition();
    /// <summary>
    /// Gets the image for a given image ID from HW, i.e. camera.
    /// </summary>
    /// <param name="imageId"></param>
    /// <returns></returns>
    CSVImage GetImage(long imageId);

    /// <summary>
    /// Starts the grab acquisition
    /// </summary>
    /// <param name="illuminations">List of Illumination(s) with id and intensity</param>
    /// <param name="time_ms">Exposure time. Only for observation illumination (e.g. in Flair)</param>
    /// <param name="imageQuality">Image quality</param>
    /// <param name="acquisitionExposureDone">Callback to signal acquisition exposure is done</param>
    /// <param name="acquisitionDone">Callback to signal acquisition is done</param>
    void StartGrab(double time_ms, List<Illumination> illuminations, ImageQuality imageQuality,
                      AcquisitionExposureDone acquisitionExposureDone, AcquisitionDone acquisitionDone);

    /// <summary>
    /// Set all illuminations at once during grab, e.g. if user changed intensity with slider
    /// </summary>
    /// <param name="timeMs">The exposure time in ms</param>
    /// <param name="illuminations">List of Illumination(s) with id and intensity</param>
    void SetIllumination(double timeMs, List<Illumination> illuminations);
  }

  /// <summary>
  /// Parameters for Snap.
  /// </summary>
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
  public enum ImageQuality
  {
    /// <summary>
    /// Standard image quality
    /// </summary>
    Standard,
    Raw,
    TimingCritical
  }
}
