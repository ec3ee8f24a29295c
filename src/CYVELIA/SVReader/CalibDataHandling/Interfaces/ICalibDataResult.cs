namespace CYVELIA.SVReader.CalibDataHandling.Interfaces
{
    /// <summary>
    /// What an ICalibDataLoader hands back: the folder holding the unpacked calibration data
    /// (empty when loading failed) and the outcome of the validation.
    /// </summary>
    public interface ICalibDataResult
    {
        string ResourcePath { get; }
        IValidationResult Validation { get; }
    }
}
