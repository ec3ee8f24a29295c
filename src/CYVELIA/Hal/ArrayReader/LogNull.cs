using CYVELIA.Hal.Interfaces;

namespace CYVELIA.Hal.ArrayReader
{
    /// <summary>
    /// Drop-in logger that discards every message, for when no output is wanted.
    /// </summary>
    class LogNull : ILog
    {
        public void Log(LogLevel level, string message)
        {
            //Do nothing at all
        }
    }
}
