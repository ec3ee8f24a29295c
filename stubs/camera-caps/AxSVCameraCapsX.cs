// Stand-in for the camera capabilities ActiveX control (006 AxSVCameraCapsXLib.AxSVCameraCapsX,
// an AxHost that Mono cannot show), with the members 039 SVCameraCapsControl uses: a managed
// control that lists the capabilities of the camera whose handle it is given (name, id, current
// value), read through the camera SDK.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CYVELIA.LORROLIO;

namespace AxSVCameraCapsXLib
{
    public class AxSVCameraCapsX : UserControl, ISupportInitialize
    {
        private const int MaxCapId = 4096;
        private readonly ListView m_list = new ListView();
        private long m_hCamera;

        public AxSVCameraCapsX()
        {
            m_list.Dock = DockStyle.Fill;
            m_list.View = View.Details;
            m_list.FullRowSelect = true;
            m_list.Columns.Add("Capability", 150);
            m_list.Columns.Add("ID", 50);
            m_list.Columns.Add("Value", 130);
            Controls.Add(m_list);
        }

        /// <summary>The saved state of the ActiveX control; the stand-in keeps none.</summary>
        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>Shows the capabilities of the camera with this handle; 0 clears the list.</summary>
        public virtual void AssignCamera32(int hCamera)
        {
            m_hCamera = hCamera;
            UpdateCtrl();
        }

        public virtual unsafe void UpdateCtrl()
        {
            m_list.BeginUpdate();
            m_list.Items.Clear();
            for (int id = 0; m_hCamera != 0 && id < MaxCapId; id++)
            {
                bool supported;
                SSVCapBase* pCap;
                if (Module1.SVCAM_IsCapSupported(m_hCamera, id, out supported) != Module1.SV_OK || !supported
                    || Module1.SVCAM_GetCap(m_hCamera, id, out pCap) != Module1.SV_OK)
                    continue;
                try
                {
                    CSVCameraCap cap = CSVCameraCapFactory.CreateCapObject(pCap);
                    m_list.Items.Add(new ListViewItem(new[] { cap.Name, id.ToString(), Convert.ToString(cap.Current) }));
                }
                finally
                {
                    CSVCameraCapFactory.ReleaseCapStruct(&pCap);
                }
            }
            m_list.EndUpdate();
        }
    }
}
