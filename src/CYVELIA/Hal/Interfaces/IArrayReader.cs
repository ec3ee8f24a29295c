using System;
using System.Collections.Generic;

namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Selects which parts of the reader are virtual or external, either the camera, the axes, or
  /// both.
  /// </summary>
  public enum EArrayReaderHALMode
  {
    Normal,
    Virtual,
    VirtualAxes,
    ExternalAxes,
    VirtualCamAndExternalAxes,
    VirtualCamAndVirtualAxes
  };

  /// <summary>
  /// Generic ArrayReader.
  /// </summary>
  public interface IArrayReader : IDisposable
  {
    /// <summary>
    /// The ArrayReader vendor
    /// </summary>
    string Vendor { get; }
    /// <summary>
    /// Determines if the camera is virtual
    /// </summary>
    bool IsVirtual { get; }
    /// <summary>
    /// The ArrayReader model
    /// </summary>
    Model Model { get; }
    /// <summary>
    /// Determines if the reader is ready for scanning
    /// </summary>
    bool ScanPossible { get; set; }
    /// <summary>
    /// Serial number of the ArrayReader
    /// </summary>
    string SerialNo { get; }
    /// <summary>
    /// List of image sensors of the ArrayReader
    /// </summary>
    List<IImageSensor> ImageSensors { get; }
    /// <summary>
    /// Stage control of the ArrayReader
    /// </summary>
    IMovementControl MovementControl { get; }
    /// <summary>
    /// Memory of the ArrayReader
    /// </summary>
    INonVolatileMemory UserMemory { get; }
    /// <summary>
    /// State indicator of the ArrayReader
    /// </summary>
    IStateIndicator StateIndicator { get; }
    /// <summary>
    /// Version infomation of the ArrayReader
    /// </summary>
    List<VersionInfo> VersionInfo { get; }
    /// <summary>
    /// The capabilities of the ArrayReader beyond the basic ones
    /// </summary>
    ArrayReaderCapabilities ArrayReaderCapabilities { get; }
    /// <summary>
    /// Directory for capturing calibration data specific to this  ArrayReader
    /// </summary>
    string CalibrationDir { get; }
    /// <summary>
    /// Name of camera-specific settings file inside calibration directory containing e.g. calibrated exposure times for each illumination
    /// </summary>
    string CalibrationConfigFile { get; }
    /// <summary>
    /// Name of the default configuration file used if the calibration data directory does not contain a configuration file.
    /// </summary>
    string DefaultCalibrationConfigFile { get; }
  }
}
