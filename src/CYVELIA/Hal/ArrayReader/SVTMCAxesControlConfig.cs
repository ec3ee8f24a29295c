/*
 * Sets the TMC axis options to built-in defaults and then overrides each one from the
 * "SystemConfig/TMCAxesConfig" section of an XML file. Both constructors run the base
 * initialisation first and then ReadAxesConfig, so these options are always filled after
 * construction. A failed read is logged, not thrown.
 */
using System;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Lib.Logging;
using CYVELIA.SVLib;

namespace CYVELIA.Hal.ArrayReader
{
    public class SVTMCAxesControlConfig : AxesControlConfig
    {
        public SVTMCAxesControlConfig(string xmlFile)
            : base(xmlFile)
        {
            ReadAxesConfig(xmlFile);
        }

        /// <summary>
        /// Takes the axis configuration from the caller instead of the file, but still reads the
        /// TMC options from xmlFile.
        /// </summary>
        public SVTMCAxesControlConfig(AxisConfig[] config, string xmlFile)
            : base(config)
        {
            ReadAxesConfig(xmlFile);
        }

        private void ReadAxesConfig(string xmlFilePath)
        {
            try
            {
                // Defaults are assigned before the file is opened, so they stay in place if
                // opening fails, and each Read below gets the current value as its fallback.
                DoFineReferencing = true;
                ZAxisActive = true;

                FineReferencingTimeoutMs = 25000;
                FineReferencingWaitMs = 3000;
                CoarseReferencingTimeoutMs = 35000;

                var xmlFile = new SVXMLConfigFile(xmlFilePath, "SystemConfig/TMCAxesConfig");
                DoFineReferencing = xmlFile.Read("DoFineReferencing", DoFineReferencing);
                FineReferencingTimeoutMs = xmlFile.Read("FineReferencingTimeoutMs", FineReferencingTimeoutMs);
                FineReferencingWaitMs = xmlFile.Read("FineReferencingWaitMs", FineReferencingWaitMs);
                CoarseReferencingTimeoutMs = xmlFile.Read("CoarseReferencingTimeoutMs", CoarseReferencingTimeoutMs);
                ZAxisActive = xmlFile.Read("ZAxisActive", ZAxisActive);
            }
            catch (Exception e)
            {
                // Options read before a failure keep their file values, and the rest keep the
                // defaults set above.
                SVLogger.Info(string.Format("Could not read TMCAxesConfig from config file {0}; using default values.", xmlFilePath), e);
            }
        }

        public bool DoFineReferencing { get; set; }
        public int FineReferencingTimeoutMs { get; set; }
        public int FineReferencingWaitMs { get; set; }
        public int CoarseReferencingTimeoutMs { get; set; }
        public bool ZAxisActive { get; set; }

    }
}
