using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CYVELIA.AR.Remote.Base.Remoting;
using CYVELIA.AR.Remote.Server;
using CYVELIA.Lib.Logging;
using CYVELIA.SVLib;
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
                var arRemote = new AppConfig.RemoteControlConfig(
                    new SVXMLConfigFile(Path.Combine(appConfig.ConfigPath, "App.svcfg"), "AppConfig") { XmlPath = "ARRemote" });
                var arRemoteServer = StartARRemote(arRemote.Interface, arRemote.Port, systemConfig, reader);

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
                if (arRemoteServer != null)
                {
                    arRemoteServer.Stop();
                }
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
        /// The AR remote server (032 over .NET Remoting) on ip:port (App.svcfg's section ARRemote);
        /// the program runs on without it when it cannot start (logged).
        /// </summary>
        internal static RemoteServer StartARRemote(string ip, int port, SystemConfig systemConfig, Controller.SVReader reader)
        {
            try
            {
                var server = new RemoteServer(new ArrayreaderRemote(reader, systemConfig),
                    () => new ScanMode(reader, systemConfig),
                    () => new SetupMode(systemConfig),
                    () => new LibraryMode(systemConfig));
                server.Start(ip, port);
                SVLogger.Info(string.Format("AR remote server on {0}:{1}", ip, port));
                return server;
            }
            catch (Exception ex)
            {
                SVLogger.Error(string.Format("AR remote server on {0}:{1} not started", ip, port), ex);
                return null;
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
