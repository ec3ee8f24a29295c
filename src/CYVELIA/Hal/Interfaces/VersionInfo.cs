namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Provides version information on various components of the hardware.
  /// </summary>
  public class VersionInfo
  {
    /// <summary>
    /// The component queried for version
    /// </summary>
    public string Component { get; private set; }
    /// <summary>
    /// The actual version string
    /// </summary>
    public string Version { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="component">Component queried for version.</param>
    /// <param name="version">The version string.</param>
    public VersionInfo(string component, string version)
    {
      // Both values are set only here and cannot change afterwards.
      Component = component;
      Version = version;
    }
  }
}
