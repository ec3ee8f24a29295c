/*
 * Immutable value holding one scan position: its ID, its matrix position, an XY target in slide
 * millimetres, a Z value in micrometres and a position in real scan coordinates.
 */
using System;
using System.Drawing;
using CYVELIA.LORROLIO;
using CYVELIA.Lib.Logging;
using CYVELIA.SVReader.RackClasses;

namespace SelviRel.Imager
{
    public struct SVScanRouteItem
    {
        /// <summary>
        /// Chaining to this() zeroes every field first, so the struct constructor may then call the
        /// private auto-property setters.
        /// </summary>
        public SVScanRouteItem(int id, Point matrixPos, PointF xyPosInSlideCoordsMm, double zPosUm, PointF posInRealScanCoordMm)
            : this()
        {
            ID = id;
            MatrixPos = matrixPos;
            XYPosInSlideCoordsMm = xyPosInSlideCoordsMm;
            ZPosUm = zPosUm;
            PosInRealScanCoordMm = posInRealScanCoordMm;
        }

        public int ID { get; private set; }
        public Point MatrixPos { get; private set; }

        public PointF XYPosInSlideCoordsMm { get; private set; }
        public Double ZPosUm { get; private set; }
        public PointF PosInRealScanCoordMm { get; private set; }
    }
}
