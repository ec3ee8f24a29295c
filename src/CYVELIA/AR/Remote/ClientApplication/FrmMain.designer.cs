namespace CYVELIA.AR.Remote.ClientApplication
{
    partial class FrmMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._grpConnect = new System.Windows.Forms.GroupBox();
            this._txtServerPort = new System.Windows.Forms.TextBox();
            this._label1 = new System.Windows.Forms.Label();
            this._btnShutdown = new System.Windows.Forms.Button();
            this._btnInit = new System.Windows.Forms.Button();
            this._lblStatus = new System.Windows.Forms.Label();
            this._btnConnect = new System.Windows.Forms.Button();
            this._txtServerIp = new System.Windows.Forms.TextBox();
            this._lblConnectionstring = new System.Windows.Forms.Label();
            this._grpStatus = new System.Windows.Forms.GroupBox();
            this._txtLog = new System.Windows.Forms.TextBox();
            this._grpInstrument = new System.Windows.Forms.GroupBox();
            this._btnLoadSample = new System.Windows.Forms.Button();
            this._btnUnloadSample = new System.Windows.Forms.Button();
            this._txtInstrId = new System.Windows.Forms.TextBox();
            this._txtInstrStatus = new System.Windows.Forms.TextBox();
            this._btnInstrId = new System.Windows.Forms.Button();
            this._btnInstrFolders = new System.Windows.Forms.Button();
            this._txtInstrFolders = new System.Windows.Forms.RichTextBox();
            this._txtVersionInfos = new System.Windows.Forms.RichTextBox();
            this._btnVersionInfo = new System.Windows.Forms.Button();
            this._btnCurInstrumentStatus = new System.Windows.Forms.Button();
            this._btnStopMode = new System.Windows.Forms.Button();
            this._btnStartMode = new System.Windows.Forms.Button();
            this._grpModes = new System.Windows.Forms.GroupBox();
            this._tabCtlModes = new System.Windows.Forms.TabControl();
            this._tabScanMode = new System.Windows.Forms.TabPage();
            this._ucScanMode1 = new CYVELIA.AR.Remote.ClientApplication.UcScanMode();
            this._tabSetupMode = new System.Windows.Forms.TabPage();
            this._ucSetupMode1 = new CYVELIA.AR.Remote.ClientApplication.UcSetupMode();
            this._tabLibraryMode = new System.Windows.Forms.TabPage();
            this._ucLibraryMode1 = new CYVELIA.AR.Remote.ClientApplication.UcLibraryMode();
            this._grpConnect.SuspendLayout();
            this._grpStatus.SuspendLayout();
            this._grpInstrument.SuspendLayout();
            this._grpModes.SuspendLayout();
            this._tabCtlModes.SuspendLayout();
            this._tabScanMode.SuspendLayout();
            this._tabSetupMode.SuspendLayout();
            this._tabLibraryMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // _grpConnect
            // 
            this._grpConnect.Controls.Add(this._txtServerPort);
            this._grpConnect.Controls.Add(this._label1);
            this._grpConnect.Controls.Add(this._btnShutdown);
            this._grpConnect.Controls.Add(this._btnInit);
            this._grpConnect.Controls.Add(this._lblStatus);
            this._grpConnect.Controls.Add(this._btnConnect);
            this._grpConnect.Controls.Add(this._txtServerIp);
            this._grpConnect.Controls.Add(this._lblConnectionstring);
            this._grpConnect.Location = new System.Drawing.Point(12, 12);
            this._grpConnect.Name = "_grpConnect";
            this._grpConnect.Size = new System.Drawing.Size(476, 115);
            this._grpConnect.TabIndex = 0;
            this._grpConnect.TabStop = false;
            this._grpConnect.Text = "Connection and initializiation";
            // 
            // _txtServerPort
            // 
            this._txtServerPort.Location = new System.Drawing.Point(306, 26);
            this._txtServerPort.MaxLength = 5;
            this._txtServerPort.Name = "_txtServerPort";
            this._txtServerPort.Size = new System.Drawing.Size(96, 20);
            this._txtServerPort.TabIndex = 7;
            this._txtServerPort.Text = "2000";
            // 
            // _label1
            // 
            this._label1.AutoSize = true;
            this._label1.Location = new System.Drawing.Point(241, 26);
            this._label1.Name = "_label1";
            this._label1.Size = new System.Drawing.Size(59, 13);
            this._label1.TabIndex = 6;
            this._label1.Text = "Server port";
            // 
            // _btnShutdown
            // 
            this._btnShutdown.Enabled = false;
            this._btnShutdown.Location = new System.Drawing.Point(365, 59);
            this._btnShutdown.Name = "_btnShutdown";
            this._btnShutdown.Size = new System.Drawing.Size(96, 23);
            this._btnShutdown.TabIndex = 5;
            this._btnShutdown.Text = "Shutdown instrument";
            this._btnShutdown.UseVisualStyleBackColor = true;
            this._btnShutdown.Click += new System.EventHandler(this.BtnShutdownClick);
            // 
            // _btnInit
            // 
            this._btnInit.Enabled = false;
            this._btnInit.Location = new System.Drawing.Point(241, 59);
            this._btnInit.Name = "_btnInit";
            this._btnInit.Size = new System.Drawing.Size(103, 23);
            this._btnInit.TabIndex = 4;
            this._btnInit.Text = "Init instrument";
            this._btnInit.UseVisualStyleBackColor = true;
            this._btnInit.Click += new System.EventHandler(this.BtnInitClick);
            // 
            // _lblStatus
            // 
            this._lblStatus.AutoSize = true;
            this._lblStatus.Location = new System.Drawing.Point(6, 63);
            this._lblStatus.Name = "_lblStatus";
            this._lblStatus.Size = new System.Drawing.Size(109, 13);
            this._lblStatus.TabIndex = 3;
            this._lblStatus.Text = "Status: Disconnected";
            // 
            // _btnConnect
            // 
            this._btnConnect.Location = new System.Drawing.Point(121, 58);
            this._btnConnect.Name = "_btnConnect";
            this._btnConnect.Size = new System.Drawing.Size(103, 23);
            this._btnConnect.TabIndex = 2;
            this._btnConnect.Text = "Connect";
            this._btnConnect.UseVisualStyleBackColor = true;
            this._btnConnect.Click += new System.EventHandler(this.BtnConnectClick);
            // 
            // _txtServerIp
            // 
            this._txtServerIp.Location = new System.Drawing.Point(121, 23);
            this._txtServerIp.MaxLength = 30;
            this._txtServerIp.Name = "_txtServerIp";
            this._txtServerIp.Size = new System.Drawing.Size(103, 20);
            this._txtServerIp.TabIndex = 1;
            this._txtServerIp.Text = "127.0.0.1";
            // 
            // _lblConnectionstring
            // 
            this._lblConnectionstring.AutoSize = true;
            this._lblConnectionstring.Location = new System.Drawing.Point(64, 26);
            this._lblConnectionstring.Name = "_lblConnectionstring";
            this._lblConnectionstring.Size = new System.Drawing.Size(51, 13);
            this._lblConnectionstring.TabIndex = 0;
            this._lblConnectionstring.Text = "Server IP";
            // 
            // _grpStatus
            // 
            this._grpStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._grpStatus.Controls.Add(this._txtLog);
            this._grpStatus.Location = new System.Drawing.Point(12, 662);
            this._grpStatus.Name = "_grpStatus";
            this._grpStatus.Size = new System.Drawing.Size(1193, 251);
            this._grpStatus.TabIndex = 1;
            this._grpStatus.TabStop = false;
            this._grpStatus.Text = "Status";
            // 
            // _txtLog
            // 
            this._txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._txtLog.Location = new System.Drawing.Point(6, 19);
            this._txtLog.Multiline = true;
            this._txtLog.Name = "_txtLog";
            this._txtLog.ReadOnly = true;
            this._txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._txtLog.Size = new System.Drawing.Size(1181, 226);
            this._txtLog.TabIndex = 0;
            // 
            // _grpInstrument
            // 
            this._grpInstrument.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._grpInstrument.Controls.Add(this._btnLoadSample);
            this._grpInstrument.Controls.Add(this._btnUnloadSample);
            this._grpInstrument.Controls.Add(this._txtInstrId);
            this._grpInstrument.Controls.Add(this._txtInstrStatus);
            this._grpInstrument.Controls.Add(this._btnInstrId);
            this._grpInstrument.Controls.Add(this._btnInstrFolders);
            this._grpInstrument.Controls.Add(this._txtInstrFolders);
            this._grpInstrument.Controls.Add(this._txtVersionInfos);
            this._grpInstrument.Controls.Add(this._btnVersionInfo);
            this._grpInstrument.Controls.Add(this._btnCurInstrumentStatus);
            this._grpInstrument.Location = new System.Drawing.Point(499, 12);
            this._grpInstrument.Name = "_grpInstrument";
            this._grpInstrument.Size = new System.Drawing.Size(706, 115);
            this._grpInstrument.TabIndex = 2;
            this._grpInstrument.TabStop = false;
            this._grpInstrument.Text = "Instrument";
            // 
            // _btnLoadSample
            // 
            this._btnLoadSample.Location = new System.Drawing.Point(103, 86);
            this._btnLoadSample.Name = "_btnLoadSample";
            this._btnLoadSample.Size = new System.Drawing.Size(128, 23);
            this._btnLoadSample.TabIndex = 11;
            this._btnLoadSample.Text = "Close tray";
            this._btnLoadSample.UseVisualStyleBackColor = true;
            this._btnLoadSample.Click += new System.EventHandler(this.BtnLoadSampleClick);
            // 
            // _btnUnloadSample
            // 
            this._btnUnloadSample.Location = new System.Drawing.Point(6, 86);
            this._btnUnloadSample.Name = "_btnUnloadSample";
            this._btnUnloadSample.Size = new System.Drawing.Size(91, 23);
            this._btnUnloadSample.TabIndex = 10;
            this._btnUnloadSample.Text = "Open tray";
            this._btnUnloadSample.UseVisualStyleBackColor = true;
            this._btnUnloadSample.Click += new System.EventHandler(this.BtnUnloadSampleClick);
            // 
            // _txtInstrId
            // 
            this._txtInstrId.Location = new System.Drawing.Point(103, 55);
            this._txtInstrId.Name = "_txtInstrId";
            this._txtInstrId.ReadOnly = true;
            this._txtInstrId.Size = new System.Drawing.Size(128, 20);
            this._txtInstrId.TabIndex = 9;
            // 
            // _txtInstrStatus
            // 
            this._txtInstrStatus.Location = new System.Drawing.Point(103, 21);
            this._txtInstrStatus.Name = "_txtInstrStatus";
            this._txtInstrStatus.ReadOnly = true;
            this._txtInstrStatus.Size = new System.Drawing.Size(128, 20);
            this._txtInstrStatus.TabIndex = 8;
            // 
            // _btnInstrId
            // 
            this._btnInstrId.Location = new System.Drawing.Point(6, 53);
            this._btnInstrId.Name = "_btnInstrId";
            this._btnInstrId.Size = new System.Drawing.Size(91, 23);
            this._btnInstrId.TabIndex = 7;
            this._btnInstrId.Text = "Instrument ID";
            this._btnInstrId.UseVisualStyleBackColor = true;
            this._btnInstrId.Click += new System.EventHandler(this.BtnInstrIdClick);
            // 
            // _btnInstrFolders
            // 
            this._btnInstrFolders.Location = new System.Drawing.Point(468, 21);
            this._btnInstrFolders.Name = "_btnInstrFolders";
            this._btnInstrFolders.Size = new System.Drawing.Size(224, 23);
            this._btnInstrFolders.TabIndex = 6;
            this._btnInstrFolders.Text = "Instrument Folders";
            this._btnInstrFolders.UseVisualStyleBackColor = true;
            this._btnInstrFolders.Click += new System.EventHandler(this.BtnInstrFoldersClick);
            // 
            // _txtInstrFolders
            // 
            this._txtInstrFolders.Location = new System.Drawing.Point(468, 48);
            this._txtInstrFolders.Name = "_txtInstrFolders";
            this._txtInstrFolders.ReadOnly = true;
            this._txtInstrFolders.Size = new System.Drawing.Size(224, 61);
            this._txtInstrFolders.TabIndex = 5;
            this._txtInstrFolders.Text = "";
            // 
            // _txtVersionInfos
            // 
            this._txtVersionInfos.Location = new System.Drawing.Point(237, 50);
            this._txtVersionInfos.Name = "_txtVersionInfos";
            this._txtVersionInfos.ReadOnly = true;
            this._txtVersionInfos.Size = new System.Drawing.Size(225, 61);
            this._txtVersionInfos.TabIndex = 4;
            this._txtVersionInfos.Text = "";
            // 
            // _btnVersionInfo
            // 
            this._btnVersionInfo.Location = new System.Drawing.Point(237, 21);
            this._btnVersionInfo.Name = "_btnVersionInfo";
            this._btnVersionInfo.Size = new System.Drawing.Size(225, 23);
            this._btnVersionInfo.TabIndex = 1;
            this._btnVersionInfo.Text = "Version Info";
            this._btnVersionInfo.UseVisualStyleBackColor = true;
            this._btnVersionInfo.Click += new System.EventHandler(this.BtnVersionInfoClick);
            // 
            // _btnCurInstrumentStatus
            // 
            this._btnCurInstrumentStatus.Location = new System.Drawing.Point(6, 19);
            this._btnCurInstrumentStatus.Name = "_btnCurInstrumentStatus";
            this._btnCurInstrumentStatus.Size = new System.Drawing.Size(91, 23);
            this._btnCurInstrumentStatus.TabIndex = 0;
            this._btnCurInstrumentStatus.Text = "Current Status";
            this._btnCurInstrumentStatus.UseVisualStyleBackColor = true;
            this._btnCurInstrumentStatus.Click += new System.EventHandler(this.BtnCurInstrumentStatusClick);
            // 
            // _btnStopMode
            // 
            this._btnStopMode.Location = new System.Drawing.Point(9, 57);
            this._btnStopMode.Name = "_btnStopMode";
            this._btnStopMode.Size = new System.Drawing.Size(71, 23);
            this._btnStopMode.TabIndex = 2;
            this._btnStopMode.Text = "Stop";
            this._btnStopMode.UseVisualStyleBackColor = true;
            this._btnStopMode.Click += new System.EventHandler(this.BtnStopModeClick);
            // 
            // _btnStartMode
            // 
            this._btnStartMode.Location = new System.Drawing.Point(9, 28);
            this._btnStartMode.Name = "_btnStartMode";
            this._btnStartMode.Size = new System.Drawing.Size(71, 23);
            this._btnStartMode.TabIndex = 1;
            this._btnStartMode.Text = "Start";
            this._btnStartMode.UseVisualStyleBackColor = true;
            this._btnStartMode.Click += new System.EventHandler(this.BtnStartModeClick);
            // 
            // _grpModes
            // 
            this._grpModes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._grpModes.Controls.Add(this._tabCtlModes);
            this._grpModes.Controls.Add(this._btnStopMode);
            this._grpModes.Controls.Add(this._btnStartMode);
            this._grpModes.Location = new System.Drawing.Point(18, 133);
            this._grpModes.Name = "_grpModes";
            this._grpModes.Size = new System.Drawing.Size(1186, 523);
            this._grpModes.TabIndex = 3;
            this._grpModes.TabStop = false;
            this._grpModes.Text = "Modes";
            // 
            // _tabCtlModes
            // 
            this._tabCtlModes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._tabCtlModes.Controls.Add(this._tabScanMode);
            this._tabCtlModes.Controls.Add(this._tabSetupMode);
            this._tabCtlModes.Controls.Add(this._tabLibraryMode);
            this._tabCtlModes.Location = new System.Drawing.Point(86, 19);
            this._tabCtlModes.Name = "_tabCtlModes";
            this._tabCtlModes.SelectedIndex = 0;
            this._tabCtlModes.Size = new System.Drawing.Size(1094, 498);
            this._tabCtlModes.TabIndex = 3;
            this._tabCtlModes.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.TabCtlModesSelecting);
            // 
            // _tabScanMode
            // 
            this._tabScanMode.Controls.Add(this._ucScanMode1);
            this._tabScanMode.Location = new System.Drawing.Point(4, 22);
            this._tabScanMode.Name = "_tabScanMode";
            this._tabScanMode.Padding = new System.Windows.Forms.Padding(3);
            this._tabScanMode.Size = new System.Drawing.Size(1086, 472);
            this._tabScanMode.TabIndex = 0;
            this._tabScanMode.Text = "Scan mode";
            this._tabScanMode.UseVisualStyleBackColor = true;
            // 
            // _ucScanMode1
            // 
            this._ucScanMode1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._ucScanMode1.AutoSize = true;
            this._ucScanMode1.Location = new System.Drawing.Point(3, 3);
            this._ucScanMode1.Mode = null;
            this._ucScanMode1.Name = "_ucScanMode1";
            this._ucScanMode1.Size = new System.Drawing.Size(1080, 463);
            this._ucScanMode1.TabIndex = 0;
            // 
            // _tabSetupMode
            // 
            this._tabSetupMode.Controls.Add(this._ucSetupMode1);
            this._tabSetupMode.Location = new System.Drawing.Point(4, 22);
            this._tabSetupMode.Name = "_tabSetupMode";
            this._tabSetupMode.Padding = new System.Windows.Forms.Padding(3);
            this._tabSetupMode.Size = new System.Drawing.Size(1086, 472);
            this._tabSetupMode.TabIndex = 1;
            this._tabSetupMode.Text = "Setup mode";
            this._tabSetupMode.UseVisualStyleBackColor = true;
            // 
            // _ucSetupMode1
            // 
            this._ucSetupMode1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ucSetupMode1.Location = new System.Drawing.Point(3, 3);
            this._ucSetupMode1.Mode = null;
            this._ucSetupMode1.Name = "_ucSetupMode1";
            this._ucSetupMode1.Size = new System.Drawing.Size(1080, 466);
            this._ucSetupMode1.TabIndex = 0;
            // 
            // _tabLibraryMode
            // 
            this._tabLibraryMode.Controls.Add(this._ucLibraryMode1);
            this._tabLibraryMode.Location = new System.Drawing.Point(4, 22);
            this._tabLibraryMode.Name = "_tabLibraryMode";
            this._tabLibraryMode.Padding = new System.Windows.Forms.Padding(3);
            this._tabLibraryMode.Size = new System.Drawing.Size(1086, 472);
            this._tabLibraryMode.TabIndex = 2;
            this._tabLibraryMode.Text = "Library mode";
            this._tabLibraryMode.UseVisualStyleBackColor = true;
            // 
            // _ucLibraryMode1
            // 
            this._ucLibraryMode1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ucLibraryMode1.Location = new System.Drawing.Point(3, 3);
            this._ucLibraryMode1.Mode = null;
            this._ucLibraryMode1.Name = "_ucLibraryMode1";
            this._ucLibraryMode1.Size = new System.Drawing.Size(1080, 466);
            this._ucLibraryMode1.TabIndex = 0;
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1217, 925);
            this.Controls.Add(this._grpModes);
            this.Controls.Add(this._grpInstrument);
            this.Controls.Add(this._grpStatus);
            this.Controls.Add(this._grpConnect);
            this.Name = "FrmMain";
            this.Text = "ArrayReader RemoteClientApplication";
            this.Load += new System.EventHandler(this.FrmMainLoad);
            this._grpConnect.ResumeLayout(false);
            this._grpConnect.PerformLayout();
            this._grpStatus.ResumeLayout(false);
            this._grpStatus.PerformLayout();
            this._grpInstrument.ResumeLayout(false);
            this._grpInstrument.PerformLayout();
            this._grpModes.ResumeLayout(false);
            this._tabCtlModes.ResumeLayout(false);
            this._tabScanMode.ResumeLayout(false);
            this._tabScanMode.PerformLayout();
            this._tabSetupMode.ResumeLayout(false);
            this._tabLibraryMode.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox _grpConnect;
        private System.Windows.Forms.Label _lblConnectionstring;
        private System.Windows.Forms.TextBox _txtServerIp;
        private System.Windows.Forms.Button _btnShutdown;
        private System.Windows.Forms.Button _btnInit;
        private System.Windows.Forms.Label _lblStatus;
        private System.Windows.Forms.Button _btnConnect;
        private System.Windows.Forms.GroupBox _grpStatus;
        private System.Windows.Forms.TextBox _txtLog;
        private System.Windows.Forms.TextBox _txtServerPort;
        private System.Windows.Forms.Label _label1;
        private System.Windows.Forms.GroupBox _grpInstrument;
        private System.Windows.Forms.Button _btnCurInstrumentStatus;
        private System.Windows.Forms.Button _btnStartMode;
        private System.Windows.Forms.Button _btnStopMode;
        private System.Windows.Forms.GroupBox _grpModes;
        private System.Windows.Forms.TabControl _tabCtlModes;
        private System.Windows.Forms.TabPage _tabScanMode;
        private System.Windows.Forms.TabPage _tabSetupMode;
        private System.Windows.Forms.TabPage _tabLibraryMode;
        private UcScanMode _ucScanMode1;
        private UcSetupMode _ucSetupMode1;
        private UcLibraryMode _ucLibraryMode1;
        private System.Windows.Forms.Button _btnVersionInfo;
        private System.Windows.Forms.RichTextBox _txtVersionInfos;
        private System.Windows.Forms.Button _btnInstrFolders;
        private System.Windows.Forms.RichTextBox _txtInstrFolders;
        private System.Windows.Forms.TextBox _txtInstrId;
        private System.Windows.Forms.TextBox _txtInstrStatus;
        private System.Windows.Forms.Button _btnInstrId;
        private System.Windows.Forms.Button _btnLoadSample;
        private System.Windows.Forms.Button _btnUnloadSample;
    }
}
