/*
 * Helpers for the result views: running a call on a control's UI thread, filling a list view with
 * one row per spot of a channel result, and drawing a grid overlay onto an image. DrawGrid clears
 * the image's overlays and the caller's grid-item list. It frames each spot by shifting
 * transformed half-pitch corners by the spot's offset from the reference spot, labels the spot
 * with its ID, then has DrawSpot draw the analysis circle, square or contour. Feature values are
 * found by looking up each header's index in ItemsHeader, so every item's Features must follow
 * that header order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.ArrayReaderImaging;
using CYVELIA.ArrayReaderImaging.Algo;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.SVReader.Experiment;


namespace CYVELIA.SVReader.Modes {
    static class ViewHelper {
        /// <summary>
        /// When called from another thread, Invoke runs the action on the thread that owns the
        /// control and blocks until it returns; otherwise the action runs directly on the current
        /// thread.
        /// </summary>
        public static void InvokeIfRequired(this ISynchronizeInvoke synchronizeInvoke, MethodInvoker action) {
            if (synchronizeInvoke.InvokeRequired) {
                synchronizeInvoke.Invoke(action, null);
            } else {
                action.Invoke();
            }
        }

        public static void UpdateResultListView(ListView resultListView, SVExperimentChannelResult channelResult) {
            // BeginUpdate holds off repainting while the view is rebuilt; EndUpdate sits in the
            // finally block, so painting resumes even if filling throws.
            resultListView.BeginUpdate();
            try {
                // Clear removes columns as well as rows, so an empty channel result leaves a view
                // with no columns at all.
                resultListView.Clear();

                if (channelResult.Items.Count > 0) {
                    // The first column holds the item ID, which becomes the row's own text, so
                    // each row starts with one sub-item before any feature is added.
                    resultListView.Columns.Add("SpotID");
                    var visibleColumnNames = new List<string>();
                    foreach (var header in channelResult.ItemsHeader) {
                        // Contour and rectangle features are drawing data, so they get no column.
                        if (header == SVExperimentChannelResult.CONTOUR || header == SVExperimentChannelResult.RECT) continue;
                        resultListView.Columns.Add(header);
                        visibleColumnNames.Add(header);
                    }

                    foreach (var item in channelResult.Items) {
                        var lstItem = resultListView.Items.Add(item.ID);
                        for (var i = 0; i < item.Features.Count; i++) {
                            var feature = item.Features[i];
                            // Stops adding cells once every column is filled, so extra features
                            // such as the hidden contour and rectangle never shift into the wrong
                            // column. A null feature gets an empty cell, so the following values
                            // keep their columns.
                            if (lstItem.SubItems.Count >= resultListView.Columns.Count) continue;
                            // Doubles get six decimals, so 1.5 shows as "1.500000"; other values
                            // use ToString.
                            var txt = feature == null ? string.Empty : feature is double ? string.Format("{0:0.000000}", feature) : feature.ToString();
                            lstItem.SubItems.Add(new ListViewItem.ListViewSubItem() { Text = txt, Name = visibleColumnNames[i] });
                        }
                    }

                    foreach (ColumnHeader col in resultListView.Columns) {
                        col.TextAlign = HorizontalAlignment.Right;
                        var idx = resultListView.Columns.IndexOf(col);
                        // Every column is right-aligned, but only the columns before the last are
                        // sized to their header text; the last keeps its width.
                        if (idx == resultListView.Columns.Count - 1) continue;
                        col.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                    }
                }
            }
            catch (Exception e) {
                // A failure is logged as a warning and leaves the view with whatever was added up
                // to that point.
                Lib.Logging.SVLogger.Warning("Filling result table failed", e);
            }
            finally {
                resultListView.EndUpdate();
            }
        }

        /// <summary>
        /// Display options for DrawGrid; a null config passed to DrawGrid is replaced by these
        /// defaults.
        /// </summary>
        public class DrawGridConfig {
            public bool ShowBkgArea { get; set; }
            public bool ShowSpotArea { get; set; }
            public bool TransparentAreas { get; set; }

            public DrawGridConfig() {
                ShowBkgArea = false;
                ShowSpotArea = true;
                TransparentAreas = true;
            }
        }

        public static void DrawGrid(CSVImage srcImage, SVExperimentResult result, MicroArray microArray,
                                    MicroArrayRefPattern2.ShapeType shapeType,
                                    AlgoArrayAnalysisConfig algoArrayAnalysisConfig,
                                    List<MicroarrayGridItem> microarrayGridRects, int channelId, int selectedAreaIdx, DrawGridConfig drawGridConfig, SVMatrix2D tf) {
            if (drawGridConfig == null) drawGridConfig = new DrawGridConfig();
            try {
                var chRes = result[channelId];
                // Spot sizes convert from mm to pixels and are truncated; for example, 0.15 mm at
                // 100 px/mm gives 15 px.
                var minSpotSizePix = (int)(algoArrayAnalysisConfig.MinSpotSizeMm * chRes.ImageResolutionPixPerMm);
                var maxSpotSizePix = (int)(algoArrayAnalysisConfig.MaxSpotSizeMm * chRes.ImageResolutionPixPerMm);
                if (microarrayGridRects != null) {
                    microarrayGridRects.Clear();
                }
                // Old overlays and grid items are removed before the empty check, so a result with
                // no items leaves a cleared image.
                srcImage.RemoveAllGOOs();
                if (chRes.Items.Count < 1) {
                    return;
                }

                // Builds the four corners of one grid cell, half the spot pitch from its centre,
                // in the frame tf maps from. For example, a pitch of (0.4, 0.4) mm gives offsets
                // (0.2, 0.2), (0.2, -0.2), (-0.2, -0.2) and (-0.2, 0.2), which are then passed
                // through tf.
                var corners = new SVVec2D[4];
                var halfSpotDistMm = microArray.Layout.SpotDistMm * 0.5;
                corners[0] = new SVVec2D(halfSpotDistMm.X, halfSpotDistMm.Y);
                corners[1] = new SVVec2D(halfSpotDistMm.X, -halfSpotDistMm.Y);
                corners[2] = new SVVec2D(-halfSpotDistMm.X, -halfSpotDistMm.Y);
                corners[3] = new SVVec2D(-halfSpotDistMm.X, halfSpotDistMm.Y);
                for (int k = 0; k < corners.Length; k++) {
                    corners[k] = tf.Transform(corners[k]);
                }

                var headers = chRes.ItemsHeader;
                // The first item serves as the reference spot. Its measured position is used
                // unless it has a FOUND feature set to true, in which case its nominal position is
                // used instead.
                var refItem = chRes.Items[0];
                var refFound = false;
                var refIdx = headers.IndexOf(SVExperimentChannelResult.FOUND);
                if (refIdx >= 0) {
                    refFound = (bool)refItem.Features[refIdx];
                }
                var refPos = new Point((int)refItem.Features[headers.IndexOf(SVExperimentChannelResult.POS_X)], (int)refItem.Features[headers.IndexOf(SVExperimentChannelResult.POS_Y)]);
                if (refFound) {
                    refPos = new Point((int)refItem.Features[headers.IndexOf(SVExperimentChannelResult.POS_NOM_X)], (int)refItem.Features[headers.IndexOf(SVExperimentChannelResult.POS_NOM_Y)]);
                }
                Color spotFrameColorNotFound = Color.Red;
                Color spotFrameColorFound = Color.Blue;
                if (drawGridConfig.TransparentAreas) {
                    if (microArray.ReferencePattern.MarkerType == MicroArrayRefPattern2.Markers.DARK)
                    {
                        spotFrameColorNotFound = Color.FromArgb(50, spotFrameColorNotFound);
                        spotFrameColorFound = Color.FromArgb(30, spotFrameColorFound);
                    }
                    else
                    {
                        spotFrameColorNotFound = Color.Yellow;
                        spotFrameColorNotFound = Color.FromArgb(70, spotFrameColorNotFound);
                        spotFrameColorFound = Color.FromArgb(30, spotFrameColorFound);
                    }
                }

                // Each spot's frame is the transformed cell corners moved by the spot's pixel
                // offset from the reference spot, so the cell shape is computed once and reused
                // for every spot.
                for (var i = 0; i < chRes.Items.Count; i++) {
                    var item = chRes.Items[i];
                    var pt = new Point((int)item.Features[headers.IndexOf(SVExperimentChannelResult.POS_X)], (int)item.Features[headers.IndexOf(SVExperimentChannelResult.POS_Y)]);

                    var found = false;
                    var foundIdx = headers.IndexOf(SVExperimentChannelResult.FOUND);
                    if (foundIdx >= 0) {
                        found = (bool)item.Features[foundIdx];
                    }

                    var spotCorners = new Point[4];
                    for (var k = 0; k < spotCorners.Length; k++) {
                        var p = corners[k] + new SVVec2D(pt.X - refPos.X, pt.Y - refPos.Y);
                        spotCorners[k] = new Point((int)p.X, (int)p.Y);
                    }

                    // The frame is light green for found spots and magenta otherwise.
                    var idSpotFrame = AddGOOPolygonX(srcImage, spotCorners, found ? Color.LightGreen : Color.Magenta, 0, Color.Transparent);

                    MicroarrayGridItem microarrayGridItem = null;
                    if (microarrayGridRects != null) {
                        // Corner 2 carries the (-,-) offset and corner 0 the (+,+) offset, so the
                        // rectangle spans from one to the other and is stored together with the
                        // frame id.
                        var r = Rectangle.FromLTRB(spotCorners[2].X, spotCorners[2].Y, spotCorners[0].X, spotCorners[0].Y);
                        microarrayGridItem = new MicroarrayGridItem(idSpotFrame, r);
                        microarrayGridRects.Add(microarrayGridItem);
                    }

                    var color = Color.Red;
                    // A selectedAreaIdx outside 0 to Count-1, such as -1, highlights no label.
                    if (i == selectedAreaIdx) {
                        color = Color.Yellow;
                    }
                    srcImage.AddGOOText(pt, item.ID, 10, "Arial", color, Color.Transparent);
                    // Spots that were not found are drawn at the minimum size. Found spots use
                    // their DIAMETER, RECT and CONTOUR features, whose casts throw if the header
                    // is missing or the type differs.
                    var diameter = minSpotSizePix;
                    var rect = new Rectangle();
                    ArrayList contour = null;
                    if (found) {
                        diameter = (int)item.Features[headers.IndexOf(SVExperimentChannelResult.DIAMETER)];
                        rect = (Rectangle)item.Features[headers.IndexOf(SVExperimentChannelResult.RECT)];
                        contour = (ArrayList)item.Features[headers.IndexOf(SVExperimentChannelResult.CONTOUR)];
                    }
                    DrawSpot(srcImage, shapeType, algoArrayAnalysisConfig.AutoAdjustAnalysisDiameter, minSpotSizePix, maxSpotSizePix, pt, found, diameter, rect, contour);
                }
            }
            catch (Exception ex) {
                // Any exception stops drawing the remaining spots and is shown to the user in a
                // message box.
                MessageBox.Show(ex.ToString());
            }
        }

        private static void DrawSpot(CSVImage srcImage, MicroArrayRefPattern2.ShapeType SpotShape, bool AutoAdjustAnalysisDiameter, int minSpotSizePix, int maxSpotSizePix, Point spotPosPix,
                               bool spotFound, int spotDiameter, Rectangle spotRect, ArrayList spotContour) {
        try
        {
          Color CIRCLE_COLOR_NOT_FOUND = Color.Red;
          Color CIRCLE_COLOR_FOUND = Color.LightGreen;
          var spotFrameColor = CIRCLE_COLOR_NOT_FOUND;
          if (spotFound)
          {
            spotFrameColor = CIRCLE_COLOR_FOUND;
          }

          // OUTLINE draws the detected contour for found spots and a circle with the minimum
          // diameter otherwise. RECT and CIRCLE draw the maximum size in dark red, then the
          // minimum size, which is swapped for the measured rectangle or diameter only when the
          // spot was found and AutoAdjustAnalysisDiameter is set.
          switch (SpotShape)
          {
            case MicroArrayRefPattern2.ShapeType.OUTLINE:
              if (spotFound)
              {
                // Copies the contour's boxed Points into an array; a null or empty contour throws
                // here or in AddGOOPolygonX, and the catch below absorbs it.
                var points = new Point[spotContour.Count];
                var c = 0;
                foreach (var o in spotContour)
                {
                  points[c] = (Point)o;
                  c++;
                }
                AddGOOPolygonX(srcImage, points, spotFrameColor, 0, Color.Transparent);
              }
              else
              {
                // The cast comes before the division, so this is unsigned integer division; a 21
                // px diameter gives a radius of 10.
                srcImage.AddGOOCircle(spotPosPix, (uint)minSpotSizePix / 2, spotFrameColor, 0, Color.Transparent);
              }
              break;
            case MicroArrayRefPattern2.ShapeType.RECT:
              var maxRect = new Rectangle(spotPosPix.X - maxSpotSizePix / 2, spotPosPix.Y - maxSpotSizePix / 2, maxSpotSizePix, maxSpotSizePix);
              srcImage.AddGOORect(maxRect, Color.DarkRed, 1, Color.Transparent);

              var minRect = new Rectangle(spotPosPix.X - minSpotSizePix / 2, spotPosPix.Y - minSpotSizePix / 2, minSpotSizePix, minSpotSizePix);
              if (spotFound)
              {
                if (AutoAdjustAnalysisDiameter)
                {
                  minRect = spotRect;
                }
              }
              // Found spots without auto-adjust keep the minimum-size square, only recoloured
              // green.
              srcImage.AddGOORect(minRect, spotFrameColor, 0, Color.Transparent);
              break;
            default:
              // MicroArrayRefPattern2.ShapeType.CIRCLE

              // paint max diameter first, so that the min. will be painted over
              srcImage.AddGOOCircle(spotPosPix, (uint)maxSpotSizePix / 2, Color.DarkRed, 1, Color.Transparent);
              var circleDiameter = minSpotSizePix;
              if (spotFound)
              {
                if (AutoAdjustAnalysisDiameter)
                {
                  circleDiameter = spotDiameter;
                }
              }
              srcImage.AddGOOCircle(spotPosPix, (uint)circleDiameter / 2, spotFrameColor, 0, Color.Transparent);
              break;
          }
        }
        catch
        {}
      }

        /// <summary>
        /// Draws a closed outline as separate line segments: n-1 segments between neighbouring
        /// points, then a closing segment from the last point back to the first, so four points
        /// give four lines. It returns -1 in every case.
        /// </summary>
        private static long AddGOOPolygonX(CSVImage image, Point[] points, Color lineColor, int lineWidth, Color fillColor) {
            for (var i = 0; i < points.Length - 1; i++) {
                image.AddGOOLine(points[i], points[i + 1], lineColor, lineWidth);
            }
            var lastIdx = points.Length - 1;
            image.AddGOOLine(points[lastIdx], points[0], lineColor, lineWidth);
            return -1;
        }
    }
}
