/*
 * Delegate type for UserIGOODraw handlers: they get the host as sender plus the drawing data.
 */
namespace AxSVImageDispXLib
{
    public delegate void _DSVImageDispXEvents_UserIGOODrawEventHandler(object sender, _DSVImageDispXEvents_UserIGOODrawEvent e);
}
