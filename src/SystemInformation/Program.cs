/*
 * Entry point that sets up a log file and then runs the calibration data manager form on an STA
 * thread until it closes.
 */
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
            // Logging is configured before any form is created.
            CYVELIA.Lib.Logging.SVLogger.ConfigureFile("CalibDataManager.log");
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new CalibDataManagerApp());
        }
    }
}
