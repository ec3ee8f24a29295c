using System.Collections.Generic;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.Controller;
using CYVELIA.SVReader.UserControls;
using CYVELIA.SVReader.Utils;

namespace CYVELIA.SVReader
{
    /// <summary>
    /// The program's shared objects: set by the start-up (reader, GUI, controller, settings) and by
    /// the reader core (HAL, calibration data), read by the modes.
    /// </summary>
    public static class Globals
    {
        public static SystemConfig SysConfig { get; set; }
        public static AppController AppController { get; set; }
        public static SVCAReaderGUI GUI { get; set; }
        public static IArrayReader HalArrayReader { get; set; }
        public static Controller.SVReader Reader { get; set; }
        public static Dictionary<string, CSVImage> ShadingCorrectionCoeffs { get; set; }
        public static Dictionary<string, SVRemap.Properties> RemapProperties { get; set; }
        /// <summary>
        /// The self-test settings the reader core loads; null when the data folder holds none (the
        /// start page's self-test button stays disabled then).
        /// </summary>
        public static Modes.SelfTest.SelfTestConfig SelfTestConfig { get; set; }
    }
}
