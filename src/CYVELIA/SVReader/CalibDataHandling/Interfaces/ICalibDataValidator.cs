using System.IO;

namespace CYVELIA.SVReader.CalibDataHandling.Interfaces
{
    public interface IValidationResult
    {
        /// <summary>
        /// Hash of the validated content.
        /// </summary>
        string Hash { get; }
    }

    /// <summary>
    /// Retrieves a content and validates it. Implementations are specialized 
    /// for getting the content and validating access, but use a common interface.
    /// </summary>
    public interface ICalibDataValidator<T> 
    {     
        /// <summary>
        /// Looks up one entry from the given entries and validates it.
        /// </summary>
        IValidationResult GetCalibDataEntry(T entries);

        /// <summary>
        /// Validates raw content read from the stream.
        /// </summary>
        IValidationResult IsValid(Stream data);
    }
}
