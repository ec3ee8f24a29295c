/*
 * Holds the click data from the control's MouseClick callback as five public int fields. It keeps
 * the mouse position and the image position separately, so handlers can use either one without
 * converting between them.
 */
namespace AxSVImageDispXLib
{
    public class _DSVImageDispXEvents_MouseClickEvent
    {
        public int lMouseAction;
        public int lMousePosX;
        public int lMousePosY;
        public int lImgPosX;
        public int lImgPosY;

        public _DSVImageDispXEvents_MouseClickEvent(int lMouseAction, int lMousePosX, int lMousePosY, int lImgPosX, int lImgPosY)
        {
            this.lMouseAction = lMouseAction;
            this.lMousePosX = lMousePosX;
            this.lMousePosY = lMousePosY;
            this.lImgPosX = lImgPosX;
            this.lImgPosY = lImgPosY;
        }
    }
}
