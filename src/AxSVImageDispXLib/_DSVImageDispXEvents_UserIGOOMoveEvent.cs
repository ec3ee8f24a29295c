/*
 * Holds the data from the control's UserIGOOMove callback: the id, the point index, the new
 * position as doubles, and the hPrivate int, all as public fields.
 */
namespace AxSVImageDispXLib
{
    public class _DSVImageDispXEvents_UserIGOOMoveEvent
    {
        public int lID;
        public int lPtIdx;
        public double dNewPosX;
        public double dNewPosY;
        public int hPrivate;

        public _DSVImageDispXEvents_UserIGOOMoveEvent(int lID, int lPtIdx, double dNewPosX, double dNewPosY, int hPrivate)
        {
            this.lID = lID;
            this.lPtIdx = lPtIdx;
            this.dNewPosX = dNewPosX;
            this.dNewPosY = dNewPosY;
            this.hPrivate = hPrivate;
        }
    }
}
