using System;
using System.Windows.Forms;

namespace SystemInformation
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // SVLogger's configuration: a log file beside the program.
            log4net.Appender.FileAppender logFile = new log4net.Appender.FileAppender
            {
                File = "CalibDataManager.log",
                Layout = new log4net.Layout.PatternLayout("%date %-5level %logger - %message%newline")
            };
            logFile.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(logFile);
            Application.EnableVisualStyles();
            // Must run before any window is created in this application.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new CalibDataManagerApp());
        }
    }
}
