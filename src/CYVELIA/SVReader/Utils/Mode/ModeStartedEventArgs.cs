/*
 * Event data for a started mode. It carries no values.
 */
namespace CYVELIA.SVReader.Utils.Mode
{
    public class ModeStartedEventArgs : System.EventArgs
    {
        public ModeStartedEventArgs()
        {
        }
    }
}
