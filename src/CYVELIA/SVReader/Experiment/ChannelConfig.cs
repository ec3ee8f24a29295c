/*
 * Holds one assay channel's illumination, intensity, exposure time and display text. It reads them
 * from the channel's XML section or builds them from a hardware channel id. Save writes the same
 * four keys back, so a file written by Save reads back to the same values.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVLib;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Experiment
{
    /// <summary>
    /// One acquisition channel of an assay (Channels/ChannelConfigN of the .svexp: illumination,
    /// intensity 0..1, exposure time). Serializable: the imager cache hashes its parameters.
    /// </summary>
    [Serializable]
    public class ChannelConfig : IChannelConfig
    {
        public ChannelConfig(SVXMLConfigFile xmlFile)
        {
            // A key missing from the section falls back to a default: FITCTrueGreen illumination,
            // full intensity and 10 ms exposure.
            IlluminationId = xmlFile.Read("IlluminationId", IlluminationId.FITCTrueGreen);
            Intensity = xmlFile.Read("Intensity", 1.0);
            ExposureTimeMs = xmlFile.Read("ExposureTimeMs", 10.0);
            // Description defaults to the illumination's enum name, so this read must come after
            // IlluminationId is set.
            Description = xmlFile.Read("Description", IlluminationId.ToString());
        }

        /// <summary>
        /// A channel from the HAL's channel id (e.g. "6").
        /// </summary>
        public ChannelConfig(string halId, double intensity, double exposureMs)
        {
            // The hardware id string is turned into the illumination enum. Intensity and exposure
            // are taken as given, with no range check here.
            IlluminationId = ChannelHelpers.HalId2IllumId(halId);
            Intensity = intensity;
            ExposureTimeMs = exposureMs;
            Description = IlluminationId.ToString();
        }

        public void Save(SVXMLConfigFile xmlFile)
        {
            xmlFile.Write("IlluminationId", IlluminationId);
            xmlFile.Write("Intensity", Intensity);
            xmlFile.Write("ExposureTimeMs", ExposureTimeMs);
            xmlFile.Write("Description", Description);
        }

        /// <summary>
        /// HalId is computed from IlluminationId on each read and never stored. It is hidden from
        /// property grids, so a grid shows only the editable values.
        /// </summary>
        [Browsable(false)]
        public string HalId { get { return ChannelHelpers.HalId2IllumId(IlluminationId); } }
        public double ExposureTimeMs { get; set; }
        public IlluminationId IlluminationId { get; set; }
        public string Description { get; set; }
        public double Intensity { get; set; }

        public override string ToString()
        {
            // The description is the text a list or combo box shows for this channel.
            return Description;
        }
    }
}
