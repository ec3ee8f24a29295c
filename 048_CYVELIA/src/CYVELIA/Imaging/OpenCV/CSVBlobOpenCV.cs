using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using CYVELIA.Imaging;

namespace CYVELIA.Imaging.OpenCV
{
    public partial class SVBlobberResultOpenCV : IDisposable
    {
        /// <summary>
        /// Native cvBlob results shared by every CSVBlobOpenCV built from this result.
        /// </summary>
        protected unsafe std.CvBlobList* m_cvBlobs;
        protected unsafe _IplImage* m_imgLabel;
        protected List<CSVBlob> m_blobList;

        /// <summary>
        /// Disposes each blob and skips null entries, then runs Cleanup. m_blobList must not be
        /// null, because foreach over null throws.
        /// </summary>
        private void Release()
        {
            foreach (IDisposable loopItem in m_blobList)
            {
                if (loopItem != null)
                    loopItem.Dispose();
            }
            Cleanup();
        }

        /// <summary>
        /// The finalizer runs only Cleanup. The managed blobs are left alone because they may
        /// already have been finalized.
        /// </summary>
        ~SVBlobberResultOpenCV()
        {
            Cleanup();
        }

        public List<CSVBlob> GetBlobList()
        {
            return m_blobList;
        }

        /// <summary>
        /// Returns the pointer held here, not a copy.
        /// </summary>
        public unsafe _IplImage* GetLabelImage()
        {
            return m_imgLabel;
        }

        [HandleProcessCorruptedStateExceptions]
protected virtual //: IDisposableの実装は基本的全てこれ
            void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
{
    if(disposing)
        {
        Release();
        }
    else
        {
        Cleanup();
	}
}

        /// <summary> <!-- Dispose -->
        /// リソースを破棄します。
        /// <remarks> 
        /// IDisposableの実装は基本的全てこれ
        /// </remarks>
        /// </summary> <!-- Dispose -->
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
  }

    /// <summary>
    /// A blob whose perimeter-based measures are computed on first use. The contour polygon is kept
    /// in native memory until Cleanup.
    /// </summary>
    public class CSVBlobOpenCV : CYVELIA.Imaging.CSVBlob, IDisposable
    {
        private void Release()
        {
            this.Cleanup();
        }

        private void Cleanup()
        {
            unsafe
            {
                std.CvPointVector* pPolygon = m_cvContourPolygon;
                if (pPolygon != null)
                {
                    // Reads the vector's first three pointer-sized fields. The buffer in the first
                    // field is freed only when it is set, and all three fields are nulled before
                    // the vector object itself is deleted.
                    void** pBuffer = (void**)pPolygon;
                    if (pBuffer[0] != null)
                    {
                        // The points are destroyed before their buffer is released.
                        Module1.DestroyPoints((std._Container_base0*)pPolygon);
                        Module1.delete(pBuffer[0]);
                    }
                    pBuffer[0] = null;
                    pBuffer[1] = null;
                    pBuffer[2] = null;
                    Module1.delete(pPolygon);
                }
            }
        }

        #region protected variables:
        protected SVBlobberResultOpenCV m_blobberResult;
        protected int m_label;
        protected unsafe std.CvPointVector* m_cvContourPolygon;
        #endregion

        [HandleProcessCorruptedStateExceptions]
        protected override //: IDisposableの実装は基本的全てこれ
            void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The try/finally makes sure the base class is disposed even if freeing the polygon
            // throws.
            if (disposing)
            {
                try
                {
                    this.Release();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    this.Cleanup();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }


        public override unsafe Double Compactness
        {
            get
            {
                // A negative value means the measure has not been computed yet. The first call
                // caches both circumference and compactness.
                if (m_Compactness < 0)
                {
                    double dCircumference;
                    // The polygon is built from the chain-code contour once and reused by later
                    // calls.
                    if (m_cvContourPolygon == null)
                    {
                        cvb.CvBlob *pBlob = m_blobberResult.GetCvBlob(m_label);
                        m_cvContourPolygon = Module1.cvConvertChainCodesToPolygon(&pBlob->contour);
                    }

                    dCircumference = Module1.cvContourPolygonPerimeter(m_cvContourPolygon);
                    m_Circumference = dCircumference;
                    // Perimeter squared over area gives 4π ≈ 12.57 for a circle and 40²/100 = 16
                    // for a 10×10 square. An area of 0 gives Infinity, or NaN when the perimeter
                    // is also 0.
                    m_Compactness = dCircumference * dCircumference / m_Area;
                }

                return m_Compactness;
            }
        }

        public override unsafe Double Eccentricity
        {
            get
            {
                // Uses the same negative "not computed" marker as Compactness.
                if (m_Eccentricity < 0)
                {
                    cvb.CvBlob *pBlob = m_blobberResult.GetCvBlob(m_label);
                    double dRDiff = pBlob->u20 - pBlob->u02;
                    double dRSum = pBlob->u20 + pBlob->u02;
                    // (4·u11² + (u20−u02)²)/(u20+u02)² is 0 for a round blob and nears 1 for a
                    // line. For example, u20=4, u02=1, u11=0 gives 9/25 = 0.36. If u20+u02 is 0,
                    // the result is NaN.
                    m_Eccentricity = (pBlob->u11 * 4 * pBlob->u11 + dRDiff * dRDiff) / (dRSum * dRSum);
                }
 
                return m_Eccentricity;
            }
        }
    }
}
