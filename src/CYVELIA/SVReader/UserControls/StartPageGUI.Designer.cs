namespace CYVELIA.SVReader.UserControls
{
    partial class StartPageGUI
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_panModeSelect = new System.Windows.Forms.Panel();
            this.m_btnEnterTeachIn = new System.Windows.Forms.Button();
            this.m_btnSelfTest = new System.Windows.Forms.Button();
            this.m_lblVersionInfo = new System.Windows.Forms.Label();
            this.m_panSVLogo = new System.Windows.Forms.Panel();
            this.m_btnTrayOpenClose = new System.Windows.Forms.Button();
            this.m_btnCloseApp = new System.Windows.Forms.Button();
            this.m_btnGlobalSettings = new System.Windows.Forms.Button();
            this.m_btnStartViewMode = new WinFormsControls.SVGroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_btnScanMode = new WinFormsControls.SVGroupBox();
            this.m_panModeSelect.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_panModeSelect
            // 
            this.m_panModeSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_panModeSelect.BackgroundImage = global::CYVELIA.SVReader.Properties.Resources.Hintergrund_transparent_1;
            this.m_panModeSelect.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.m_panModeSelect.Controls.Add(this.m_btnEnterTeachIn);
            this.m_panModeSelect.Controls.Add(this.m_btnSelfTest);
            this.m_panModeSelect.Controls.Add(this.m_lblVersionInfo);
            this.m_panModeSelect.Controls.Add(this.m_panSVLogo);
            this.m_panModeSelect.Controls.Add(this.m_btnTrayOpenClose);
            this.m_panModeSelect.Controls.Add(this.m_btnCloseApp);
            this.m_panModeSelect.Controls.Add(this.m_btnGlobalSettings);
            this.m_panModeSelect.Controls.Add(this.m_btnStartViewMode);
            this.m_panModeSelect.Controls.Add(this.label1);
            this.m_panModeSelect.Controls.Add(this.m_btnScanMode);
            this.m_panModeSelect.Location = new System.Drawing.Point(3, 2);
            this.m_panModeSelect.Name = "m_panModeSelect";
            this.m_panModeSelect.Size = new System.Drawing.Size(784, 558);
            this.m_panModeSelect.TabIndex = 0;
            // 
            // m_btnEnterTeachIn
            // 
            this.m_btnEnterTeachIn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnEnterTeachIn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_btnEnterTeachIn.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_btnEnterTeachIn.Image = global::CYVELIA.SVReader.Properties.Resources.window_spreadsheet_edit_32x32;
            this.m_btnEnterTeachIn.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_btnEnterTeachIn.Location = new System.Drawing.Point(634, 171);
            this.m_btnEnterTeachIn.Name = "m_btnEnterTeachIn";
            this.m_btnEnterTeachIn.Size = new System.Drawing.Size(114, 41);
            this.m_btnEnterTeachIn.TabIndex = 11;
            this.m_btnEnterTeachIn.Text = "Setup";
            this.m_btnEnterTeachIn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_btnEnterTeachIn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_btnEnterTeachIn.UseVisualStyleBackColor = true;
            this.m_btnEnterTeachIn.Click += new System.EventHandler(this.OnBtnEnterTeachIn_Click);
            // 
            // m_btnSelfTest
            // 
            this.m_btnSelfTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnSelfTest.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_btnSelfTest.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_btnSelfTest.Image = global::CYVELIA.SVReader.Properties.Resources.SelftTest_1_1;
            this.m_btnSelfTest.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_btnSelfTest.Location = new System.Drawing.Point(634, 255);
            this.m_btnSelfTest.Name = "m_btnSelfTest";
            this.m_btnSelfTest.Size = new System.Drawing.Size(114, 41);
            this.m_btnSelfTest.TabIndex = 9;
            this.m_btnSelfTest.Text = "Selftest";
            this.m_btnSelfTest.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_btnSelfTest.UseVisualStyleBackColor = true;
            this.m_btnSelfTest.Click += new System.EventHandler(this.OnbtnSelfTest_Click);
            // 
            // m_lblVersionInfo
            // 
            this.m_lblVersionInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_lblVersionInfo.AutoSize = true;
            this.m_lblVersionInfo.BackColor = System.Drawing.Color.Transparent;
            this.m_lblVersionInfo.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_lblVersionInfo.Location = new System.Drawing.Point(14, 521);
            this.m_lblVersionInfo.Name = "m_lblVersionInfo";
            this.m_lblVersionInfo.Size = new System.Drawing.Size(48, 13);
            this.m_lblVersionInfo.TabIndex = 8;
            this.m_lblVersionInfo.Text = "Version: ";
            // 
            // m_panSVLogo
            // 
            this.m_panSVLogo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_panSVLogo.BackColor = System.Drawing.Color.Transparent;
            this.m_panSVLogo.BackgroundImage = global::CYVELIA.SVReader.Properties.Resources.Valrarix_logo_CMYK_5063;
            this.m_panSVLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.m_panSVLogo.Location = new System.Drawing.Point(616, 15);
            this.m_panSVLogo.Name = "m_panSVLogo";
            this.m_panSVLogo.Size = new System.Drawing.Size(155, 65);
            this.m_panSVLogo.TabIndex = 7;
            // 
            // m_btnTrayOpenClose
            // 
            this.m_btnTrayOpenClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnTrayOpenClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_btnTrayOpenClose.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_btnTrayOpenClose.Image = global::CYVELIA.SVReader.Properties.Resources.TrayOpen_32;
            this.m_btnTrayOpenClose.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_btnTrayOpenClose.Location = new System.Drawing.Point(634, 339);
            this.m_btnTrayOpenClose.Name = "m_btnTrayOpenClose";
            this.m_btnTrayOpenClose.Size = new System.Drawing.Size(114, 41);
            this.m_btnTrayOpenClose.TabIndex = 5;
            this.m_btnTrayOpenClose.Text = "Tray Open";
            this.m_btnTrayOpenClose.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_btnTrayOpenClose.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_btnTrayOpenClose.UseVisualStyleBackColor = true;
            this.m_btnTrayOpenClose.Click += new System.EventHandler(this.OnBtnTrayOpenClose_Click);
            // 
            // m_btnCloseApp
            // 
            this.m_btnCloseApp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnCloseApp.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_btnCloseApp.Image = global::CYVELIA.SVReader.Properties.Resources.close_32x32;
            this.m_btnCloseApp.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_btnCloseApp.Location = new System.Drawing.Point(634, 507);
            this.m_btnCloseApp.Name = "m_btnCloseApp";
            this.m_btnCloseApp.Size = new System.Drawing.Size(114, 41);
            this.m_btnCloseApp.TabIndex = 6;
            this.m_btnCloseApp.Text = "Exit";
            this.m_btnCloseApp.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_btnCloseApp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_btnCloseApp.UseVisualStyleBackColor = true;
            this.m_btnCloseApp.Click += new System.EventHandler(this.OnBtnCloseApp_Click);
            // 
            // m_btnGlobalSettings
            // 
            this.m_btnGlobalSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnGlobalSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_btnGlobalSettings.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_btnGlobalSettings.Image = global::CYVELIA.SVReader.Properties.Resources.tools_32x32;
            this.m_btnGlobalSettings.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_btnGlobalSettings.Location = new System.Drawing.Point(634, 423);
            this.m_btnGlobalSettings.Name = "m_btnGlobalSettings";
            this.m_btnGlobalSettings.Size = new System.Drawing.Size(114, 41);
            this.m_btnGlobalSettings.TabIndex = 3;
            this.m_btnGlobalSettings.Text = "Options";
            this.m_btnGlobalSettings.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_btnGlobalSettings.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_btnGlobalSettings.UseVisualStyleBackColor = true;
            this.m_btnGlobalSettings.Click += new System.EventHandler(this.OnBtnGlobalSettings_Click);
            // 
            // m_btnStartViewMode
            // 
            this.m_btnStartViewMode.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.m_btnStartViewMode.BackgroundGradientColor = System.Drawing.SystemColors.ButtonFace;
            this.m_btnStartViewMode.BackgroundGradientMode = WinFormsControls.SVGroupBox.GroupBoxGradientMode.Vertical;
            this.m_btnStartViewMode.BorderColor = System.Drawing.Color.MidnightBlue;
            this.m_btnStartViewMode.BorderThickness = 1F;
            this.m_btnStartViewMode.CustomGroupBoxColor = System.Drawing.Color.White;
            this.m_btnStartViewMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_btnStartViewMode.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_btnStartViewMode.GroupImage = global::CYVELIA.SVReader.Properties.Resources.StartView_128;
            this.m_btnStartViewMode.GroupText = "VIEW";
            this.m_btnStartViewMode.GroupTitle = "";
            this.m_btnStartViewMode.InnerBorderColor = System.Drawing.Color.Gold;
            this.m_btnStartViewMode.InnerBorderControl = true;
            this.m_btnStartViewMode.InnerBorderThickness = 2F;
            this.m_btnStartViewMode.Location = new System.Drawing.Point(107, 70);
            this.m_btnStartViewMode.Name = "m_btnStartViewMode";
            this.m_btnStartViewMode.Padding = new System.Windows.Forms.Padding(20);
            this.m_btnStartViewMode.PaintGroupBox = true;
            this.m_btnStartViewMode.RoundCorners = 5;
            this.m_btnStartViewMode.ShadowColor = System.Drawing.SystemColors.ButtonShadow;
            this.m_btnStartViewMode.ShadowControl = false;
            this.m_btnStartViewMode.ShadowThickness = 3;
            this.m_btnStartViewMode.Size = new System.Drawing.Size(310, 142);
            this.m_btnStartViewMode.TabIndex = 1;
            this.m_btnStartViewMode.Click += new System.EventHandler(this.OnBtnEnterViewMode_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.label1.Location = new System.Drawing.Point(3, 495);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(779, 5);
            this.label1.TabIndex = 3;
            // 
            // m_btnScanMode
            // 
            this.m_btnScanMode.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.m_btnScanMode.BackgroundGradientColor = System.Drawing.SystemColors.ButtonFace;
            this.m_btnScanMode.BackgroundGradientMode = WinFormsControls.SVGroupBox.GroupBoxGradientMode.Vertical;
            this.m_btnScanMode.BorderColor = System.Drawing.Color.MidnightBlue;
            this.m_btnScanMode.BorderThickness = 1F;
            this.m_btnScanMode.CustomGroupBoxColor = System.Drawing.Color.White;
            this.m_btnScanMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_btnScanMode.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_btnScanMode.GroupImage = global::CYVELIA.SVReader.Properties.Resources.StartScan_1282;
            this.m_btnScanMode.GroupText = "SCAN";
            this.m_btnScanMode.GroupTitle = "";
            this.m_btnScanMode.InnerBorderColor = System.Drawing.Color.Gold;
            this.m_btnScanMode.InnerBorderControl = true;
            this.m_btnScanMode.InnerBorderThickness = 2F;
            this.m_btnScanMode.Location = new System.Drawing.Point(107, 256);
            this.m_btnScanMode.Name = "m_btnScanMode";
            this.m_btnScanMode.Padding = new System.Windows.Forms.Padding(20);
            this.m_btnScanMode.PaintGroupBox = true;
            this.m_btnScanMode.RoundCorners = 5;
            this.m_btnScanMode.ShadowColor = System.Drawing.SystemColors.ButtonShadow;
            this.m_btnScanMode.ShadowControl = false;
            this.m_btnScanMode.ShadowThickness = 3;
            this.m_btnScanMode.Size = new System.Drawing.Size(310, 142);
            this.m_btnScanMode.TabIndex = 0;
            this.m_btnScanMode.Click += new System.EventHandler(this.OnBtnEnterScanMode_Click);
            // 
            // StartPageGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_panModeSelect);
            this.Name = "StartPageGUI";
            this.Size = new System.Drawing.Size(790, 563);
            this.m_panModeSelect.ResumeLayout(false);
            this.m_panModeSelect.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel m_panModeSelect;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button m_btnTrayOpenClose;
        private System.Windows.Forms.Button m_btnGlobalSettings;
        private WinFormsControls.SVGroupBox m_btnScanMode;
        private WinFormsControls.SVGroupBox m_btnStartViewMode;
        private System.Windows.Forms.Button m_btnCloseApp;
        private System.Windows.Forms.Panel m_panSVLogo;
        private System.Windows.Forms.Label m_lblVersionInfo;
        private System.Windows.Forms.Button m_btnSelfTest;
        private System.Windows.Forms.Button m_btnEnterTeachIn;
    }
}
