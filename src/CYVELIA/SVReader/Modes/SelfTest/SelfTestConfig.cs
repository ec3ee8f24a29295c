using System.IO;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader.Modes.SelfTest
{
    /// <summary>
    /// What the self-test acquires: the channel of the primary image sensor (empty: its first
    /// channel), the illumination intensity and the exposure time; read from
    /// Config/SelfTest.svcfg (root SelfTest) under the data folder.
    /// </summary>
    public class SelfTestConfig
    {
        public const string FileName = "SelfTest.svcfg";

        public string Channel { get; private set; }
        public double Intensity { get; private set; }
        public double ExposureMs { get; private set; }

        /// <summary>
        /// The reader's self-test config, or null when the data folder holds none (the self-test
        /// is then not offered).
        /// </summary>
        public static SelfTestConfig Load(string dataPath)
        {
            string path = Path.Combine(dataPath, "Config", FileName);
            if (!File.Exists(path))
            {
                return null;
            }
            var file = new SVXMLConfigFile(path, "SelfTest");
            file.XmlPath = "Acquisition";
            return new SelfTestConfig
            {
                Channel = file.Read("Channel", ""),
                Intensity = file.Read("Intensity", 50.0),
                ExposureMs = file.Read("ExposureMs", 10.0)
            };
        }
    }
}
