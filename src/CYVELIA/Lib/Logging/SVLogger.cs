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
        private static readonly ILog Logger;

        static SVLogger()
        {
            // configuration occurs in startup code of main assembly
            Logger = log4net.LogManager.GetLogger(Assembly.GetCallingAssembly(), "SVLogger");
        }

        /// <summary>
        /// Configure log4net to write to a log file beside the program
        /// </summary>
        /// <param name="file">Name of the log file</param>
        public static void ConfigureFile(string file)
        {
            log4net.Appender.FileAppender logFile = new log4net.Appender.FileAppender
            {
                File = file,
                Layout = new log4net.Layout.PatternLayout("%date %-5level %logger - %message%newline")
            };
            logFile.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(logFile);
        }

        /// <summary>
        /// Check if logging is enabled for level "debug"
        /// </summary>
        public static bool IsDebugEnabled
        {
            get { return Logger.IsDebugEnabled; }
        }
        
        /// <summary>
        /// Log a message with the level "debug"
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="ex">Exception</param>
        public static void Debug(string message, Exception ex = null)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug(message, ex);
            }
        }
        
        /// <summary>
        /// Log a message with the level "info"
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="ex">Exception</param>
        public static void Info(string message, Exception ex = null)
        {
            if (Logger.IsInfoEnabled)
            {
                Logger.Info(message, ex);
            }
        }

        /// <summary>
        /// Log a message with the level "warn"
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="ex">Exception</param>
        public static void Warn(string message, Exception ex = null)
        {
            if (Logger.IsWarnEnabled) 
            {
                Logger.Warn(message, ex);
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
            if (Logger.IsErrorEnabled) 
            {
                Logger.Error(message, ex);
            }
        }

        /// <summary>
        /// Log a message with the given level
        /// </summary>
        /// <param name="level">Level</param>
        /// <param name="message">Message</param>
        public static void Log(eSVLogLevel level, string message)
        {
            switch (level)
            {
                case eSVLogLevel.Warning:
                    Warn(message);
                    break;
                case eSVLogLevel.Error:
                    Error(message);
                    break;
                case eSVLogLevel.Fatal:
                    Fatal(message);
                    break;
                case eSVLogLevel.Information:
                    Info(message);
                    break;
                default:
                    Debug(message);
                    break;
            }
        }

        /// <summary>
        /// Log a message with the level "fatal"
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="ex">Exception</param>
        public static void Fatal(string message, Exception ex = null)
        {
            if (Logger.IsFatalEnabled) 
            {
                Logger.Fatal(message, ex);
            }
        }

    }
}
