using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.Imaging;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.SVReader;
using CYVELIA.SVReader.ImagingProxy;
using CYVELIA.Imaging.OpenCV;
using SVArithmetic = CYVELIA.SVReader.ImagingProxy.SVArithmetic;

namespace CYVELIA.ArrayReaderImaging.Algo
{
    /// <summary>
    /// Algorithms for the spot extraction
    /// </summary>
    public class AlgoSpotExtraction
    {
        private readonly AlgoSpotExtractionConfig _config;
        /// <summary>
        /// Preset parameters for circle detection, indexed by sensitivity slider value minus one,
        /// so slider 1 reads index 0 and slider 3 reads index 2. The slider must stay within 1..3,
        /// or the lookup throws. A key missing from a preset (none has "Scale") falls back to the
        /// matching configured value. Canny, Accum, Smooth and Dilation must be boxed ints and
        /// Gamma a boxed double, because the unboxing casts in FindAndRefineBlobsHoughCircle throw
        /// on any other type.
        /// </summary>
        private readonly List<Dictionary<string, object>> _houghCircleSensitivityValues = new List<Dictionary<string, object>>
            {
                // Sensitivity slider value = 1.
                new Dictionary<string, object> {{"Canny", 175}, {"Accum", 20}, {"Smooth", 3}, {"Dilation", 5}, {"Gamma", 1d}},
                // Sensitivity slider value = 2.
                new Dictionary<string, object> {{"Canny", 150}, {"Accum", 15}, {"Smooth", 3}, {"Dilation", 3}, {"Gamma", 1.2}},
                // Sensitivity slider value = 3.
                new Dictionary<string, object> {{"Canny", 100}, {"Accum", 15}, {"Smooth", 0}, {"Dilation", 3}, {"Gamma", 1.5}}
            };

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="config">The config containing all information necessary for the spot extraction.</param>
        public AlgoSpotExtraction(AlgoSpotExtractionConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// The core function of the spot extraction.
        /// </summary>
        /// <param name="srcImage8">The source image.</param>
        /// <param name="resultImages">Result image buffer sent to UI in debug mode.</param>
        /// <returns>The corrected list of spot.</returns>
        public IEnumerable<CSVBlob> Run(CSVImage srcImage8, SVImageBuffer resultImages)
        {
            // Both blob methods work on single-channel 8-bit data, so other depths are rejected
            // before any work starts.
            if (srcImage8.GetImageHeader().NofBitsPerPixel != 8)
            {
                throw new Exception("8 bit image expected.");
            }

            return FindMarkerCandidates(srcImage8, resultImages);
        }

        /// <summary>
        /// Find all marker candidates in the source image.
        /// </summary>
        /// <param name="srcImage8">The source image.</param>
        /// <param name="resultImages">Result image buffer sent to UI in debug mode.</param>
        /// <returns>A list of all candidates.</returns>
        private List<CSVBlob> FindMarkerCandidates(CSVImage srcImage8, SVImageBuffer resultImages)
        {
            var markerCandidates = new List<CSVBlob>();

            // With no blob methods configured the result is an empty list, not an exception.
            if (_config.AlgoSettings.BlobMethods != null)
            {
                foreach (var blobMethod in _config.AlgoSettings.BlobMethods)
                {
                    var iterationAddons = FindAndRefineMarkers(srcImage8, resultImages, blobMethod);

                    // The first method's results are taken whole, so duplicates within one method
                    // stay in the list.
                    if (markerCandidates.Count == 0)
                    {
                        markerCandidates.AddRange(iterationAddons);
                    }
                    else
                    {
                        foreach (var spot in iterationAddons)
                        {
                            var spotCoG = spot.CenterOfGravity;

                            // A later method's spot is dropped only when its centre of gravity
                            // exactly equals one already kept. Spots found a pixel apart by two
                            // methods are both kept. The check scans the whole list, so the cost
                            // grows with candidates times additions.
                            if (markerCandidates.All(x => x.CenterOfGravity != spotCoG))
                            {
                                markerCandidates.Add(spot);
                            }
                        }
                    }
                }
            }

            return markerCandidates;
        }

        /// <summary>
        /// Find and refine the markers using different methods.
        /// </summary>
        /// <param name="srcImage">The source image.</param>
        /// <param name="resultImages">Result image buffer sent to UI in debug mode.</param>
        /// <param name="blobMethod">The blob method to use.</param>
        private List<CSVBlob> FindAndRefineMarkers(CSVImage srcImage, SVImageBuffer resultImages, BlobMethod blobMethod)
        {
            // Each enum value needs a case here. An unhandled value raises SVException at run time
            // rather than being skipped.
            switch (blobMethod)
            {
                case BlobMethod.Classic:
                    return FindAndRefineBlobsClassic(srcImage, resultImages);
                case BlobMethod.HoughCircle:
                    return FindAndRefineBlobsHoughCircle(srcImage);
                default:
                    throw new SVException("Blob method not implemented!");
            }
        }

        /// <summary>
        /// Find and refine markers based on the image binarization.
        /// </summary>
        /// <param name="srcImage">The source image.</param>
        /// <param name="resultImages">Result image buffer sent to UI in debug mode.</param>
        /// <returns>A list of detected markers.</returns>
        private List<CSVBlob> FindAndRefineBlobsClassic(CSVImage srcImage, SVImageBuffer resultImages)
        {
            SVBlobberResultOpenCV measureResultBlobber = null;

            try
            {
                CSVImage binarisationResult;
                // The last flag selects dark markers, so binarisation can put them in the
                // foreground the same way as bright ones.
                ImagingHelpers.Binarize(srcImage, out binarisationResult,
                    _config.AlgoSettings.BinThresholdPercent,
                    _config.MarkerType == MicroArrayRefPattern2.Markers.DARK);
                CSVImage morphResult = SVReader.CSVImageFactory.Create();

                // A size of zero or below skips the opening and copies the binary image, so the
                // same morphResult is always produced and added to the debug buffer.
                if (_config.AlgoSettings.OpeningNeighborhoodSizeXY > 0)
                {
                    ImagingHelpers.Opening(binarisationResult, out morphResult, (uint)_config.AlgoSettings.OpeningNeighborhoodSizeXY);
                }
                else
                {
                    morphResult.Create(binarisationResult);
                }
                // The binary image is no longer needed once the morphology result exists.
                // morphResult is not disposed here, because the result buffer receives it.
                binarisationResult.Dispose();

                resultImages.Add("DebugAODMorphed", morphResult, true);

                // Upper area bound is a circle whose radius is a quarter of the image width. For a
                // 400-pixel width: radius 100, area about 31415. The width division is integer
                // division, so a width of 403 also gives radius 100.
                var areaMax = (uint)(Math.PI * Math.Pow(morphResult.GetWidth() / 4, 2));
                measureResultBlobber = SVBlobberOpenCV.Label(
                    new CSVImageROI(new Point(), morphResult.GetWidth(), morphResult.GetHeight(), morphResult),
                    (uint)_config.AlgoSettings.BlobAreaMin,
                    areaMax);
                // The blob list is taken before the finally block disposes the labelling result,
                // so the list must not depend on that result staying alive.
                return measureResultBlobber.GetBlobList();
            }
            finally
            {
                measureResultBlobber?.Dispose();
            }
        }

        /// <summary>
        /// Find spots on a microarray as blobs using a HoughCircle algorithm.
        /// </summary>
        /// <param name="srcImage">The source image.</param>
        /// <returns>A list of detected spots.</returns>
        private List<CSVBlob> FindAndRefineBlobsHoughCircle(CSVImage srcImage)
        {
            var markerCandidates = new List<CSVBlob>();

            // These sentinel values mean the spot geometry was never set. Circle detection is
            // skipped and an empty list is returned.
            if (_config.SpotRadiusMin == int.MaxValue || _config.SpotRadiusMax == int.MinValue || _config.SpotDistMin == int.MaxValue)
            {
                return markerCandidates;
            }

            CSVImage invertedImage;
            if (_config.MarkerType == MicroArrayRefPattern2.Markers.DARK)
            {
                // For dark markers an inverted copy is used and disposed further down. For bright
                // markers the caller's image itself is used and stays owned by the caller, so
                // methods listed after HoughCircle in BlobMethods receive it intact.
                SVArithmetic.Invert(srcImage, out invertedImage);
            }
            else
            {
                invertedImage = srcImage;
            }
            var roi = new CSVImageROI(Point.Empty, invertedImage.GetWidth(), invertedImage.GetHeight(), invertedImage);
            // With the slider unused, every detection parameter comes from the settings. Otherwise
            // preset values override the settings key by key.
            if (!_config.AlgoSettings.HoughCircleSensitivitySliderUsed)
            {
                markerCandidates = SVBlobberOpenCV.FindCircles(
                roi,
                null,
                _config.AlgoSettings.HoughCircleScale,
                _config.SpotDistMin,
                _config.AlgoSettings.HoughCircleCannyThresh,
                true,
                _config.AlgoSettings.HoughCircleAccumThresh,
                _config.SpotRadiusMin,
                _config.SpotRadiusMax,
                _config.AlgoSettings.HoughCircleSmoothRadius,
                _config.AlgoSettings.HoughCircleDilationRadius,
                _config.AlgoSettings.HoughCircleGamma);
            }
            else
            {
                markerCandidates = SVBlobberOpenCV.FindCircles(
                roi,
                null,
                _houghCircleSensitivityValues[_config.AlgoSettings.HoughCircleSensitivitySlider - 1].ContainsKey("Scale") ? (int)_houghCircleSensitivityValues[_config.AlgoSettings.HoughCircleSensitivitySlider - 1]["Scale"] : _config.AlgoSettings.HoughCircleScale,
                _config.SpotDistMin,
                _houghCircleSensitivityValues[_config.AlgoSettings.HoughCircleSensitivitySlider - 1].ContainsKey("Canny") ? (int)_houghCircleSensitivityValues[_config.AlgoSettings.HoughCircleSensitivitySlider - 1]["Canny"] : _config.AlgoSettings.HoughCircleCannyThresh,
                true,
                _houghCircleSensitivityValues[_config.AlgoSettings.HoughCircleSensitivitySlider - 1].ContainsKey("Accum") ? (int)_houghCircleSensitivityValues[_config.AlgoSettings.HoughCircleSensitivitySlider - 1]["Accum"] : _config.AlgoSettings.HoughCircleAccumThresh,
                _config.SpotRadiusMin,
                _config.SpotRadiusMax,
                _houghCircleSensitivityValues[_config.AlgoSettings.HoughCircleSensitivitySlider - 1].ContainsKey("Smooth") ? (int)_houghCircleSensitivityValues[_config.AlgoSettings.HoughCircleSensitivitySlider - 1]["Smooth"] : _config.AlgoSettings.HoughCircleSmoothRadius,
                _houghCircleSensitivityValues[_config.AlgoSettings.HoughCircleSensitivitySlider - 1].ContainsKey("Dilation") ? (int)_houghCircleSensitivityValues[_config.AlgoSettings.HoughCircleSensitivitySlider - 1]["Dilation"] : _config.AlgoSettings.HoughCircleDilationRadius,
                _houghCircleSensitivityValues[_config.AlgoSettings.HoughCircleSensitivitySlider - 1].ContainsKey("Gamma") ? (double)_houghCircleSensitivityValues[_config.AlgoSettings.HoughCircleSensitivitySlider - 1]["Gamma"] : _config.AlgoSettings.HoughCircleGamma);
            }

            // Only the inverted copy is disposed. The caller's image is left to the caller.
            if (!ReferenceEquals(invertedImage, srcImage))
            {
                invertedImage.Dispose();
            }
            roi.Dispose();

            return markerCandidates;
        }
    }
}
