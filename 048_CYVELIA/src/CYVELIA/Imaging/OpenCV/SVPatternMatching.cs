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
        /// Result of a search. The position is copied into a new SVVec2D, so later changes to the
        /// caller's vector do not reach it.
        /// </summary>
        public class FoundPattern
        {
            private SVVec2D m_pos;
            private double m_quali;

            public FoundPattern(SVVec2D pos, double quali)
            {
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

        public enum eSearchMethod
        {
            SQDIFF_NORMED   = 1,
            CCORR_NORMED    = 3,
            CCOEFF_NORMED   = 5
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
            // Only single-channel templates of 8 or 32 bits per channel are accepted; anything
            // else throws before any state is set.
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

        /// <summary>
        /// There is no finalizer, so the template and result images are released only through
        /// Dispose.
        /// </summary>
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

        /// <summary>
        /// Searches the whole image by passing its full ROI to the ROI overload.
        /// </summary>
        public FoundPattern[] Process(CSVImage searchImg, bool bestFitOnly)
        {
            return Process(searchImg.GetROI(), bestFitOnly);
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Owned by this instance and disposed with it; it must not be used after Dispose.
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
