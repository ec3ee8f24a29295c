namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Read/ write and save memory
  /// </summary>
  public interface INonVolatileMemory
  {
    /// <summary>
    /// Size of memory
    /// </summary>
    int Size { get; }

    /// <summary>
    /// Reads data from memory
    /// </summary>
    /// <param name="address">The address to start reading</param>
    /// <param name="data">The array to read the data</param>
    /// <param name="offset">Offset in data array</param>
    /// <param name="count">Number of bytes to read</param>
    void Read(int address, byte[] data, int offset, int count);

    /// <summary>
    /// Writes data to memory
    /// </summary>
    /// <param name="address">Address to start writing</param>
    /// <param name="data">The data to write</param>
    /// <param name="offset">Offset in data array</param>
    /// <param name="count">Number of bytes to write</param>
    void Write(int address, byte[] data, int offset, int count);

    /// <summary>
    /// Saves the memory content
    /// </summary>
    void Save();
  }
}
