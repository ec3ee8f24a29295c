using System;
using System.Threading;
using CYVELIA.Lib.Logging;


namespace CYVELIA.SVLib
{
    public static class Threading
    {
        public static string GetInformation()
        {
            // The OS thread ID is logged next to the managed ID because the two differ and native
            // tools show the former.
            int id = AppDomain.GetCurrentThreadId();
            Thread thread = Thread.CurrentThread;
            return string.Format("Thread [{0}],  Thread ID: {1}, ManagedThread ID: {2}, Background: {3}, Thread Pool: {4}",
                                      thread.Name, id, thread.ManagedThreadId,
                                      thread.IsBackground, thread.IsThreadPoolThread);
        }

        /// <summary>
        /// Log debug information about the current thread.
        /// Should be called often to track thread activity.
        /// </summary>
        /// <param name="prefixInfo">additional info for logging. Should be unique.</param>
        public static void LogDebugInformation(string prefixInfo = null)
        {
            // Checked first so the formatting cost is skipped when debug logging is off.
            if (SVLogger.IsDebugEnabled)
            {
                try
                {
                    string message = GetInformation();
                    if (!string.IsNullOrEmpty(prefixInfo))
                    {
                        message = prefixInfo + " " + message;
                    }
                    SVLogger.Debug(message);
                }
                catch { }
            }
        }
    }
}
