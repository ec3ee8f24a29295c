using System.Drawing;
using System.Windows.Forms;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Utils
{
    /// <summary>
    /// Shows one splash form at a time (program start, tray moves) with a status text.
    /// </summary>
    public static class Splasher
    {
        private static Form s_splash;

        public static void Show(Form splash)
        {
            Close();
            s_splash = splash;
            splash.Show();
            splash.Refresh();
        }

        public static string Status
        {
            set
            {
                var splash = s_splash as ISplashForm;
                if (splash != null)
                {
                    s_splash.InvokeIfRequired(() => splash.SetStatusInfo(value));
                }
            }
        }

        public static void Close()
        {
            Form splash = s_splash;
            s_splash = null;
            if (splash != null && !splash.IsDisposed)
            {
                splash.InvokeIfRequired(() => splash.Close());
            }
        }
    }

    /// <summary>
    /// A small borderless form with a status line, shown while the program starts.
    /// </summary>
    public class SplashForm : Form, ISplashForm
    {
        private readonly Label _status;

        public SplashForm()
        {
            _status = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "Starting ..." };
            Controls.Add(_status);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Size = new Size(320, 120);
        }

        public void SetStatusInfo(string newStatusInfo)
        {
            _status.Text = newStatusInfo;
            _status.Refresh();
        }
    }

    /// <summary>
    /// The splash shown while the tray opens or closes; the start page sets its text.
    /// </summary>
    public class DlgTrayOpeningClosing : SplashForm
    {
        public DlgTrayOpeningClosing()
        {
            Text = "Tray";
            SetStatusInfo("Tray ...");
        }
    }
}
