/*
 * Event data for an aborted mode. It carries no values.
 */
namespace CYVELIA.SVReader.Utils.Mode
{
    public class ModeAbortedEventArgs : System.EventArgs
    {
        public ModeAbortedEventArgs()
        {
        }
    }
}
