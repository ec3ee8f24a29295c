namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Unique Data Identifier (UDI) related interface
  /// </summary>
  public interface IUniqueDataIdentifierSource
  {
    /// <summary>
    /// Gets the Unique Data Identifier.
    /// </summary>
    /// <returns>A byte array representing the UDI</returns>
    byte[] ReadUDI();

    /// <summary>
    /// Writes the Unique Data Identifier.
    /// </summary>
    /// <param name="UDI">a byte array representing the UDI</param>
    void WriteUDI(byte[] UDI);
  }
}
