/*
 * Converts single coordinates and rectangles between reader coordinates and stage axis
 * coordinates, using one independent linear transform per axis built in the constructor from that
 * axis' reference position and inverted flag. X, Y and Z apply the forward transform and the Inv
 * methods apply the reverse. Area and AreaInv build on the X and Y methods only, and read the
 * stored config again to choose the origin corner.
 */
using System;
using CYVELIA.SVLib;
using Valrarix.BeldaRo;
using Linear1dTransform = CYVELIA.SVLib.Linear1dTransform;
using System.Drawing;
using CYVELIA.Lib.Logging;


namespace CYVELIA.Hal.ArrayReader
{
    /// <summary>
    /// Maps reader coordinates to stage axis coordinates per axis. Each transform is fixed when the
    /// object is built, so later config edits need a new instance.
    /// </summary>
    public class ReaderCoordTransformation : CYVELIA.Hal.Interfaces.IReaderCoordTransformation
    {
	    #region constructor/destructor
        public ReaderCoordTransformation(ReaderCoordTransformationConfig config)
	    {
            // A null config is rejected up front, because every axis takes its settings from it.
            if (config == null)
                throw new SVException("Coordinate transformation configuration can't be null");
            m_transformationConfig = config;
            SVLogger.Debug(string.Format("AxisTransformationConfig: AxisX.ReferencePosMm={0}; AxisY.ReferencePosMm={1}; AxisZ.ReferencePosMm={2}",
                config.AxisX.ReferencePosMm, config.AxisY.ReferencePosMm, config.AxisZ.ReferencePosMm));
            // An inverted axis uses the reference as the offset with factor -1. A normal axis uses
            // the negated reference with factor +1.
            if (m_transformationConfig.AxisX.Inverted == true)
            {
                m_tx = new Linear1dTransform(0, m_transformationConfig.AxisX.ReferencePosMm, -1.0);
            }
            else
            {
                m_tx = new Linear1dTransform(0, -m_transformationConfig.AxisX.ReferencePosMm, +1.0);

            }

            // Y follows the same rule as X, with its own reference position and flag.
            if (m_transformationConfig.AxisY.Inverted == true)
            {
                m_ty = new Linear1dTransform(0, m_transformationConfig.AxisY.ReferencePosMm, -1.0);
            }
            else
            {
                m_ty = new Linear1dTransform(0, -m_transformationConfig.AxisY.ReferencePosMm, +1.0);
            }

            // Z is built the same way but is used only by Z and ZInv, never by the rectangle
            // methods.
            if (m_transformationConfig.AxisZ.Inverted == true)
            {
                m_tz = new Linear1dTransform(0, m_transformationConfig.AxisZ.ReferencePosMm, -1.0);
            }
            else
            {
                m_tz = new Linear1dTransform(0, -m_transformationConfig.AxisZ.ReferencePosMm, +1.0);
            }
	    }
	    #endregion constructor/destructor

        #region methods
        /// <summary>
        /// Forward mapping of one X value through the transform from the constructor, with no range
        /// check.
        /// </summary>
        public double X(double x)
        {
            return m_tx.Transform(x);
        }

        /// <summary>
        /// Maps an axis value back to reader X with the inverse of the same transform.
        /// </summary>
        public double XInv(double x)
        {
            return m_tx.InvTransform(x);
        }

        public double Y(double y)
        {
            return m_ty.Transform(y);
        }

        public double YInv(double y)
        {
            return m_ty.InvTransform(y);
        }

        public double Z(double z)
        {
            return m_tz.Transform(z);
        }

        public double ZInv(double z)
        {
            return m_tz.InvTransform(z);
        }

        /// <summary>
        /// Inverting an axis swaps which edge is the minimum. The inverted axis takes the
        /// transformed far edge as the origin, so the width and height stay positive.
        /// </summary>
        public RectangleF Area(RectangleF area)
        {
            // Example: with X inverted, if X maps Left 10 to 90 and Right 30 to 70, then x1 = 90
            // and x2 = 70, so the rectangle starts at 70 with width 20.
            float x1 = (float)X(area.Left);
            float x2 = (float)X(area.Right);
            float y1 = (float)Y(area.Top);
            float y2 = (float)Y(area.Bottom);
            // Results are narrowed from double to float to fit RectangleF.
            return new RectangleF(
                m_transformationConfig.AxisX.Inverted ? x2 : x1,
                m_transformationConfig.AxisY.Inverted ? y2 : y1,
                Math.Abs(x1 - x2),
                Math.Abs(y1 - y2));
        }

        /// <summary>
        /// Mirrors Area with the inverse transforms. The corner is still chosen from the inverted
        /// flags, because inversion swaps the edges on the way back too.
        /// </summary>
        public RectangleF AreaInv(RectangleF area)
        {
            float x1 = (float)XInv(area.Left);
            float x2 = (float)XInv(area.Right);
            float y1 = (float)YInv(area.Top);
            float y2 = (float)YInv(area.Bottom);
            return new RectangleF(
                m_transformationConfig.AxisX.Inverted ? x2 : x1, 
                m_transformationConfig.AxisY.Inverted ? y2 : y1, 
                Math.Abs(x1 - x2), 
                Math.Abs(y1 - y2));
        }
        #endregion methods
      
        #region private members
        /// <summary>
        /// Both branches for each axis assign its transform, so all three are non-null once the
        /// constructor returns.
        /// </summary>
        private Linear1dTransform m_tx = null;
        private Linear1dTransform m_ty = null;
        private Linear1dTransform m_tz = null;
        /// <summary>
        /// Kept for the inverted flags that Area and AreaInv read.
        /// </summary>
        private ReaderCoordTransformationConfig m_transformationConfig = null;
        #endregion private members
    }
}
