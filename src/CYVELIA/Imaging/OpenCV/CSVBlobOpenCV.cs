using System;
using SVAPI = CYVELIA.LORROLIO;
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
        /// Native labelling result (label image, blob measures and contour polygons of the
        /// OpenCV shim) shared by every CSVBlobOpenCV built from this result.
        /// </summary>
        protected IntPtr m_labels;
        protected List<CSVBlob> m_blobList;

        /// <summary>
        /// Takes over a labelling handle of the shim and builds one blob for each of its count
        /// blobs, in label order.
        /// </summary>
        internal SVBlobberResultOpenCV(IntPtr labels, int count)
        {
            m_labels = labels;
            m_blobList = new List<CSVBlob>(count);
            for (int i = 0; i < count; i++)
                m_blobList.Add(new CSVBlobOpenCV(this, i));
        }

        /// <summary>
        /// Frees the native labelling result; the blobs keep their measures and contours.
        /// </summary>
        private void Cleanup()
        {
            IntPtr labels = m_labels;
            m_labels = IntPtr.Zero;
            if (labels != IntPtr.Zero)
                SvCv.svcv_label_release(labels);
        }

        /// <summary>
        /// Measures of blob i as the shim computed them.
        /// </summary>
        internal SvCv.SvBlob GetCvBlob(int i)
        {
            SvCv.SvBlob blob;
            SvCv.Check(SvCv.svcv_label_get(m_labels, i, out blob));
            return blob;
        }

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
        /// Returns the native labelling handle held here (zero once disposed), not a copy.
        /// </summary>
        public IntPtr GetLabelImage()
        {
            return m_labels;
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
    /// A blob whose perimeter-based measures are computed on first use. Its measures and contour
    /// polygon are copied from the labelling result when the blob is made, so they stay valid
    /// after the result is disposed; only GetMask needs the result alive.
    /// </summary>
    public class CSVBlobOpenCV : CYVELIA.Imaging.CSVBlob, IDisposable
    {
        public CSVBlobOpenCV(SVBlobberResultOpenCV blobberResult, int label)
        {
            m_blobberResult = blobberResult;
            m_label = label;

            SvCv.SvBlob blob = blobberResult.GetCvBlob(label);
            m_cvBlob = blob;
            m_Id = label.ToString();
            m_Area = blob.Area;
            m_Ferret = new System.Drawing.Rectangle(blob.MinX, blob.MinY, blob.MaxX - blob.MinX + 1, blob.MaxY - blob.MinY + 1);
            m_Position = new System.Drawing.Point(blob.MinX, blob.MinY);
            m_Center = new System.Drawing.PointF((blob.MinX + blob.MaxX) * 0.5f, (blob.MinY + blob.MaxY) * 0.5f);
            m_CenterOfGravity = new System.Drawing.PointF((float)blob.Cx, (float)blob.Cy);
            m_M.m00 = blob.Area; m_M.m10 = blob.M10; m_M.m01 = blob.M01; m_M.m11 = blob.M11; m_M.m20 = blob.M20; m_M.m02 = blob.M02;
            m_Mu.m00 = blob.Area; m_Mu.m11 = blob.U11; m_Mu.m20 = blob.U20; m_Mu.m02 = blob.U02;
            m_Eta.m11 = blob.N11; m_Eta.m20 = blob.N20; m_Eta.m02 = blob.N02;
            m_MomentsHu = new MomentsHu();
            m_MomentsHu.Hu1 = blob.P1;
            m_MomentsHu.Hu2 = blob.P2;
            m_Circumference = blob.Perimeter;
            // Not computed yet (see Compactness and Eccentricity).
            m_Compactness = -1;
            m_Eccentricity = -1;

            int[] xy = new int[2 * Math.Max(blob.NPoly, 1)];
            int n = SvCv.svcv_label_polygon(blobberResult.GetLabelImage(), label, xy, blob.NPoly);
            m_cvContourPolygon = new System.Drawing.Point[n];
            for (int i = 0; i < n; i++)
                m_cvContourPolygon[i] = new System.Drawing.Point(xy[2 * i], xy[2 * i + 1]);
        }

        private void Release()
        {
            this.Cleanup();
        }

        private void Cleanup()
        {
            m_cvContourPolygon = null;
        }

        #region protected variables:
        protected SVBlobberResultOpenCV m_blobberResult;
        protected int m_label;
        internal SvCv.SvBlob m_cvBlob;
        /// <summary>Outer contour through the pixel centres, from the first raster pixel on.</summary>
        protected System.Drawing.Point[] m_cvContourPolygon;
        #endregion

        /// <summary>
        /// The outer contour polygon as System.Drawing.Point values.
        /// </summary>
        public override ValueType[] GetContour()
        {
            if (m_cvContourPolygon == null)
                return null;
            ValueType[] contour = new ValueType[m_cvContourPolygon.Length];
            for (int i = 0; i < contour.Length; i++)
                contour[i] = m_cvContourPolygon[i];
            return contour;
        }

        /// <summary>
        /// 8-bit mask of the Ferret box size, 255 on the blob's pixels; null once the labelling
        /// result is disposed.
        /// </summary>
        public override SVAPI.CSVImage GetMask()
        {
            if (m_blobberResult.GetLabelImage() == IntPtr.Zero)
                return null;
            System.Drawing.Rectangle box = (System.Drawing.Rectangle)m_Ferret;
            SVAPI.CSVImage mask = new SVAPI.CSVImage();
            mask.Create((uint)box.Width, (uint)box.Height, 8, 1, false);
            SvCv.SvImg dst = SvCv.From(mask);
            SvCv.Check(SvCv.svcv_label_mask(m_blobberResult.GetLabelImage(), m_label, ref dst));
            return mask;
        }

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
                    // The polygon perimeter was measured when the blob was labelled.
                    dCircumference = m_cvBlob.Perimeter;
                    m_Circumference = dCircumference;
                    // Perimeter squared over area gives about 4π ≈ 12.57 for a circle and
                    // 36²/100 = 12.96 for a 10×10 square (the polygon runs through the pixel
                    // centres). An area of 0 gives Infinity, or NaN when the perimeter is also 0.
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
                    SvCv.SvBlob blob = m_cvBlob;
                    SvCv.SvBlob* pBlob = &blob;
                    double dRDiff = pBlob->U20 - pBlob->U02;
                    double dRSum = pBlob->U20 + pBlob->U02;
                    // (4·u11² + (u20−u02)²)/(u20+u02)² is 0 for a round blob and nears 1 for a
                    // line. For example, u20=4, u02=1, u11=0 gives 9/25 = 0.36. If u20+u02 is 0,
                    // the result is NaN.
                    m_Eccentricity = (pBlob->U11 * 4 * pBlob->U11 + dRDiff * dRDiff) / (dRSum * dRSum);
                }
 
                return m_Eccentricity;
            }
        }
    }
}
