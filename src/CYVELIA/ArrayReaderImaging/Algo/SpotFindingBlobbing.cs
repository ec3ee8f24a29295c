/*
 * Finds candidate spots by thresholding each shading-corrected image at several descending grey
 * levels and labelling connected blobs at each level. Process derives a start threshold from the
 * image histogram, then lowers it in SpotFindingSensitivity equal steps. It hands each level to
 * Blobbing, which binarizes the image, optionally records the binary image for debugging, and
 * calls DoBlobbing to label it under area limits. Each threshold produces its own list of spot
 * infos, so the result has one entry per threshold per image, not one per image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;

using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;


namespace CYVELIA.ArrayReaderImaging.Algo
{
    internal class SpotFindingBlobbing : ISpotFinding
    {
        private readonly AlgoSpotFindingConfig m_config;
        private readonly MicroArray.MicroArrayRefPattern2 m_refPattern;

        public SpotFindingBlobbing(MicroArray.MicroArrayRefPattern2 refPattern,
            AlgoSpotFindingConfig config)
        {
            m_refPattern = refPattern;
            m_config = config;
        }

        #region Spot finding

        public IEnumerable<IEnumerable<AlgoSpotFinding.SpotInfo>> Process(
            List<AlgoSpotFinding.Data> images,
            double imgResPixPerMmXY,
            Imaging.SVImageBuffer debugImages)
        {
            var spotInfos = new List<List<AlgoSpotFinding.SpotInfo>>();

            foreach (var imgData in images)
            {
                #region sorting approach with meantresh
                var thresholds = new List<AlgoSpotFinding.ThresholdInfo>();

                var hist = Imaging.SVIPHistogram.Create(imgData.ShadingCorrectedImg.GetROI(), 1, 1);
                var mean = hist.GetMean();
                var std = hist.GetStdDev();
                uint depth = imgData.ShadingCorrectedImg.GetImageHeader().NofBitsPerPixel;
                // Sets a floor amplitude as a percentage of the full-scale pixel value: for 8 bits
                // and an offset of 10 %, (256 - 1) / 100 * 10 = 25.5.
                var tempAmplitude = (Math.Pow(2.0, depth) - 1.0) / 100 * m_config.BinarizationThresholdOffsetPerc;
                // The start threshold always lies at least tempAmplitude above the mean, so a flat
                // image with a tiny spread still gets a clear margin: mean 40, std 10 and
                // amplitude 25.5 give 65.5.
                var meanTresh = mean + ((std < tempAmplitude) ? tempAmplitude : std);
                // The step is the start threshold divided by the maximum sensitivity, so at that
                // sensitivity the lowest level is one step above zero.
                var tempDelta = meanTresh / AlgoSpotFindingConfigStd.SPOT_FINDING_SENSITIVITY_MAX;
                // Uses the first image's Scale for every image and squares it, because area grows
                // with the square of a linear scale.
                var minArea = (uint)(m_config.MinArea * (images[0].Scale * images[0].Scale));
                // For a 1000-pixel-wide image this is pi * 250^2, about 196349 pixels after
                // truncation to uint.
                var maxArea = (uint)(Math.PI * (Math.Pow(imgData.ShadingCorrectedImg.GetWidth() / 4, 2.0))); //assume max spot size with circular spot that touches both dimensions (so only have max quarter of the image);
                // Levels are added from highest to lowest; a sensitivity of 0 or less adds none,
                // and this image then contributes no spot lists.
                for (int t = 0; t < m_config.SpotFindingSensitivity; t++)
                {
                    var thershold = meanTresh - t * tempDelta;
                    thresholds.Add(new AlgoSpotFinding.ThresholdInfo(thershold, false));
                }

                foreach (var t in thresholds)
                {
                    CSVImage binarized;
                    //not efficient at all, but required for active contours without the biggest blob on image
                    var blobs = Blobbing(imgData.ShadingCorrectedImg, minArea, maxArea, t.Threshold, imgData.Idx, debugImages, "_Normal", out binarized);
                    var blobInfos = new List<AlgoSpotFinding.SpotInfo>();
                    // Each labelled blob becomes a SpotInfo that carries its geometry and the
                    // shape classes the reference pattern assigns to it.
                    foreach (var blob in blobs.GetBlobList())
                    {
                        var spotInfo = new AlgoSpotFinding.SpotInfo
                        {
                            Area = (int)blob.Area,
                            Compactness = blob.Compactness,
                            CenterOfGravity = (PointF)blob.CenterOfGravity,
                            Ferret = (Rectangle)blob.Ferret,
                            Contour = blob.GetContour(),
                            ShapeTypes = m_refPattern.DetermineShape(blob),
                        };
                        blobInfos.Add(spotInfo);
                    }
                    // Appends a list for each threshold even when it is empty, so entries stay in
                    // threshold order within each image.
                    spotInfos.Add(blobInfos);
                    // Releases the blob result and the binary image after each threshold, so this
                    // loop holds only one binary image at a time.
                    blobs.Dispose();
                    binarized.Dispose();
                }
                #endregion
                

            }
            return spotInfos;
        }

        /// <summary>
        /// Binarizes src at threshold, hands the binary image back through binarized for the caller
        /// to dispose, and labels it. An exception during labelling is logged and leaves the
        /// returned result null instead of propagating.
        /// </summary>
        private CYVELIA.Imaging.OpenCV.SVBlobberResultOpenCV Blobbing(CYVELIA.LORROLIO.CSVImage src,
                                uint minArea, uint maxArea,
                                double threshold, int idx,
                                Imaging.SVImageBuffer debugImages,
                                string suffix,
                                out CSVImage binarized)
        {
            var swBlobbing = Stopwatch.StartNew();
            var swBin = Stopwatch.StartNew();
            CSVImage bin = null;
            ImagingHelpers.Binarize(src, out bin, threshold, false);
            if (debugImages != null)
            {
                // The debug entry name joins the index, suffix and threshold to one decimal, for
                // example "2: binary_Normal65.5".
                debugImages.Add((idx + ": binary" + suffix + threshold.ToString("0.0")), bin, true);
            }
            binarized = bin;
            swBin.Stop();

            CYVELIA.Imaging.OpenCV.SVBlobberResultOpenCV result = null;
            var sw = Stopwatch.StartNew();
            try
            {
                result = DoBlobbing(bin, minArea, maxArea);
            }
            catch (Exception ex)
            {
                SVLogger.Error(ex.ToString());
            }
            sw.Stop();

            swBlobbing.Stop();
            return result;
        }

        /// <summary>
        /// returns a list of blobs for given Image
        /// </summary>
        /// <param name="imgSrc"></param>
        /// <param name="minArea"></param>
        /// <param name="maxArea"></param>
        /// <returns></returns>
        CYVELIA.Imaging.OpenCV.SVBlobberResultOpenCV DoBlobbing(CYVELIA.LORROLIO.CSVImage imgSrc, uint minArea, uint maxArea)
        {
            // Labels over an ROI that starts at the origin and spans the full width and height, so
            // the whole binary image is searched.
            var result = CYVELIA.Imaging.OpenCV.SVBlobberOpenCV.Label(new CYVELIA.LORROLIO.CSVImageROI(new Point(), imgSrc.GetWidth(), imgSrc.GetHeight(), imgSrc), minArea, maxArea);
            return result;
        }

        #endregion
    }
}
