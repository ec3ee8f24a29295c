using System;

namespace CYVELIA.SVReader.CalibDataHandling.Interfaces
{
  /// <summary>
  /// Base type for validation failed results.
  /// </summary>
  public abstract class ValidationResultFailedBase : IValidationResult
  {
    public string Hash { get; private set; }
    /// <summary>
    /// Holds the cause of the failed validation, fixed at construction.
    /// </summary>
    public Exception Error { get; private set; }

    /// <summary>
    /// base ctor
    /// </summary>
    /// <param name="hash">The hash that validation failed for</param>
    /// <param name="err">The error that occurred, see <see cref="Error"/></param>
    protected ValidationResultFailedBase(string hash, Exception err)
    {
      Hash = hash;
      Error = err;
    }
  } // ValidationResultFailedBase
}
