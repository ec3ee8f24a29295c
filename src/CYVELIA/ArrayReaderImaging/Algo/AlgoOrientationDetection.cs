#region Using-Directives
using System;

using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.Imaging.OpenCV;
using System.Drawing;
using CYVELIA.Imaging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using IImage = CYVELIA.LORROLIO.CSVImage;
using CImage = CYVELIA.LORROLIO.CSVImage;
#endregion Using-Directives

namespace CYVELIA.ArrayReaderImaging.Algo
{
    /// <summary>
    /// Algorithm that determines the orientation of a given refPattern. It is used
    /// to search for markers in the given image (which includes anisotropic scaling).
    /// The configuration (automatic vs manual), is obtained from the associated settings object.
    /// </summary>
    public class AlgoOrientationDetection : IAlgoOrientationDetection
    {
        private readonly IAlgoOrientationDetection _internalAlgo;

        #region Constructor

        public AlgoOrientationDetection(double cameraResolutionPxPerMm, MicroArrayRefPattern2 refPattern,
                                        AlgoOrientationDetectionConfig settings)
        {
            // Only the Advanced fitting method selects the advanced routine; every other setting
            // value falls back to the legacy one.
            if (settings.RefPatternFittingMethod == ReferencePatternFittingMethod.Advanced)
                _internalAlgo = new AlgoOrientationDetectionAdvanced(cameraResolutionPxPerMm, refPattern, settings);
            else
                _internalAlgo = new AlgoOrientationDetectionLegacy(cameraResolutionPxPerMm, refPattern, settings);
        }

        #endregion

        /// <summary>
        /// Analyzes the refPattern and returns the ResultData from the analysis. ResultData with FitSucceeded = false means not found or error.
        /// </summary>
        /// <param name="srcImage8">8 bit image that is to be analyzed, this could be an Image</param>
        /// <param name="resultImages">Stores debug images</param>
        /// <param name="needMarkerDetectionImage">If false, the MarkerDetectionImage is invalid</param>
        public AlgoOrientationDetectionResult Analyze(IImage srcImage8, SVImageBuffer resultImages, bool needMarkerDetectionImage = true)
        {
            // The bit depth is checked before anything else, so a non-8-bit image throws even when
            // no internal routine exists.
            if (srcImage8.GetImageHeader().NofBitsPerPixel != 8)
                throw new Exception("8 bit image expected.");

            if (_internalAlgo == null)
                return null;

            // The finally block runs after a normal return and after an exception, so the morphed
            // debug image never stays in the buffer after this call.
            try
            {
                return _internalAlgo.Analyze(srcImage8, resultImages, needMarkerDetectionImage);
            }
            finally
            {
                if (resultImages.Contains("DebugAODMorphed"))
                {
                    // The image is disposed while it is still reachable through the buffer, and
                    // only then is its key removed.
                    resultImages["DebugAODMorphed"].DisposeIfNotNull();
                    resultImages.Remove("DebugAODMorphed");
                }                
            }
        }
    }
}
