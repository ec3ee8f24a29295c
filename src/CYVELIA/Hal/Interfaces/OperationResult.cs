using System;

namespace CYVELIA.Hal.Interfaces
{
  /// <summary>
  /// Triggered after measurement was done
  /// </summary>
  /// <param name="imageId">The image id</param>
  /// <param name="result">The acquisition result</param>
  public delegate void AcquisitionDone(Int64 imageId, OperationResult result);
  /// <summary>
  /// Triggered after exposure was done
  /// </summary>
  /// <param name="result">The acquisition result</param>
  public delegate void AcquisitionExposureDone(OperationResult result);

  /// <summary>
  ///  Triggered after an operation was done
  /// </summary>
  /// <param name="result">The operation result</param>
  public delegate void OperationDone(OperationResult result);

  /// <summary>
  /// Describes an operation result
  /// </summary>
  public class OperationResult
  {
    /// <summary>
    /// Sucess or failure
    /// </summary>
    public bool Ok { get; protected set; }
    /// <summary>
    /// The message
    /// </summary>
    public string Message { get; protected set; }
    /// <summary>
    /// The occured exception
    /// </summary>
    public Exception Exception { get; private set; }

    /// <summary>
    /// Describes an operation result
    /// </summary>
    public OperationResult()
      : this(true, "")
    {
    }

    /// <summary>
    /// Describes an operation result
    /// </summary>
    /// <param name="ok">True indicates success, false an error.</param>
    /// <param name="message">The message.</param>
    /// <param name="exc">The exception thrown.</param>
    public OperationResult(bool ok, string message, Exception exc)
      : this(ok, message)
    {
      // The exception is optional and stays null when the two-argument constructor is used.
      Exception = exc;
    }

    /// <summary>
    /// Describes an operation result
    /// </summary>
    /// <param name="ok">True indicates success, false an error.</param>
    /// <param name="message">The message.</param>
    public OperationResult(bool ok, string message)
    {
      // The parameterless constructor chains here with ok true and an empty message. That is the
      // default success result.
      Ok = ok;
      Message = message;
    }

    /// <summary>
    /// Returns a friendly string if no message was set.
    /// </summary>
    /// <returns>The result of OK or Failed if no message was set. The message of set, otherwise.</returns>
    public override string ToString()
    {
      // An empty message is replaced by a generic text: "Failed" when Ok is false, "Succeeded"
      // when Ok is true. A null message is not empty, so it is returned as null.
      return !Ok ? (Message == "" ? "Failed" : Message) : (Message == "" ? "Succeeded" : Message);
    }
  }

  /// <summary>
  /// Triggered during HAL initialisation
  /// </summary>
  /// <param name="step">Current step</param>
  /// <param name="info">Short description</param>
  /// <param name="done">True when initialisation is over</param>
  /// <param name="result">Result of initialisation, e.g. in failure case</param>
  public delegate void InitProgress(int step, string info, bool done, OperationResult result);
}
