namespace CYVELIA.SVReader.CalibDataHandling.Interfaces
{
    /// <summary>
    /// An ICalibDataLoader loads a zip file, deserializes the
    /// calibration xml file and validates the referenced calibration files. Use a specialized  
    /// implementation to handle other calibration file formats, e.g. if they are not xml files 
    /// or if the xml content differs.
    /// </summary>
    public interface ICalibDataLoader
    {
        /// <summary>
        /// Validates the given path as calibration zip path and provides a calibration data result.
        /// </summary>
        /// <param name="calibDataPath">A calibration zip/xml file path. The zip file contains an
        /// xml file and references calibration data files. The xml file can be compressed.</param>
        /// <returns>An ICalibDataResult providing access to the referenced data files.</returns>
        ICalibDataResult Load(string calibDataPath); 
    } 
}
