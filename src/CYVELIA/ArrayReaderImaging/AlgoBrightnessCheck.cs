/*
 * Checks image brightness. It builds a subsampled histogram and finds the pixel value at which the
 * cumulative count first passes a set percentage of all pixels. It turns that value into a percent
 * of the maximum pixel value and throws if the result is outside the configured minimum and
 * maximum. All overloads lead to the ROI version that takes the limits as numbers. Passing returns
 * normally, and failure is signalled only by the exception. The config class loads the limits from
 * an XML file under BrightnessCheck/Settings.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.Imaging;
using CYVELIA.SVCARCommon;

namespace CYVELIA.ArrayReaderImaging
{
    public class AlgoBrightnessCheck
    {
        #region Public Methods

        public static void Analyze(CSVImage ImageIn, AlgoBrightnessCheckConfig Config)
        {
            Analyze(ImageIn.GetROI(), Config);
        }

        /// <summary>
        /// MaxPixelValue is the config override when that is nonzero; otherwise it is 2^bits - 1 of
        /// the ROI, e.g. 255 for 8 bits per pixel.
        /// </summary>
        public static void Analyze(CSVImageROI ImageROIIn, AlgoBrightnessCheckConfig Config)
        {
            if (Config.OverrideMaximumPixelValue)
            {
                Analyze(ImageROIIn
                    , Config.MinimumBrightnessPercent
                    , Config.MaximumBrightnessPercent
                    , Config.HistogrammPercent
                    , Config.MaximumPixelValue
                    , Config.SubSampleX, Config.SubSampleY);
            }
            else
            {
                Analyze(ImageROIIn
                    , Config.MinimumBrightnessPercent
                    , Config.MaximumBrightnessPercent
                    , Config.HistogrammPercent
                    , (uint)Math.Pow(2, ImageROIIn.GetNofBitsPerPixel()) - 1
                    , Config.SubSampleX, Config.SubSampleY);
            }
        }

        public static void Analyze(CSVImage ImageIn
             , uint MinimumBrightnessPercent
             , uint MaximumBrightnessPercent
             , uint HistogrammPercent
             , uint MaxPixelValue
             , uint SubSampleX, uint SubSampleY)
        {
            Analyze(ImageIn.GetROI(), MinimumBrightnessPercent, MaximumBrightnessPercent, HistogrammPercent, MaxPixelValue, SubSampleX, SubSampleY);
        }

        /// <summary>
        /// Example: 10000 counted pixels at 95 percent give a limit of 9500. If the cumulative
        /// count first passes 9500 at value 200, brightness is 200 / 255 * 100 = 78.4 percent,
        /// inside the default range of 70 to 100.
        /// </summary>
        public static void Analyze(CSVImageROI ImageROIIn
            , uint MinimumBrightnessPercent
            , uint MaximumBrightnessPercent
            , uint HistogrammPercent
            , uint MaxPixelValue
            , uint SubSampleX, uint SubSampleY)
        {
            using (SVIPHistogram Hist = SVIPHistogram.Create(ImageROIIn, SubSampleX, SubSampleY))
            {
                long TotalPixels = Hist.Area;
                // The product is truncated to a whole pixel count.
                long HistAreaCount = (uint)((double)TotalPixels * (double)HistogrammPercent / 100.0);
                long PixelValue = 0;

                int[] IPPHist = Hist.Values;
                long AreaCounter = 0;
                // If the cumulative count never passes the limit, PixelValue stays 0. Brightness
                // is then 0 percent, and the check fails as too dark unless the minimum is 0.
                for (uint i = 0; i < IPPHist.Length; i++)
                {
                    AreaCounter += IPPHist[i];
                    if (AreaCounter > HistAreaCount)
                    {
                        PixelValue = i ;
                        break;
                    }
                }

                double BrightnessPercent = (100.0 / MaxPixelValue * (double)PixelValue) ;
                // Both failures use code -3; only the message tells them apart.
                if (BrightnessPercent > MaximumBrightnessPercent)
                {
                    throw new AlgoBrightnessCheckException(-3, "Brightness check failed (image too bright)");
                }
                if(BrightnessPercent < MinimumBrightnessPercent)
                {
                    throw new AlgoBrightnessCheckException(-3, "Brightness check failed (Image too dark)");
                }
            }
        }

        #endregion

    }

    /// <summary>
    /// Hidden from property grids; within it, only AlgoActive is marked browsable.
    /// </summary>
    [Browsable(false)]
    public class AlgoBrightnessCheckConfig
    {
        #region Members
        
        private static string m_xmlBasePath = "BrightnessCheck/Settings";
        private readonly SVXMLConfigFile m_xmlFile;
        bool m_active;

        /// <summary>
        /// The limits are readonly: only the constructors set them and the properties have no
        /// setters, so Save writes back what was read.
        /// </summary>
        private readonly uint m_MinimumBrightnessPercent;
        private readonly uint m_MaximumBrightnessPercent;
        private readonly uint m_HistogrammPercent;
        /// <summary>
        /// Zero means off; any other value turns the override on and is itself used as the maximum
        /// pixel value.
        /// </summary>
        private readonly uint m_OverrideMaximumPixelValue;
        private readonly uint m_SubSampleX;
        private readonly uint m_SubSampleY;

        #endregion

        #region CTOR 

        /// <summary>
        /// Defaults: inactive, brightness limits of 70 to 100 percent, a 95 percent histogram
        /// limit, no override and subsampling by 2 in both directions.
        /// </summary>
        private AlgoBrightnessCheckConfig()
        {
            m_active = false;
            m_MinimumBrightnessPercent = 70;
            m_MaximumBrightnessPercent = 100;
            m_HistogrammPercent = 95;
            m_OverrideMaximumPixelValue = 0; //off by default
            m_SubSampleX = (uint)2;
            m_SubSampleY = (uint)2;
        }

        /// <summary>
        /// Runs the private constructor first, so defaults are set before the keys are read.
        /// Readonly fields can be filled through out arguments because this happens inside a
        /// constructor.
        /// </summary>
        public AlgoBrightnessCheckConfig(SVXMLConfigFile xmlFile)
            : this()
        {
            m_xmlFile = xmlFile;

            m_xmlFile.XmlPath = m_xmlBasePath;
            m_xmlFile.Read("Active", out m_active, m_active);
            m_xmlFile.Read("MinimumBrightnessPercent", out m_MinimumBrightnessPercent);
            m_xmlFile.Read("MaximumBrightnessPercent", out m_MaximumBrightnessPercent);
            m_xmlFile.Read("HistogrammPercent", out m_HistogrammPercent);
            m_xmlFile.Read("OverrideMaximumPixelValue", out m_OverrideMaximumPixelValue);
            m_xmlFile.Read("SubSampleX", out m_SubSampleX);
            m_xmlFile.Read("SubSampleY", out m_SubSampleY);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the same keys under the same base path that the constructor read from.
        /// </summary>
        public void Save()
        {
            m_xmlFile.XmlPath = m_xmlBasePath;
            m_xmlFile.Write("Active", m_active);
                m_xmlFile.Write("MinimumBrightnessPercent", m_MinimumBrightnessPercent);
                m_xmlFile.Write("MaximumBrightnessPercent", m_MaximumBrightnessPercent);
                m_xmlFile.Write("HistogrammPercent", m_HistogrammPercent);
                m_xmlFile.Write("OverrideMaximumPixelValue", m_OverrideMaximumPixelValue);
                m_xmlFile.Write("SubSampleX", m_SubSampleX);
                m_xmlFile.Write("SubSampleY", m_SubSampleY);
        }
        #endregion

        #region Properties

        [Browsable(false)]
        public bool Active
        {
            get { return m_active; }
            set { m_active = value; }
        }

        /// <summary>
        /// Grid view of m_active as eActive; Active exposes the same flag as a bool.
        /// </summary>
        [Description("Indicates whether the brightness check is enabled")]
        [Category("Brightness Check")]
        [Browsable(true)]
        [DisplayName("Active")]
        public eActive AlgoActive
        {
            get { return m_active ? eActive.True : eActive.False; }
            set { m_active = value == eActive.True ? true : false; }
        }


        [Browsable(false)]
        public uint MinimumBrightnessPercent
        {
            get { return m_MinimumBrightnessPercent; }

        }

        [Browsable(false)]
        public uint MaximumBrightnessPercent
        {
            get { return m_MaximumBrightnessPercent; }
        }

        [Browsable(false)]
        public bool OverrideMaximumPixelValue
        {
            get { return m_OverrideMaximumPixelValue != 0; }
        }

        [Browsable(false)]
        public uint MaximumPixelValue
        {
            get { return m_OverrideMaximumPixelValue; }
        }

        [Browsable(false)]
        public uint HistogrammPercent
        {
            get { return m_HistogrammPercent; }
        }

        [Browsable(false)]
        public uint SubSampleX
        {
            get { return m_SubSampleX; }
        }

        [Browsable(false)]
        public uint SubSampleY
        {
            get { return m_SubSampleY; }
        }

        #endregion
    }
    /// <summary>
    /// Holds a pass flag and the pixel value at the histogram limit, starting as false and 0. The
    /// setters are internal, so only this assembly can fill them.
    /// </summary>
    public class AlgoBrightnessCheckResult
    {
        #region Members
        private bool m_Passed;
        private uint m_HistoLimitValue;
        #endregion
        #region CTOR
        public AlgoBrightnessCheckResult()
        {
            m_Passed = false;
            m_HistoLimitValue = 0;
        }
        #endregion
        #region Properties
        public bool Passed
        {
            get { return m_Passed; }
            internal set { m_Passed = value; }
        }
        public uint PixelValueAtHistogrammLimit
        {
            get { return m_HistoLimitValue; }
            internal set { m_HistoLimitValue = value; }
        }
        #endregion
    }
}
