using System;
using System.Reflection;
using log4net;

namespace CYVELIA.Lib.Logging
{
    /// <summary>
    /// Singleton wrapper for log4net to easily log messages
    /// </summary>
    public static class SVLogger
    {
        private static readonly ILog Log;

        static SVLogger()
        {
            // configuration occurs in startup code of main assembly
            Log = log4net.LogManager.GetLogger(Assembly.GetCallingAssembly(), "SVLogger");
        }

        /// <summary>
        /// Check if logging is enabled for level "debug"
        /// </summary>
        public static bool IsDebugEnabled
        {
            get { return Log.IsDebugEnabled; }
        }
        
        /// <summary>
        /// Log a message with the level "debug"
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="ex">Exception</param>
        public static void Debug(string message, Exception ex = null)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(message, ex);
            }
        }
        
        /// <summary>
        /// Log a message with the level "info"
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="ex">Exception</param>
        public static void Info(string message, Exception ex = null)
        {
            if (Log.IsInfoEnabled)
            {
                Log.Info(message, ex);
            }
        }

        /// <summary>
        /// Log a message with the level "warn"
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="ex">Exception</param>
        public static void Warn(string message, Exception ex = null)
        {
            if (Log.IsWarnEnabled) 
            {
                Log.Warn(message, ex);
            }
        }

        /// <summary>
        /// Log a message with the level "warn"
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="ex">Exception</param>
        public static void Warning(string message, Exception ex = null)
        {
            Warn(message, ex);
        }

        /// <summary>
        /// Log a message with the level "error"
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="ex">Exception</param>
        public static void Error(string message, Exception ex = null)
        {
            if (Log.IsErrorEnabled) 
            {
                Log.Error(message, ex);
            }
        }

        /// <summary>
        /// Log a message with the level "fatal"
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="ex">Exception</param>
        public static void Fatal(string message, Exception ex = null)
        {
            if (Log.IsFatalEnabled) 
            {
                Log.Fatal(message, ex);
            }
        }

    }
}
