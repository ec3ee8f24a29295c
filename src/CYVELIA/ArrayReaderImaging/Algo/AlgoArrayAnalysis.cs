/*
 * Measures per-spot statistics in a microarray image. For each expected spot position it builds a
 * spot mask and a background mask the size of the spot pitch, rotates both by the negated array
 * rotation, centres them on the position, and computes masked histogram statistics from the image.
 * When spot finding reports the spot as found, the masks follow the blob outline or an adjusted
 * circle; otherwise they are fixed circles of the configured minimum and maximum diameters. Spots
 * that throw are logged and left out, so the result list can be shorter than the position list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.Imaging;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.SVReader;
using CYVELIA.SVReader.ImagingProxy;
using CYVELIA.Lib.Logging;
using SVGeometry = CYVELIA.Imaging.OpenCV.SVGeometry;
using SVArithmetic = CYVELIA.SVReader.ImagingProxy.SVArithmetic;


namespace CYVELIA.ArrayReaderImaging.Algo
{
  /// <summary>
  /// Every field is set only in the constructor, so one instance can run Analyze repeatedly on
  /// different images with the same layout, rotation, calibration and configuration.
  /// </summary>
  public class AlgoArrayAnalysis
  {
    /// <summary>
    /// Applied with its sign flipped to every mask before measuring, so the masks line up with the
    /// rotated array in the image.
    /// </summary>
    private double m_microArrayRotation;
    private MicroArrayLayout m_Layout;
    /// <summary>
    /// A single factor for both axes that turns the configured millimetre sizes and the layout's
    /// spot pitch into pixels.
    /// </summary>
    private double m_CalibResPixPerMmXY; 
    private AlgoArrayAnalysisConfig m_Config;
    /// <summary>
    /// Chooses, in GenerateMasks, between an outline mask copied from the found blob and circular
    /// masks.
    /// </summary>
    private MicroArrayRefPattern2.ShapeType m_SpotShape;
    public AlgoArrayAnalysis(
      MicroArrayLayout layout, 
      double microArrayRotation, 
      double calibResPixPerMmXY,
      AlgoArrayAnalysisConfig config,
      MicroArrayRefPattern2.ShapeType spotShape)
    {
      m_microArrayRotation = microArrayRotation;
      m_Layout = layout;
      m_CalibResPixPerMmXY = calibResPixPerMmXY;
      m_Config = config;
      m_SpotShape = spotShape;
    }

    /// <summary>
    /// Mean, median and standard deviation are divided by the histogram's MaxColor, so a mean of
    /// 127.5 with MaxColor 255 is stored as 0.5. Sums and areas keep raw pixel values and pixel
    /// counts. SpotSaturatedPixelsPercentage is a whole percentage of SpotArea, from 0 to 100.
    /// </summary>
    public class Result
    {
      public Point Pos { get; set; }
      public double BkgMean { get; set; }
      public double SpotMean { get; set; }
      public double BkgMedian { get; set; }
      public double SpotMedian { get; set; }
      public double BkgStdDev { get; set;}
      public double SpotStdDev { get; set;}
      public uint BkgSum { get; set; }
      public uint SpotSum { get; set; }
      public uint BkgArea { get; set; }
      public uint SpotArea { get; set; }
      public uint SpotSaturatedPixelsPercentage { get; set; }
      public CSVImage SpotMask { get; set; }
      public CSVImage BkgMask { get; set; }
      public int SpotDiameter { get; set; }
      public ValueType[] Contour { get; set; }
      public Rectangle Rect { get; set; }
    }

    /// <summary>
    /// Throws AlgoArrayAnalysisNotActive when the configuration is inactive, and
    /// AlgoArrayAnalysisException when the minimum size exceeds the maximum. spotFindResults may be
    /// null; otherwise it is indexed in parallel with spotPositionsPix. When debugImages is given,
    /// it receives the masks and the measurement field of the spot at index 1.
    /// </summary>
    public List<Result> Analyze(CSVImage srcImage, 
                                List<SVVec2D> spotPositionsPix, 
                                List<AlgoSpotFinding.Result> spotFindResults, 
                                bool brightSpots, 
                                SVImageBuffer debugImages)
    {
      if (!m_Config.Active)
      {
        throw new AlgoArrayAnalysisNotActive((int)ErrorCode.ANALYSIS_NOT_ACTIVE, "No Error");
      }

      List<Result> resultList = new List<Result>();

      if (m_Config.MinSpotSizeMm > m_Config.MaxSpotSizeMm)
      {
        throw new AlgoArrayAnalysisException( (int)ErrorCode.INVALID_ANALYSIS_SHAPE, "Min spot size is greater than max spot size");
      }

      // Convert the pixel size
       int minSpotSizePix = (int)(m_Config.MinSpotSizeMm * m_CalibResPixPerMmXY);
       // Fractions are cut off, not rounded. For example, 0.25 mm and 0.5 mm at 40 px/mm give 10
       // px and 20 px.
       int maxSpotSizePix = (int)(m_Config.MaxSpotSizeMm * m_CalibResPixPerMmXY);
       // The mask canvas is one spot pitch in size. A circle wider than this makes
       // GenerateCircleSpotMask throw, which the per-spot handler catches, so that spot is
       // skipped.
       Size roiSizeInPix = new Size((int)Math.Round(m_Layout.SpotDistMmX * m_CalibResPixPerMmXY),
                             (int)Math.Round(m_Layout.SpotDistMmY * m_CalibResPixPerMmXY)); 

       for (int i = 0; i < spotPositionsPix.Count; i ++) 
       {       
          CSVImage spotMaskImg = null;
          CSVImage bkgMaskImg = null;          
          CSVImage spotMaskImgRotated = null;
          CSVImage bkgMaskImgRotated = null;
          try
          {
            bool mark = false;
            bool generated = false;
            // Starts at the minimum diameter and changes only when GenerateMasks auto-adjusts it.
            // The Result reports this value for fallback spots too.
            int spotDiameter = minSpotSizePix;
            double rotate = m_microArrayRotation;

            if ( (spotFindResults != null) &&
                 (spotFindResults[i].Found))
            {
              // Any failure while building masks from the blob is swallowed here, and the fixed
              // circles below are used instead.
              try
              {
                GenerateMasks(out spotMaskImg, out bkgMaskImg, roiSizeInPix, ref spotDiameter, maxSpotSizePix, spotFindResults[i]);
                generated = true;
              }
              catch (Exception)
              {
              }
            }

            if (!generated) 
            {              
              // The spot mask is white inside the minimum diameter and the background mask is
              // white outside the maximum diameter. The ring between the two circles belongs to
              // neither.
              spotMaskImg = GenerateCircleSpotMask(minSpotSizePix, roiSizeInPix, true);   
              bkgMaskImg = GenerateCircleSpotMask(maxSpotSizePix, roiSizeInPix, false );
            }

            // Rotation enlarges each mask to the bounding box of its rotated corners. The rotated
            // background mask's size then sets the measurement rectangle.
            spotMaskImgRotated = CorrectMaskOrientation(spotMaskImg, -rotate, 1);
            bkgMaskImgRotated = CorrectMaskOrientation(bkgMaskImg, -rotate, 1);
            
            Point pos = new Point((int)spotPositionsPix[i].X, (int)spotPositionsPix[i].Y);
            // Centres the rectangle on the truncated position. For example, position (100,50) with
            // a 21×21 mask gives left 100-10=90 and top 50-10=40.
            Rectangle rect = new Rectangle( (pos.X - (int)(bkgMaskImgRotated.GetWidth() * 0.5f)) ,
                                            (pos.Y - (int)(bkgMaskImgRotated.GetHeight() * 0.5f)),
                                            (int)bkgMaskImgRotated.GetWidth(),  
                                            (int)bkgMaskImgRotated.GetHeight() );

            // GetRoiSafe clips the rectangle to the image. A clipped ROI is then smaller than the
            // masks, so the histograms use the matching part of each mask.
            CSVImageROI roi = GetRoiSafe(srcImage, (uint)rect.Left, (uint)rect.Top, (uint)rect.Width, (uint)rect.Height);
            // When the rectangle sticks out of the image, the mask offsets skip the same part. For
            // example, rect.X=-4 gives clipped.X=0 and maskLeft 4.
            Rectangle clipped = Rectangle.Intersect(new Rectangle(0, 0, (int)srcImage.GetWidth(), (int)srcImage.GetHeight()), rect);
            uint maskLeft = clipped.IsEmpty ? 0 : (uint)(clipped.X - rect.X);
            uint maskTop = clipped.IsEmpty ? 0 : (uint)(clipped.Y - rect.Y);

            if ( (i == 1) &&
                 (debugImages != null) )
            {
              using (CSVImage measField = CSVImageFactory.Create())
              {
                measField.Create(roi);

                debugImages.Add(@"SpotMask_1", CSVImageFactory.Create(spotMaskImgRotated), true);
                debugImages.Add(@"BkgMask_1", CSVImageFactory.Create(bkgMaskImgRotated), true);
                debugImages.Add(@"MeasField_1", CSVImageFactory.Create(measField), true);
              }
            }
  
            // The histogram covers only image pixels selected by the matching window of the
            // rotated background mask.
            SVIPHistogram background = SVIPHistogram.Create(roi, bkgMaskImgRotated.GetROI(maskLeft, maskTop, (uint)clipped.Width, (uint)clipped.Height));

            int minBkgColor = 0;
            int maxBkgColor = background.MaxColor; 
            // Dust exclusion. For bright spots the top part of the range is dropped; for dark
            // spots the bottom part. With MaxColor 255 and 10%, bright spots give max
            // Math.Round(229.5)=230, and dark spots give min Math.Round(25.5)=26.
            if (m_Config.MinBkgThresholdPerc > 0)
            {
              if (brightSpots)
              {
                maxBkgColor = (int)Math.Round(background.MaxColor *  (1 -m_Config.MinBkgThresholdPerc / 100.0));
              }
              else
              {
                minBkgColor = (int)Math.Round(background.MaxColor * m_Config.MinBkgThresholdPerc / 100.0);
              }
            }

            double bkgMean   = background.GetMean(minBkgColor, maxBkgColor);
            double bkgMedian = background.GetMedian(minBkgColor, maxBkgColor);
            double bkgStdDev = background.GetStdDev(minBkgColor, maxBkgColor);
            uint   bkgArea   = (uint)background.GetArea(minBkgColor, maxBkgColor);
            uint   bkgSum    = (uint)background.GetPixValueSum(minBkgColor, maxBkgColor);

            SVIPHistogram spot = SVIPHistogram.Create(roi, spotMaskImgRotated.GetROI(maskLeft, maskTop, (uint)clipped.Width, (uint)clipped.Height));
            
            int minSpotColor = 0;
            int maxSpotColor = spot.MaxColor;
            // The spot threshold applies only when the percentage rounds below 100. For bright
            // spots with MaxColor 255, raw bkgMean 55 and 50%, the minimum is 255-200*0.5=155. For
            // dark spots the maximum becomes round(55*0.5)=28. The clamps then keep the window
            // within 0..MaxColor.
            if (Math.Round(m_Config.MaxSpotThresholdPerc) < 100)
            {
              if (brightSpots)
              {
                minSpotColor = (int)Math.Round(spot.MaxColor - ( spot.MaxColor - bkgMean) * m_Config.MaxSpotThresholdPerc / 100.0 );
              }
              else
              {
                maxSpotColor = (int)Math.Round(bkgMean   * m_Config.MaxSpotThresholdPerc / 100.0);
              }

              minSpotColor = Math.Max(0, minSpotColor);
              maxSpotColor = Math.Min(maxSpotColor, spot.MaxColor);
            }

            double spotMean   = spot.GetMean(minSpotColor, maxSpotColor);
            double spotMedian = spot.GetMedian(minSpotColor, maxSpotColor);
            double spotStdDev = spot.GetStdDev(minSpotColor, maxSpotColor);
            uint   spotArea   = (uint)spot.GetArea(minSpotColor, maxSpotColor);
            uint   spotSum    = (uint)spot.GetPixValueSum(minSpotColor, maxSpotColor);
            // Only the top level counts as saturated, except for 16 bits per channel, where the
            // range starts 16 levels below MaxColor.
            int    saturatedPixelStartIdx = spot.MaxColor;
            if (roi.GetNofBitsPerChannel() == 16)
            {
              saturatedPixelStartIdx = spot.MaxColor - 16;
            }
            
            uint spotSaturatedPixelsPercentage = (uint)spot.GetArea(saturatedPixelStartIdx, spot.MaxColor);
            // Capping at spotArea keeps the percentage at 100 or below.
            spotSaturatedPixelsPercentage = Math.Min(spotSaturatedPixelsPercentage, spotArea);
                        
            // The percentage uses Math.Round: 3 saturated pixels out of 120 gives 2.5, which
            // rounds to 2. Contour is copied from spot finding whenever results were supplied.
            Result result = new Result
            {
              Pos = pos,
              BkgMean = (double)bkgMean / (double)background.MaxColor,
              SpotMean = (double)spotMean / (double)spot.MaxColor,  // Normalize the histogram values
              BkgMedian = (double)bkgMedian / (double)background.MaxColor,
              SpotMedian = (double)spotMedian / (double)spot.MaxColor,
              BkgStdDev = (double)bkgStdDev / (double)background.MaxColor,
              SpotStdDev = (double)spotStdDev / (double)spot.MaxColor,
              BkgSum = bkgSum,
              SpotSum = spotSum,
              BkgArea = bkgArea,
              SpotArea = spotArea,
              SpotSaturatedPixelsPercentage = (uint)Math.Round((double)spotSaturatedPixelsPercentage * 100.0 / (double) spotArea),
              SpotMask = mark ? CSVImageFactory.Create(spotMaskImgRotated) : null,
              BkgMask = mark ? CSVImageFactory.Create(bkgMaskImgRotated) : null,
              SpotDiameter = spotDiameter,
              Contour = (spotFindResults != null) ? spotFindResults[i].BlobContour : null
            };
          
            resultList.Add(result);

            spot.Dispose();
            roi.Dispose();
          }
          catch (Exception ex) 
          {
            // A failing spot produces no Result. Callers should match results to positions through
            // Pos, not through the list index.
            SVLogger.Error(ex.ToString());
          }
          finally
          {
            // Runs on success and on failure, so every mask, original and rotated, is released on
            // each iteration.
            if (spotMaskImg != null)
            {
              spotMaskImg.Dispose();
            }

            if (bkgMaskImg != null)
            {
              bkgMaskImg.Dispose();
            }

            if (spotMaskImgRotated != null)
            {
              spotMaskImgRotated.Dispose();
            }

            if (bkgMaskImgRotated != null)
            {
              bkgMaskImgRotated.Dispose();
            }
          }
       }

      return resultList;
    }

    /// <summary>
    /// If the rectangle lies fully inside the image, the union equals the image bounds and the
    /// rectangle is used as is. Otherwise it is cut to the intersection. No overlap gives a 0×0 ROI
    /// at the origin.
    /// </summary>
    private CSVImageROI GetRoiSafe(CSVImage image, uint left, uint top, uint width, uint height)
    {
      Rectangle self = new Rectangle(0,0,(int)image.GetWidth(),(int)image.GetHeight());
      Rectangle other = new Rectangle((int)left, (int)top, (int)width, (int)height);

      Rectangle ret = Rectangle.Union(self, other);

      if (ret.Equals(self))
      {
        return image.GetROI(left, top, width, height);
      }
      else
      {
        Rectangle roi = Rectangle.Intersect(self, other);
        return image.GetROI((uint)roi.X, (uint)roi.Y, (uint)roi.Width, (uint)roi.Height);
      }
    }

    /// <summary>
    /// Rotates the mask about its centre onto a new 8-bit single-channel canvas sized to the
    /// floored and ceiled bounding box of the four transformed corners. For example, a 20×10 mask
    /// turned by a quarter turn needs a canvas about 10×20. Nearest-neighbour sampling keeps only
    /// values present in the source mask, so binary masks stay binary. The caller owns and disposes
    /// the returned image.
    /// </summary>
    private CSVImage CorrectMaskOrientation(CSVImage bkgMask, double angle, double scale)
    {
      PointF center = new PointF(bkgMask.GetWidth() * 0.5f, bkgMask.GetHeight() * 0.5f);
      SVMatrix2D matrix = new SVMatrix2D( SystemDrawingVec2D.Convert.ToSVVec2D(center), angle, scale);

      SVVec2D p1 = matrix.Transform( new SVVec2D( 0, 0 ) );
      SVVec2D p2 = matrix.Transform( new SVVec2D( bkgMask.GetWidth(), 0 ) );
      SVVec2D p3 = matrix.Transform( new SVVec2D( 0, bkgMask.GetHeight() ) );
      SVVec2D p4 = matrix.Transform( new SVVec2D( bkgMask.GetWidth(), bkgMask.GetHeight() ) ); 

      SVVec2D[] points = new SVVec2D[] {p1,p2,p3,p4}; 

      points = SVPointOperations.BoundingRect(points);

      Rectangle area = Rectangle.FromLTRB( (int)Math.Floor(points[0].X) , (int)Math.Floor(points[0].Y) , (int)Math.Ceiling(points[1].X) , (int)Math.Ceiling(points[1].Y) );

      CSVImage rotatedImage = CSVImageFactory.Create();
      rotatedImage.Create((uint)area.Width, (uint)area.Height, 8, 1, true);

      SVGeometry.Transform(bkgMask.GetROI(), rotatedImage.GetROI(), new PointF(area.X, area.Y), center, angle, scale, SVGeometry.eInterpolationMode.NearestNeighbor );
      return rotatedImage;
    }

    /// <summary>
    /// With auto-adjust on, the diameter becomes the blob diameter capped at the maximum size. The
    /// OUTLINE case does not use the diameter for its mask; the CIRCLE case draws it.
    /// </summary>
    void GenerateMasks(out CSVImage spotMask, out CSVImage bkgMask, Size roiSizePix, ref int spotDiameter, int maxSpotSizePix, AlgoSpotFinding.Result spotFindingResult)
    {   
      if (m_Config.AutoAdjustAnalysisDiameter)
      {
        spotDiameter = Math.Min(maxSpotSizePix, spotFindingResult.BlobDiameter);
      }

      switch (m_SpotShape)
      {
        case MicroArrayRefPattern2.ShapeType.OUTLINE:

          CSVImage patternBlob = spotFindingResult.BlobMask;
          uint roiWidth = (uint)roiSizePix.Width;
          uint roiHeight = (uint)roiSizePix.Height;

          // The canvas is at least one spot pitch and grows to fit a larger blob. This also keeps
          // the unsigned margin calculation below from going negative.
          roiWidth = Math.Max(roiWidth, patternBlob.GetWidth());
          roiHeight = Math.Max(roiHeight, patternBlob.GetHeight());

          spotMask = CSVImageFactory.Create();
          spotMask.Create(roiWidth, roiHeight, 8, 1, true);

          uint roiX = patternBlob.GetWidth();
          uint roiY = patternBlob.GetHeight();

          // Centres the blob. For example, a 30-pixel-wide canvas and a 21-pixel blob give an
          // offset of (30-21)/2=4.
          uint xOffset = (roiWidth - roiX) / 2;
          uint yOffset = (roiHeight - roiY) / 2;

          CSVImageROI baseROI = spotMask.GetROI(xOffset, yOffset, roiX, roiY);

          CSVImageROIHelper.Copy(baseROI, patternBlob.GetROI());

          CSVImage dilatedMask = CSVImageFactory.Create(spotMask);
          // Dilates by the smaller margin, for example 4 when the margins are 4 and 6. Margins
          // under 3 leave the copy undilated, so the background is then just the inverted blob.
          uint dilationMask = Math.Min(xOffset, yOffset);

          if (dilationMask >= 3)
          {
            SVMorphology.Dilate(spotMask.GetROI(), dilatedMask.GetROI(), dilationMask, dilationMask, SVMorphology.eShape.Rect);
          }

          // The background is everything outside the grown blob, so a band around the spot is
          // excluded from both masks.
          SVArithmetic.Invert(dilatedMask, out bkgMask);
            
          dilatedMask.Dispose();
          break;
        case MicroArrayRefPattern2.ShapeType.CIRCLE:
        default:

          spotMask = GenerateCircleSpotMask(spotDiameter, roiSizePix, true);
          bkgMask = GenerateCircleSpotMask(maxSpotSizePix, roiSizePix, false);
          break;
      }  

     }

    /// <summary>
    /// A pixel is inside when its distance from the centre, rounded, is at most diameter/2 using
    /// integer division. With diameter 10 in a 20×20 ROI, the centre is (10,10) and the radius is
    /// 5. Pixel (15,10) at distance 5 is inside; pixel (14,14) at 5.66 rounds to 6 and is outside.
    /// Throws if the diameter exceeds either side of the ROI.
    /// </summary>
    unsafe CSVImage GenerateCircleSpotMask(int circleDiaPix, Size roiSizePix, bool positiveMask)
    {
      if ((circleDiaPix > roiSizePix.Width) || (circleDiaPix > roiSizePix.Height))
      {
        throw new AlgoArrayAnalysisException( (int)ErrorCode.INVALID_ANALYSIS_SHAPE,
                   "Defined circle diameter is greater than the ROI");
      }
      
      CSVImage spotMask = CSVImageFactory.Create();
      spotMask.Create((uint)roiSizePix.Width, (uint)roiSizePix.Height, 8, 1, true );

      CSVImageROI spotMaskRoi = spotMask.GetROI();

      Point center = new Point(roiSizePix.Width / 2, roiSizePix.Height / 2);
      int rad = circleDiaPix / 2;

      byte positiveColor = positiveMask ? (byte)255 : (byte)0;
      byte negativeColor = positiveMask ? (byte)0 : (byte)255;

      for (uint y = 0; y < roiSizePix.Height; y++)
      {
        // Each row starts at the line stride from GetNextLineBytes. One byte per pixel matches the
        // 8-bit single-channel image created above.
        byte* scanLinePointer = (byte*)((long)spotMaskRoi.GetWriteAccess() + (spotMaskRoi.GetNextLineBytes() * y));

        for (uint x = 0; x < roiSizePix.Width; x++)
        {
          int pixSize = (int)(Math.Sqrt((x - center.X) * (x - center.X) +
                                        (y - center.Y) * (y - center.Y)) + 0.5);

          *(scanLinePointer + x) = (pixSize <= rad) ? positiveColor : negativeColor;
        }
      }
      return spotMask;
    }

    /// <summary>
    /// Shifts the rectangle toward the centre of the ROI. For example, (0,0,10,6) in a 20×20 ROI
    /// moves by (5,7). The rectangle is then filled with the positive colour and the rest with the
    /// negative colour. Throws if the shifted rectangle still overruns the ROI.
    /// </summary>
    unsafe CSVImage GenerateRectSpotMask(Rectangle rect, Size roiSizePix, bool positiveMask)
    {
      rect.Offset((roiSizePix.Width - rect.Right) / 2, (roiSizePix.Height - rect.Bottom) / 2);

      if ( (rect.Right > roiSizePix.Width) || (rect.Bottom > roiSizePix.Height))
      {
        throw new AlgoArrayAnalysisException( (int)ErrorCode.INVALID_ANALYSIS_SHAPE,
                   "Defined rect is greater than the ROI");
      }
      
      CSVImage spotMask = CSVImageFactory.Create();
      spotMask.Create((uint)roiSizePix.Width, (uint)roiSizePix.Height, 8, 1, true );

      CSVImageROI spotMaskRoi = spotMask.GetROI();
      byte positiveColor = positiveMask ? (byte)255 : (byte)0;
      byte negativeColor = positiveMask ? (byte)0 : (byte)255;

      for (uint y = 0; y < roiSizePix.Height; y++)
      {
        byte* scanLinePointer = (byte*)((long)spotMaskRoi.GetWriteAccess() + (spotMaskRoi.GetNextLineBytes() * y));

        for (uint x = 0; x < roiSizePix.Width; x++)
        {
          *(scanLinePointer + x) = 
            (rect.Contains(new Point((int)x , (int)y))) ? positiveColor : negativeColor;
        }
      }
      return spotMask;
    }
  }
}
