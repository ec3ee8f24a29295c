using System;


namespace CYVELIA.SVReader.CalibDataHandling.Interfaces
{
  /// <summary>
  /// Validation success.
  /// </summary>
  public class ValidationResultSuccess : IValidationResult
  {
    public string Hash { get; private set; }
    public Uri Resource { get; private set; }

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="matchedHash">The hash that was matched. This is always identical to the calibration data file HASH property, it is included for debugging convenience.</param>
    /// <param name="resource"></param>
    public ValidationResultSuccess(string matchedHash, Uri resource)
    {
      Hash = matchedHash;
      Resource = resource;
    }

  }
}
