/*
 * Routes ISVLog calls to TraceTool's Debug, Warning and Error channels, chosen by level. Message
 * and Debug share the Debug channel, Fatal has no channel of its own and goes to Error, and any
 * other level falls back to Debug. The three methods differ only in payload: Log sends text,
 * LogValue sends a value, and LogObject sends an object for inspection.
 */
using CYVELIA.Lib;
using System;
using TraceTool;

namespace CYVELIA.Lib.Logging.TraceTool
{
    public class SVTraceToolLogger : ISVLog
    {
        #region ISVLog Members

        /// <summary>
        /// The time argument is discarded; only level, message and item are forwarded.
        /// </summary>
        public void Log(DateTime time, eSVLogLevel level, string message, object item)
        {
            this.Log(level, message, item);
        }

        public void Log(eSVLogLevel logLevel, string message, object obj = null)
        {
            // Only a string object is passed on as the second text. Any other object, such as an
            // int 5, is dropped and parameter stays null.
            string parameter = obj != null && obj is string ? obj.ToString() : null;

            switch (logLevel)
            {
                case eSVLogLevel.Message:
                    TTrace.Debug.Send(message, parameter);
                    break;
                case eSVLogLevel.Debug:
                    TTrace.Debug.Send(message, parameter);
                    break;
                case eSVLogLevel.Warning:
                    TTrace.Warning.Send(message, parameter);
                    break;
                case eSVLogLevel.Error:
                    TTrace.Error.Send(message, parameter);
                    break;
                case eSVLogLevel.Fatal:
                    TTrace.Error.Send(message, parameter);
                    break;
                default:
                    TTrace.Debug.Send(message, parameter);
                    break;
            }
        }

        public void LogValue(eSVLogLevel logLevel, string message, object obj)
        {
            switch (logLevel)
            {
                case eSVLogLevel.Message:
                    TTrace.Debug.SendValue(message, obj);
                    break;
                case eSVLogLevel.Debug:
                    TTrace.Debug.SendValue(message, obj);
                    break;
                case eSVLogLevel.Warning:
                    TTrace.Warning.SendValue(message, obj);
                    break;
                case eSVLogLevel.Error:
                    TTrace.Error.SendValue(message, obj);
                    break;
                case eSVLogLevel.Fatal:
                    TTrace.Error.SendValue(message, obj);
                    break;
                default:
                    // For an unlisted level the value is not sent; only the message text goes to
                    // Debug.
                    TTrace.Debug.Send(message);
                    break;
            }
        }

        public void LogObject(eSVLogLevel logLevel, string message, object obj)
        {
            switch (logLevel)
            {
                case eSVLogLevel.Message:
                    TTrace.Debug.SendObject(message, obj);
                    break;
                case eSVLogLevel.Debug:
                    TTrace.Debug.SendObject(message, obj);
                    break;
                case eSVLogLevel.Warning:
                    TTrace.Warning.SendObject(message, obj);
                    break;
                case eSVLogLevel.Error:
                    TTrace.Error.SendObject(message, obj);
                    break;
                case eSVLogLevel.Fatal:
                    TTrace.Error.SendObject(message, obj);
                    break;
                default:
                    // As in LogValue, an unlisted level sends just the message, and obj is lost.
                    TTrace.Debug.Send(message);
                    break;
            }
        }

        #endregion
    }
}
