using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CYVELIA.Lib.Logging;
using SelviRel.Imager.Focusing;
using System.IO;


namespace SelviRel.Imager
{
  /// <summary>
  /// Turns a marked slide area into a pixel-aligned grid of overlapping tiles, orders them by a
  /// routing pattern and asks the focus method for each tile's Z height.
  /// </summary>
  internal static class SVScanRouteGenerator
  {
    /// <summary>
    /// Create a scan route 
    /// </summary>
    /// <param name="roiInSlideCoordsMm">area on the slide that should be scanned</param>
    /// <param name="routing">route plan</param>
    /// <param name="focusMethod">method to use for focusing when scanning</param>
    /// <param name="fieldOfViewMm">size of one snap shot</param>
    /// <param name="sensorResolutionMmPerPix">sensor resolution</param>
    /// <param name="minimumMatchingSizeMm">minimum area of overlap between adjacent scanpositions; needed/used for matching</param>
    /// <param name="maxXYDisplacementMm">expected maximum of unintentionally displacement of the stage in both directions</param>
    /// <param name="ROIMargin">How far should the scan area enclose the ROI</param>
    /// <param name="axesRangeMm">Range of the x and y axes to scan in slide coords</param>
    /// <returns></returns>
    public static SVScanRoute Create(RectangleF roiInSlideCoordsMm,  eRouting routing, IFocusAlgoForScanning focusMethod,
      SizeF fieldOfViewMm, float sensorResolutionMmPerPix, SizeF minimumMatchingSizeMm, SizeF maxXYDisplacementMm, SizeF ROIMargin,RectangleF axesRangeMm)
    { 
      // Find out pixel aligned distance between scanned images on the sample -> xyStepSizeMm
      // Calculate distance between scanned images on the sensor
      SizeF minOverlapMm = new SizeF(minimumMatchingSizeMm.Width + maxXYDisplacementMm.Width*2,
                                  minimumMatchingSizeMm.Height + maxXYDisplacementMm.Height*2);

      // The field of view is snapped to whole sensor pixels first, so every step, overlap and
      // offset built from it below is also a whole number of pixels.
      fieldOfViewMm = Round2Pixel(fieldOfViewMm, sensorResolutionMmPerPix);

      // The minimum overlap is the matching size plus the displacement on both sides, rounded up
      // to an even pixel count so it is never smaller than requested. Example: 0.001 mm/pix,
      // matching 0.1 mm, displacement 0.02 mm gives 0.14 mm, which is 140 px.
      minOverlapMm = Ceiling2Pixel(minOverlapMm, sensorResolutionMmPerPix);

      maxXYDisplacementMm = Ceiling2Pixel(maxXYDisplacementMm, sensorResolutionMmPerPix);
      ROIMargin = Ceiling2Pixel(ROIMargin, sensorResolutionMmPerPix);

      // This is the largest step the minimum overlap allows, and it is used only to count tiles.
      // The real step is recalculated once the overlap has been spread out.
      SizeF singlePosSizeMm = new SizeF(fieldOfViewMm.Width - minOverlapMm.Width, fieldOfViewMm.Height - minOverlapMm.Height);

      // The tile count covers the area plus both margins and one extra pixel. Example: extent 10
      // mm, no margin, 0.001 mm/pix, field 2 mm, minimum overlap 0.14 mm gives a step of 1.86 mm;
      // (10 + 0.001 - 0.14) / 1.86 = 5.30, so 6 tiles.
      int nofRows = (int)Math.Ceiling((roiInSlideCoordsMm.Width + 2 * ROIMargin.Width + sensorResolutionMmPerPix - minOverlapMm.Width) / singlePosSizeMm.Width);
      int nofCols = (int)Math.Ceiling((roiInSlideCoordsMm.Height + 2 * ROIMargin.Height + sensorResolutionMmPerPix - minOverlapMm.Height) / singlePosSizeMm.Height);

      // The slack left by rounding the count up is shared evenly between tile pairs. With the
      // numbers above, (6 * 2 - 10) / 5 - 0.001 = 0.399 mm.
      SizeF overlapMm = new SizeF((nofRows * fieldOfViewMm.Width - roiInSlideCoordsMm.Width - 2 * ROIMargin.Width ) / (nofRows - 1) - sensorResolutionMmPerPix,
                                  (nofCols * fieldOfViewMm.Height - roiInSlideCoordsMm.Height - 2 * ROIMargin.Height) / (nofCols - 1) - sensorResolutionMmPerPix);

      // This is truncated to whole pixels and then forced even. 0.399 mm becomes 399 px and then
      // 400 px, so the final overlap can grow by one pixel.
      overlapMm = Floor2Pixel(overlapMm, sensorResolutionMmPerPix);

      SVLogger.Debug(string.Format("SVScanRouteGenerator: roiInSlideCoordsMm={0}; routing={1}; focusMethod={2}; fieldOfViewMm={3}; sensorResolutionMmPerPix={4}; minOverlapMm={5}; overlapMm={6}; maxXYDisplacementMm={7}; minimumMatchingSizeMm={8}",
                  roiInSlideCoordsMm, routing, focusMethod, fieldOfViewMm, sensorResolutionMmPerPix, minOverlapMm, overlapMm, maxXYDisplacementMm, minimumMatchingSizeMm));

      // pos xy step size is image size; xy offset is image size / 2 
      singlePosSizeMm = new SizeF(fieldOfViewMm.Width - overlapMm.Width, fieldOfViewMm.Height - overlapMm.Height);

      // The start stays at the unrounded ROI corner minus the pixel-aligned margin. All positions
      // are offsets from it.
      PointF trueStartPosMm = new PointF(roiInSlideCoordsMm.X - ROIMargin.Width, roiInSlideCoordsMm.Y - ROIMargin.Height);//Do not round -> Imaging System!
      // Used only for the debug log line below.
      RectangleF realScanArea = new RectangleF(trueStartPosMm, new SizeF(nofRows * singlePosSizeMm.Width + overlapMm.Width, nofCols * singlePosSizeMm.Height + overlapMm.Height));

      SVLogger.Debug("SVScanRouteGenerator: realScanArea=" + realScanArea);

      // Below, pt.X is multiplied by the width step and pt.Y by the height step, so the route's X
      // index selects the column position on the slide.
      IEnumerable<Point> scanPositions = CreateRoute(routing, nofCols, nofRows);

      // Fill list with positions in physical coordinates calculated from their scanmatrix indices
      ushort id = 1; // Immediate.Sample removes the first XY-Position!

      // Half a field of view, snapped to whole pixels, moves a position from the tile corner to
      // the tile centre.
      SizeF tileCenterOffset = Round2Pixel(new SizeF(fieldOfViewMm.Width / 2, fieldOfViewMm.Height / 2), sensorResolutionMmPerPix);
      PointF realScanCenter = new PointF(trueStartPosMm.X + tileCenterOffset.Width, trueStartPosMm.Y + tileCenterOffset.Height);

      int nofTiles = nofRows * nofCols;
      List<SVScanRouteItem> posList = new List<SVScanRouteItem>(nofTiles);      // ID's and positions

      foreach (Point pt in scanPositions)
      {
        // Offsets are exact multiples of the pixel-aligned step, so tile spacing stays pixel
        // aligned.
        SizeF currentOffset = new SizeF(pt.X * singlePosSizeMm.Width, pt.Y * singlePosSizeMm.Height);
        // The focus height is asked for at the tile centre, not at its corner.
        PointF posInSlideCoordsMm = trueStartPosMm + tileCenterOffset + currentOffset;

        // IDs follow route order, starting at 1. Each item keeps its matrix index, centre, focus Z
        // and its offset from the scan start.
        posList.Add(new SVScanRouteItem(id++, new Point(pt.X, pt.Y),
                                                realScanCenter + currentOffset,
                                                focusMethod.GetFocusPosAbsUm(posInSlideCoordsMm),
                                                new PointF(currentOffset.Width + tileCenterOffset.Width, currentOffset.Height + tileCenterOffset.Height)));
      }

      // The focus map is written only when the focus method has a log directory set.
      if (!string.IsNullOrEmpty(focusMethod.LogDirPath))
      {
        WriteFocusMap(focusMethod, posList);
      }

      return new SVScanRoute(posList, nofRows, nofCols, roiInSlideCoordsMm, fieldOfViewMm, sensorResolutionMmPerPix, overlapMm, maxXYDisplacementMm);
    }

    // Round to the nearest pixel
    private static SizeF Round2Pixel(SizeF val, float sensorResolutionMmPerPix)
    {
      // Adding 0.5 and then truncating rounds halves up for positive values. Negative values are
      // truncated toward zero.
      int rndWidthPx = (int)((val.Width / sensorResolutionMmPerPix) + 0.5);
      int rondHeigthPx = (int)((val.Height / sensorResolutionMmPerPix) + 0.5);

      return new SizeF(rndWidthPx * sensorResolutionMmPerPix, rondHeigthPx * sensorResolutionMmPerPix);
    }

    // Round down to full pixels
    private static SizeF Floor2Pixel(SizeF val, float sensorResolutionMmPerPix)
    {
      int width = (int)(val.Width / sensorResolutionMmPerPix);
      int height = (int)(val.Height / sensorResolutionMmPerPix);

      // Make sure the images are even
      width = width % 2 == 0 ? width : width + 1;
      // An odd pixel count is bumped up by one, so the result is always an even pixel count and
      // never smaller than the truncated value.
      height = height % 2 == 0 ? height : height + 1;

      return new SizeF(width * sensorResolutionMmPerPix, height * sensorResolutionMmPerPix);
    }

    // Round up to the next biggest pixel
    private static SizeF Ceiling2Pixel(SizeF val, float sensorResolutionMmPerPix)
    {
      int width = (int)Math.Ceiling(val.Width / sensorResolutionMmPerPix);
      int height = (int)Math.Ceiling(val.Height / sensorResolutionMmPerPix);

      // Make sure the images are even
      width = width % 2 == 0 ? width : width + 1;
      // As in Floor2Pixel, odd counts are bumped up, so the result is even and at least the true
      // value.
      height = height % 2 == 0 ? height : height + 1;

      return new SizeF(width * sensorResolutionMmPerPix, height * sensorResolutionMmPerPix);
    }

    /// <summary>
    /// Write a ASCII-Map of the Z-Axis Positions
    /// </summary>
    /// <param name="focusMethod"></param>
    /// <param name="posList"></param>
    private static void WriteFocusMap(IFocusAlgoForScanning focusMethod, List<SVScanRouteItem> posList)
    {
      // Any failure here, including I/O errors or duplicate coordinates, is swallowed so scanning
      // goes on. A partly written file may be left behind.
      try
      {
        // Rows are keyed by Y and columns by X, both in ascending order. This puts the map in
        // slide order whatever the route order was.
        var positionRows = new SortedDictionary<float, SortedDictionary<float, SVScanRouteItem>>();

        foreach (var position in posList)
        {
          SortedDictionary<float, SVScanRouteItem> positionCols;
          if (!positionRows.TryGetValue(position.XYPosInSlideCoordsMm.Y, out positionCols))
          {
            positionCols = new SortedDictionary<float, SVScanRouteItem>();
            positionRows.Add(position.XYPosInSlideCoordsMm.Y, positionCols);
          }

          // Two positions with the same Y and X make Add throw. The catch below then drops the
          // whole map.
          positionCols.Add(position.XYPosInSlideCoordsMm.X, position);
        }

        //The positions are in an unpredictable order, Therefore we need to sort them first. They are added in the correct order, but FilterFocusRespons can no longer get exact
        //matches by Extent. This is therefore no longer needed, but it is indeed stil convenient to have the positions sorted for other purposes.
        using (TextWriter file = new StreamWriter(focusMethod.LogDirPath + "\\focusPosMatrix.csv"))
        {
          {
            foreach (var row in positionRows.Keys)
            {
              var yCoord = row;
              foreach (var col in positionRows[yCoord].Keys)
              {
                var xCoord = col;
                // Each row of the file holds one Y value, with Z values separated by semicolons in
                // ascending X.
                file.Write(string.Format("{0};", positionRows[yCoord][xCoord].ZPosUm));
              }
              file.WriteLine("");
            }
          }
        }
      }
      catch (Exception)
      {
        // We don't know what to do with this, and don't want to disturb the scanning process
      }
    }

    /// <summary>
    /// Create the route of matrix positions for the given routing type.
    /// </summary>
    public static IEnumerable<Point> CreateRoute(eRouting routing, int nofRows, int nofCols)
    {
      switch (routing)
      {
        case eRouting.ZigZagX: return CreateZigZagX(nofRows,nofCols);
        case eRouting.ZigZagY: return CreateZigZagY(nofRows, nofCols);

        case eRouting.MeanderX: return CreateMeanderX(nofRows, nofCols);
        case eRouting.Spiral: return CreateSpiral(nofRows, nofCols);
        case eRouting.L: return CreateL(nofRows, nofCols);

        // Any unlisted routing value falls back to MeanderY.
        default: return CreateMeanderY(nofRows, nofCols);
      }
    }


    /// <summary>
    /// Routing types.
    /// </summary>
    public enum eRouting
    {
      ZigZagX,
      MeanderX,
      ZigZagY,
      MeanderY,
      Spiral,
      L
    }

    /// <summary>
    /// Create a spiral route, starting at X spiralling to the center
    /// </summary>
    /// <param name="nofRows"></param>
    /// <param name="nofCols"></param>
    /// <returns></returns>
    public static IEnumerable<Point> CreateSpiral(int nofRows, int nofCols)
    {
      List<Point> points = new List<Point>();

      int rows = nofRows;
      int cols = nofCols;

      int offset = 0;
      int start = 0;
      int offset_h = start;

      if (nofRows == 1) Traverse(new Point(0, 0), nofCols, eDir.Right, points);
      else if (nofCols == 1) Traverse(new Point(0, 0), nofRows, eDir.Down, points);

      // Each pass walks one ring clockwise and then shrinks it by two in each direction. The loop
      // stops once every cell has been added.
      while (points.Count < nofCols * nofRows)
      {
        Point startPt = Traverse(new Point(offset, offset_h), cols - 1, eDir.Right, points);
        startPt = Traverse(new Point(startPt.X +1 , startPt.Y), rows - 1, eDir.Down, points);
        startPt = Traverse(new Point(startPt.X , startPt.Y +1), cols - 1, eDir.Left, points);
        startPt = Traverse(new Point(startPt.X -1, startPt.Y), rows - 1, eDir.Up, points);
        rows -= 2;
        cols -= 2;
        // The next ring starts one cell further in, along the diagonal.
        offset++;
        offset_h++;

        // Add the last steps, if the spiral algorithm ended on a column or row
        if (nofRows % 2 != 0 && rows == 1) Traverse(new Point(offset,offset_h), cols, eDir.Right, points);
        else if (nofCols % 2 != 0 && cols == 1) Traverse(new Point(offset, offset_h), rows, eDir.Down, points);
      }

      return points;
    }

    /// <summary>
    /// Create a route that looks like:  X>>>>>>>
    ///                                  >>>>>>>>
    ///                                  <<<<<<<<
    ///                                  >>>>>>>>
    /// </summary>
    /// <param name="nofRows"></param>
    /// <param name="nofCols"></param>
    /// <returns></returns>
    public static IEnumerable<Point> CreateMeanderX(int nofRows, int nofCols)
    {
      List<Point> points = new List<Point>();

      // A single column is walked straight down instead of row by row.
      if (nofCols == 1) // exception
      {
        Traverse(new Point(0, 0), nofRows, eDir.Down, points);
      }
      else
      {
        int row = 0;
        while (points.Count < nofCols * nofRows)
        {
        // Even rows go left to right and odd rows right to left, so each row starts next to where
        // the last one ended.
        if (row % 2 == 0)
          Traverse(new Point(0, row), nofCols, eDir.Right, points);
        else
          Traverse(new Point(nofCols - 1, row), nofCols, eDir.Left, points);

        row++;
      }
      }

      return points;
    }

    /// <summary>
    /// Create a route that looks like: X  
    ///                                 |||
    ///                                 <<
    ///                                 >>
    ///                                  v
    /// </summary>
    /// <param name="nofRows"></param>
    /// <param name="nofCols"></param>
    /// <returns></returns>
    public static IEnumerable<Point> CreateMeanderY(int nofRows, int nofCols)
    {
      List<Point> points = new List<Point>();

      //exceptions => special case 1: only one row
      if (nofRows == 1)
      {
        Traverse(new Point(0, 0), nofCols, eDir.Right, points);
      }
      else
      {
        int col = 0;
        while (points.Count < nofCols * nofRows)
        {
          if (col % 2 == 0)
            Traverse(new Point(col, 0), nofRows, eDir.Down, points);
          else
            Traverse(new Point(col, nofRows - 1), nofRows, eDir.Up, points);

          col++;
        }
      }

      return points;

    }

    /// <summary>
    /// Create a route that looks like  X>
    ///                                 |
    ///                                 
    ///                                 v    
    /// </summary>
    /// <param name="nofRows"></param>
    /// <param name="nofCols"></param>
    /// <returns></returns>
    public static IEnumerable<Point> CreateZigZagX(int nofRows, int nofCols)
    {
      List<Point> points = new List<Point>();

      if (nofCols == 1) Traverse(new Point(0, 0), nofRows, eDir.Down, points);
      else
      {
        int sampleYOffset = 0;
        while (points.Count < nofCols * nofRows)
        {
          // Every row starts again at column 0. That means a jump back at the start of each row,
          // unlike the meander.
          Traverse(new Point(0, sampleYOffset++), nofCols, eDir.Right, points);
        }
      }

      return points;
    }

    /// <summary>
    /// Create a route that looks like  X ...
    ///                                 ^ ^ ^   
    /// </summary>
    /// <param name="nofRows"></param>
    /// <param name="nofCols"></param>
    /// <returns></returns>
    public static IEnumerable<Point> CreateZigZagY(int nofRows, int nofCols)
    {
      List<Point> points = new List<Point>();

      if (nofRows == 1) Traverse(new Point(0, 0), nofCols, eDir.Right, points);
      else
      {
        int sampleXOffset = 0;
        while (points.Count < nofCols * nofRows)
        {
          // Every column starts again at row 0.
          Traverse(new Point(sampleXOffset++, 0), nofRows, eDir.Down, points);
        }
      }

      return points;
    }

    /// <summary>
    /// Create a route that looks like X>>>>
    ///                                > 
    ///                                >
    /// </summary>
    /// <param name="nofRows"></param>
    /// <param name="nofCols"></param>
    /// <returns></returns>
    public static IEnumerable<Point> CreateL(int nofRows, int nofCols)
    {
      List<Point> points = new List<Point>();
      for (int i = 0; i < nofRows && i < nofCols; i++)
      {
        // Pass i runs along row i as far as column nofCols-1-i and then down that column. Example,
        // 3x3: (0,0),(1,0),(2,0),(2,1),(2,2), then (0,1),(1,1),(1,2), then (0,2).
        Traverse(new Point(0,i), nofCols - i,  eDir.Right,points);
        if (nofRows - i > 1) Traverse(new Point(nofCols - 1 - i,i + 1), nofRows - i - 1,eDir.Down, points);
      }

      return points;
    }


    private enum eDir { Down = 0, Left = 1, Up = 2, Right = 3 }

    /// <summary>
    /// Traverse from a given point extending the list provided
    /// </summary>
    /// <param name="startXY">the first pint to add to the </param>
    /// <param name="steps">number of steps to take </param>
    /// <param name="dir">direction to take</param>
    /// <param name="aPoints">list to extend</param>
    /// <returns>The point where the next route should start</returns>
    private static Point Traverse(Point startXY, int steps, eDir dir, List<Point> aPoints)
    {
      // Only one of the two offsets is non-zero, so a walk is a straight horizontal or vertical
      // line.
      int offset_x = dir == eDir.Right ? 1 : dir == eDir.Left ? - 1 : 0;
      int offset_y = dir == eDir.Down ? 1 : dir == eDir.Up ? - 1 : 0;

      Point lastPoint = startXY;
      // add the first point of the route and build all following points until we have reached the end
      for (int i = 0; i < steps; ++i)
      {
        // The start point itself is the first point added. With zero steps nothing is added and
        // the start point is returned unchanged.
        lastPoint = new Point(startXY.X + i * offset_x, startXY.Y + i * offset_y);
        aPoints.Add(lastPoint);
      }

      // our next start:
      return lastPoint;
    }
  }
}
