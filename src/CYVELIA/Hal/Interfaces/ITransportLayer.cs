using System;

namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Abstracts the communication port (USB, Serial port, etc...).
  /// </summary>
  public interface ITransportLayer : IDisposable
  {
    /// <summary>
    /// Open the port. Call Close() if port is already open.
    /// </summary>
    /// <exception cref="CYVELIA::OpenHWException"></exception>
    /// <exception cref="CYVELIA::ConnectionFailedException"></exception>
    void Open();

    /// <summary>
    /// Close the port.
    /// </summary>
    /// <exception cref="CYVELIA::InvalidOperationException">Port not open</exception>
    /// <exception cref="CYVELIA::CloseHWException"></exception>
    void Close();

    /// <summary>
    /// Clear all input and output buffers.
    /// </summary>
    void Flush();

    /// <summary>
    /// Write data to the port with timeout.
    /// </summary>
    /// <param name="Data">The data to write</param>
    /// <param name="TimeoutMs">Timeout in [ms]</param>
    void Write(byte[] Data, int TimeoutMs);

    /// <summary>
    /// Write data to the port with default timeout.
    /// </summary>
    /// <param name="Data">The data to write</param>
    void Write(byte[] Data);

    /// <summary>
    /// Read data from the port with timeout.
    /// </summary>
    /// <param name="Data">The buffer to store the read data</param>
    /// <param name="Offset">The start offset in the data</param>
    /// <param name="BytesToRead">The number of bytes to read</param>
    /// <param name="TimeoutMs">Timeout in [ms]</param>
    void Read(byte[] Data, int Offset, int BytesToRead, int TimeoutMs);

    /// <summary>
    /// Read data from the port with default timeout.
    /// </summary>
    /// <param name="Data">The buffer to store the read data</param>
    /// <param name="Offset">The start offset in the data</param>
    /// <param name="BytesToRead">The number of bytes to read</param>
    void Read(byte[] Data, int Offset, int BytesToRead);

    /// <summary>
    /// Abort all pending read and write operations.
    /// No timeout exception is thrown for aborted actions.
    /// </summary>
    void Abort();

    /// <summary>
    /// True if port is open, false otherwise
    /// </summary>
    bool IsOpen { get; }
  }
}
