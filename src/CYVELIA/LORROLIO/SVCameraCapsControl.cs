using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CYVELIA.LORROLIO;

namespace CYVELIA.LORROLIO
{
    /// <summary>
    /// Object wrapper for ActiveX SVCameraCapsControl that can be used within the .Net Environment.
    /// </summary>
    public sealed class SVCameraCapsControl : UserControl
    {
        /// <summary>
        /// Contains all variables and objects required by the design interface.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// ActiveX Component that will be wrapped.
        /// </summary>
        private AxSVCameraCapsXLib.AxSVCameraCapsX m_CameraCapsX;

        /// <summary>
        /// Camera assigned to the control.
        /// </summary>
        private CSVCamera m_Camera;
        /// <summary>
        /// Releases the object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (m_Camera != null))
            {
                m_Camera.EvOpened -= new EventHandler(OnCameraOpened);
                m_Camera.EvClosing -= new EventHandler(OnCameraClosing);
                m_Camera = null;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer generated code. Do not alter the contents of this method using the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SVCameraCapsControl));
            this.m_CameraCapsX = new AxSVCameraCapsXLib.AxSVCameraCapsX();
            ((System.ComponentModel.ISupportInitialize)(this.m_CameraCapsX)).BeginInit();
            this.SuspendLayout();
            // 
            // m_CameraCapsX
            // 
            this.m_CameraCapsX.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_CameraCapsX.Enabled = true;
            this.m_CameraCapsX.Location = new System.Drawing.Point(0, 0);
            this.m_CameraCapsX.Name = "m_CameraCapsX";
            this.m_CameraCapsX.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("m_CameraCapsX.OcxState")));
            this.m_CameraCapsX.Size = new System.Drawing.Size(338, 390);
            this.m_CameraCapsX.TabIndex = 0;
            // 
            // SVCameraCapsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_CameraCapsX);
            this.Name = "SVCameraCapsControl";
            this.Size = new System.Drawing.Size(338, 390);
            ((System.ComponentModel.ISupportInitialize)(this.m_CameraCapsX)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SVCameraCapsControl"/> class.
        /// </summary>
        public SVCameraCapsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Camera whose capabilities are shown by the control.
        /// </summary>
        /// <value>Enter the camera used.</value>
        public CSVCamera Camera
        {
            set {
                if (m_Camera != null) {
                    // Unbind the component from the previous camera before its handlers are
                    // removed, so it never keeps a handle to a camera this control no longer
                    // tracks.
                    m_CameraCapsX.AssignCamera32(0);
                    // Removing a fresh delegate works because delegates compare equal by target
                    // and method.
                    m_Camera.EvOpened -= new EventHandler(OnCameraOpened);
                    m_Camera.EvClosing -= new EventHandler(OnCameraClosing);
                }
                m_Camera = value;
                if (m_Camera != null)
                {
                    m_Camera.EvOpened += new EventHandler(OnCameraOpened);
                    m_Camera.EvClosing += new EventHandler(OnCameraClosing);
                    // EvOpened does not fire for a camera that is already open, so bind it here.
                    if (m_Camera.IsOpen())
                    {
                        m_CameraCapsX.AssignCamera32((int)m_Camera.GetHandle());
                    }
                }
            }
        }

        /// <summary>
        /// Handles the opening of the assigned camera.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void OnCameraOpened(object sender, EventArgs e)
        {
            // Only the current camera can raise this, because the setter unsubscribes the old one
            // before replacing it.
            m_CameraCapsX.AssignCamera32((int)m_Camera.GetHandle());
        }

        /// <summary>
        /// Handles the assigned camera being about to close.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void OnCameraClosing(object sender, EventArgs e)
        {
            try {
                // Errors are swallowed so that a failing component does not throw into the
                // camera's closing event.
                m_CameraCapsX.AssignCamera32(0);
            }
            catch (Exception) { }
        }
    }
}
