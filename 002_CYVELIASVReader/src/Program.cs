using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CYVELIA.Lib.Logging;
using CYVELIA.SVReader.Controller;
using CYVELIA.SVReader.Utils;
using log4net.Appender;
using log4net.Layout;
using Valrarix.AppStd;
using Valrarix.ArrayReader.RemoteControl;

[assembly: InternalsVisibleTo("CYVELIA.Tests")]

namespace CYVELIA.SVReader
{
    /// <summary>
    /// The program start: settings, the licence notice, the reader core, the application
    /// controller, the remote control service and the main window.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main()
        {
            var paths = new Paths("ArrayReader", false);
            Directory.CreateDirectory(Path.Combine(paths.CommonAppDataPath, "Config"));
            ConfigureLogging(Path.Combine(paths.CommonAppDataPath, "Log", "SVReader.log"));
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                var appConfig = new AppConfig();
                if (!AcceptLicense(appConfig))
                {
                    SVLogger.Info("Licence notice declined: the program ends.");
                    return 1;
                }

                Splasher.Show(new SplashForm());
                var systemConfig = new SystemConfig(paths.CommonAppDataPath, paths.ResultDataPath);
                var reader = new Controller.SVReader(systemConfig);
                Globals.Reader = reader;
                var appController = new AppController(reader, systemConfig);
                ArrayReaderService.Start(systemConfig, reader, appConfig.RemoteControl.Interface,
                    appConfig.RemoteControl.Port, appConfig.RemoteControl.ExecutionTimeoutMs);

                var mainForm = new MainForm(reader, appController)
                {
                    FormBorderStyle = appConfig.BorderStyle,
                    WindowState = appConfig.WindowState
                };
                // The reader's events touch the window, so it starts once the window exists. The
                // start page shows what the initialized HAL offers, so it comes after the init.
                StartupFinishedHandlerEx initDone = null;
                initDone = err =>
                {
                    reader.OnInitDoneEx -= initDone;
                    appController.Startup(false);
                };
                reader.OnInitDoneEx += initDone;
                mainForm.Shown += (sender, e) => reader.Start(false);
                Application.Run(mainForm);
                return 0;
            }
            catch (Exception ex)
            {
                SVLogger.Fatal("SVReader", ex);
                MessageBox.Show(ex.ToString(), "SVReader");
                return 2;
            }
        }

        /// <summary>
        /// Shows the licence notice unless it was accepted for good (AutoCloseLicense); true only
        /// when the user accepts it (Decline, Esc or closing it ends the program).
        /// </summary>
        internal static bool AcceptLicense(AppConfig appConfig)
        {
            if (appConfig.AutoCloseLicense)
            {
                return true;
            }
            using (var form = new LicenseForm(appConfig, null, Path.Combine(appConfig.ConfigPath, "License.txt")))
            {
                return form.ShowDialog() == DialogResult.OK;
            }
        }

        private static void ConfigureLogging(string logFile)
        {
            var layout = new PatternLayout("%date [%thread] %-5level %message%newline%exception");
            layout.ActivateOptions();
            var appender = new RollingFileAppender
            {
                File = logFile,
                AppendToFile = true,
                Layout = layout,
                MaxSizeRollBackups = 5,
                MaximumFileSize = "10MB"
            };
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(appender);
        }
    }
}
