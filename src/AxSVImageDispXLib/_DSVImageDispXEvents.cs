/*
 * Delegate type for Exception handlers: they get the host as sender plus the error data.
 */
namespace AxSVImageDispXLib
{
    public delegate void _DSVImageDispXEvents_ExceptionEventHandler(object sender, _DSVImageDispXEvents_ExceptionEvent e);
}
