/*
 * Channel settings contract: editable exposure time, illumination, intensity and description, a
 * read-only HalId, and Save into an SVXMLConfigFile.
 */
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader.Interfaces
{
    public interface IChannelConfig
    {
        void Save(SVXMLConfigFile xmlFile);

        string HalId { get; }
        double ExposureTimeMs { get; set; }
        IlluminationId IlluminationId { get; set; }
        string Description { get; set; }
        double Intensity { get; set; }
    }
}
