/*
 * Holds the data from the control's UserIGOODraw callback as public fields: the int id, the int
 * hDC, a reference point, and separate X and Y zoom doubles. It also holds hPrivate, the int that
 * also appears as an AddUserIGOO argument.
 */
namespace AxSVImageDispXLib
{
    public class _DSVImageDispXEvents_UserIGOODrawEvent
    {
        public int lID;
        public int hDC;
        public int refPtX;
        public int refPtY;
        public double dZoomX;
        public double dZoomY;
        public int hPrivate;

        public _DSVImageDispXEvents_UserIGOODrawEvent(int lID, int hDC, int refPtX, int refPtY, double dZoomX, double dZoomY, int hPrivate)
        {
            this.lID = lID;
            this.hDC = hDC;
            this.refPtX = refPtX;
            this.refPtY = refPtY;
            this.dZoomX = dZoomX;
            this.dZoomY = dZoomY;
            this.hPrivate = hPrivate;
        }
    }
}
