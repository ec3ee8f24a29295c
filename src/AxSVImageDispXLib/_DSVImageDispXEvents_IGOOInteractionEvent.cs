/*
 * Holds the int action code and int id from the control's IGOOInteraction event.
 */
namespace AxSVImageDispXLib
{
    public class _DSVImageDispXEvents_IGOOInteractionEvent
    {
        public int lAction;
        public int lID;

        public _DSVImageDispXEvents_IGOOInteractionEvent(int lAction, int lID)
        {
            this.lAction = lAction;
            this.lID = lID;
        }
    }
}
