/*
 * A WinForms user control that shows the devices held by a CSVDeviceManager in a four-column
 * details list and lets the user add and remove devices from the keyboard. Scan and
 * LoadDeviceConfig refresh the manager's device set and then rebuild the list, while
 * SaveDeviceConfig only forwards to the manager. Every change made from the keyboard is followed
 * by a full rebuild of the list. The manager is created in the constructor after the designer
 * controls exist, and it is disposed in the finalizer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CYVELIA.LORROLIO
{
    public sealed class SVDeviceManagerControl : UserControl
    {
        private CSVDeviceManager m_DeviceMng = null;

        public SVDeviceManagerControl()
        {
            InitializeComponent();

            m_DeviceMng = new CSVDeviceManager();
        }

        ~SVDeviceManagerControl()
        {
            m_DeviceMng.Dispose();
            m_DeviceMng = null;
        }
        public void Scan()
        {
            m_DeviceMng.Scan();
            UpdateListCtrl();
        }

        public void LoadDeviceConfig()
        {
            m_DeviceMng.LoadDeviceConfig();
            UpdateListCtrl();
        }

        public void SaveDeviceConfig()
        {
            m_DeviceMng.SaveDeviceConfig();
        }

        /// <summary>
        /// Rebuilds every row from the manager's current devices, so the list always matches the
        /// manager's state after each call. The first column holds the device label, which the
        /// Delete handler uses to look the device up again.
        /// </summary>
        private void UpdateListCtrl()
        {
            m_DeviceListView.Items.Clear();

            CSVDeviceInfo[] deviceList = m_DeviceMng.GetDeviceInfos();

            foreach (CSVDeviceInfo device in deviceList)
            {
                ListViewItem item = new ListViewItem(device.DeviceLabel);
                item.SubItems.Add(device.DeviceTypeByName);
                item.SubItems.Add(device.DeviceDesc);
                // For example, with CCM "X" at address 3 and IAM "Y" at address 7, the text is
                // "X:3; Y:7".
                string conn = string.Format("{0}:{1}; {2}:{3}", device.CCM, device.CCMAddress, device.IAM, device.IAMAddress);
                item.SubItems.Add(conn);
                m_DeviceListView.Items.Add(item);
            }
        }

        private void DeviceListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == 45) // insert key
            {
                int virtualCameraCounter = m_DeviceMng.GetDeviceInfos("VIRTUAL").Length;
                // The number is one past the count the manager returns for "VIRTUAL". With two
                // such devices, the new name is "Virtual3".
                string newName = string.Format("Virtual{0}", virtualCameraCounter + 1);
                m_DeviceMng.AddDevice(CSVDeviceInfo.CreateVirtualDevice(newName));
                UpdateListCtrl();
            }
            if (e.KeyValue == 46 && m_DeviceListView.SelectedItems.Count > 0) // delete key
            {
                // MultiSelect is off, so only the first selected row can be the chosen one.
                string label = m_DeviceListView.SelectedItems[0].Text;
                CSVDeviceInfo info = m_DeviceMng.GetDeviceInfo(label);
                m_DeviceMng.RemoveDevice(info.DeviceID);

                UpdateListCtrl();

            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ListView m_DeviceListView;
        private ColumnHeader columnHeaderLabel;
        private ColumnHeader columnHeaderType;
        private ColumnHeader columnHeaderDesc;
        private ColumnHeader columnHeaderConn;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here, because the device manager is released
            // in the finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_DeviceListView = new System.Windows.Forms.ListView();
            this.columnHeaderLabel = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDesc = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderConn = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // m_DeviceListView
            // 
            this.m_DeviceListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_DeviceListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderLabel,
            this.columnHeaderType,
            this.columnHeaderDesc,
            this.columnHeaderConn});
            this.m_DeviceListView.FullRowSelect = true;
            this.m_DeviceListView.GridLines = true;
            this.m_DeviceListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_DeviceListView.Location = new System.Drawing.Point(0, 0);
            this.m_DeviceListView.MultiSelect = false;
            this.m_DeviceListView.Name = "m_DeviceListView";
            this.m_DeviceListView.Size = new System.Drawing.Size(693, 214);
            this.m_DeviceListView.TabIndex = 0;
            this.m_DeviceListView.UseCompatibleStateImageBehavior = false;
            this.m_DeviceListView.View = System.Windows.Forms.View.Details;
            this.m_DeviceListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DeviceListView_KeyDown);
            // 
            // columnHeaderLabel
            // 
            this.columnHeaderLabel.Text = "Label";
            this.columnHeaderLabel.Width = 80;
            // 
            // columnHeaderType
            // 
            this.columnHeaderType.Text = "Type";
            this.columnHeaderType.Width = 80;
            // 
            // columnHeaderDesc
            // 
            this.columnHeaderDesc.Text = "Description";
            this.columnHeaderDesc.Width = 200;
            // 
            // columnHeaderConn
            // 
            this.columnHeaderConn.Text = "Connection";
            this.columnHeaderConn.Width = 300;
            // 
            // SVDeviceManagerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_DeviceListView);
            this.Name = "MainForm";
            this.Size = new System.Drawing.Size(693, 214);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
