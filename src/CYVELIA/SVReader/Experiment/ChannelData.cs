/*
 * Holds one channel's scanned and intermediate data during analysis: pre-processed images,
 * timings, rotation, found spots and the micro-array-to-image transform. The constructor sets up
 * only the image buffer and the timing map; every other member stays null or zero until analysis
 * fills it.
 */
using System.Collections.Generic;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.Imaging;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader.Experiment
{
    /// <summary>
    /// One channel's images and intermediate results while an experiment is analysed.
    /// </summary>
    public class ChannelData
    {
        public ChannelData()
        {
            // An empty buffer is created up front, so code that fills images by key never meets
            // null.
            Images = new SVImageBuffer();
            ElapsedTimes = new Dictionary<string, long>();
        }

        public ChannelConfig ChannelConfig { get; set; }
        public ImagePlus PreProcImg { get; set; }
        public CSVImage PreProcImg8 { get; set; }
        public SVImageBuffer Images { get; set; }
        /// <summary>
        /// Only the dictionary reference is fixed; callers add timings to it.
        /// </summary>
        public Dictionary<string, long> ElapsedTimes { get; private set; }
        public double MicroArrayRotation { get; set; }
        public double OrigResolution { get; set; }
        public List<AlgoSpotFinding.Result> SpotFindResult { get; set; }
        public List<SVVec2D> SpotPositionsPix { get; set; }
        public List<SVVec2D> SpotPositionsNominalPix { get; set; }
        public SVMatrix2D TfMicroArrayToImg { get; set; }
    }
}
