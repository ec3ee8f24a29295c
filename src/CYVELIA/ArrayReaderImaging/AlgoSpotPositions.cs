/*
 * Finds marker candidates in an image. It binarizes the image, with the polarity set by the
 * reference pattern's marker type, and applies a morphological opening when the neighbourhood size
 * is positive. The result is copied into the caller's MarkerDetection image and its blobs are
 * labelled above a minimum area. Each blob not spanning the whole image is given the reference
 * pattern's shape, and its centre and bounding size are converted from pixels to millimetres. The
 * candidate list is a single field reused across calls: Analyze clears it and returns that same
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using SVAPI = CYVELIA.LORROLIO;
using SVCarSolution.ImageOperators;
using CYVELIA.ArrayReaderImaging.MicroArray;

namespace CYVELIA.ArrayReaderImaging
{
    public class AlgoSpotPositions
    {
        #region member variables
        List<MicroArrayRefPattern2.ShapePosition> m_aMarkerCandidates;
        /// <summary>
        /// Used as a divisor to turn pixel measures into millimetres.
        /// </summary>
        double m_CameraResolutionPxPerMm;
        
        AlgoOrientationDetectionConfig m_AlgoSettings;
        MicroArrayRefPattern2 m_ReferencePattern;
        #endregion

        #region constructor
        public AlgoSpotPositions(double cameraResolutionPxPerMm, MicroArrayRefPattern2 refPattern, AlgoOrientationDetectionConfig settings)
        {
            m_aMarkerCandidates = new List<MicroArrayRefPattern2.ShapePosition>();
            m_CameraResolutionPxPerMm = cameraResolutionPxPerMm;
            m_ReferencePattern = refPattern;
            m_AlgoSettings = settings;
            
        }
        #endregion

        #region public interface
        public List<MicroArrayRefPattern2.ShapePosition> Analyze(SVAPI.CSVImage Image, SVAPI.CSVImage MarkerDetection, Imaging.SVImageBuffer resultImages)
        {
            // Collects intermediate images owned by this method; the finally block disposes them
            // whether the method returns or throws.
            List<SVAPI.CSVImage> tempImages = new List<SVAPI.CSVImage>();
            try
            {
                // DARK markers make Binarize treat dark pixels as foreground.
                bool darkSpot = m_ReferencePattern.MarkerType == MicroArrayRefPattern2.Markers.DARK;

                SVAPI.CSVImage Binary = null;
                ImagingHelpers.Binarize(Image, out Binary, m_AlgoSettings.BinThresholdPercent, darkSpot);

                // With debug setting 1, the binary image goes to resultImages and is not disposed
                // here; otherwise it joins the temporaries.
                if (m_AlgoSettings.GetDebugSetting(@"ImageDebugAODBinary") == 1) {
                    resultImages.Add("DebugAODBinary", Binary, true);
                }
                else {
                    tempImages.Add(Binary);
                }

                // A size of zero or below skips the opening, so the raw binary image is copied
                // into MarkerDetection instead.
                if (m_AlgoSettings.OpeningNeighborhoodSizeXY > 0) {
                    SVAPI.CSVImage Opened = null;
                    ImagingHelpers.Opening(Binary, out Opened, (uint)m_AlgoSettings.OpeningNeighborhoodSizeXY);
                    tempImages.Add(Opened);
                    MarkerDetection.Create(Opened);
                }
                else
                    MarkerDetection.Create(Binary);

                // The ROI covers the whole of MarkerDetection starting at (0,0); blobs below
                // BlobAreaMin pixels are dropped by the labeller.
                Imaging.OpenCV.SVBlobberResultOpenCV blobbed = Imaging.OpenCV.SVBlobberOpenCV.Label(new SVAPI.CSVImageROI(new Point(), MarkerDetection.GetWidth(), MarkerDetection.GetHeight(), MarkerDetection), null, (uint)m_AlgoSettings.BlobAreaMin);
                List<Imaging.CSVBlob> lst = blobbed.GetBlobList();

                // Clearing here means a list returned by an earlier call is emptied and refilled
                // by this one.
                m_aMarkerCandidates.Clear();

                foreach (var blob in lst) {
                    Rectangle rectBlob = (Rectangle)blob.Ferret;

                    // Rejects blobs whose Ferret box comes within one pixel of the full image
                    // size; in a 640-pixel-wide image a blob 639 wide fails, because 639 < 639 is
                    // false.
                    if (rectBlob.Width < MarkerDetection.GetWidth() - 1 && rectBlob.Height < MarkerDetection.GetHeight() - 1) {

                        var shapeObject = m_ReferencePattern.DetermineShape(blob);
                        if (shapeObject.Count > 0) {

                            // Only the last shape in DetermineShape's list is kept; blobs for
                            // which it returns none are skipped.
                            MicroArrayRefPattern2.ShapeType shape = shapeObject[shapeObject.Count - 1];

                            PointF CoG = (PointF)blob.CenterOfGravity;

                            // A 30-pixel width at 20 px/mm gives 1.5 mm.
                            double diaX = ((Rectangle)blob.Ferret).Width / m_CameraResolutionPxPerMm;
                            double diaY = ((Rectangle)blob.Ferret).Height / m_CameraResolutionPxPerMm;
                            double cogX = CoG.X / m_CameraResolutionPxPerMm;
                            double cogY = CoG.Y / m_CameraResolutionPxPerMm;

                            // The blob's position in the label list, found by a linear search,
                            // becomes the candidate's overlay index.
                            int overlay_Index = lst.IndexOf(blob);

                            MicroArrayRefPattern2.ShapePosition markerCandidate = new MicroArrayRefPattern2.ShapePosition(overlay_Index, cogX, cogY, diaX, diaY, shape);

                            m_aMarkerCandidates.Add(markerCandidate);
                        }
                    }
                }

                blobbed.Dispose();

                // The list returned is the field itself, not a copy.
                return m_aMarkerCandidates;
            }
            catch (Exception e) {
                // Shows the error and stack trace, then rethrows so the caller still sees the
                // failure; the finally block still runs.
                MessageBox.Show("Error:" + e.Message + "//" + e.StackTrace);
                throw e;
            }
            finally {
                foreach (var image in tempImages) {
                    image.Dispose();   
                }
            }
        }
        #endregion
    }
}
