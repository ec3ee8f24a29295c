/*
 * Locates microarray spots in one or more images and reports where each spot lies in full-image
 * pixels. Analyze first builds a grid view from the caller's transform. PreProcess then rotates
 * each image so the grid is axis-aligned, optionally subsamples it, crops it to the grid plus a
 * border and subtracts a background estimated at the grid's corner points. FindSpots runs each
 * enabled spot finder, sorts its blobs by the spot cell they fall in, and keeps the best-scoring
 * blob per cell. TransformPositionCroppedToSrc finally undoes the crop, rotation and scaling. Grid
 * view, angle and scale live in fields set during Analyze, so one instance serves one Analyze call
 * at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.SVLib;
using CYVELIA.Imaging;
using CYVELIA.SVReader;
using CYVELIA.LORROLIO;
using System;
using Geometry = CYVELIA.SVReader.ImagingProxy.SVGeometry;
using Arithmetic = CYVELIA.SVReader.ImagingProxy.SVArithmetic;
using Filtering = CYVELIA.SVReader.ImagingProxy.SVFiltering;
using eInterpolationMode = CYVELIA.Imaging.OpenCV.SVGeometry.eInterpolationMode;
using eSmoothType = CYVELIA.Imaging.OpenCV.SVFiltering.eSmoothType;

namespace CYVELIA.ArrayReaderImaging.Algo
{
    public class AlgoSpotFinding
    {
        /// <summary>
        /// Signature of a background sampler that Sample calls once per clamped grid point;
        /// ImageGetAveragedSquare.Get is the one used here.
        /// </summary>
        private delegate double SamplePixelRegion(CSVImage img, double scale, int x, int y, bool debug);

        #region - Member Variables

        private readonly AlgoSpotFindingConfig m_config;
        private readonly AlgoArrayAnalysisConfig m_analysisConfig;
        private readonly MicroArrayLayout m_microArrayLayout;
        private readonly MicroArrayRefPattern2 m_refPattern;
        private readonly MicroArrayRefPattern2.Markers m_markerType;
        /// <summary>
        /// Box grid taken from the layout once; each Analyze call derives its pixel-space views
        /// from it.
        /// </summary>
        private readonly IGridView m_maBoxGrid;
        /// <summary>
        /// Scale and angle of the working image, set by FindSpots before any blob is sorted and
        /// copied into every Result so the back-transform can undo them.
        /// </summary>
        private double m_resultScale = 1.0;
        private double m_resultAngle;
        /// <summary>
        /// Grid view in source-image pixels, rebuilt at the start of each Analyze call and read by
        /// PreProcess, FindSpots and the back-transform.
        /// </summary>
        private IGridView m_maGridView;

        #endregion - Member Variables

        #region - Constructors

        public AlgoSpotFinding(
            AlgoSpotFindingConfig config,
            MicroArrayLayout microArrayLayout, 
            MicroArrayRefPattern2 refPattern,
            MicroArrayRefPattern2.Markers markerType,
            AlgoArrayAnalysisConfig analysisConfig)
        {
            m_config = config;

            m_microArrayLayout = microArrayLayout;
            m_refPattern = refPattern;
            m_markerType = markerType;
            m_analysisConfig = analysisConfig;
            m_maBoxGrid = microArrayLayout.BoxGrid;
        }

        #endregion - Constructors

        #region - Public Functions

        /// <summary>
        /// Find the blobs in the given image. The pipeline follows this guideline:
        /// 1) Convert to grayscale and cropping to antigens
        /// 2) Shading detection and image correction
        /// 3) Bandpass filtering
        /// 4) Threshold detection and binarization
        /// 5) Morphological operations 
        /// 6) Contour detection
        /// 
        /// The input image can be in full image coordinates. The cropping operation is clipped inside the grid rectangle.
        /// The advantage for using the full uncropped image is image rotation operation or distortion removal can be part of the pipeline.
        /// Another advantage is reduction of the processing time for huge images which are typically taken with Test Array Readers.
        /// The analysis result is in pixels for the full image. 
        /// </summary>
        /// <param name="srcImages">The given image list.</param>
        /// <param name="tfMaToImgPix">The microarray layout transform that converts coordinates from microarray coordinates to pixel image space.</param>
        /// <param name="debugImages">The given image for debugging purposes e.g. to show intermediate results.</param>
        /// <returns>The list with the blob result.</returns>
        public List<Result> Analyze(
            List<ImagePlus> srcImages, 
            SVMatrix2D tfMaToImgPix, 
            SVImageBuffer debugImages)
        {
            // The first image's resolution is used for every image in the list.
            var imgResPixPerMmXY = srcImages[0].ResolutionPixPerMm;
            // Must be set before PreProcess and FindSpots, which both read m_maGridView.
            m_maGridView = m_maBoxGrid.CreateView(tfMaToImgPix);

            var images = PreProcess(srcImages, imgResPixPerMmXY, debugImages);
            var results = FindSpots(images, imgResPixPerMmXY, debugImages);

            // With debugging on, the corrected images stay alive because they were handed to
            // debugImages.
            if (debugImages == null)
            {
                // Memory cleanup
                foreach (var data in images)
                    data.ShadingCorrectedImg.Dispose();
            }

            // Transform from coordinates of cropped image to full image 
            return TransformPositionCroppedToSrc(results, images[0].CropRoiLocation, m_maGridView.Center);
        }

        #endregion - Public Functions

        #region - Private Functions

        /// <summary>
        /// Builds one Result per spot, lets each enabled finder produce blob candidates, groups
        /// them by spot ID and keeps the highest-scoring one per ID; positions stay in cropped
        /// working-image pixels.
        /// </summary>
        private List<Result> FindSpots(List<Data> images, double imgResPixPerMmXY, SVImageBuffer debugImages)
        {
            var results = PrepareResultList(m_maGridView.AngleDeg, images[0].Scale);
            var candidateBlobsList = new Dictionary<int, List<Result>>();

            // Combining the negative crop offset with the microarray-to-working-grid transform
            // gives a map from microarray millimetres to cropped pixels; FindSpotId and
            // GetSpotPosInMm invert it.
            var offSet = new SVVec2D(images[0].CropRoiLocation.X, images[0].CropRoiLocation.Y) * -1;
            var transform = new SVMatrix2D(offSet);
            transform = transform.Multiply(images[0].MicroarrayToCroppedGrid.Transform);

            if (images.Count > 0)
            {
                // These must be set before AddAndSortBlobsBySpotId runs, because it copies them
                // into each Result and scales the minimum diameter with m_resultScale.
                m_resultAngle = m_maGridView.AngleDeg;
                m_resultScale = images[0].Scale;
            }

            var spotFindings = new List<ISpotFinding>();
            if (m_config.BlobbingActive)
            {
                spotFindings.Add(new SpotFindingBlobbing(m_refPattern, m_config));
            }

            if (m_config.SpotShape == MicroArrayRefPattern2.ShapeType.CIRCLE 
                && m_config.CircleDetectionActive)
            {
                spotFindings.Add(new SpotFindingCircle(m_refPattern, m_config,m_analysisConfig));
            }

            // Candidates from all finders are pooled in the same dictionary, so a circle result
            // and a blob result for one spot compete on score alike.
            foreach (var spotFinding in spotFindings) 
            {
                var blobs = spotFinding.Process(images, imgResPixPerMmXY, debugImages);
                
                if (blobs != null)
                {
                    foreach (var blob in blobs)
                        AddAndSortBlobsBySpotId(blob.ToList(), transform, imgResPixPerMmXY, ref candidateBlobsList);
                }
            }

            // Filter results and choose the best results
            FilterSpotResults(candidateBlobsList, transform, ref results);

            return results;
        }

        /// <summary>
        /// Entries are indexed by spot ID (row * NofSpotsX + column), which lets FilterSpotResults
        /// overwrite them in place; unfound spots keep a zero position.
        /// </summary>
        private List<Result> PrepareResultList(double spotRotation, double spotScaling)
        {
            var results = new List<Result>();

            for (var idx = 0; idx < m_microArrayLayout.NofSpotsX * m_microArrayLayout.NofSpotsY; idx++)
            {
                results.Add(new Result{ Found = false, Pos = new SVVec2D(), BlobRotation = spotRotation, BlobScaling = spotScaling});
            }

            return results;
        }

        /// <summary>
        /// Transfrom from image corrds of cropped image to full image.
        /// </summary>
        private static List<Result> TransformPositionCroppedToSrc(List<Result> results, Point cropRoiLocation, SVVec2D gridCenter)
        {
            // Undoes PreProcess in reverse order for found results only: crop offset, then
            // rotation about the grid centre, then scaling by 1/BlobScaling.
            var cropOffset = new SVVec2D(cropRoiLocation.X, cropRoiLocation.Y);

            for (var idx = 0; idx < results.Count; idx++)
            {
                if (results[idx].Found)
                {
                    if (results[idx].BlobMask != null && results[idx].BlobScaling != 1)
                    {
                        CSVImage testImage = null;
                        // Mask enlarged by the inverse working scale; with BlobScaling 0.5 a
                        // 20-pixel mask becomes 40 pixels.
                        Geometry.Resize(results[idx].BlobMask, out testImage, (1.0/results[idx].BlobScaling), eInterpolationMode.INTERPOLATION_MODE_CUBIC);
                        results[idx].BlobMask.Dispose();
                        results[idx].BlobMask = testImage;
                    }

                    results[idx].Pos += cropOffset; // Move to full image

                    results[idx].Pos = SVPointOperations.Rotate(gridCenter, results[idx].Pos, results[idx].BlobRotation);	// Rotate Blob back by opposite angle
                    if (results[idx].BlobScaling != 1)
                    {
                        // A diameter of 10 at scaling 0.5 becomes 20 full-image pixels; the cast
                        // truncates.
                        results[idx].BlobDiameter = (int) (results[idx].BlobDiameter/results[idx].BlobScaling);
                        results[idx].Pos = SVPointOperations.Scale(gridCenter, results[idx].Pos, 1.0 / results[idx].BlobScaling);
                    }

                    //Transform Contour from small image to full size 
                    if (results[idx].BlobContour != null)
                    {
                        var curveIteratorResult = 0;
                        foreach (Point p in results[idx].BlobContour)
                        {
                            // Contour points get the same offset, rotation and scaling as the
                            // centre and are written back as integer Points in place.
                            var PointInGrid = new SVVec2D(p.X + (int)cropOffset.X, p.Y + (int)cropOffset.Y);
                            PointInGrid     = SVPointOperations.Rotate(gridCenter, PointInGrid, results[idx].BlobRotation);	// Rotate Blob back by opposite angle
                            PointInGrid     = SVPointOperations.Scale(gridCenter, PointInGrid, 1.0 / results[idx].BlobScaling);

                            results[idx].BlobContour[curveIteratorResult++] = new Point((int)PointInGrid.X, (int)PointInGrid.Y);
                        }
                    }

                    // Resetting rotation and scaling marks the result as already in full-image
                    // coordinates.
                    results[idx].BlobRotation = 0;
                    results[idx].BlobScaling = 1;
                }
            }

            return results;
        }

        /// <summary>
        /// Produces one Data per source image, each holding the shading-corrected crop and the
        /// geometry needed to map microarray coordinates into it; the shading sample positions are
        /// computed once and shared by all images.
        /// </summary>
        private List<Data> PreProcess(IList<ImagePlus> srcImages, double imgResPixPerMmXY, SVImageBuffer debugImages)
        {
            var preProcessed = new List<Data>();

            // Only outline spots are subsampled; a SpotImageSubSampling of 2 gives a working scale
            // of 0.5.
            var worksScale = (MicroArrayRefPattern2.ShapeType.OUTLINE == m_config.SpotShape) ? (1.0 / m_config.SpotImageSubSampling) : 1.0;

            // Rotating by the negative grid angle about the grid centre and scaling, combined with
            // the grid view, maps microarray coordinates into the rotated, scaled working image
            // where the grid is axis-aligned.
            var worksGridView = new SVMatrix2D(
                m_maGridView.Center,
                -m_maGridView.AngleDeg,
                worksScale);
            worksGridView = worksGridView.Multiply(m_maGridView.Transform);
            var gridWorks = m_maBoxGrid.CreateView(worksGridView);

            // Border of half a spot pitch: 0.5 mm pitch at 40 px/mm gives 10 pixels on each side.
            var roiBorderPix = new Point(
                (int)Math.Floor(m_microArrayLayout.SpotDistMmX / 2.0 * imgResPixPerMmXY),
                (int)Math.Floor(m_microArrayLayout.SpotDistMmY / 2.0 * imgResPixPerMmXY));

            // May zero a border component, which also changes the offset applied to the sample
            // positions below, so both stay consistent.
            var roiRect = GetCropRoiAndClipBorder(gridWorks, srcImages, ref roiBorderPix);

            var positions = GetGridPositions(m_microArrayLayout, imgResPixPerMmXY);

            // Sample positions move from layout pixels into cropped working pixels: scaled like
            // the image, then shifted by the border kept around the grid.
            SVVec2D.Scale(positions, m_refPattern.Array2RefPatternScalingFactor * worksScale);
            SVVec2D.Offset(positions, new SVVec2D(roiBorderPix.X, roiBorderPix.Y));

            var imgIdx = 0;

            foreach (var item in srcImages)
            {
                var data = new Data
                {
                    Idx = imgIdx, 
                    Scale =  worksScale,
                    MicroarrayToCroppedGrid = gridWorks,
                    CropRoiLocation = roiRect.Location,
                };

                CSVImage rotated = null;
                // Perform rotation
                Geometry.Rotate(item.Image, out rotated, new PointF((float)m_maGridView.Center.X, (float)m_maGridView.Center.Y), m_maGridView.AngleDeg, worksScale, eInterpolationMode.INTERPOLATION_MODE_CUBIC);
                data.Src = rotated;

                // The source image may be released here; it is not read again after the rotation.
                item.DisposeIfLowOnMemory();

                var roi = data.Src.GetROI((uint)roiRect.X, (uint)roiRect.Y, (uint)roiRect.Width, (uint)roiRect.Height);

                var imgCrop = CSVImageFactory.Create();
                imgCrop.Create(roi);

                // Invert images with black markers on white background to bring the spot to the foreground.
                if (m_markerType == MicroArrayRefPattern2.Markers.DARK)
                {
                    CSVImage tmp;
                    Arithmetic.Invert(imgCrop, out tmp);
                    imgCrop.Dispose();
                    imgCrop = tmp;
                }

                if (debugImages != null)
                    debugImages.Add(data.Idx + ": Cropped", imgCrop, true);

                // Background is sampled at (NofSpotsX+1)×(NofSpotsY+1) corner points between
                // spots, which matches the sample count Sample returns and the size of the small
                // shading image.
                using (var shadingRaw = AdaptiveShading(
                    imgCrop,
                    positions,
                    m_config.HistogramPerCent,
                    worksScale,
                    m_config.BkgAvgAreaPix,
                    // the matches number of sample points, important for antigenSpacing = 1
                    m_microArrayLayout.NofSpotsX + 1, 
                    m_microArrayLayout.NofSpotsY + 1,
                    debugImages != null))
                {
                    CSVImage testImage = null;
                    CSVImage shadingFull;
                    // Nearest-neighbour enlargement of the small shading image to the crop size
                    // gives one constant background value per block.
                    Geometry.Resize(shadingRaw, out testImage, (uint)roiRect.Width, (uint)roiRect.Height, eInterpolationMode.INTERPOLATION_MODE_NEAREST_NEIGHBOR);
                    shadingFull = testImage;
                    if (debugImages != null)
                        debugImages.Add(data.Idx + ": Shading full", shadingFull, true);

                    // Compute corrected image
                    CSVImage correctedImg;

                    // Subtracting the background leaves spots on a roughly level floor regardless
                    // of illumination.
                    Arithmetic.Sub(imgCrop, out correctedImg, shadingFull);

                    imgCrop.Dispose();
                    if (debugImages == null)
                    {
                        // With debugging on, shadingFull remains owned by debugImages and is not
                        // disposed here.
                        shadingFull.Dispose();
                    }

                    data.ShadingCorrectedImg = correctedImg;
                    if (debugImages != null)
                        debugImages.Add(data.Idx + ": Shading corrected", correctedImg, true);

                    data.Src.Dispose();
                    roi.Dispose();
                }

                preProcessed.Add(data);
                ++imgIdx;
            }

            return preProcessed;
        }

        /// <summary>
        /// Builds the crop rectangle from the working grid's bounding corners plus roiBorderPix,
        /// checked against the first image's size.
        /// </summary>
        private Rectangle GetCropRoiAndClipBorder(IGridView gridCorrected, IList<ImagePlus> srcImages,  ref Point roiBorderPix)
        {
            // Limit the crop roi to image borders
            var roiRect = Rectangle.FromLTRB(
                (int)Math.Floor(gridCorrected.BoundingRect[0].X) - roiBorderPix.X, 
                (int)Math.Floor(gridCorrected.BoundingRect[0].Y) - roiBorderPix.Y,
                (int)Math.Ceiling(gridCorrected.BoundingRect[1].X) + roiBorderPix.X,
                (int)Math.Ceiling(gridCorrected.BoundingRect[1].Y) + roiBorderPix.Y);

            var imgSize = srcImages[0].Image.GetROI();
            // If the bordered rectangle spills past the image horizontally, the horizontal border
            // is dropped; the vertical border is handled separately.
            if (roiRect.X < 0 || (roiRect.X + roiRect.Width) > imgSize.GetWidth())
                roiBorderPix.X = 0;
            if (roiRect.Y < 0 || (roiRect.Y + roiRect.Height) > imgSize.GetHeight())
                roiBorderPix.Y = 0;

            // Rebuilt with the possibly zeroed border so rectangle and the caller's roiBorderPix
            // agree.
            roiRect = Rectangle.FromLTRB(
                (int)Math.Floor(gridCorrected.BoundingRect[0].X) - roiBorderPix.X,
                (int)Math.Floor(gridCorrected.BoundingRect[0].Y) - roiBorderPix.Y,
                (int)Math.Ceiling(gridCorrected.BoundingRect[1].X) + roiBorderPix.X,
                (int)Math.Ceiling(gridCorrected.BoundingRect[1].Y) + roiBorderPix.Y);

            return roiRect;
        }

        private List<SVVec2D> GetGridPositions(MicroArrayLayout uArrayLayout, double imgResPixPerMmXY)
        {
            // Adding half a pitch moves the first corner point from minus half a pitch to zero;
            // with 1 mm pitch at 20 px/mm the corners land at 0, 20, 40 … pixels.
            var points = MicroArrayLayoutGetInterpolationGrid(uArrayLayout);

            var positions = new List<SVVec2D>();
            foreach (var point in points)
                positions.Add(new SVVec2D(
                    (point.X + uArrayLayout.SpotDistMmX / 2.0) * imgResPixPerMmXY,
                    (point.Y + uArrayLayout.SpotDistMmY / 2.0) * imgResPixPerMmXY));
            return positions;
        }


        /// <summary>
        /// Returns the corner points between spots row by row, from minus half a pitch up to
        /// NofSpots minus half a pitch in each axis; a 2×2 layout with 1 mm pitch yields 9 points
        /// at -0.5, 0.5 and 1.5 mm per axis.
        /// </summary>
        private static List<SVVec2D> MicroArrayLayoutGetInterpolationGrid(MicroArrayLayout mal)
        {
            var results = new List<SVVec2D>();
            var pitch = new SVVec2D(mal.SpotDistMmX, mal.SpotDistMmY);
            var sLocation = pitch * -0.5;

            for (var y = 0; y < mal.NofSpotsY + 1; y++)
            {
                for (var x = 0; x < mal.NofSpotsX + 1; x++)
                {
                    results.Add(pitch.OpScale(x, y) + sLocation);
                }
            }
            return results;
        }

        /// <param name="srcImg">grayscale image.</param>
        private static CSVImage AdaptiveShading(
            CSVImage srcImg,
            List<SVVec2D> gridPositions,
            double histogramPerCent, 
            double scale,
            int areaPix,
            int npx, int npy, bool debug)
        {
            // Each grid point yields one background value from a square of areaPix×scale pixels
            // around it.
            var rawShadingValues = Sample(srcImg, gridPositions, scale, debug,
                new ImageGetAveragedSquare(areaPix, histogramPerCent).Get);

            CSVImage shading;

            // The shading image is built with the same bit depth as the source, so the later
            // subtraction works on matching image types.
            if (srcImg.GetImageHeader().NofBitsPerChannel == 16)
                shading = ImagingHelpers.CreateImageUshort((uint)npx, (uint)npy, rawShadingValues);
            else
                shading = ImagingHelpers.CreateImageByte((uint)npx, (uint)npy, rawShadingValues);

            CSVImage tmpBlurred;
            // A 3×3 median over the small sample grid replaces outlying samples, for example one
            // sampled on a bright spot, with a neighbouring value.
            Filtering.Smooth(shading, out tmpBlurred, eSmoothType.MEDIAN, 3, 3, 0.0, 0.0);
            shading.Dispose();

            return tmpBlurred;
        }

        /// <param name="srcImg">grayscale image</param>
        private static List<double> Sample(CSVImage srcImg, List<SVVec2D> positions, double scale, bool debug,
            SamplePixelRegion sampler)
        {
            var values = new List<double>();
            foreach (var position in positions)
            {
                // Coordinates are floored and clamped into the image, so points beyond an edge
                // sample the nearest edge pixel instead of failing.
                var x = (int)Math.Floor(position.X);
                var y = (int)Math.Floor(position.Y);
                if (x < 0)
                    x = 0;
                if (x >= srcImg.GetWidth())
                    x = (int) srcImg.GetWidth() - 1;
                if (y < 0)
                    y = 0;
                if (y >= srcImg.GetHeight())
                    y = (int) srcImg.GetHeight() - 1;

                var value = sampler(srcImg, scale, x, y, debug);
                values.Add(value);
            }
            return values;
        }

        private static CSVImageROI ImgGetCenteredClippedROI(CSVImage img, Point centerPos, Size roiSize)
        {
            // Square centred on the point, then clipped to the image; near an edge the region
            // shrinks rather than shifts.
            var roiRect = new Rectangle(centerPos - new Size(roiSize.Width/2, roiSize.Height/2), roiSize);
            var imgRect = new Rectangle(0, 0, (int)img.GetWidth() - 1, (int) img.GetHeight() - 1);

            roiRect.Intersect(imgRect);

            return img.GetROI((uint)roiRect.X, (uint)roiRect.Y, (uint)roiRect.Width, (uint)roiRect.Height);
        }

        /// <summary>
        /// Blob description returned by the spot finders: centre of gravity and bounding (Ferret)
        /// rectangle in cropped pixels, plus area, compactness, contour and the shape types it
        /// matched.
        /// </summary>
        internal class SpotInfo
        {
            public PointF CenterOfGravity { get; set; }
            public Rectangle Ferret { get; set; }
            public double Area { get; set; }
            public double Compactness { get; set; }
            public ValueType[] Contour { get; set; }
            public List<MicroArrayRefPattern2.ShapeType> ShapeTypes { get; set; }
        }

        /// <summary>
        /// Maps a cropped-pixel point to the ID of the spot cell containing it, or -1 when it falls
        /// outside the array.
        /// </summary>
        private int FindSpotId(SVMatrix2D tfMa2Img, Point p)
        {
            var p_mm = GetSpotPosInMm(p, tfMa2Img);

            // With 0.5 mm pitch, a point at 1.3 mm gives column 2; in an 8-column layout column 2
            // of row 1 yields ID 10.
            var x = (int)(p_mm.X /  m_microArrayLayout.SpotDistMmX);
            var y = (int)(p_mm.Y / m_microArrayLayout.SpotDistMmY);

            if (x < 0 || y < 0 || x >= m_microArrayLayout.NofSpotsX || y >= m_microArrayLayout.NofSpotsY)
                return -1;
            return y * m_microArrayLayout.NofSpotsX + x;

        }

        /// <summary>
        /// The inverse transform yields microarray millimetres; the half-pitch shift moves cell
        /// boundaries so integer division by the pitch yields the cell index.
        /// </summary>
        private SVVec2D GetSpotPosInMm(Point p, SVMatrix2D tfMa2Img)
        {
            var p_pix = new SVVec2D(p.X, p.Y);
            var p_mm = tfMa2Img.Invers.Transform(p_pix);
            p_mm += m_microArrayLayout.SpotDistMm * 0.5;
            return p_mm;
        }
        /// <summary>
        /// Converts blobs into Results and appends them to the list for their spot ID; blobs
        /// outside the array, too small, too large for their cell or of the wrong shape are
        /// dropped.
        /// </summary>
        private void AddAndSortBlobsBySpotId(List<SpotInfo> spots, SVMatrix2D tfMa2Img, double imgResPixPerMmXY , ref Dictionary<int, List<Result>> blobList)
        {
            if (blobList == null)
                blobList = new Dictionary<int, List<Result>>();

            var nomGrid = m_microArrayLayout.SpotGrid.Points;

            foreach (var blob in spots)
            {
                PointF pos = blob.CenterOfGravity;
                var ferret = blob.Ferret;


                // Diameter is the rounded mean of Ferret width and height: 9 and 12 give 11.
                var diameter = (int)((ferret.Width + ferret.Height) / 2.0 + 0.5);

                var foundSpotID = FindSpotId(tfMa2Img, new Point((int)pos.X, (int)pos.Y));

                // The minimum diameter is in working pixels: 0.1 mm at 40 px/mm and scale 0.5
                // requires 2 pixels. The foundSpotID check must stay first, because
                // IsBlobInsideTheGrid indexes the nominal grid with the same ID.
                if (foundSpotID >= 0 && diameter >= (int)(m_config.MinSpotDiameterMm*imgResPixPerMmXY*m_resultScale + 0.5)
                    && IsBlobInsideTheGrid(blob, tfMa2Img, nomGrid) && blob.ShapeTypes.Contains(m_config.SpotShape))
                {
                    var newResult = new Result
                    {
                        ID = foundSpotID,
                        Pos = new SVVec2D(pos.X, pos.Y),
                        Found = true,
                        BlobDiameter = diameter,
                        BlobRotation = m_resultAngle,
                        BlobScaling = m_resultScale,
                        Score = GetScore(blob),
                    };

                    // Contours are kept only for outline spots; other shapes report centre and
                    // diameter.
                    if (m_config.SpotShape == MicroArrayRefPattern2.ShapeType.OUTLINE)
                        newResult.BlobContour = blob.Contour;

                    if (!blobList.ContainsKey(foundSpotID))
                        blobList.Add(foundSpotID, new List<Result>());

                    blobList[foundSpotID].Add(newResult);
                }
            }
        }

        /// <summary>
        /// Accepts a blob only if its Ferret box, mapped to millimetres, is no larger than one spot
        /// pitch in either axis and the chosen reference points lie strictly inside its cell.
        /// </summary>
        private bool IsBlobInsideTheGrid(SpotInfo spot, SVMatrix2D tfMa2Img, SVVec2D[] points)
        {
            var spot_mmPos = spot.CenterOfGravity;

            var idx = FindSpotId(tfMa2Img, new Point((int)spot_mmPos.X, (int)spot_mmPos.Y));
            var ferret = spot.Ferret;
            var p = new SVVec2D(points[idx]);
            var p1     = new SVVec2D(points[idx].X + m_microArrayLayout.SpotDistMmX,
                                     points[idx].Y + m_microArrayLayout.SpotDistMmY);

            var p_mm = GetSpotPosInMm(new Point(ferret.Left, ferret.Top), tfMa2Img);
            var p1_mm = GetSpotPosInMm(new Point(ferret.Right, ferret.Bottom), tfMa2Img);

            var w = p1.X - p.X;
            var h = p1.Y - p.Y;

            var wB = p1_mm.X - p_mm.X;
            var hB = p1_mm.Y - p_mm.Y;

            if (wB > w || hB > h)	// Die Groesse vom Blob kann nicht groesser sein wie die Masche
                return false;

            // With the Rectangle criterion both Ferret corners must be inside the cell; otherwise
            // only the centre of gravity is tested, by making both test points equal.
            var isFerretCornerValid = m_config.InsideGridRectCriteria == AlgoSpotFindingConfig.SpotInsideGridRectCriteria.Rectangle;
            if (!isFerretCornerValid)
            {
                // Compute the position of the spot (CoG) in microarray coords
                p_mm = GetSpotPosInMm(new Point((int)spot_mmPos.X, (int)spot_mmPos.Y), tfMa2Img);
                p1_mm = p_mm;
            }

            return p_mm.X > p.X && p_mm.X < p1.X && p_mm.Y > p.Y && p_mm.Y < p1.Y
                && p1_mm.X > p.X && p1_mm.X < p1.X && p1_mm.Y > p.Y && p1_mm.Y < p1.Y;
        }

        /// <summary>
        /// Filters the given blobs. The result is:
        /// compares every ID against the bounding rectangle ofs the neighbrouing Spots if he 
        /// can fit in, if yes, i am using the biggest blob ID. If it's not stick. Except there vsibility is zero.
        /// </summary>
        private void FilterSpotResults(Dictionary<int, List<Result>> blobList, SVMatrix2D tfMaToCroppedPix, ref List<Result> resultList)
        {
            // Results are written by spot ID, and each winner clears any other result whose
            // position falls in its cell, so a later key can reset a spot an earlier key set.
            foreach (var item in blobList.Keys)
            {
                var spot = GetBestSpotResult(blobList[item]);
                if (spot != null)
                {
                    resultList[spot.ID] = spot;
                    var grid = m_microArrayLayout.SpotGrid.Points;

                    var bi = new
                    {
                        spot
                    };

                    var p1 = new PointF((float)grid[spot.ID].X, (float)grid[spot.ID].Y);
                    var p2 = new PointF((float)(grid[spot.ID].X + m_microArrayLayout.SpotDistMmX), (float)(grid[spot.ID].Y + m_microArrayLayout.SpotDistMmY));
                    var boundRect = new RectangleF(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);
                    // Spot positions are in cropped pixels and are mapped back to millimetres
                    // before testing against the winner's cell rectangle.
                    resultList.Where((query) => { var q_mm = GetSpotPosInMm(new Point((int)query.Pos.X, (int)query.Pos.Y), tfMaToCroppedPix); return (bi.spot.ID != query.ID) && boundRect.Contains((float)q_mm.X, (float)q_mm.Y); }).ToList().ForEach((query) => { query.Found = false; query.Score = 0; });  //AllSpotResults in BNDRect
                }
            }
        }

        /// <summary>
        /// Returns the best spot result for the given list according to the selection strategy.
        /// </summary>
        private Result GetBestSpotResult(IEnumerable<Result> results)
        {
               // Highest score wins; ties keep the earliest added candidate because the sort is
               // stable, and an empty list yields null.
               return results.OrderByDescending(q => q.Score).FirstOrDefault();
        }

        /// <summary>
        /// Higher is always better: for Smallest an area of 50 scores 0.02 and beats 200 at 0.005;
        /// the default prefers the largest area. A zero area or compactness gives infinity.
        /// </summary>
        private double GetScore(SpotInfo spot)
        {
            double score;
            switch (m_config.SelectionPreference)
            {
                case AlgoSpotFindingConfig.SpotSelectionPreference.Smallest:
                    score = 1.0/spot.Area;
                    break;
                case AlgoSpotFindingConfig.SpotSelectionPreference.Compactest:
                    score = 1.0 / spot.Compactness;
                    break;
                default:
                    score = spot.Area;
                    break;
            }
            return score;
        }

        internal class ThresholdInfo
        {
            public double Threshold { get; private set; }
            /// <summary>
            /// Carries a threshold and whether it applies to the band-pass image.
            /// </summary>
            public bool UseBandPassImg;

            public ThresholdInfo(double threshold, bool useBandPassImg)
            {
                Threshold = threshold;
                UseBandPassImg = useBandPassImg;
            }
        }

        /// <summary>
        /// Per-image state handed from PreProcess to the spot finders: the shading-corrected crop,
        /// its origin in the rotated image, and the working grid and scale used to map microarray
        /// coordinates into it.
        /// </summary>
        internal class Data
        {
            public int Idx { get; set; }
            public CSVImage Src { get; set; }
            public CSVImage ShadingCorrectedImg { get; set; }
            public Point CropRoiLocation { get; set; }
            public IGridView MicroarrayToCroppedGrid { get; set; }
            public double Scale { get; set; }
        }

        /// <summary>
        /// Background sampler: estimates the level in a square around a point from the lower part
        /// of its intensity histogram.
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
                // Square side scales with the working scale, so the sampled area matches the same
                // physical size at any subsampling.
                var imgROI = ImgGetCenteredClippedROI(img, new Point(x, y), new Size((int)(m_size * scale), (int)(m_size * scale)));

                if (debug)
                {
                    var pup = imgROI.GetPointUpperLeft();
                    var rect = new Rectangle(new Point(pup.X, pup.Y), new Size((int)imgROI.GetWidth(), (int)imgROI.GetHeight()));
                    // In debug mode the sampled square is drawn onto the image as a graphic
                    // overlay.
                    img.AddGOORect(rect, Color.Chartreuse, 0, Color.Transparent);
                }

                var histo = SVIPHistogram.Create(imgROI, 1, 1);

                // Find the color index of the given area percentage
                var idx = histo.GetColorIdxOfArea(m_histogramPerCent);
                // Averaging only the histogram bins up to the index for the configured area
                // percentage keeps brighter pixels above that index, such as spot pixels, out of
                // the estimate.
                var mean = histo.GetMean(0, idx);

                // Rounded and cast to ushort so the value fits both 8- and 16-bit shading images.
                return (ushort)Math.Round(mean);
            }
        }
        #endregion - Private Functions

        #region - Nested Classes

        /// <summary>
        /// One spot's outcome; positions are in working-image pixels until the back-transform,
        /// after which rotation and scaling are reset.
        /// </summary>
        public class Result : ICloneable
        {
            /// <summary>
            /// Copy constructor used by Clone: the mask image is duplicated into a new image, while
            /// the contour array is shared with the source.
            /// </summary>
            public Result(Result result) : this()
            {
                ID = result.ID;
                Found = result.Found;
                Pos = result.Pos;
                Score = result.Score;                
                if (result.BlobMask != null)
                {
                    BlobMask = CSVImageFactory.Create();
                    BlobMask.Create(result.BlobMask);
                }

                BlobDiameter = result.BlobDiameter;
                BlobContour = result.BlobContour;
                BlobRotation = result.BlobRotation;
                BlobScaling = result.BlobScaling;
            }

            public override string ToString()
            {
                if (Found == false)
                    return "NOT found";
                else
                    return "Found";
            }

            public int ID { get; set; }
            public bool Found { get; set; }
            public SVVec2D Pos { get; set; }
            public double Score { get; set; }
            public Result()
            {
                Score = 0;
            }
            public CSVImage BlobMask { get; set; }
            public int BlobDiameter { get; set; }
            public ValueType[] BlobContour { get; set; }
            public double BlobRotation { get; set; }
            public double BlobScaling { get; set; }

            #region ICloneable Members

            public object Clone()
            {
                return new Result(this);
            }

            #endregion
        }

        #endregion  - Nested Classes
    }
}
