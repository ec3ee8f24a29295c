/*
 * Delegate type for IGOOInteraction handlers: they get the host as sender plus action data.
 */
namespace AxSVImageDispXLib
{
    public delegate void _DSVImageDispXEvents_IGOOInteractionEventHandler(object sender, _DSVImageDispXEvents_IGOOInteractionEvent e);
}
