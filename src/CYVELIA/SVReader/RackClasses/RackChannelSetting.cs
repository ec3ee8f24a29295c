/*
 * Holds one illumination channel's exposure time, intensity and illumination ID. It can be built
 * directly or read from an XML config file with range clamping, and saved back.
 */
namespace CYVELIA.SVReader.RackClasses
{
    public class RackChannelSetting
    {
        public double ExposureTimeMs { get; set; }


        public double Intensity { get; set; }

        public string IlluminationId { get; set; }


        public RackChannelSetting(string illuminationId, double exposureTimeMs, double intensityPerc)
        {
            IlluminationId = illuminationId;
            ExposureTimeMs = exposureTimeMs;
            Intensity = intensityPerc;
        }


        public RackChannelSetting(CYVELIA.SVLib.SVXMLConfigFile xmlFile)
        {
            // Defaults when a key is missing are 55 ms exposure, an empty ID and 100 intensity.
            ExposureTimeMs= xmlFile.Read("ExposureTimeMs", 55.0);
            IlluminationId = xmlFile.Read("IlluminationId", "");
            Intensity = xmlFile.Read("Intensity", 100.0);

            // A negative exposure becomes 50 ms, and anything above 10000 ms is capped, so -3
            // gives 50 and 12000 gives 10000.
            if (ExposureTimeMs < 0)
                ExposureTimeMs = 50;
            if (ExposureTimeMs > 10000)
                ExposureTimeMs= 10000;

            // Keeps intensity within 0 to 100; values set directly through the properties or the
            // other constructor are not clamped.
            if (Intensity < 0) Intensity = 0;
            if (Intensity > 100) Intensity = 100;
        }


        public void Save(CYVELIA.SVLib.SVXMLConfigFile xmlFile)
        {
            xmlFile.Write("ExposureTimeMs", ExposureTimeMs);
            xmlFile.Write("IlluminationId", IlluminationId);
            xmlFile.Write("Intensity", Intensity);
        }
    }
}
