/*
 * Checks image exposure. It builds a histogram, optionally subsampled, and finds the first grey
 * level at which the running pixel count exceeds HistogrammPercent of the area. That level, as a
 * percentage of the maximum pixel value, must lie within the minimum and maximum brightness
 * percentages. Otherwise AlgoBrightnessCheckException is thrown; a passing image simply returns.
 * The config overloads pick the maximum pixel value.
 */
using System;
using CYVELIA.Imaging;
using CYVELIA.LORROLIO;

namespace CYVELIA.ArrayReaderImaging.Algo
{
  public class AlgoBrightnessCheck
  {
    public static void Analyze(CSVImage ImageIn, AlgoBrightnessCheckConfig Config)
    {
      Analyze(ImageIn.GetROI(), Config);      
    }

    public static void Analyze(CSVImageROI ImageROIIn, AlgoBrightnessCheckConfig Config)
    {      
      // A nonzero override sets the maximum pixel value directly. Otherwise it is 2^bits-1, for
      // example 255 for 8 bits.
      if(Config.OverrideMaximumPixelValue)
        Analyze(ImageROIIn, Config.MinimumBrightnessPercent, Config.MaximumBrightnessPercent, Config.HistogrammPercent, Config.MaximumPixelValue, Config.SubSampleX, Config.SubSampleY);
      else
        Analyze(ImageROIIn, Config.MinimumBrightnessPercent, Config.MaximumBrightnessPercent, Config.HistogrammPercent, (uint)Math.Pow(2, ImageROIIn.GetNofBitsPerPixel())-1, Config.SubSampleX, Config.SubSampleY);
    }

    public static void Analyze(CSVImage ImageIn, uint MinimumBrightnessPercent, uint MaximumBrightnessPercent, uint HistogrammPercent, uint MaxPixelValue, uint SubSampleX, uint SubSampleY)
    {
      Analyze(ImageIn.GetROI(), MinimumBrightnessPercent, MaximumBrightnessPercent, HistogrammPercent, MaxPixelValue, SubSampleX, SubSampleY); 
    }
    public static void Analyze(CSVImageROI ImageROIIn, uint MinimumBrightnessPercent,uint MaximumBrightnessPercent, uint HistogrammPercent,uint MaxPixelValue, uint SubSampleX, uint SubSampleY)
    {
      using (SVIPHistogram histo = SVIPHistogram.Create(ImageROIIn, SubSampleX, SubSampleY))
      {
        long    nrPix       = histo.Area;                               // any ROI
        // For example, 10000 pixels at 95% gives a limit of 9500.
        long    nrPixRes    = (uint)(nrPix * HistogrammPercent / 100.0);  // calculate percent

        long peakPos   = 0;
        int[] histoVals = histo.Values;
        long e = 0;
        uint i;                      
        // The comparison is strict, so if the count never exceeds the limit (for example at 100%),
        // peakPos stays 0 and the image rates as 0%.
        for (i = 0; i < histoVals.Length; i ++)
        {
          e += histoVals[i]; 
          if (e > nrPixRes)
          {
            peakPos = i;
            break;
          }                    
        }
        // For example, level 200 with a maximum of 255 gives about 78.4%, which passes the default
        // 70–100% range.
        double usedBrightnessPercent = (100.0 / MaxPixelValue) * peakPos;    // what a percent of avaliable value use the peak
        if (usedBrightnessPercent > MaximumBrightnessPercent)
        {
          throw new AlgoBrightnessCheckException((int)ErrorCode.BRIGHTNESS_CHECK_FAILED, "Brightness check failed (image too bright)");
        }
        else if (usedBrightnessPercent < MinimumBrightnessPercent)
        {
          throw new AlgoBrightnessCheckException((int)ErrorCode.BRIGHTNESS_CHECK_FAILED, "Brightness check failed (Image too dark)");
        }
      }
    }
  }
}
