using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using SVAPI = CYVELIA.LORROLIO;

namespace CYVELIA.Imaging {
    /// <summary>
    /// CSVBlob
    /// </summary>
    public abstract class CSVBlob : IDisposable {
        /// <summary>
        /// Moments
        /// </summary>
        protected class Moments {
            /// <summary>
            /// m00
            /// </summary>
            public double m00,
              /// <summary>
              /// m01
              /// </summary>
              m01,
              /// <summary>
              /// m02
              /// </summary>
              m02,
              /// <summary>
              /// m03
              /// </summary>
              m03,
              /// <summary>
              /// m10
              /// </summary>
              m10,
              /// <summary>
              /// m11
              /// </summary>
              m11,
              /// <summary>
              /// m12
              /// </summary>
              m12,
              /// <summary>
              /// m20
              /// </summary>
              m20,
              /// <summary>
              /// m21
              /// </summary>
              m21,
              /// <summary>
              /// m30
              /// </summary>
              m30;
        }

        /// <summary>
        /// CSVBlob Momente Hu class
        /// </summary>
        public class MomentsHu {
            /// <summary>
            /// Hu1
            /// </summary>
            public double Hu1,
              /// <summary>
              /// Hu2
              /// </summary>
              Hu2,
              /// <summary>
              /// Hu3
              /// </summary>
              Hu3,
              /// <summary>
              /// Hu4
              /// </summary>
              Hu4,
              /// <summary>
              /// Hu5
              /// </summary>
              Hu5,
              /// <summary>
              /// Hu6
              /// </summary>
              Hu6,
              /// <summary>
              /// Hu7
              /// </summary>
              Hu7;
        }

        /// <summary>
        /// ID
        /// </summary>
        protected string m_Id;

        /// <summary>
        /// Ferret
        /// </summary>
        protected ValueType m_Ferret;
        /// <summary>
        /// Position
        /// </summary>
        protected ValueType m_Position;
        /// <summary>
        /// Center
        /// </summary>
        protected ValueType m_Center;
        /// <summary>
        /// Area
        /// </summary>
        protected double m_Area,
      /// <summary>
      /// Circumference
      /// </summary>
      m_Circumference,
      /// <summary>
      /// Compactness
      /// </summary>
      m_Compactness,
      /// <summary>
      /// Eccentricity
      /// </summary>
      m_Eccentricity;

        /// <summary>
        /// Moments
        /// </summary>
        protected readonly Moments m_M = new Moments();
        /// <summary>
        /// Moments
        /// </summary>
        protected readonly Moments m_Mu = new Moments();
        /// <summary>
        /// Moments
        /// </summary>
        protected readonly Moments m_Eta = new Moments();

        /// <summary>
        /// HuMoments
        /// </summary>
        protected MomentsHu m_MomentsHu;

        /// <summary>
        /// EigenValues
        /// </summary>
        protected ValueType m_EigenValues,
      /// <summary>
      /// EigenVector
      /// </summary>
      m_EigenVector,
      /// <summary>
      /// CenterOfGravity
      /// </summary>
      m_CenterOfGravity;

        /// <summary>
        /// CSVBlob
        /// </summary>        
        public CSVBlob() {
            // Every scalar starts at zero or empty, but the moment sets, the Hu moments, the eigen
            // values and the eigenvector are left as set by their declarations.
            m_Id = string.Empty;
            // The ValueType fields hold boxed System.Drawing values, so callers have to unbox them
            // to the matching Point, PointF or Rectangle type.
            m_Position = System.Drawing.Point.Empty;
            m_Center = System.Drawing.PointF.Empty;
            // Ferret holds a Rectangle, unlike Position (Point) and Center (PointF).
            m_Ferret = System.Drawing.Rectangle.Empty;
            m_Area = 0;
            m_Circumference = 0;
            m_Compactness = 0;
            m_Eccentricity = 0;
            m_CenterOfGravity = System.Drawing.PointF.Empty;
        }

        #region Properties
        /// <summary>
        /// Blob Id
        /// </summary>
        public virtual string Id {
            get { return m_Id; }
        }

        /// <summary>
        /// Blob Position
        /// </summary>
        public virtual ValueType Position {
            get { return m_Position; }
        }

        /// <summary>
        /// Blob Center
        /// </summary>
        public virtual ValueType Center {
            get { return m_Center; }
        }

        /// <summary>
        /// Blob Center of Gravity
        /// </summary>
        public virtual ValueType CenterOfGravity {
            get { return m_CenterOfGravity; }
        }

        /// <summary>
        /// Blob Ferret
        /// </summary>
        public virtual ValueType Ferret {
            get { return m_Ferret; }
        }

        /// <summary>
        /// Blob area
        /// </summary>
        public virtual double Area {
            get { return m_Area; }
        }

        /// <summary>
        /// Blob circumference
        /// </summary>
        public virtual double Circumference {
            get { return m_Circumference; }
        }

        /// <summary>
        /// Blob compactness
        /// </summary>
        public virtual double Compactness {
            get { return m_Compactness; }
        }

        /// <summary>
        /// Blob Hu Moments
        /// </summary>
        public virtual MomentsHu HuMoments {
            // This returns null until a derived class assigns m_MomentsHu; the base class never
            // creates it.
            get { return m_MomentsHu; }
        }

        /// <summary>
        /// Blob Eigenvector
        /// </summary>
        public virtual ValueType EigenVector {
            // This returns null unless a derived class sets m_EigenVector, since the constructor
            // never assigns it.
            get { return m_EigenVector; }
        }

        /// <summary>
        /// Blob Eccentricity
        /// </summary>
        public virtual double Eccentricity {
            get { return m_Eccentricity; }
        }

        /// <summary>
        /// Blob contour. Point2D[]
        /// </summary>
        /// <returns>Blob contour is null if not supported</returns>
        public abstract ValueType[] GetContour();

        /// <summary>
        /// Returns smallest possible blob mask
        /// </summary>
        /// <returns>Blob mask is null if not supported</returns>
        public abstract SVAPI.CSVImage GetMask();
        #endregion Properties

        #region IDisposable Members

        /// <summary>
        /// Destruct blob
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
        }

        /// <summary>
        /// Destruct blob
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Members
    }

    /// <summary>
    /// CSVBlobCircle
    /// </summary>
    public partial class CSVBlobCircle : CSVBlob {
        /// <summary>
        /// Blob contour
        /// </summary>
        /// <returns>Blob outline is null if not supported</returns>
        public override ValueType[] GetContour() {
            // Circle blobs carry no contour points, so this always returns null.
            return null;
        }

        /// <summary>
        /// Blob outline Eccentricity
        /// </summary>
        public override double Eccentricity {
            get {
                // Eccentricity is fixed at 0 for a circle, and m_Eccentricity is ignored.
                return 0;
            }
        }
    }
}
