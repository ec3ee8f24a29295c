/*
 * Holds one target stage position for the array reader: an ID, X and Y in millimetres, Z in
 * micrometres and a flag for using autofocus for Z. Values are fixed at construction through
 * private setters, and the finer-unit properties are derived on each read.
 */
using System.Drawing;

namespace CYVELIA.SVReader
{
    public class ArrayReaderXYZPos
    {
        /// <summary>
        /// Set to ushort.MaxValue (65535) by the static constructor; the parameterless constructor
        /// gives a new position this ID.
        /// </summary>
        public static ushort INVALID_ID;

        static ArrayReaderXYZPos()
        {
            INVALID_ID = ushort.MaxValue;
        }
        public ArrayReaderXYZPos()
        {
            ID = INVALID_ID;
            XPosMm = 0.0;
            YPosMm = 0.0;
            ZPosUm = 0.0;
            UseAFForZPos = false;
        }

        public ArrayReaderXYZPos(ushort id, PointF xyPoMm, double zPosUm, bool useAFForZ = false) :
            this(id, xyPoMm.X, xyPoMm.Y, zPosUm, useAFForZ)
        {
        }

        public ArrayReaderXYZPos(ushort id, double xPosMm, double yPosMm, double zPosUm, bool useAFForZ = false)
        {
            ID = id;
            XPosMm = xPosMm;
            YPosMm = yPosMm;
            ZPosUm = zPosUm;
            UseAFForZPos = useAFForZ;
        }

        public ushort ID { get; private set; }

        public PointF XYPosMm => new PointF((float)XPosMm, (float)YPosMm);
        public double XPosMm { get; private set; }

        public double YPosMm { get; private set; }

        public double ZPosUm { get; private set; }

        /// <summary>
        /// Converts millimetres to whole micrometres with Math.Round, which rounds midpoints to
        /// even: 1.2345 mm gives 1234.5, which becomes 1234.
        /// </summary>
        public int XPosUm => (int)System.Math.Round(XPosMm * 1000.0);

        public int YPosUm => (int)System.Math.Round(YPosMm * 1000.0);

        public int ZPosNm => (int)System.Math.Round(ZPosUm * 1000);

        public bool UseAFForZPos { get; private set; }

    }
}
