/*
 * Draws the analysis overlay for one channel of an experiment result onto an image. For each
 * result item it adds a cell outline, an ID label and spot markers, and it can record each cell's
 * rectangle in a list the caller supplies. Process first clears the image's GOO items and that
 * list. It then builds the cell corners once from the layout spot distance and tf, and shifts them
 * for each item. DrawSpot chooses the marker shape, and AddGOOPolygonX joins points with lines.
 */
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.LORROLIO;
using static CYVELIA.ArrayReaderImaging.MicroArray.MicroArrayRefPattern2;
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.SVReader.Experiment;
using CYVELIA.LORROLIO;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.SVLib;
using System.Collections.Generic;
using CYVELIA.SVReader.Modes;

namespace CYVELIA.SVReader.Utils.Grid
{
    public static class DrawGrid
    {
        /// <param name="microarrayGridRects">Liste der ausschnitte des Mikroarray Gitter</param>
        public static void Process(CSVImage srcImage, SVExperimentResult result, MicroArray microArray,
                                   ShapeType shapeType, AlgoArrayAnalysisConfig algoArrayAnalysisConfig,
                                   List<MicroarrayGridItem> microarrayGridRects, int channelId, int selectedAreaIdx, SVMatrix2D tf)
        {
            // A null image, or one whose handle is 0, returns before the list or the overlay is
            // touched.
            if (srcImage == null || srcImage.GetHandle() == 0)
                return;
            bool applyMicroarrayTransform = true;
            try
            {
                SVExperimentChannelResult channel = result[channelId];
                // Millimetres are converted to pixels with truncation. For example, 0.25 mm at 50
                // pixels per mm is 12.5, which becomes 12.
                int minSpotSizePix = (int)(algoArrayAnalysisConfig.MinSpotSizeMm * channel.ImageResolutionPixPerMm);
                int maxSpotSizePix = (int)(algoArrayAnalysisConfig.MaxSpotSizeMm * channel.ImageResolutionPixPerMm);

                if (microarrayGridRects != null)
                    microarrayGridRects.Clear();

                // Clearing happens before the empty check below. A channel with no items therefore
                // leaves the image without overlay and the list empty.
                srcImage.RemoveAllGOOs();

                if (channel.Items.Count < 1)
                    return;

                SVVec2D[] mpts = new SVVec2D[4];
                // Half the spot distance gives the corners of one cell centred on the origin. With
                // SpotDistMm (1.0, 1.0) the corners are (±0.5, ±0.5), in the order (+,+), (+,-),
                // (-,-), (-,+), and each is then mapped through tf.
                SVVec2D mptmm = microArray.Layout.SpotDistMm * 0.5;
                mpts[0] = new SVVec2D(mptmm.X, mptmm.Y);
                mpts[1] = new SVVec2D(mptmm.X, -mptmm.Y);
                mpts[2] = new SVVec2D(-mptmm.X, -mptmm.Y);
                mpts[3] = new SVVec2D(-mptmm.X, mptmm.Y);

                for (int j = 0; j < mpts.Length; j++)
                {
                    mpts[j] = tf.Transform(mpts[j]);
                }

                var header = channel.ItemsHeader;
                SVExperimentResultItem gi = channel.Items[0];
                bool found = false;
                int iFound = header.IndexOf(SVExperimentChannelResult.FOUND);
                if (iFound >= 0)
                    found = (bool)gi.Features[iFound];
                // The first item sets the reference point. It uses that item's nominal position if
                // it was found, and its detected position otherwise. Every cell is the tf corners
                // shifted by the item's offset from this point.
                Point nomPos = new Point((int)gi.Features[header.IndexOf(SVExperimentChannelResult.POS_X)], (int)gi.Features[header.IndexOf(SVExperimentChannelResult.POS_Y)]);
                if (found)
                    nomPos = new Point((int)gi.Features[header.IndexOf(SVExperimentChannelResult.POS_NOM_X)], (int)gi.Features[header.IndexOf(SVExperimentChannelResult.POS_NOM_Y)]);

                Color spotFrameColorNotFound = Color.Red;
                Color fillColor = Color.Blue;
                if (applyMicroarrayTransform)
                {
                    if (microArray.ReferencePattern.MarkerType == CYVELIA.ArrayReaderImaging.MicroArray.MicroArrayRefPattern2.Markers.DARK)
                    {
                        spotFrameColorNotFound = Color.FromArgb(50, spotFrameColorNotFound);
                        fillColor = Color.FromArgb(30, fillColor);
                    }
                    else
                    {
                        spotFrameColorNotFound = Color.Yellow;
                        spotFrameColorNotFound = Color.FromArgb(70, spotFrameColorNotFound);
                        fillColor = Color.FromArgb(30, fillColor);
                    }
                }


                for (int i = 0; i < channel.Items.Count; i++)
                {
                    gi = channel.Items[i];
                    Point detectedPos = new Point((int)gi.Features[header.IndexOf(SVExperimentChannelResult.POS_X)], (int)gi.Features[header.IndexOf(SVExperimentChannelResult.POS_Y)]);
                    found = false;
                    // If the header has no FOUND column, found stays false for every item.
                    int index = header.IndexOf(SVExperimentChannelResult.FOUND);
                    if (index >= 0)
                        found = (bool)gi.Features[index];
                    Point[] p = new Point[4];
                    for (int j = 0; j < p.Length; j++)
                    {
                        // Example: nomPos (100, 100) and detectedPos (130, 100) give an offset of
                        // (30, 0), so a corner at (120, 120) moves to (150, 120). The int cast
                        // truncates toward zero.
                        SVVec2D mp = mpts[j] + new SVVec2D(detectedPos.X - nomPos.X, detectedPos.Y - nomPos.Y);
                        p[j] = new Point((int)mp.X, (int)mp.Y);
                    }

                    // The cell outline is light green when the spot was found and magenta
                    // otherwise. The returned id is what the grid item stores.
                    long id = AddGOOPolygonX(srcImage, p, found ? Color.LightGreen : Color.Magenta, 0, Color.Transparent);

                    // Die Dimensionen des Gitter in jedem Kanal.
                    // Und setzen der Gitternamen "Index.ID" der Koordinaten in der Liste.
                    // für die Suche Operation und mark des Koordinaten im Grid. 
                    if (microarrayGridRects != null)
                    {
                        // p[2] comes from the (-x, -y) corner and p[0] from the (+x, +y) corner,
                        // so they give the cell's left-top and right-bottom.
                        Rectangle gridRect = Rectangle.FromLTRB(p[2].X, p[2].Y, p[0].X, p[0].Y);
                        MicroarrayGridItem microarrayGridItem = new MicroarrayGridItem(id, gridRect);
                        microarrayGridRects.Add(microarrayGridItem);
                    }

                    Color textColor = Color.Red;
                    // Only the item at selectedAreaIdx gets a yellow label. A value outside
                    // 0..Count-1 leaves every label red.
                    if (i == selectedAreaIdx)
                        textColor = Color.Yellow;    // Selected color
                    srcImage.AddGOOText(detectedPos, gi.ID,
                                        10, "Arial", textColor, Color.Transparent);

                    // Items that were not found keep the minimum size, an empty rectangle and a
                    // null contour. Found items read DIAMETER, RECT and CONTOUR. If one of those
                    // columns is missing, IndexOf returns -1 and the lookup throws into the catch
                    // below.
                    int diameter = minSpotSizePix;
                    Rectangle rect = new Rectangle();
                    ArrayList contour = null;
                    if (found)
                    {
                        diameter = (int)gi.Features[header.IndexOf(SVExperimentChannelResult.DIAMETER)];
                        rect = (Rectangle)gi.Features[header.IndexOf(SVExperimentChannelResult.RECT)];
                        contour = (ArrayList)gi.Features[header.IndexOf(SVExperimentChannelResult.CONTOUR)];

                    }
                    DrawSpot(srcImage, shapeType, algoArrayAnalysisConfig.AutoAdjustAnalysisDiameter,
                     minSpotSizePix, maxSpotSizePix, detectedPos, found, diameter, rect, contour);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop and shows its full text in a message box. Overlay
                // items and grid entries added before it stay in place.
                MessageBox.Show(ex.ToString());
            }
        }


        /// <summary>
        /// Draws the marker for one spot, in red, or in light green when the spot was found.
        /// Exceptions are swallowed here, so a failing marker is skipped and Process goes on with
        /// the next item.
        /// </summary>
        private static void DrawSpot(CSVImage srcImage, ShapeType SpotShape, bool AutoAdjustAnalysisDiameter,
                                     int minSpotSizePix, int maxSpotSizePix, Point spotPosPix, bool spotFound,
                                     int spotDiameter, Rectangle spotRect, ArrayList spotContour)
        {
            try
            {
                Color tmpColor = Color.Red;
                if (spotFound)
                {
                    tmpColor = Color.LightGreen;
                }

                switch (SpotShape)
                {
                    case ShapeType.OUTLINE:
                        {
                            //draw full size circle
                            if (spotFound)
                            {
                                // In OUTLINE mode a found spot is traced along its detected
                                // contour. An empty contour makes AddGOOPolygonX read index -1 and
                                // throw, which the catch ignores.
                                Point[] pts = new Point[spotContour.Count];
                                int n = 0;
                                foreach (object o in spotContour)
                                {
                                    pts[n] = (Point)o;
                                    n++;
                                }

                                AddGOOPolygonX(srcImage, pts, tmpColor, 0, Color.Transparent);
                            }
                            else
                            {
                                // A spot that was not found gets a circle at the minimum size.
                                // Integer halving means 15 pixels gives radius 7.
                                srcImage.AddGOOCircle(spotPosPix, (uint)(minSpotSizePix / 2),
                                                    tmpColor, 0, Color.Transparent);
                            }
                        }
                        break;
                    case ShapeType.RECT:
                        {
                            // The outer square is the maximum spot size centred on the spot.
                            // Position (50, 50) with 20 pixels gives left-top (40, 40) and side
                            // 20.
                            Rectangle sqrRect = new Rectangle(spotPosPix.X - (maxSpotSizePix / 2), spotPosPix.Y - (maxSpotSizePix / 2), maxSpotSizePix, maxSpotSizePix);
                            srcImage.AddGOORect(sqrRect, Color.DarkRed, 1, Color.Transparent);

                            //draw full size
                            Rectangle minRect = new Rectangle(spotPosPix.X - (minSpotSizePix / 2), spotPosPix.Y - (minSpotSizePix / 2), minSpotSizePix, minSpotSizePix);
                            // Only a found spot with auto adjust on uses its detected rectangle.
                            // In every other case the inner square stays at the minimum size.
                            if (spotFound)
                            {
                                if (AutoAdjustAnalysisDiameter)
                                    minRect = spotRect;
                            }
                            srcImage.AddGOORect(minRect, tmpColor, 0, Color.Transparent);
                        }
                        break;
                    case ShapeType.CIRCLE:
                    // Any shape other than OUTLINE or RECT falls through to here. It draws an
                    // outer circle at the maximum size and an inner one at the minimum size, or at
                    // the detected diameter when the spot was found and auto adjust is on.
                    default:
                        {
                            //draw max size
                            srcImage.AddGOOCircle(spotPosPix, (uint)(maxSpotSizePix / 2),
                                                  Color.DarkRed, 1, Color.Transparent);

                            //draw full size
                            int diameter = minSpotSizePix;
                            if (spotFound)
                            {
                                if (AutoAdjustAnalysisDiameter)
                                    diameter = spotDiameter;
                            }
                            // The radius uses integer division, so an odd diameter such as 15
                            // gives radius 7.
                            srcImage.AddGOOCircle(spotPosPix, (uint)(diameter / 2), tmpColor,
                                                  0, Color.Transparent);
                        }
                        break;
                }
            }
            catch
            {
                // ignored
            }
        }
        /// <summary>
        /// Draws a closed outline by joining each point to the next and the last back to the first,
        /// so 4 points give 4 lines. An empty array throws at points[-1]. The return value is
        /// always -1, and that is the id Process stores in each grid item.
        /// </summary>
        static long AddGOOPolygonX(CSVImage image, Point[] points, Color lineColor, int lineWidth, Color fillColor)
        {
            for (int i = 0; i < points.Length - 1; i++)
                image.AddGOOLine(points[i], points[i + 1], lineColor, lineWidth);
            image.AddGOOLine(points[points.Length - 1], points[0], lineColor, lineWidth);
            return -1;
        }
    }
}
