/*
 * Finds microarray spots in one or more exposures and returns one result per spot, with found
 * positions in source-image pixels. Analyze builds a grid view from the caller's
 * microarray-to-image transform. PreProcess then rotates each image about the grid centre by the
 * grid angle, subsamples it for circular spots, crops it around the grid and subtracts a
 * background sampled on a lattice around the spots. FindSpots runs the enabled detectors, maps
 * each blob's centre to a spot id and keeps the blobs that pass the size, cell and shape checks as
 * candidates per id, which FilterSpotResults then receives along with the per-spot list.
 * TransformPositionCroppedToSrc maps found positions, contours and masks back through the crop,
 * the rotation and the scale. m_maGridView and the m_result fields are set during Analyze and read
 * by the later steps, so those steps rely on Analyze's call order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.Imaging;
using CYVELIA.Lib;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;

namespace CYVELIA.ArrayReaderImaging
{
    public partial class AlgoSpotFinding
    {
        #region private members

        private readonly AlgoSpotFindingConfig m_config;
        private readonly AlgoArrayAnalysisConfig m_analysisConfig;
        private readonly MicroArrayLayout m_microArrayLayout;
        private readonly MicroArrayRefPattern2 m_refPattern;
        private readonly MicroArrayRefPattern2.Markers m_markerType;
        private readonly IGridView m_maBoxGrid;
        /// <summary>
        /// Grid view for the current Analyze call; Analyze sets it first, and PreProcess and
        /// FindSpots read it, so they must not run before it is set.
        /// </summary>
        private IGridView m_maGridView;
        /// <summary>
        /// FindSpots records the grid angle, crop offset, bounding rectangle and subsampling scale
        /// here. m_resultScale also scales the minimum-diameter threshold in
        /// AddAndSortBlobsBySpotId, which runs only after it is set.
        /// </summary>
        private double m_resultAngle;
        private SVVec2D m_resultOffset = new SVVec2D();
        private Rectangle m_resultFOV = Rectangle.Empty;
        private double m_resultScale = 1;

        #endregion
        #region c'tor

        /// <summary>
        /// Stores the configuration and reference pattern; the box grid is read from the layout
        /// once and used to create a fresh view on every Analyze call.
        /// </summary>
        public AlgoSpotFinding(AlgoSpotFindingConfig config, MicroArrayLayout microArrayLayout, MicroArrayRefPattern2 refPattern, MicroArrayRefPattern2.Markers markerType, AlgoArrayAnalysisConfig analysisConfig)
        {
            m_config = config;
            m_microArrayLayout = microArrayLayout;
            m_refPattern = refPattern;
            m_markerType = markerType;
            m_analysisConfig = analysisConfig;
            m_maBoxGrid = microArrayLayout.BoxGrid;
        }

        #endregion
        #region multiexposure

        /// <summary>
        /// Returns one Result per spot in row-major spot order. images[0] supplies the crop origin
        /// for the back mapping, so srcImages must contain at least one image.
        /// </summary>
        public List<Result> Analyze(List<CSVImage> srcImages, double imgResPixPerMmXY, SVMatrix2D tfMaToImgPix, SVImageBuffer debugImages)
        {
            m_maGridView = m_maBoxGrid.CreateView(tfMaToImgPix);
            List<Data> images = PreProcess(srcImages, imgResPixPerMmXY, debugImages);
            try
            {
                List<Result> ret = FindSpots(tfMaToImgPix, debugImages, images, imgResPixPerMmXY);

                return TransformPositionCroppedToSrc(ret, images[0].CropRoiLocation, m_maGridView.Center);
            }
            finally
            {
                // The debug buffer holds the cropped, shading and corrected images, so they are
                // disposed here only without one.
                foreach (var image in images)
                {
                    // Src holds the rotated image made in PreProcess, not the caller's image, so
                    // this dispose leaves the entries of srcImages alone.
                    image.Src?.Dispose();
                    if (debugImages == null)
                    {
                        image.SrcCropped?.Dispose();
                        image.ShadingFull?.Dispose();
                        image.ShadingCorrectedImg?.Dispose();
                    }
                }
            }
        }

        #endregion
        #region protected calculations

        private List<Result> FindSpots(SVMatrix2D tfMaToImgPix, SVImageBuffer debugImages,
                                      List<Data> images, double imgResPixPerMmXY)
        {
            // One entry per spot, all marked not found and pre-filled with the grid angle and
            // subsampling scale, so unfound entries still carry them.
            List<Result> ret = PrepareResultList(m_maGridView.AngleDeg, images[0].Scale);

            IEnumerable<IEnumerable<SpotInfo>> blobGroups = null;
            Dictionary<int, List<Result>> resultDictionary = new Dictionary<int, List<Result>>();
            // Translation by the negative crop origin combined with the corrected grid transform;
            // FindSpotId inverts this matrix to take a cropped-image pixel back to microarray
            // millimetres.
            var wT = new SVVec2D( images[0].CropRoiLocation.X, (double)images[0].CropRoiLocation.Y) * -1.0;
            var wtMaToCroppedSpotGrid = new SVMatrix2D(wT);
            wtMaToCroppedSpotGrid = wtMaToCroppedSpotGrid.Multiply(images[0].MicroarrayToCroppedGrid.Transform);

            if (images.Count > 0)
            {
                // Recorded here because AddAndSortBlobsBySpotId copies m_resultAngle and
                // m_resultScale into every candidate, and TransformPositionCroppedToSrc later uses
                // them to undo rotation and scaling.
                m_resultOffset = new SVVec2D(images[0].CropRoiLocation.X, images[0].CropRoiLocation.Y);
                m_resultAngle = m_maGridView.AngleDeg;
                m_resultScale = images[0].Scale;
                m_resultFOV = Rectangle.FromLTRB((int)m_maGridView.BoundingRect[0].X, (int)m_maGridView.BoundingRect[0].Y,
                                                 (int)m_maGridView.BoundingRect[1].X, (int)m_maGridView.BoundingRect[1].Y);
            }

            // Detectors run in this order and pool their blobs into the same per-spot dictionary,
            // so one spot can collect candidates from both.
            List<ISpotFinding> detections = new List<ISpotFinding>();
            if (m_config.BlobbingActive)
            {
                var blobbingSpot = new SpotFindingBlobbing(m_refPattern, m_config);
                detections.Add(blobbingSpot);
            }
            if ((m_config.SpotShape == MicroArrayRefPattern2.ShapeType.CIRCLE) && (m_config.CircleDetectionActive))
            {
                var circleSpotDetection = new SpotFindingCircle(m_refPattern, m_config, m_analysisConfig);
                detections.Add(circleSpotDetection);
            }

            foreach (var detector in detections)
            {
                // Problematic spot detection (e.g. ellipse) could return no value. Better do not continue with a crash here.
                blobGroups = detector.Process(images, imgResPixPerMmXY, debugImages);
                if (blobGroups == null) continue;
                foreach (var e in blobGroups)
                {
                    AddAndSortBlobsBySpotId(e.ToList(), wtMaToCroppedSpotGrid, imgResPixPerMmXY, ref resultDictionary);
                }
            }

            // The dictionary only has keys for spot ids that received at least one candidate; ids
            // that were never hit have no entry.
            FilterSpotResults(resultDictionary, ref ret);

            return ret;
        }

        private List<Result> PrepareResultList(double spotRotation, double spotScaling)
        {
            List<Result> ret = new List<Result>();
            // Entries are indexed by spot id, y * NofSpotsX + x as FindSpotId computes it, so a 4
            // x 3 layout gives 12 entries. ID stays at its default.
            for (int i = 0; i < m_microArrayLayout.NofSpotsX * m_microArrayLayout.NofSpotsY; i++) {
                ret.Add(new Result() { Found = false, Pos = new SVVec2D(), BlobRotation = spotRotation, BlobScaling = spotScaling });
            }
            return ret;
        }

        /// <summary>
        /// Maps found results from the rotated, scaled and cropped image back to source pixels: add
        /// the crop origin, rotate about the grid centre by BlobRotation, then scale about the grid
        /// centre by 1 / BlobScaling. With a subsampling of 2, BlobScaling is 0.5 and a point 30 px
        /// from the centre ends 60 px from it. Results not found are left unchanged.
        /// </summary>
        private static List<Result> TransformPositionCroppedToSrc(List<Result> results, Point cropRoiLocation,
                                                                  SVVec2D gridCenter)
        {
            var cropRoiVec = new SVVec2D(cropRoiLocation.X, (double)cropRoiLocation.Y);
            for (int i = 0, ni = results.Count; i < ni; ++i)
            {
                if (results[i].Found)
                {
                    // The mask was measured in the subsampled image, so it is enlarged by 1 /
                    // BlobScaling with nearest-neighbour interpolation; the old mask is disposed
                    // and the Result keeps the new one.
                    if (results[i].BlobMask != null && results[i].BlobScaling != 1.0)
                    {
                        CSVImage resized = null;
                        CYVELIA.Imaging.OpenCV.SVGeometry.Resize(results[i].BlobMask, out resized, 1.0 / results[i].BlobScaling, CYVELIA.Imaging.OpenCV.SVGeometry.eInterpolationMode.NEAREST);
                        results[i].BlobMask.Dispose();
                        results[i].BlobMask = resized;

                    }
                    results[i].Pos += cropRoiVec;
                    results[i].Pos = SVPointOperations.Rotate(gridCenter, results[i].Pos, results[i].BlobRotation);
                    if (results[i].BlobScaling != 1.0)
                    {
                        // The diameter is scaled the same way and truncated, e.g. 13 px at scale
                        // 0.5 becomes 26.
                        results[i].BlobDiameter = (int)(results[i].BlobDiameter / results[i].BlobScaling);
                        results[i].Pos = SVPointOperations.Scale(gridCenter, results[i].Pos, 1.0 / results[i].BlobScaling);
                    }

                    // Transferring blob contour points.
                    if (results[i].BlobContour != null)
                    {
                        // Contour points get the same mapping in place, with the crop offset
                        // truncated to whole pixels and the final coordinates truncated to int.
                        var pIdx = 0;
                        foreach (var point in results[i].BlobContour)
                        {
                            var pointTemp = (Point)point;
                            var position = new SVVec2D(pointTemp.X + (int)(cropRoiVec.X), pointTemp.Y + (int)(cropRoiVec.Y));
                            position = SVPointOperations.Rotate(gridCenter, position, results[i].BlobRotation);
                            position = SVPointOperations.Scale(gridCenter, position, 1.0 / results[i].BlobScaling);

                            results[i].BlobContour[pIdx++] = new Point((int)position.X, (int)position.Y);
                        }
                    }

                    // The result now lies in source coordinates, so rotation and scaling are reset
                    // to their identity values.
                    results[i].BlobRotation = 0.0;
                    results[i].BlobScaling = 1.0;
                }
            }
            return results;
        }

        /// <summary>
        /// A blob as a detector delivers it, in cropped-image pixels; ShapeTypes is matched against
        /// the configured spot shape before the blob becomes a candidate.
        /// </summary>
        internal class SpotInfo
        {
            public PointF CenterOfGravity { get; set; }
            public Rectangle Ferret { get; set; }
            public double Area { get; set; }
            public double Compactness { get; set; }
            public CSVImage Mask { get; set; }
            public ValueType[] Contour { get; set; }
            public List<MicroArrayRefPattern2.ShapeType> ShapeTypes { get; set; }
        }

        internal class ThresholdInfo
        {
            public ThresholdInfo(double threshold, bool useBandPassImg)
            {
                Threshold = threshold;
                UseBandPassImg = useBandPassImg;
            }

            public double Threshold { get; private set; }
            public bool UseBandPassImg;
        }

        /// <summary>
        /// Outcome for one spot. Pos, BlobContour and BlobMask stay in cropped, rotated and scaled
        /// pixels until TransformPositionCroppedToSrc maps them to source pixels.
        /// </summary>
        public class Result : ICloneable
        {
            public Result()
            {
                Score = 0.0;
            }

            /// <summary>
            /// BlobMask is recreated through Create, while BlobContour refers to the same array as
            /// the original, so editing contour points in one also changes the other.
            /// </summary>
            public Result(Result result) : this()
            {
                ID = result.ID;
                Found = result.Found;
                Pos = result.Pos;
                Score = result.Score;
                if (result.BlobMask != null)
                {
                    BlobMask = new CSVImage();
                    BlobMask.Create(result.BlobMask);
                }
                BlobDiameter = result.BlobDiameter;
                BlobContour = result.BlobContour;
                BlobRotation = result.BlobRotation;
                BlobScaling = result.BlobScaling;
            }

            public int ID { get; set; }
            public bool Found { get; set; }
            public SVVec2D Pos { get; set; }
            public double Score { get; set; }
            public CSVImage BlobMask { get; set; }
            public int BlobDiameter { get; set; }
            public ValueType[] BlobContour { get; set; }
            public double BlobRotation { get; set; }
            public double BlobScaling { get; set; }

            /// <summary>
            /// Goes through the copy constructor, so the same mask and contour handling applies.
            /// </summary>
            public object Clone()
            {
                return new Result(this);
            }

            public override string ToString()
            {
                return Found ? "Found" : "NOT found";
            }
        }

        #endregion
        #region pre processing

        /// <summary>
        /// Per-exposure working state built by PreProcess. Every entry shares the same crop
        /// location, scale and corrected grid view, and after PreProcess, Src refers to the rotated
        /// image rather than the caller's.
        /// </summary>
        internal class Data
        {
            public int Idx { get; set; }
            public CSVImage Src { get; set; }
            public CSVImage ShadingFull { get; set; }
            public CSVImage SrcCropped { get; set; }
            public CSVImage ShadingCorrectedImg { get; set; }
            public List<CSVImage> BinarizerSteps { get; set; }
            public List<CSVImage> BandPassBinarizerSteps { get; set; }
            public Point CropRoiLocation { get; set; }
            public IGridView MicroarrayToCroppedGrid { get; set; }
            public double Scale { set; get; }
        }

        #region thread shared data

        #endregion
        #region pre processing start

        /// <summary>
        /// For each image: rotate, crop, invert black-on-white markers and subtract an interpolated
        /// background. The crop rectangle, the sample positions and the corrected grid are computed
        /// once, from the grid and the first image, and reused for all images.
        /// </summary>
        private List<Data> PreProcess(List<CSVImage> srcImages, double imgResPixPerMmXY, SVImageBuffer debugImages)
        {
            List<Data> dataList = new List<Data>();

            // calculate subsampled grid
            double scale = (m_config.SpotShape == MicroArrayRefPattern2.ShapeType.CIRCLE) ? 1.0 / m_config.SpotImageSubSampling : 1.0;
            // Rotation by minus the grid angle about the grid centre, with the subsampling scale,
            // applied to the grid transform; gridCorrected describes the grid after the image
            // rotation below.
            var correctionMtx = new SVMatrix2D(m_maGridView.Center, -m_maGridView.AngleDeg, scale);
            correctionMtx = correctionMtx.Multiply(m_maGridView.Transform);
            IGridView gridCorrected = m_maBoxGrid.CreateView(correctionMtx);
            
            // get cropped image
            Point roiBorderPix = new Point(
                (int)Math.Floor(m_microArrayLayout.SpotDistMmX/2.0 * imgResPixPerMmXY),
                (int)Math.Floor(m_microArrayLayout.SpotDistMmY/2.0 * imgResPixPerMmXY));
            // roiBorderPix is half a spot pitch in pixels, e.g. 1.0 mm at 20 px/mm gives 10. The
            // call may set either component to 0, and the sample positions below use that updated
            // border.
            Rectangle cropRoi = GetCropRoiAndClipBorder(gridCorrected, srcImages, ref roiBorderPix);

            // get grid positions for adaptive shading 
            var positions = GetGridPositions(m_microArrayLayout, imgResPixPerMmXY);
            // Positions are brought to the processed image's scale and shifted by the border: 20
            // px with factor 1 and scale 0.5 gives 10, then 20 after a 10 px border.
            positions.Scale(m_refPattern.Array2RefPatternScalingFactor * scale);
            positions.Offset(new SVVec2D((double)roiBorderPix.X, (double)roiBorderPix.Y));

            int idx = 0;
            foreach (CSVImage srcImg in srcImages)
            {
                Data t = new Data();
                t.Idx = idx;
                t.Src = srcImg;
                
                t.BinarizerSteps = new List<CSVImage>();
                t.BandPassBinarizerSteps = new List<CSVImage>();
                t.Scale = scale;
                t.MicroarrayToCroppedGrid = gridCorrected;
                t.CropRoiLocation = cropRoi.Location;

                CSVImage rotatedImg = null;
                // Nearest-neighbour rotation about the grid centre by the grid angle with the
                // subsampling scale; the result replaces Src and is disposed in Analyze.
                CYVELIA.Imaging.OpenCV.SVGeometry.Rotate(srcImg, out rotatedImg, new PointF((float)m_maGridView.Center.X, (float)m_maGridView.Center.Y), m_maGridView.AngleDeg, scale, CYVELIA.Imaging.OpenCV.SVGeometry.eInterpolationMode.NEAREST);
                t.Src = rotatedImg;
                var plainImg = t.Src.GetROI((uint)cropRoi.X, (uint)cropRoi.Y, (uint)cropRoi.Width, (uint)cropRoi.Height);
                t.SrcCropped = new CSVImage();
                t.SrcCropped.Create(plainImg);
                if (m_markerType == MicroArrayRefPattern2.Markers.BlackOnWhite)
                {
                    CSVImage temp; 
                    // For BlackOnWhite markers the crop is inverted and the uninverted crop is
                    // disposed, so the later steps see a single polarity.
                    CYVELIA.Imaging.OpenCV.SVArithmetic.Invert(t.SrcCropped, out temp);
                    t.SrcCropped.Dispose();
                    t.SrcCropped = temp;
                }

                if (debugImages != null)
                {
                    debugImages.Add(t.Idx + ": Cropped", t.SrcCropped, true);
                }
                
                // adaptive shading correction
                using (var shadingHelperImg = AdaptiveShading(t.SrcCropped, positions, m_config.HistogramPerCent, t.Scale, m_config.BkgAvgAreaPix,
                    m_microArrayLayout.NofSpotsX + 1, m_microArrayLayout.NofSpotsY + 1, debugImages != null))
                {
                    // The (NofSpotsX + 1) x (NofSpotsY + 1) background image is resized with cubic
                    // interpolation to the crop size so it can be subtracted pixel by pixel; the
                    // small image is disposed when the using block ends.
                    CSVImage resized = null;
                    CYVELIA.Imaging.OpenCV.SVGeometry.Resize(shadingHelperImg, out resized, (uint)cropRoi.Width, (uint)cropRoi.Height, CYVELIA.Imaging.OpenCV.SVGeometry.eInterpolationMode.CUBIC);
                    t.ShadingFull = resized;
                    if(debugImages != null) debugImages.Add(t.Idx + ": Shading full", t.ShadingFull, true);

                    CSVImage shadingCorrected = null;
                    // The background-subtracted crop is the image the detectors work on.
                    CYVELIA.Imaging.OpenCV.SVArithmetic.Sub(t.SrcCropped, out shadingCorrected, t.ShadingFull);
                    
                    t.ShadingCorrectedImg = shadingCorrected;
                    if (debugImages != null)
                        debugImages.Add(t.Idx + ": Shading corrected", shadingCorrected, true);
                }



                dataList.Add(t);
                idx++;
            }

            return dataList;
        }

        /// <summary>
        /// The crop is the corrected grid's bounding box widened by the border. If it crosses the
        /// left/right or top/bottom edge of the first source image, that border component becomes 0
        /// and the rectangle is recomputed: a grid left edge at 5 px with a 10 px border would
        /// start at -5, so the crop starts at 5. The changed border is returned through the ref
        /// parameter.
        /// </summary>
        private Rectangle GetCropRoiAndClipBorder(IGridView gridCorrected, List<CSVImage> srcImages, ref Point roiBorderPix)
        {
            // get crop rect and ensure crop rectangle is positive
            Rectangle cropRoi =
                Rectangle.FromLTRB((int)Math.Floor(gridCorrected.BoundingRect[0].X) - roiBorderPix.X,
                                   (int)Math.Floor(gridCorrected.BoundingRect[0].Y) - roiBorderPix.Y,
                                   (int)Math.Ceiling(gridCorrected.BoundingRect[1].X) + roiBorderPix.X,
                                   (int)Math.Ceiling(gridCorrected.BoundingRect[1].Y) + roiBorderPix.Y);
            // ensure ROI is in image bounds
            var srcRoi = srcImages[0].GetROI();
            if (cropRoi.X < 0 || cropRoi.X + cropRoi.Width > srcRoi.GetWidth())
            {
                roiBorderPix.X = 0;
            }
            if (cropRoi.Y < 0 || cropRoi.Y + cropRoi.Height > srcRoi.GetHeight())
            {
                roiBorderPix.Y = 0;
            }
            cropRoi = Rectangle.FromLTRB((int)Math.Floor(gridCorrected.BoundingRect[0].X) - roiBorderPix.X,
                                                (int)Math.Floor(gridCorrected.BoundingRect[0].Y) - roiBorderPix.Y,
                                                (int)Math.Ceiling(gridCorrected.BoundingRect[1].X) + roiBorderPix.X,
                                                (int)Math.Ceiling(gridCorrected.BoundingRect[1].Y) + roiBorderPix.Y);
            return cropRoi;
        }

        /// <summary>
        /// Converts the interpolation grid to pixels after shifting it by half a pitch: a point at
        /// -0.5 mm with 1.0 mm pitch and 20 px/mm ends at 0 px, and the next column at 20 px.
        /// </summary>
        private List<SVVec2D> GetGridPositions(MicroArrayLayout uArrayLayout, double imgResPixPerMmXY)
        {
            List<SVVec2D> points = MicroArrayLayoutGetInterpolationGrid(uArrayLayout);
            List<SVVec2D> positions = new List<SVVec2D>();
            foreach (var point in points)
            {
                // SpotDistMmX/Y / 2.0 we move the grid half a spot down/right, because of our shading correction.
                positions.Add(new SVVec2D((point.X + uArrayLayout.SpotDistMmX / 2.0) * imgResPixPerMmXY, (point.Y + uArrayLayout.SpotDistMmY / 2.0) * imgResPixPerMmXY));
            }
            return positions;
        }

        /// <summary>
        /// Returns (NofSpotsX + 1) * (NofSpotsY + 1) points, row by row with x varying fastest and
        /// offset by minus half a pitch. This order matches the npx by npy image that
        /// AdaptiveShading builds from the samples.
        /// </summary>
        private static List<SVVec2D> MicroArrayLayoutGetInterpolationGrid(MicroArrayLayout mal)
        {
            List<SVVec2D> ret = new List<SVVec2D>();
            SVVec2D d = new SVVec2D(mal.SpotDistMmX, mal.SpotDistMmY);
            SVVec2D off = d * -0.5;
            for (int y = 0; y < mal.NofSpotsY + 1; y++)
            {
                for (int x = 0; x < mal.NofSpotsX + 1; x++)
                {
                    ret.Add(d.OpScale(x, y) + off);
                }
            }
            return ret;
        }

        /// <summary>
        /// Each background value becomes one pixel of an npx by npy image at the source bit depth
        /// (16-bit gives ushort, otherwise byte), which a 3 x 3 Gaussian then smooths. The
        /// unsmoothed image is disposed and the caller owns the returned one.
        /// </summary>
        private static CSVImage AdaptiveShading(CSVImage srcImg, List<SVVec2D> gridPositions, double histogramPerCent, double scale, int areaPix, int npx, int npy, bool debug)
        {
            List<double> samples = Sample(srcImg, gridPositions, scale,debug, new ImageGetAveragedSquare(areaPix, histogramPerCent).Get);
            CSVImage ret;
            if (srcImg.GetImageHeader().NofBitsPerChannel == 16)
                ret = ImagingHelpers.CreateImageUshort((uint)npx, (uint)npy, samples);
            else
            {
                ret = ImagingHelpers.CreateImageByte((uint)npx, (uint)npy, samples);
            }
            CSVImage retResized = null;
            CYVELIA.Imaging.OpenCV.SVFiltering.Smooth(ret, out retResized, CYVELIA.Imaging.OpenCV.SVFiltering.eSmoothType.GAUSSIAN, 3, 3, 0.00, 0.00);
            ret.Dispose();
            return retResized;
        }

        private delegate double SamplePixelRegion(CSVImage img, double scale, int x, int y, bool debug);

        /// <summary>
        /// Positions are floored and clamped into the image, so -3.2 samples column 0 and a point
        /// past the right edge samples the last column; there is one sample per position.
        /// </summary>
        private static List<Double> Sample(CSVImage srcImg, List<SVVec2D> positions, double scale, bool debug, SamplePixelRegion sampler)
        {
            List<double> ret = new List<double>();
            foreach (var position in positions)
            {
                int x = (int)Math.Floor(position.X);
                int y = (int)Math.Floor(position.Y);
                if (x < 0) x = 0;
                if (x >= srcImg.GetWidth()) x = (int)srcImg.GetWidth() - 1;
                if (y < 0) y = 0;
                if (y >= srcImg.GetHeight()) y = (int)srcImg.GetHeight() - 1;
                ret.Add(sampler(srcImg, scale, x, y, debug));
            }

            return ret;
        }

        /// <summary>
        /// Background estimator that averages only the lower part of the histogram of a square
        /// centred on the sample point.
        /// </summary>
        private class ImageGetAveragedSquare
        {
            private readonly int m_size;
            private readonly double m_histogramPerCent;

            public ImageGetAveragedSquare(int size, double histogramPerCent)
            {
                m_size = size;
                m_histogramPerCent = histogramPerCent;
            }

            public double Get(CSVImage img, double scale, int x, int y, bool debug)
            {
                // The square side is m_size * scale truncated, e.g. 15 at scale 0.5 gives 7, and
                // the square is clipped at the image border.
                CSVImageROI roi = ImgGetCenteredClippedROI(img, new Point(x, y),
                    new Size((int)(m_size * scale), (int)(m_size * scale)));
                // In debug mode the clipped square is drawn onto img, the cropped image that is
                // also held in the debug buffer.
                if (debug)
                {
                    Point upperLeft = roi.GetPointUpperLeft();
                    Rectangle actualROI = new Rectangle(new Point(upperLeft.X, upperLeft.Y),
                        new Size((int)roi.GetWidth(), (int)roi.GetHeight()));
                    img.AddGOORect(actualROI, Color.Chartreuse);
                }
                SVIPHistogram hist = SVIPHistogram.Create(roi);
                // The mean covers histogram bins 0 up to the index returned for
                // m_histogramPerCent, so bins above it are left out; the mean is then rounded and
                // cast to ushort.
                int colorIdx = hist.GetColorIdxOfArea(m_histogramPerCent);
                return (ushort)Math.Round(hist.GetMean(0, colorIdx));
            }
        }

        /// <summary>
        /// Centres roiSize on centerPos and intersects it with a rectangle of width - 1 by height -
        /// 1, so the last row and column are never included. Centre (2,2) with size 10 gives
        /// (-3,-3,10,10), clipped to (0,0,7,7).
        /// </summary>
        private static CSVImageROI ImgGetCenteredClippedROI(CSVImage img, Point centerPos, Size roiSize)
        {
            Rectangle roi = new Rectangle(centerPos - new Size(roiSize.Width / 2, roiSize.Height / 2), roiSize);
            Rectangle imgRoi = new Rectangle(0, 0, (int)img.GetWidth() - 1, (int)img.GetHeight() - 1);
            roi.Intersect(imgRoi);
            return img.GetROI((uint)roi.X, (uint)roi.Y, (uint)roi.Width, (uint)roi.Height);
        }

        #endregion
        #endregion

        #region spot finding

        /// <summary>
        /// Maps a cropped-image pixel to a row-major spot id, or -1 outside the layout. With a 1.0
        /// mm pitch, a point at (2.3, -0.2) mm becomes (2.8, 0.3) after the half-pitch shift,
        /// giving column 2, row 0 and id 2. The cast truncates toward zero, so shifted values
        /// between -1 and 0 also give index 0.
        /// </summary>
        private int FindSpotId(SVMatrix2D tfMa2Img, Point p)
        {
            // we should do the conversion pixel -> mm; mm -> round() -> pixel which is about half a pixel more work.
            // But for simplicity, we do this:
            SVVec2D spotPosMm = GetSpotPosInMm(p, tfMa2Img);
            int x = (int)(spotPosMm.X / m_microArrayLayout.SpotDistMmX);
            int y = (int)(spotPosMm.Y / m_microArrayLayout.SpotDistMmY);
            if (x < 0 || y < 0 || x >= m_microArrayLayout.NofSpotsX || y >= m_microArrayLayout.NofSpotsY)
            {
                return -1;
            }
            else
            {
                return y * m_microArrayLayout.NofSpotsX + x;
            }
        }
        
        /// <summary>
        /// Adding half a pitch makes truncation in FindSpotId round to the nearest pitch multiple:
        /// 2.4 mm becomes 2.9 and column 2, while 2.6 mm becomes 3.1 and column 3.
        /// </summary>
        private SVVec2D GetSpotPosInMm(Point p, SVMatrix2D tfMa2Img)
        {
            var spotPixPosition = new SVVec2D(p.X, p.Y);
            var position = tfMa2Img.Invers.Transform(spotPixPosition);
            position += m_microArrayLayout.SpotDistMm * 0.5;
            return position;
        }

        /// <summary>
        /// Turns detector blobs into candidate Results keyed by spot id. A blob is kept only if its
        /// centre maps to a valid id, its diameter reaches the minimum, it lies inside its grid
        /// cell and its ShapeTypes contain the configured shape.
        /// </summary>
        private void AddAndSortBlobsBySpotId(List<SpotInfo> spots, SVMatrix2D tfMa2Img, double imgResPixPerMmXY, ref Dictionary<int, List<Result>> blobList)
        {
            if (blobList == null)
            {
                blobList = new Dictionary<int, List<Result>>();
            }

            // Filter by size

            var grid = m_microArrayLayout.SpotGrid.Points;

            foreach (var spot in spots)
            {
                // Check blob center of gravity inside spot rectangle
                var cogPoint = spot.CenterOfGravity;
                // Equivalent diameter determined from the blob's Feret box in pixel.
                var ferret = spot.Ferret;
                // Rounded mean of Feret width and height, e.g. 11 x 14 gives 12.5 + 0.5 and so 13.
                int blobDiameter = (int)(((ferret.Width + ferret.Height) / 2.0) + 0.5);
                // Finds the corresponding spot id.
                int spotId = FindSpotId(tfMa2Img, new Point((int)cogPoint.X, (int)cogPoint.Y));
                // Skip the blob if id is -1, i.e. a spot not inside the array grid or too small.
                if ((spotId >= 0) && (blobDiameter >= (int)(m_config.MinSpotDiameterMm * imgResPixPerMmXY * m_resultScale + 0.5)))
                {
                    // Only reached with spotId >= 0, which IsBlobInsideTheGrid needs for indexing
                    // the grid points; rejected blobs are logged at debug level.
                    if (!IsBlobInsideTheGrid(spot, tfMa2Img, grid)) {
                        var debugMessage = $"AlgoSpotFinding(): blob outside grid spot ID={spotId}; pos={cogPoint};";
                        SVLogger.Debug(debugMessage);
                        continue;
                    }
                    if (!spot.ShapeTypes.Contains(m_config.SpotShape)) continue;
                    // Rotation and scale copied from the m_result fields let
                    // TransformPositionCroppedToSrc map this candidate back.
                    var newResult = new Result() { ID = spotId, Pos = new SVVec2D(cogPoint.X, cogPoint.Y), Found = true, BlobDiameter = blobDiameter, BlobRotation = m_resultAngle, BlobScaling = m_resultScale, Score = GetScore(spot)};
                    if (m_config.SpotShape == MicroArrayRefPattern2.ShapeType.CIRCLE)
                    {
                        // Contour and mask are kept only for circular spots; the mask object is
                        // the same one the SpotInfo holds.
                        newResult.BlobContour = spot.Contour;
                        newResult.BlobMask = spot.Mask;
                    }
                    
                        // If this spot not yet exists in the list, add it.
                    if (!blobList.ContainsKey(spotId)) blobList.Add(spotId, new List<Result>());
                    // Several candidates can gather under one id, from different groups or
                    // detectors.
                    blobList[spotId].Add(newResult);
                }
            }
        }

        /// <summary>
        /// Checks the blob against the pitch cell of its spot in the shifted millimetres from
        /// GetSpotPosInMm; the cell spans from points[spotId] to one pitch further in X and Y. A
        /// Feret box wider or taller than one pitch is rejected outright. Otherwise both Feret
        /// corners, or only the centre of gravity under CenterPoint, must lie strictly inside the
        /// cell. spotId must be valid because it indexes points.
        /// </summary>
        private bool IsBlobInsideTheGrid(SpotInfo spot, SVMatrix2D tfMa2Img, SVVec2D[] points)
        {
            var cogPoint = spot.CenterOfGravity;
            var spotId = FindSpotId(tfMa2Img, new Point((int)cogPoint.X, (int)cogPoint.Y));
            var ferret = spot.Ferret;
            var k = new SVVec2D(points[spotId]);
            var J11 = new SVVec2D(points[spotId].X + m_microArrayLayout.SpotDistMmX,
                                  points[spotId].Y + m_microArrayLayout.SpotDistMmY);
            var A11 = GetSpotPosInMm(new Point(ferret.Left, ferret.Top), tfMa2Img);
            var B11 = GetSpotPosInMm(new Point(ferret.Right, ferret.Bottom), tfMa2Img);
            var diffX = J11.X - k.X;
            var diffY = J11.Y - k.Y;
            var rDiffX = B11.X - A11.X;
            var rDiffY = B11.Y - A11.Y;

            if ((rDiffX > diffX) || (rDiffY > diffY)) return false;

            if (m_config.InsideGridRectCriteria == AlgoSpotFindingConfig.InsideGridRectCriteriaEnum.CenterPoint) {
                A11 = GetSpotPosInMm(new Point((int)cogPoint.X, (int)cogPoint.Y), tfMa2Img);
                B11 = A11;
            }
            return ((A11.X > k.X) && (A11.X < J11.X) && (A11.Y > k.Y) && (A11.Y < J11.Y) &&
                    (B11.X > k.X) && (B11.X < J11.X) && (B11.Y > k.Y) && (B11.Y < J11.Y));
        }

        private Result GetBestSpotResult(IEnumerable<Result> results)
        {
                // Highest score first; OrderByDescending is stable, so ties keep the earliest
                // added candidate, and an empty sequence gives null.
                results = results.OrderByDescending(q => q.Score);
                return results.FirstOrDefault();
        }

        /// <summary>
        /// A larger score is better under every preference. Smallest inverts the area, so 50 px
        /// scores 0.02 against 0.01 for 100 px; Compactest inverts compactness, and the default
        /// prefers the largest area. An area or compactness of zero gives positive infinity.
        /// </summary>
        private double GetScore(SpotInfo spot)
        {
            double retVal;
            switch (m_config.SelectionPreference)
            {
                case AlgoSpotFindingConfig.SpotSelectionPreference.Smallest: retVal = 1.0/spot.Area; break;
                case AlgoSpotFindingConfig.SpotSelectionPreference.Compactest: retVal = 1.0/spot.Compactness; break;
                default: retVal = spot.Area; break;
            }
            return retVal;
        }
        #endregion
    }
}
