/*
 * Delegate type for UserIGOOMove handlers: they get the host as sender plus the move data.
 */
namespace AxSVImageDispXLib
{
    public delegate void _DSVImageDispXEvents_UserIGOOMoveEventHandler(object sender, _DSVImageDispXEvents_UserIGOOMoveEvent e);
}
