/*
 * Turns one raw camera frame held in a ProcessingTicket into a corrected image by running these
 * steps in order: saturation masking, dark image subtraction with a brightness offset, shading
 * correction, full range adaption, saturation restore, remap, flip and rotation. The flip and
 * rotate settings are fixed in the constructor. Init supplies the dark image, shading
 * coefficients, remap settings and offset that every later Preprocess call reads. Each stage
 * writes into a new buffer and releases the one before it. Abort only stops the done callback from
 * firing; work already under way still runs to the end.
 */
using System;
using System.Diagnostics;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;
using CYVELIA.SVReader.ImagingProxy;
using SelviRel.Imager;
using SVArithmetic = CYVELIA.SVReader.ImagingProxy.SVArithmetic;

namespace SelviRel.Imager.Imaging
{
    public class ScanIPPreprocessing
    {
        #region private data
        /// <summary>
        /// The dark image, shading coefficients and remap algorithm are set by Init; the two images
        /// are only referenced here and this class never disposes them.
        /// </summary>
        private CYVELIA.LORROLIO.CSVImage _darkImg;
        private CYVELIA.LORROLIO.CSVImage _shadCoeffs;
        private CYVELIA.Imaging.OpenCV.SVRemap _remapAlgo;

        /// <summary>
        /// Set once in the constructor and read by every Preprocess call.
        /// </summary>
        private readonly AlgoFlipConfig _flipConfig;
        private readonly AlgoRotateConfig _rotateConfig;

        private uint _darkImageOffset;

        /// <summary>
        /// Set by Abort and never cleared, not even by Init, so after one Abort no later ticket
        /// from this instance reaches its done handler.
        /// </summary>
        private bool _aborted;
        #endregion

        #region public methods

        public ScanIPPreprocessing(AlgoFlipConfig flipConfig, AlgoRotateConfig rotateConfig)
        {
            _flipConfig = flipConfig;
            _rotateConfig = rotateConfig;
        }

        public void Init(
            CYVELIA.LORROLIO.CSVImage darkImage, CYVELIA.LORROLIO.CSVImage shadingCoeffs, CYVELIA.Imaging.OpenCV.SVRemap.Properties remapProps, uint darkImageOffset
            )
        {
            _darkImg = darkImage;
            _shadCoeffs = shadingCoeffs;
            // Cleared first so that a repeated Init with null or inactive remap settings drops a
            // remap algorithm left by an earlier call.
            _remapAlgo = null;

            if (remapProps != null && remapProps.Active)
            {
                _remapAlgo = new CYVELIA.Imaging.OpenCV.SVRemap(remapProps, null);
            }

            _darkImageOffset = darkImageOffset;
        }

        public void Abort()
        {
            _aborted = true;
        }

        public void Preprocess(ProcessingTicket procTicket, Action<ProcessingTicket> onDoneHandler)
        {
            // img and tmsImg start as null and can later refer to the same buffer as an earlier
            // stage. The four buffers below are created up front so that the finally block can
            // release whatever stage was reached.
            CYVELIA.LORROLIO.CSVImage img = null;
            CYVELIA.LORROLIO.CSVImage tmsImg = null;
            CYVELIA.LORROLIO.CSVImage thresholdImg = CYVELIA.SVReader.CSVImageFactory.Create();
            CYVELIA.LORROLIO.CSVImage brightImg = CYVELIA.SVReader.CSVImageFactory.Create();
            CYVELIA.LORROLIO.CSVImage shadingImg = CYVELIA.SVReader.CSVImageFactory.Create();
            CYVELIA.LORROLIO.CSVImage darkImg = CYVELIA.SVReader.CSVImageFactory.Create();
            try
            {
                var sw = new Stopwatch();
                sw.Restart();

                CYVELIA.LORROLIO.CSVImage srcImg = procTicket.SrcImage;

                // basic calculations
                if (procTicket.RestoreSaturation)
                {
                    // threshold saturated pixels to white
                    uint numBitsPerPixel = srcImg.GetImageHeader().NofBitsPerPixel;
                    // For 8-bit data this gives 255 and a threshold of 254; for any other depth it
                    // gives 65535 and 65534. The mask is taken from srcImg before any correction
                    // changes pixel values, and it is used again after full range adaption.
                    var maxPixelValue = numBitsPerPixel == 8 ? (int)Byte.MaxValue : (int)UInt16.MaxValue;
                    // see SelviRelSensor::ConfigureSaturationDetection for checking the threshold value
                    CYVELIA.SVReader.ImagingProxy.SVBinarize.Threshold(
                        srcImg, out thresholdImg,
                        (maxPixelValue - 1), 1, // 254/1 - maxValue/white - is what we get from the camera driver
                        CYVELIA.Imaging.OpenCV.SVBinarize.eThresholdMode.Binary
                        );
                }

                // The offset is added before the dark image is subtracted, so the result is the
                // source plus the offset minus the dark image. Without a dark image the source is
                // carried into darkImg unchanged.
                if (_darkImg != null)
                {
                    CYVELIA.LORROLIO.CSVImage toBeCorrectedImg;

                    // Add some brightness for get better results on large scan areas
                    SVArithmetic.Add(srcImg, out toBeCorrectedImg, _darkImageOffset);
                    SVLogger.Debug(string.Format("ScanIPPreprocessing: DarkImage: Add offset: {0}", _darkImageOffset));
                    // Subtract dark image
                    SVArithmetic.Sub(toBeCorrectedImg, out darkImg, _darkImg);
                    SVLogger.Debug("ScanIPPreprocessing: DarkImage: Subtract darkImage");

                    // The intermediate sum is needed only for the subtraction, so it is released
                    // right away.
                    toBeCorrectedImg.Dispose();
                }
                else
                {
                    darkImg.Create(srcImg);
                }

                // do shading correction
                if (_shadCoeffs != null && procTicket.DoShadingCorrection)
                {
                    SVShadingCorrection.DoCorrection(darkImg, _shadCoeffs, out shadingImg);
                    SVLogger.Debug("ScanIPPreprocessing: Shading correction");
                }
                else
                {
                    shadingImg.Create(darkImg);
                }
                // From here on shadingImg carries the image; each later stage produces a new
                // buffer and releases the one before it.
                darkImg.Dispose();

                // if darkImage available do full range adaption
                if (procTicket.DoFullRangeAdaption && _darkImg != null)
                {
                    // Both conditions are needed because the mean comes from the stored dark
                    // image. Convert.ToInt32 rounds .5 to the nearest even integer, so a mean of
                    // 12.5 becomes 12. FullRangeAdaption takes no output image, so its effect
                    // lands in the image passed to it.
                    int meanDarkImg = Convert.ToInt32(SVStatistics.AvgIntensity(_darkImg));
                    SVSpreading.FullRangeAdaption(shadingImg.GetROI(), meanDarkImg);
                    SVLogger.Debug(string.Format("ScanIPPreprocessing: Full range adaption with mean of {0}", meanDarkImg));
                }

                // Restore saturation
                if (procTicket.RestoreSaturation)
                {
                    // Uses the mask built at the start to put saturated pixels back after the
                    // corrections have altered them.
                    SVSpreading.RestoreSaturatedPixels(shadingImg, thresholdImg);
                    SVLogger.Debug("ScanIPPreprocessing: Restore saturated pixels");
                }

                if (_remapAlgo != null && procTicket.DoRemap)
                {
                    _remapAlgo.Run(shadingImg, brightImg);
                    SVLogger.Debug("ScanIPPreprocessing: Remap algorithm");
                }
                else
                {
                    brightImg.Create(shadingImg);
                }
                shadingImg.Dispose();

                // Flip image
                if (_flipConfig.Direction == AlgoFlipConfig.eFlipMode.FLIP_NONE)
                    tmsImg = brightImg;
                else    // NoThing or Vertical or Horizontal
                {
                    // The flip mode is cast straight into the OpenCV enum, so the two enums must
                    // share numeric values.
                    CYVELIA.SVReader.ImagingProxy.SVGeometry.Flip(brightImg, out tmsImg, (CYVELIA.Imaging.OpenCV.SVGeometry.eFlipMode)_flipConfig.Direction);
                    SVLogger.Debug("ScanIPPreprocessing: Flip image");

                    brightImg.Dispose();
                }

                // Rotate and store in processing ticket
                if (_rotateConfig.RotateMode == AlgoRotateConfig.eRotateMode.ROTATE_NONE)
                    img = tmsImg;
                else
                {
                    // RotateMode is passed as its numeric value; the ROTATE_NONE branch above
                    // skips this call and reuses tmsImg as the result.
                    CYVELIA.SVReader.ImagingProxy.SVGeometry.RotateCenter(tmsImg, out img, (int)_rotateConfig.RotateMode, CYVELIA.Imaging.OpenCV.SVGeometry.eInterpolationMode.Linear);
                    SVLogger.Debug("ScanIPPreprocessing: Rotate image");
                }

                // The ticket gets an image made from the last stage buffer, because img itself is
                // released in the finally block.
                procTicket.ProcImg = CYVELIA.SVReader.CSVImageFactory.Create(img);

                // AcquisitionTime is left to the caller; only the processed time is stamped here.
                procTicket.ImageProcessedTime = DateTime.Now;
                sw.Stop();
                SVLogger.Debug(string.Format("ScanIPPreprocessing: done in {0} ms", sw.ElapsedMilliseconds));

            }
            finally
            {
                // Runs on success and on exception alike, so the stage buffers are released either
                // way; an exception still propagates after this and the done handler is then not
                // called.
                DisposeUtils.DisposeIfNotNull(thresholdImg);
                DisposeUtils.DisposeIfNotNull(brightImg);
                DisposeUtils.DisposeIfNotNull(shadingImg);
                DisposeUtils.DisposeIfNotNull(darkImg);

                DisposeUtils.DisposeIfNotNull(img);
                DisposeUtils.DisposeIfNotNull(tmsImg);
            }

            // Checked only after the work is finished, so an Abort during processing suppresses
            // the callback but not the work itself.
            if (!_aborted)
            {
                onDoneHandler(procTicket);
            }
        }

        #endregion
    }
}
