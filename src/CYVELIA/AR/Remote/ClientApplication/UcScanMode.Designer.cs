namespace CYVELIA.AR.Remote.ClientApplication
{
    partial class UcScanMode
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._btnStartScan1 = new System.Windows.Forms.Button();
            this._txtScanjob = new System.Windows.Forms.TextBox();
            this._lblJobId = new System.Windows.Forms.Label();
            this._txtLogging = new System.Windows.Forms.RichTextBox();
            this._imageView = new System.Windows.Forms.PictureBox();
            this._btnAbortScan = new System.Windows.Forms.Button();
            this._btnStartScan2 = new System.Windows.Forms.Button();
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._groupBox1 = new System.Windows.Forms.GroupBox();
            this._btnClearStatusLog = new System.Windows.Forms.Button();
            this._lblLogging = new System.Windows.Forms.Label();
            this._lblProgressBar = new System.Windows.Forms.Label();
            this._groupBox2 = new System.Windows.Forms.GroupBox();
            this._grpBoxResults = new System.Windows.Forms.GroupBox();
            this._btnCloseImage = new System.Windows.Forms.Button();
            this._txtImgRoiY = new System.Windows.Forms.TextBox();
            this._btnOpenImageRoi = new System.Windows.Forms.Button();
            this._txtImageHeight = new System.Windows.Forms.TextBox();
            this._txtImgRoiX = new System.Windows.Forms.TextBox();
            this._txtImageWidth = new System.Windows.Forms.TextBox();
            this._lblHeight = new System.Windows.Forms.Label();
            this._lblRoiY = new System.Windows.Forms.Label();
            this._lblWidth = new System.Windows.Forms.Label();
            this._btnGetImageInfo = new System.Windows.Forms.Button();
            this._lblRoiX = new System.Windows.Forms.Label();
            this._txtImgRoiHeight = new System.Windows.Forms.TextBox();
            this._lblResultImages = new System.Windows.Forms.Label();
            this._lstBoxImageIds = new System.Windows.Forms.ListBox();
            this._txtImgRoiWidth = new System.Windows.Forms.TextBox();
            this._btnOpenImage = new System.Windows.Forms.Button();
            this._btnGetResult = new System.Windows.Forms.Button();
            this._lblRoiHeight = new System.Windows.Forms.Label();
            this._lblScanResults = new System.Windows.Forms.Label();
            this._lstBoxResults = new System.Windows.Forms.ListBox();
            this._lblRoiWidth = new System.Windows.Forms.Label();
            this._chkRepeatScan = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this._imageView)).BeginInit();
            this._groupBox1.SuspendLayout();
            this._groupBox2.SuspendLayout();
            this._grpBoxResults.SuspendLayout();
            this.SuspendLayout();
            // 
            // _btnStartScan1
            // 
            this._btnStartScan1.Location = new System.Drawing.Point(168, 19);
            this._btnStartScan1.Name = "_btnStartScan1";
            this._btnStartScan1.Size = new System.Drawing.Size(110, 43);
            this._btnStartScan1.TabIndex = 0;
            this._btnStartScan1.Text = "Start scan with method file";
            this._btnStartScan1.UseVisualStyleBackColor = true;
            this._btnStartScan1.Click += new System.EventHandler(this._btnStartScan1_Click);
            // 
            // _txtScanjob
            // 
            this._txtScanjob.Location = new System.Drawing.Point(53, 22);
            this._txtScanjob.Name = "_txtScanjob";
            this._txtScanjob.Size = new System.Drawing.Size(100, 26);
            this._txtScanjob.TabIndex = 1;
            this._txtScanjob.Text = "test_scan";
            // 
            // _lblJobId
            // 
            this._lblJobId.AutoSize = true;
            this._lblJobId.Location = new System.Drawing.Point(14, 25);
            this._lblJobId.Name = "_lblJobId";
            this._lblJobId.Size = new System.Drawing.Size(53, 20);
            this._lblJobId.TabIndex = 2;
            this._lblJobId.Text = "JobId:";
            // 
            // _txtLogging
            // 
            this._txtLogging.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._txtLogging.Location = new System.Drawing.Point(6, 251);
            this._txtLogging.Name = "_txtLogging";
            this._txtLogging.ReadOnly = true;
            this._txtLogging.Size = new System.Drawing.Size(288, 161);
            this._txtLogging.TabIndex = 3;
            this._txtLogging.Text = "";
            // 
            // _imageView
            // 
            this._imageView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._imageView.Location = new System.Drawing.Point(3, 16);
            this._imageView.Name = "_imageView";
            this._imageView.Size = new System.Drawing.Size(400, 400);
            this._imageView.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this._imageView.TabIndex = 5;
            this._imageView.TabStop = false;
            // 
            // _btnAbortScan
            // 
            this._btnAbortScan.Location = new System.Drawing.Point(168, 121);
            this._btnAbortScan.Name = "_btnAbortScan";
            this._btnAbortScan.Size = new System.Drawing.Size(110, 47);
            this._btnAbortScan.TabIndex = 4;
            this._btnAbortScan.Text = "Abort Scan";
            this._btnAbortScan.UseVisualStyleBackColor = true;
            this._btnAbortScan.Click += new System.EventHandler(this._btnAbortScan_Click);
            // 
            // _btnStartScan2
            // 
            this._btnStartScan2.Location = new System.Drawing.Point(168, 68);
            this._btnStartScan2.Name = "_btnStartScan2";
            this._btnStartScan2.Size = new System.Drawing.Size(110, 47);
            this._btnStartScan2.TabIndex = 6;
            this._btnStartScan2.Text = "Start scan with  user parameter";
            this._btnStartScan2.UseVisualStyleBackColor = true;
            this._btnStartScan2.Click += new System.EventHandler(this._btnStartScan2_Click);
            // 
            // _progressBar
            // 
            this._progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._progressBar.Location = new System.Drawing.Point(6, 197);
            this._progressBar.Name = "_progressBar";
            this._progressBar.Size = new System.Drawing.Size(288, 27);
            this._progressBar.TabIndex = 7;
            // 
            // _groupBox1
            // 
            this._groupBox1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._groupBox1.Controls.Add(this._chkRepeatScan);
            this._groupBox1.Controls.Add(this._btnClearStatusLog);
            this._groupBox1.Controls.Add(this._lblLogging);
            this._groupBox1.Controls.Add(this._lblProgressBar);
            this._groupBox1.Controls.Add(this._progressBar);
            this._groupBox1.Controls.Add(this._txtLogging);
            this._groupBox1.Controls.Add(this._btnStartScan2);
            this._groupBox1.Controls.Add(this._lblJobId);
            this._groupBox1.Controls.Add(this._btnStartScan1);
            this._groupBox1.Controls.Add(this._btnAbortScan);
            this._groupBox1.Controls.Add(this._txtScanjob);
            this._groupBox1.Location = new System.Drawing.Point(3, 3);
            this._groupBox1.Name = "_groupBox1";
            this._groupBox1.Size = new System.Drawing.Size(300, 420);
            this._groupBox1.TabIndex = 8;
            this._groupBox1.TabStop = false;
            // 
            // _btnClearStatusLog
            // 
            this._btnClearStatusLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._btnClearStatusLog.Location = new System.Drawing.Point(236, 228);
            this._btnClearStatusLog.Name = "_btnClearStatusLog";
            this._btnClearStatusLog.Size = new System.Drawing.Size(58, 21);
            this._btnClearStatusLog.TabIndex = 10;
            this._btnClearStatusLog.Text = "Clear";
            this._btnClearStatusLog.UseVisualStyleBackColor = true;
            this._btnClearStatusLog.Click += new System.EventHandler(this._btnClearStatusLog_Click);
            // 
            // _lblLogging
            // 
            this._lblLogging.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._lblLogging.AutoSize = true;
            this._lblLogging.Location = new System.Drawing.Point(6, 232);
            this._lblLogging.Name = "_lblLogging";
            this._lblLogging.Size = new System.Drawing.Size(98, 20);
            this._lblLogging.TabIndex = 9;
            this._lblLogging.Text = "Scan status:";
            // 
            // _lblProgressBar
            // 
            this._lblProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._lblProgressBar.AutoSize = true;
            this._lblProgressBar.Location = new System.Drawing.Point(6, 181);
            this._lblProgressBar.Name = "_lblProgressBar";
            this._lblProgressBar.Size = new System.Drawing.Size(116, 20);
            this._lblProgressBar.TabIndex = 8;
            this._lblProgressBar.Text = "Scan progress:";
            // 
            // _groupBox2
            // 
            this._groupBox2.Controls.Add(this._imageView);
            this._groupBox2.Location = new System.Drawing.Point(607, 6);
            this._groupBox2.Name = "_groupBox2";
            this._groupBox2.Size = new System.Drawing.Size(407, 420);
            this._groupBox2.TabIndex = 9;
            this._groupBox2.TabStop = false;
            // 
            // _grpBoxResults
            // 
            this._grpBoxResults.Controls.Add(this._btnCloseImage);
            this._grpBoxResults.Controls.Add(this._txtImgRoiY);
            this._grpBoxResults.Controls.Add(this._btnOpenImageRoi);
            this._grpBoxResults.Controls.Add(this._txtImageHeight);
            this._grpBoxResults.Controls.Add(this._txtImgRoiX);
            this._grpBoxResults.Controls.Add(this._txtImageWidth);
            this._grpBoxResults.Controls.Add(this._lblHeight);
            this._grpBoxResults.Controls.Add(this._lblRoiY);
            this._grpBoxResults.Controls.Add(this._lblWidth);
            this._grpBoxResults.Controls.Add(this._btnGetImageInfo);
            this._grpBoxResults.Controls.Add(this._lblRoiX);
            this._grpBoxResults.Controls.Add(this._txtImgRoiHeight);
            this._grpBoxResults.Controls.Add(this._lblResultImages);
            this._grpBoxResults.Controls.Add(this._lstBoxImageIds);
            this._grpBoxResults.Controls.Add(this._txtImgRoiWidth);
            this._grpBoxResults.Controls.Add(this._btnOpenImage);
            this._grpBoxResults.Controls.Add(this._btnGetResult);
            this._grpBoxResults.Controls.Add(this._lblRoiHeight);
            this._grpBoxResults.Controls.Add(this._lblScanResults);
            this._grpBoxResults.Controls.Add(this._lstBoxResults);
            this._grpBoxResults.Controls.Add(this._lblRoiWidth);
            this._grpBoxResults.Location = new System.Drawing.Point(309, 6);
            this._grpBoxResults.Name = "_grpBoxResults";
            this._grpBoxResults.Size = new System.Drawing.Size(292, 416);
            this._grpBoxResults.TabIndex = 10;
            this._grpBoxResults.TabStop = false;
            // 
            // _btnCloseImage
            // 
            this._btnCloseImage.Location = new System.Drawing.Point(9, 374);
            this._btnCloseImage.Name = "_btnCloseImage";
            this._btnCloseImage.Size = new System.Drawing.Size(110, 24);
            this._btnCloseImage.TabIndex = 42;
            this._btnCloseImage.Text = "Close Image";
            this._btnCloseImage.UseVisualStyleBackColor = true;
            this._btnCloseImage.Click += new System.EventHandler(this._btnCloseImage_Click);
            // 
            // _txtImgRoiY
            // 
            this._txtImgRoiY.Location = new System.Drawing.Point(194, 337);
            this._txtImgRoiY.Name = "_txtImgRoiY";
            this._txtImgRoiY.Size = new System.Drawing.Size(69, 26);
            this._txtImgRoiY.TabIndex = 41;
            this._txtImgRoiY.Text = "0";
            // 
            // _btnOpenImageRoi
            // 
            this._btnOpenImageRoi.Location = new System.Drawing.Point(9, 344);
            this._btnOpenImageRoi.Name = "_btnOpenImageRoi";
            this._btnOpenImageRoi.Size = new System.Drawing.Size(110, 24);
            this._btnOpenImageRoi.TabIndex = 33;
            this._btnOpenImageRoi.Text = "Open Image ROI";
            this._btnOpenImageRoi.UseVisualStyleBackColor = true;
            this._btnOpenImageRoi.Click += new System.EventHandler(this._btnOpenImageRoi_Click);
            // 
            // _txtImageHeight
            // 
            this._txtImageHeight.Location = new System.Drawing.Point(194, 285);
            this._txtImageHeight.Name = "_txtImageHeight";
            this._txtImageHeight.ReadOnly = true;
            this._txtImageHeight.Size = new System.Drawing.Size(69, 26);
            this._txtImageHeight.TabIndex = 32;
            // 
            // _txtImgRoiX
            // 
            this._txtImgRoiX.Location = new System.Drawing.Point(194, 312);
            this._txtImgRoiX.Name = "_txtImgRoiX";
            this._txtImgRoiX.Size = new System.Drawing.Size(69, 26);
            this._txtImgRoiX.TabIndex = 40;
            this._txtImgRoiX.Text = "0";
            // 
            // _txtImageWidth
            // 
            this._txtImageWidth.Location = new System.Drawing.Point(194, 259);
            this._txtImageWidth.Name = "_txtImageWidth";
            this._txtImageWidth.ReadOnly = true;
            this._txtImageWidth.Size = new System.Drawing.Size(69, 26);
            this._txtImageWidth.TabIndex = 31;
            // 
            // _lblHeight
            // 
            this._lblHeight.AutoSize = true;
            this._lblHeight.Location = new System.Drawing.Point(136, 288);
            this._lblHeight.Name = "_lblHeight";
            this._lblHeight.Size = new System.Drawing.Size(60, 20);
            this._lblHeight.TabIndex = 30;
            this._lblHeight.Text = "Height:";
            // 
            // _lblRoiY
            // 
            this._lblRoiY.AutoSize = true;
            this._lblRoiY.Location = new System.Drawing.Point(136, 341);
            this._lblRoiY.Name = "_lblRoiY";
            this._lblRoiY.Size = new System.Drawing.Size(53, 20);
            this._lblRoiY.TabIndex = 39;
            this._lblRoiY.Text = "Roi-Y:";
            // 
            // _lblWidth
            // 
            this._lblWidth.AutoSize = true;
            this._lblWidth.Location = new System.Drawing.Point(136, 262);
            this._lblWidth.Name = "_lblWidth";
            this._lblWidth.Size = new System.Drawing.Size(54, 20);
            this._lblWidth.TabIndex = 29;
            this._lblWidth.Text = "Width:";
            // 
            // _btnGetImageInfo
            // 
            this._btnGetImageInfo.Location = new System.Drawing.Point(9, 286);
            this._btnGetImageInfo.Name = "_btnGetImageInfo";
            this._btnGetImageInfo.Size = new System.Drawing.Size(110, 23);
            this._btnGetImageInfo.TabIndex = 28;
            this._btnGetImageInfo.Text = "Get Image Info";
            this._btnGetImageInfo.UseVisualStyleBackColor = true;
            this._btnGetImageInfo.Click += new System.EventHandler(this._btnGetImageInfo_Click);
            // 
            // _lblRoiX
            // 
            this._lblRoiX.AutoSize = true;
            this._lblRoiX.Location = new System.Drawing.Point(136, 315);
            this._lblRoiX.Name = "_lblRoiX";
            this._lblRoiX.Size = new System.Drawing.Size(53, 20);
            this._lblRoiX.TabIndex = 38;
            this._lblRoiX.Text = "Roi-X:";
            // 
            // _txtImgRoiHeight
            // 
            this._txtImgRoiHeight.Location = new System.Drawing.Point(194, 389);
            this._txtImgRoiHeight.Name = "_txtImgRoiHeight";
            this._txtImgRoiHeight.Size = new System.Drawing.Size(69, 26);
            this._txtImgRoiHeight.TabIndex = 37;
            this._txtImgRoiHeight.Text = "0";
            // 
            // _lblResultImages
            // 
            this._lblResultImages.AutoSize = true;
            this._lblResultImages.Location = new System.Drawing.Point(6, 126);
            this._lblResultImages.Name = "_lblResultImages";
            this._lblResultImages.Size = new System.Drawing.Size(116, 20);
            this._lblResultImages.TabIndex = 27;
            this._lblResultImages.Text = "Result Images:";
            // 
            // _lstBoxImageIds
            // 
            this._lstBoxImageIds.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._lstBoxImageIds.FormattingEnabled = true;
            this._lstBoxImageIds.ItemHeight = 20;
            this._lstBoxImageIds.Location = new System.Drawing.Point(6, 142);
            this._lstBoxImageIds.Name = "_lstBoxImageIds";
            this._lstBoxImageIds.Size = new System.Drawing.Size(280, 104);
            this._lstBoxImageIds.TabIndex = 26;
            // 
            // _txtImgRoiWidth
            // 
            this._txtImgRoiWidth.Location = new System.Drawing.Point(194, 363);
            this._txtImgRoiWidth.Name = "_txtImgRoiWidth";
            this._txtImgRoiWidth.Size = new System.Drawing.Size(69, 26);
            this._txtImgRoiWidth.TabIndex = 36;
            this._txtImgRoiWidth.Text = "0";
            // 
            // _btnOpenImage
            // 
            this._btnOpenImage.Location = new System.Drawing.Point(9, 315);
            this._btnOpenImage.Name = "_btnOpenImage";
            this._btnOpenImage.Size = new System.Drawing.Size(110, 23);
            this._btnOpenImage.TabIndex = 25;
            this._btnOpenImage.Text = "Open Image";
            this._btnOpenImage.UseVisualStyleBackColor = true;
            this._btnOpenImage.Click += new System.EventHandler(this._btnOpenImage_Click);
            // 
            // _btnGetResult
            // 
            this._btnGetResult.Location = new System.Drawing.Point(9, 257);
            this._btnGetResult.Name = "_btnGetResult";
            this._btnGetResult.Size = new System.Drawing.Size(110, 23);
            this._btnGetResult.TabIndex = 24;
            this._btnGetResult.Text = "Get Result";
            this._btnGetResult.UseVisualStyleBackColor = true;
            this._btnGetResult.Click += new System.EventHandler(this._btnGetResult_Click);
            // 
            // _lblRoiHeight
            // 
            this._lblRoiHeight.AutoSize = true;
            this._lblRoiHeight.Location = new System.Drawing.Point(136, 392);
            this._lblRoiHeight.Name = "_lblRoiHeight";
            this._lblRoiHeight.Size = new System.Drawing.Size(89, 20);
            this._lblRoiHeight.TabIndex = 35;
            this._lblRoiHeight.Text = "Roi-Height:";
            // 
            // _lblScanResults
            // 
            this._lblScanResults.AutoSize = true;
            this._lblScanResults.Location = new System.Drawing.Point(6, 11);
            this._lblScanResults.Name = "_lblScanResults";
            this._lblScanResults.Size = new System.Drawing.Size(108, 20);
            this._lblScanResults.TabIndex = 23;
            this._lblScanResults.Text = "Scan Results:";
            // 
            // _lstBoxResults
            // 
            this._lstBoxResults.FormattingEnabled = true;
            this._lstBoxResults.ItemHeight = 20;
            this._lstBoxResults.Location = new System.Drawing.Point(6, 27);
            this._lstBoxResults.Name = "_lstBoxResults";
            this._lstBoxResults.Size = new System.Drawing.Size(280, 84);
            this._lstBoxResults.TabIndex = 22;
            // 
            // _lblRoiWidth
            // 
            this._lblRoiWidth.AutoSize = true;
            this._lblRoiWidth.Location = new System.Drawing.Point(136, 366);
            this._lblRoiWidth.Name = "_lblRoiWidth";
            this._lblRoiWidth.Size = new System.Drawing.Size(83, 20);
            this._lblRoiWidth.TabIndex = 34;
            this._lblRoiWidth.Text = "Roi-Width:";
            // 
            // _chkRepeatScan
            // 
            this._chkRepeatScan.AutoSize = true;
            this._chkRepeatScan.Location = new System.Drawing.Point(53, 54);
            this._chkRepeatScan.Name = "_chkRepeatScan";
            this._chkRepeatScan.Size = new System.Drawing.Size(126, 24);
            this._chkRepeatScan.TabIndex = 11;
            this._chkRepeatScan.Text = "Repeat scan";
            this._chkRepeatScan.UseVisualStyleBackColor = true;
            // 
            // UcScanMode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this._grpBoxResults);
            this.Controls.Add(this._groupBox2);
            this.Controls.Add(this._groupBox1);
            this.Name = "UcScanMode";
            this.Size = new System.Drawing.Size(1034, 429);
            ((System.ComponentModel.ISupportInitialize)(this._imageView)).EndInit();
            this._groupBox1.ResumeLayout(false);
            this._groupBox1.PerformLayout();
            this._groupBox2.ResumeLayout(false);
            this._grpBoxResults.ResumeLayout(false);
            this._grpBoxResults.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button _btnStartScan1;
        private System.Windows.Forms.TextBox _txtScanjob;
        private System.Windows.Forms.Label _lblJobId;
        private System.Windows.Forms.RichTextBox _txtLogging;
        private System.Windows.Forms.Button _btnAbortScan;
        private System.Windows.Forms.PictureBox _imageView;
        private System.Windows.Forms.Button _btnStartScan2;
        private System.Windows.Forms.ProgressBar _progressBar;
        private System.Windows.Forms.GroupBox _groupBox1;
        private System.Windows.Forms.Label _lblLogging;
        private System.Windows.Forms.Label _lblProgressBar;
        private System.Windows.Forms.GroupBox _groupBox2;
        private System.Windows.Forms.Button _btnClearStatusLog;
        private System.Windows.Forms.GroupBox _grpBoxResults;
        private System.Windows.Forms.Label _lblScanResults;
        private System.Windows.Forms.ListBox _lstBoxResults;
        private System.Windows.Forms.Button _btnOpenImage;
        private System.Windows.Forms.Button _btnGetResult;
        private System.Windows.Forms.Label _lblResultImages;
        private System.Windows.Forms.ListBox _lstBoxImageIds;
        private System.Windows.Forms.Button _btnGetImageInfo;
        private System.Windows.Forms.TextBox _txtImageHeight;
        private System.Windows.Forms.TextBox _txtImageWidth;
        private System.Windows.Forms.Label _lblHeight;
        private System.Windows.Forms.Label _lblWidth;
        private System.Windows.Forms.Button _btnOpenImageRoi;
        private System.Windows.Forms.TextBox _txtImgRoiY;
        private System.Windows.Forms.TextBox _txtImgRoiX;
        private System.Windows.Forms.Label _lblRoiY;
        private System.Windows.Forms.Label _lblRoiX;
        private System.Windows.Forms.TextBox _txtImgRoiHeight;
        private System.Windows.Forms.TextBox _txtImgRoiWidth;
        private System.Windows.Forms.Label _lblRoiHeight;
        private System.Windows.Forms.Label _lblRoiWidth;
        private System.Windows.Forms.Button _btnCloseImage;
        private System.Windows.Forms.CheckBox _chkRepeatScan;
    }
}
