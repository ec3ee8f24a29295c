/*
 * Holds the settings for one scan: the channel list, shading and remap data, the scan area, the
 * reader, the registration config and the processing flags. The constructor stores its arguments
 * as given and takes only the dark-image flag from the reader's capabilities. SelviRelImager casts
 * its parameters to this type and reads the reader, channels, scan area and registration settings
 * from it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CYVELIA.Hal.Interfaces;
using CYVELIA.LORROLIO;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.RackClasses;
using static CYVELIA.Imaging.OpenCV.SVRemap;

namespace SelviRel.Imager
{
    /// <summary>
    /// Only Channels, DarkImgCorrActive and ScanArea are written by GetObjectData; the reader,
    /// shading, remap and registration data are not serialized.
    /// </summary>
    [Serializable]
    public class SelviRelImagerParams : IImagerParams, ISerializable
    {
        public SelviRelImagerParams(List<IChannelConfig> chanConfigs, 
                                         Dictionary<String, CSVImage> shadingCoeffs,
                                         Dictionary<String, Properties> remapProps, 
                                         RackScanArea scanArea,
                                         IArrayReader arrayReader, 
                                         AlgoRegistrationConfig algorithmCfg)
        {
            // The list is kept as given, not copied; the imager takes one snap per entry for each
            // tile, in list order, and the entry's position becomes the channel index.
            Channels = chanConfigs;
            ShadingCoeffs = shadingCoeffs;
            RemapProps = remapProps;
            // Dark-image correction stays off when no reader or no capabilities are given.
            if (arrayReader != null && arrayReader.ArrayReaderCapabilities != null)
                DarkImgCorrActive = arrayReader.ArrayReaderCapabilities.DarkImageCorrection;
            ScanArea = scanArea;
            ArrayReader = arrayReader;
            AlgoRegistrationParams = algorithmCfg;
        }

        #region IImagerParams

        public ImagerType Type
        {
            get { return ImagerType.SelviRelImager; }
        }
        #endregion

        public List<IChannelConfig> Channels { get; private set; }
        public Dictionary<String, CSVImage> ShadingCoeffs { get; private set; }
        public Dictionary<String, Properties> RemapProps { get; private set; }
        public bool DarkImgCorrActive { get; private set; }

        /// <summary>
        /// The constructor does not set these four flags, so they stay false until set; the imager
        /// copies them onto every processing ticket.
        /// </summary>
        public bool DoFullRangeAdaption { get; set; }

        public bool DoShadingCorrection { get; set; }
        public bool DoRemap { get; set; }
        public bool RestoreSaturation { get; set; }
        /// <summary>
        /// DoScanArea reads this at the start of each scan, so a new value set between scans
        /// applies to the next scan.
        /// </summary>
        public RackScanArea ScanArea { get; set; }
        public IArrayReader ArrayReader { get; private set; }
        /// <summary>
        /// The imager turns its millimetre sizes into pixels with the first sensor's first
        /// resolution; on the Micro model, a null registration type setting throws.
        /// </summary>
        public AlgoRegistrationConfig AlgoRegistrationParams { get; private set; }
        public int PlateHolderMount { get; set; }
        public Rack Rack { get; set; }
        public String ScanAreaId { get; set; }

        #region ISerializable

        /// <summary>
        /// No deserialization constructor is shown, so these values have to be restored elsewhere
        /// when an object is deserialized.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Channels", this.Channels);
            info.AddValue("DarkImgCorrActive", this.DarkImgCorrActive);
            info.AddValue("ScanArea", this.ScanArea);
        }

        #endregion
    }
}
