/*
 * Delegate type for MouseClickEvent handlers: they get the host as sender plus the click data.
 */
namespace AxSVImageDispXLib
{
    public delegate void _DSVImageDispXEvents_MouseClickEventHandler(object sender, _DSVImageDispXEvents_MouseClickEvent e);
}
