using System;

namespace CYVELIA.SVReader.CalibDataHandling.Interfaces
{
  /// <summary>
  /// Exception that shows that validation failed.
  /// This class is not used for exceptions that occur during validation.
  /// </summary>
  public class CalibDataValidationException : Exception
  {
    /// <summary>
    /// Set only by the constructor and holds the result that caused validation to fail.
    /// </summary>
    public IValidationResult ValidationResult { get; private set; }

    /// <summary>
    /// This @ctor is not used for exceptions that occur during validation.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="validationResult"></param>
    /// <param name="innerExc"></param>
    public CalibDataValidationException(string message,
      IValidationResult validationResult, Exception innerExc = null)
      : base(message, innerExc)
    {
      ValidationResult = validationResult;
    }
  }
}
