/*
 * Writes each log message to System.Diagnostics.Trace as one line, tagged with the ArrayReader
 * source and a level prefix.
 */
using CYVELIA.Hal.Interfaces;

namespace CYVELIA.Hal.ArrayReader
{
    class LogDebugOutput : ILog
    {
        public void Log(LogLevel level, string message)
        {
            // Levels other than Error, Warning and Info keep this empty prefix, giving
            // "ArrayReader: [] message".
            string strPrefix = "";
            switch (level)
            {
                case LogLevel.Error:
                    strPrefix = "Error";
                    break;
                case LogLevel.Warning:
                    strPrefix = "Warning";
                    break;
                case LogLevel.Info:
                    strPrefix = "Info";
                    break;
            }
            string str = string.Format("ArrayReader: [{0}] {1}", strPrefix, message);
            System.Diagnostics.Trace.WriteLine(str);
        }
    }
}
