// Example: one window hosting the controls that no program of the tree hosts.
//   Axes:    the axes panel (005 AxesControlGUI) on virtual axes, or on TMC axes over a serial
//            port (e.g. the TMC stand-in: DeviceStandIns.exe tmc --pty ./COM5, address COM5).
//   Devices: the camera device list (042 SVDeviceManagerControl).
//   Camera:  the capabilities (039 SVCameraCapsControl) of a virtual camera, and a diagram (043
//            SVDiagramControl) of the grey values of a snap from it.
// Usage: mono ControlsExample.exe [SVVirtualAxesControl|SVTMCAxesControl ADDRESS]
using System;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.Hal.ArrayReader.GUI;
using CYVELIA.Imaging;
using CYVELIA.LORROLIO;

namespace CYVELIA.Examples
{
    internal class ControlsExample : Form
    {
        private readonly CSVCamera m_camera = new CSVCamera();
        private readonly SVDiagramControl m_diagram = new SVDiagramControl();
        private readonly SVDiagramDataSerie m_histogram = new SVDiagramDataSerie("grey values", Color.Blue);

        private ControlsExample(string[] args)
        {
            Text = "Controls example";
            Size = new Size(900, 800);
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            Controls.Add(tabs);

            AxesControlGUI axes = new AxesControlGUI { Dock = DockStyle.Fill };
            tabs.TabPages.Add(Page("Axes", axes));
            SVDeviceManagerControl devices = new SVDeviceManagerControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(Page("Devices", devices));

            SVCameraCapsControl caps = new SVCameraCapsControl { Dock = DockStyle.Left, Width = 340 };
            Button snap = new Button { Text = "Snap", Dock = DockStyle.Top };
            m_diagram.Dock = DockStyle.Fill;
            m_diagram.DataPool.Add(m_histogram);
            TabPage camera = Page("Camera", m_diagram);
            camera.Controls.Add(snap);
            camera.Controls.Add(caps);
            tabs.TabPages.Add(camera);

            m_camera.EvFrameCaptured += OnFrame;
            m_camera.Open(CSVDeviceInfo.CreateVirtualDevice("VirtualCamera1"), "");
            caps.Camera = m_camera;
            snap.Click += (s, e) => m_camera.StartSnap();

            devices.Scan();
            if (args.Length > 0)
                axes.ConnectDevice(args[0], "PC", args.Length > 1 ? args[1] : "");
        }

        private static TabPage Page(string title, Control content)
        {
            TabPage page = new TabPage(title);
            page.Controls.Add(content);
            return page;
        }

        private void OnFrame(CSVCamera camera, CSVEventFrameCaptured e)
        {
            CSVImage image;
            camera.GetImage(ref e, out image);
            int[] values;
            using (image)
            using (CSVImageROI roi = image.GetROI())
            using (SVIPHistogram histogram = SVIPHistogram.Create(roi, 1, 1))
                values = histogram.Values;
            BeginInvoke(new Action(() =>
            {
                m_histogram.SetValues(values);
                m_diagram.Update();
            }));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            m_camera.Close();
            base.OnFormClosed(e);
        }

        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new ControlsExample(args));
        }
    }
}
