#region Using-Directives
using System;
using System.Collections.Generic;
using System.Drawing;
using CYVELIA.ArrayReaderImaging;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.Imaging;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.LORROLIO;
using Image = CYVELIA.LORROLIO.CSVImage;

#endregion Using-Directives

namespace CYVELIA.ArrayReaderImaging.Algo
{
    /// <summary>
    /// Algorithm that locates microarray spot positions within a given microarray image
    /// </summary>
    public class AlgoSpotPositions
    {
        #region Attributes

        private List<MicroArrayRefPattern2.ShapePosition> m_aMarkerCandidates;
        private double m_CameraResolutionPxPerMm = 0;
        private AlgoOrientationDetectionConfig m_AlgoSettings;
        private MicroArrayRefPattern2 m_ReferencePattern;

        #endregion Attributes

        #region Constructor

        /// <summary>
        /// Constructor, settings is required
        /// </summary>
        public AlgoSpotPositions(double cameraResolutionPxPerMm, MicroArrayRefPattern2 refPattern, AlgoOrientationDetectionConfig settings)
        {
            m_aMarkerCandidates = new List<MicroArrayRefPattern2.ShapePosition>();
            m_CameraResolutionPxPerMm = cameraResolutionPxPerMm;
            m_ReferencePattern = refPattern;
            m_AlgoSettings = settings;
        }
        #endregion Constructor


        /// <summary>
        /// Detects supposed reference pattern marker positions in given image.
        /// Reference marker positions are determined by alignment relativly to reference pattern type.
        /// </summary>
        /// <param name="Image">Greyscale Image</param>
        /// <param name="MarkerDetection">Thresholded (dark or light) and opened given image</param>
        public List<MicroArrayRefPattern2.ShapePosition> Analyze(Image Image, Image MarkerDetection, SVImageBuffer resultImages)
        {
            // The marker type sets the polarity of the binarisation, so dark markers and light
            // markers both come out as foreground.
            bool prepDarkMarkers = m_ReferencePattern.MarkerType == MicroArrayRefPattern2.Markers.DARK;

            Image binaryImage = null;
            ImagingHelpers.Binarize(Image, out binaryImage, m_AlgoSettings.BinThresholdPercent, prepDarkMarkers);
            // The binary image is kept for display only when this debug setting is exactly 1. The
            // buffer then holds it, which is why it is disposed below only in the other case.
            bool debugShowBinaryImages = (m_AlgoSettings.GetDebugSetting("ImageDebugAODBinary") == 1);
            if (debugShowBinaryImages)
                resultImages.Add("DebugAODBinary", binaryImage, true);

            // A neighbourhood size of zero or less skips the opening and copies the binary image
            // unchanged.
            if (m_AlgoSettings.OpeningNeighborhoodSizeXY > 0)
            {
                // the opened image goes into the caller's image (an out parameter would only
                // replace the local reference)
                Image openedImage;
                ImagingHelpers.Opening(binaryImage, out openedImage, (uint)m_AlgoSettings.OpeningNeighborhoodSizeXY);
                MarkerDetection.Create(openedImage);
                openedImage.Dispose();
            }
            else
                MarkerDetection.Create(binaryImage);

            if (!debugShowBinaryImages)
                binaryImage.Dispose();

            // maximum perfect circle with diameter of half the image width expected
            uint blobAreaMax = (uint)(Math.PI * Math.Pow((MarkerDetection.GetWidth() / 4), 2)); // = PI * r² = r² * PI = d² /4 *pi
            SVBlobberResultOpenCV blobResult = SVBlobberOpenCV.Label(new CSVImageROI(new Point(0, 0), MarkerDetection.GetWidth(), MarkerDetection.GetHeight(), MarkerDetection), (uint)m_AlgoSettings.BlobAreaMin, blobAreaMax);
            List<CSVBlob> blobsAll = blobResult.GetBlobList();
            // The same list instance is cleared and returned on every call, so the next call
            // overwrites a list a caller may still hold.
            m_aMarkerCandidates.Clear();
            foreach (CSVBlob blob in blobsAll)
            {
                // A bounding box spanning almost the full width or height is treated as background
                // and skipped.
                Rectangle bounding = (Rectangle)blob.Ferret;
                // skip too big blobs - most likely background
                if (bounding.Width >= (MarkerDetection.GetWidth() - 1) || bounding.Height >= (MarkerDetection.GetHeight() - 1))
                    continue;

                List<MicroArrayRefPattern2.ShapeType> listOrderedShapes = m_ReferencePattern.DetermineShape(blob);

                if (listOrderedShapes.Count > 0)
                {
                    // Only the last entry of the ordered shape list is used. Blobs with no
                    // matching shape are dropped.
                    MicroArrayRefPattern2.ShapeType shape = listOrderedShapes[listOrderedShapes.Count - 1];

                    // Pixels are converted to millimetres. For example, 50 px at 20 px/mm gives
                    // 2.5 mm.
                    double w_mm = ((Rectangle)blob.Ferret).Width / m_CameraResolutionPxPerMm;
                    double h_mm = ((Rectangle)blob.Ferret).Height / m_CameraResolutionPxPerMm;
                    double x_mm = ((PointF)blob.CenterOfGravity).X / m_CameraResolutionPxPerMm;
                    double y_mm = ((PointF)blob.CenterOfGravity).Y / m_CameraResolutionPxPerMm;
                    // The id is the blob's index in the full labelled list, so it counts skipped
                    // blobs too.
                    int orderedBlobId = blobsAll.IndexOf(blob);
                    MicroArrayRefPattern2.ShapePosition shapePos = new MicroArrayRefPattern2.ShapePosition(orderedBlobId, x_mm, y_mm, w_mm, h_mm, shape);
                    m_aMarkerCandidates.Add(shapePos);
                }
            }
            // The blob result can be disposed here because every needed value has already been
            // copied into the positions.
            blobResult.Dispose();

            return m_aMarkerCandidates;
        }
    }
}
