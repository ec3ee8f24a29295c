/*
 * Sets up TraceTool's main window trace to also write an XML log file, with the path chosen from
 * the given name or a dated default. A missing or relative name is resolved against the
 * application base directory, and the target folder is created if absent.
 */
using System;
using TraceTool;
using System.IO;

namespace CYVELIA.Lib.Logging.TraceTool
{
    public class SVTraceToolFileLogger : SVTraceToolLogger
    {
        public SVTraceToolFileLogger()
        {

            // These settings go to the static TTrace, so they affect all TraceTool logging in the
            // process, not just this instance.
            TTrace.WinTrace.SetLogFile(CreateFileName(null), 4);
            TTrace.Options.SendMode = (SendMode)3;

        }

        public SVTraceToolFileLogger(string fileName)
        {

            TTrace.WinTrace.SetLogFile(CreateFileName(fileName), 4);
            TTrace.Options.SendMode = (SendMode)3;

        }


        private string CreateFileName(string fileName)
        {

            if (fileName == null)
            {
                // The default name is Log_ plus the current date as year_month_day and an .xml
                // extension, so one file is used per day.
                fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log_" + DateTime.Now.ToString("yyyy_MM_dd") + ".xml");
            }

            //Check if not an absolute path
            if (!Path.IsPathRooted(fileName))
            {
                fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            }

            string folder = Path.GetDirectoryName(fileName);

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }


            return fileName;
        }
    }
}
