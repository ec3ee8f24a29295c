/*
 * Finds where a small single-channel template appears in a larger image. The constructor checks
 * the template format and builds its own image from it. Process fills a reusable comparison-result
 * image through the native template matcher and turns it into a quality map where higher is
 * better. It then repeatedly takes the map's maximum as a hit. MinQuality and SearchMethod can
 * change between calls and take effect on the next Process, and ComparisonResultImg exposes the
 * map of the last call.
 */
using System;
using System.Runtime.InteropServices;
using CYVELIA.SVLib;
using CYVELIA.LORROLIO;

namespace CYVELIA.Imaging.OpenCV
{
    public partial class SVPatternMatching : IDisposable
    {
        #region Properties

        /// <summary>
        /// One hit: the template centre in search-ROI coordinates and the quality map value at that
        /// position.
        /// </summary>
        public class FoundPattern
        {
            private SVVec2D m_pos;
            private double m_quali;

            public FoundPattern(SVVec2D pos, double quali)
            {
                // Builds a new vector from pos's coordinates rather than keeping pos itself.
                m_pos = new SVVec2D(pos.X, pos.Y);
                m_quali = quali;
            }

            public SVVec2D Pos
            {
                get { return m_pos; }
            }

            public double Quality
            {
                get { return m_quali; }
            }
        }

        /// <summary>
        /// The numeric value is cast to int and passed unchanged to the native matcher, so these
        /// are the OpenCV method codes 1, 3 and 5.
        /// </summary>
        public enum eSearchMethod
        {
            SQDIFF_NORMED   = 1,
            CCORR_NORMED    = 3,
            CCOEFF_NORMED   = 5,
            // Names the callers use for the same methods.
            SqSumDiffNormed = SQDIFF_NORMED,
            R_SQUARE_NORMALIZED = SQDIFF_NORMED,
            CrossCorr_norm = CCORR_NORMED,
            CV_TM_CCOEFF_NORMED = CCOEFF_NORMED,
            eMethodTemplateMatchingNormedCorrelationCoefficient = CCOEFF_NORMED
        }

        #endregion

        #region Members

        private eSearchMethod m_searchMethod;
        private double m_minQuali;

        private CSVImage m_templImg = null;
        private CSVImage m_compResultImg;
        #endregion

        #region Constructors

        public SVPatternMatching(
            CSVImageROI templ,
            eSearchMethod method,
            double minQuali)
        {
            // Only single-channel templates of 8 or 32 bits are accepted; anything else throws
            // before any field is set.
            if (templ.GetNofChannels() != 1 ||
                (templ.GetNofBitsPerChannel() != 8 &&
                templ.GetNofBitsPerChannel() != 32))
                throw new COCVException (
                    -333,
                    "Image format is not supported");
            
            m_minQuali = minQuali;     
            m_searchMethod = method;

            m_templImg = new CSVImage();
            m_templImg.Create(templ);
        }

        #endregion

        #region Deconstructor

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                DisposeData();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Methods

        private void DisposeData()
        {
            if (m_templImg != null)
                m_templImg.Dispose();
            m_templImg = null;

            if (m_compResultImg != null)
                m_compResultImg.Dispose();
            m_compResultImg = null;
        }

        public FoundPattern[] Process(CSVImage searchImg, bool bestFitOnly)
        {
            return Process(searchImg.GetROI(), bestFitOnly);
        }

        /// <summary>
        /// Compares the template at every position of the search ROI (cvMatchTemplate). The
        /// comparison result is kept as quality map (for SQDIFF_NORMED as 1 - difference), and
        /// each position is the template's centre in the search ROI. bestFitOnly gives the best
        /// position only; otherwise every peak of at least MinQuality, best first, each one
        /// blanking a circle of half the template size around it before the next is looked for.
        /// </summary>
        public FoundPattern[] Process(CSVImageROI searchRoi, bool bestFitOnly)
        {
            uint tw = m_templImg.GetWidth(), th = m_templImg.GetHeight();
            if (searchRoi.GetWidth() < tw || searchRoi.GetHeight() < th)
                throw new COCVException(-333, "The search image is smaller than the template");

            // The result image is kept between calls and only allocated on the first one.
            if (m_compResultImg == null)
                m_compResultImg = new CSVImage();
            // Re-created every call with one entry per template position, e.g. a 100x80 search ROI
            // and a 20x10 template give 81x71.
            m_compResultImg.Create(searchRoi.GetWidth() - tw + 1, searchRoi.GetHeight() - th + 1, 32, 1, false);

            SvCv.SvImg search = SvCv.From(searchRoi), templ = SvCv.From(m_templImg), res = SvCv.From(m_compResultImg);
            SvCv.Check(SvCv.svcv_match_template(ref search, ref templ, ref res, (int)m_searchMethod));
            if (m_searchMethod == eSearchMethod.SQDIFF_NORMED)
                SvCv.Check(SvCv.svcv_convert_scale(ref res, ref res, -1, 1));

            System.Collections.Generic.List<FoundPattern> found = new System.Collections.Generic.List<FoundPattern>();
            int[] minXY = new int[2], maxXY = new int[2];
            // Sets the suppression radius around each hit. For a 21x10 template the integer
            // division gives 5, and 1 is the floor when a side is 1 pixel.
            int radius = (int)Math.Max(1, Math.Min(tw, th) / 2);
            // Caps the iterations at one hit per result pixel, so the loop ends even if MinQuality
            // lies below every value left in the map.
            long maxHits = (long)m_compResultImg.GetWidth() * m_compResultImg.GetHeight();
            while (found.Count < maxHits)
            {
                double min, max;
                // Only the maximum and its location are used here.
                SvCv.Check(SvCv.svcv_minmaxloc(ref res, out min, out max, minXY, maxXY));
                if (max < m_minQuali)
                    break;
                // Converts the top-left offset to the template centre, e.g. a 21-pixel-wide
                // template found at x = 7 gives 17.5.
                found.Add(new FoundPattern(new SVVec2D(maxXY[0] + tw / 2.0, maxXY[1] + th / 2.0), max));
                if (bestFitOnly)
                    break;
                // Writes -2 around the hit. That is below the -1..1 range of every normalized
                // score, so the next svcv_minmaxloc finds the next peak. It also changes the map
                // that ComparisonResultImg returns.
                SvCv.Check(SvCv.svcv_draw_circle(ref res, maxXY[0], maxXY[1], radius, -2, -1));
            }
            return found.ToArray();
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Null until the first Process; afterwards holds the last quality map, including any
        /// blanked circles.
        /// </summary>
        public CSVImage ComparisonResultImg
        {
            get { return m_compResultImg; }
        }

        public double MinQuality
        {
            set { m_minQuali = value; }
            get { return m_minQuali; }
        }

        public eSearchMethod SearchMethod
        {
            set { m_searchMethod = value; }
            get { return m_searchMethod; }
        }

        #endregion

    }
}
