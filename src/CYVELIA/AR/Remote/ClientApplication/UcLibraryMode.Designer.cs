namespace CYVELIA.AR.Remote.ClientApplication
{
    partial class UcLibraryMode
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this._lblResults = new System.Windows.Forms.Label();
            this._lstResults = new System.Windows.Forms.ListBox();
            this._btnRefresh = new System.Windows.Forms.Button();
            this._btnDelete = new System.Windows.Forms.Button();
            this._btnGetResult = new System.Windows.Forms.Button();
            this._lblAssay = new System.Windows.Forms.Label();
            this._txtAssay = new System.Windows.Forms.TextBox();
            this._btnReanalyze = new System.Windows.Forms.Button();
            this._btnAbortReanalyze = new System.Windows.Forms.Button();
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._lblImages = new System.Windows.Forms.Label();
            this._lstImageIds = new System.Windows.Forms.ListBox();
            this._btnOpenImage = new System.Windows.Forms.Button();
            this._btnCloseImage = new System.Windows.Forms.Button();
            this._lblSize = new System.Windows.Forms.Label();
            this._txtImageWidth = new System.Windows.Forms.TextBox();
            this._txtImageHeight = new System.Windows.Forms.TextBox();
            this._lblRoi = new System.Windows.Forms.Label();
            this._txtRoiX = new System.Windows.Forms.TextBox();
            this._txtRoiY = new System.Windows.Forms.TextBox();
            this._txtRoiWidth = new System.Windows.Forms.TextBox();
            this._txtRoiHeight = new System.Windows.Forms.TextBox();
            this._btnOpenImageRoi = new System.Windows.Forms.Button();
            this._imageView = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this._imageView)).BeginInit();
            this.SuspendLayout();
            // 
            // _lblResults
            // 
            this._lblResults.Location = new System.Drawing.Point(3, 3);
            this._lblResults.Name = "_lblResults";
            this._lblResults.Size = new System.Drawing.Size(120, 15);
            this._lblResults.TabIndex = 0;
            this._lblResults.Text = "Results";
            // 
            // _lstResults
            // 
            this._lstResults.Location = new System.Drawing.Point(3, 20);
            this._lstResults.Name = "_lstResults";
            this._lstResults.Size = new System.Drawing.Size(250, 199);
            this._lstResults.TabIndex = 1;
            // 
            // _btnRefresh
            // 
            this._btnRefresh.Location = new System.Drawing.Point(3, 225);
            this._btnRefresh.Name = "_btnRefresh";
            this._btnRefresh.Size = new System.Drawing.Size(75, 23);
            this._btnRefresh.TabIndex = 2;
            this._btnRefresh.Text = "Refresh";
            this._btnRefresh.Click += new System.EventHandler(this.BtnRefreshClick);
            // 
            // _btnDelete
            // 
            this._btnDelete.Location = new System.Drawing.Point(84, 225);
            this._btnDelete.Name = "_btnDelete";
            this._btnDelete.Size = new System.Drawing.Size(75, 23);
            this._btnDelete.TabIndex = 3;
            this._btnDelete.Text = "Delete";
            this._btnDelete.Click += new System.EventHandler(this.BtnDeleteClick);
            // 
            // _btnGetResult
            // 
            this._btnGetResult.Location = new System.Drawing.Point(165, 225);
            this._btnGetResult.Name = "_btnGetResult";
            this._btnGetResult.Size = new System.Drawing.Size(88, 23);
            this._btnGetResult.TabIndex = 4;
            this._btnGetResult.Text = "Get result";
            this._btnGetResult.Click += new System.EventHandler(this.BtnGetResultClick);
            // 
            // _lblAssay
            // 
            this._lblAssay.Location = new System.Drawing.Point(3, 258);
            this._lblAssay.Name = "_lblAssay";
            this._lblAssay.Size = new System.Drawing.Size(45, 15);
            this._lblAssay.TabIndex = 5;
            this._lblAssay.Text = "Assay";
            // 
            // _txtAssay
            // 
            this._txtAssay.Location = new System.Drawing.Point(50, 255);
            this._txtAssay.Name = "_txtAssay";
            this._txtAssay.Size = new System.Drawing.Size(203, 20);
            this._txtAssay.TabIndex = 6;
            // 
            // _btnReanalyze
            // 
            this._btnReanalyze.Location = new System.Drawing.Point(3, 282);
            this._btnReanalyze.Name = "_btnReanalyze";
            this._btnReanalyze.Size = new System.Drawing.Size(95, 23);
            this._btnReanalyze.TabIndex = 7;
            this._btnReanalyze.Text = "Re-analyse";
            this._btnReanalyze.Click += new System.EventHandler(this.BtnReanalyzeClick);
            // 
            // _btnAbortReanalyze
            // 
            this._btnAbortReanalyze.Location = new System.Drawing.Point(104, 282);
            this._btnAbortReanalyze.Name = "_btnAbortReanalyze";
            this._btnAbortReanalyze.Size = new System.Drawing.Size(95, 23);
            this._btnAbortReanalyze.TabIndex = 8;
            this._btnAbortReanalyze.Text = "Abort";
            this._btnAbortReanalyze.Click += new System.EventHandler(this.BtnAbortReanalyzeClick);
            // 
            // _progressBar
            // 
            this._progressBar.Location = new System.Drawing.Point(3, 312);
            this._progressBar.Name = "_progressBar";
            this._progressBar.Size = new System.Drawing.Size(250, 20);
            this._progressBar.TabIndex = 9;
            // 
            // _lblImages
            // 
            this._lblImages.Location = new System.Drawing.Point(260, 3);
            this._lblImages.Name = "_lblImages";
            this._lblImages.Size = new System.Drawing.Size(120, 15);
            this._lblImages.TabIndex = 10;
            this._lblImages.Text = "Images";
            // 
            // _lstImageIds
            // 
            this._lstImageIds.Location = new System.Drawing.Point(260, 20);
            this._lstImageIds.Name = "_lstImageIds";
            this._lstImageIds.Size = new System.Drawing.Size(370, 199);
            this._lstImageIds.TabIndex = 11;
            // 
            // _btnOpenImage
            // 
            this._btnOpenImage.Location = new System.Drawing.Point(260, 225);
            this._btnOpenImage.Name = "_btnOpenImage";
            this._btnOpenImage.Size = new System.Drawing.Size(88, 23);
            this._btnOpenImage.TabIndex = 12;
            this._btnOpenImage.Text = "Open image";
            this._btnOpenImage.Click += new System.EventHandler(this.BtnOpenImageClick);
            // 
            // _btnCloseImage
            // 
            this._btnCloseImage.Location = new System.Drawing.Point(354, 225);
            this._btnCloseImage.Name = "_btnCloseImage";
            this._btnCloseImage.Size = new System.Drawing.Size(88, 23);
            this._btnCloseImage.TabIndex = 13;
            this._btnCloseImage.Text = "Close image";
            this._btnCloseImage.Click += new System.EventHandler(this.BtnCloseImageClick);
            // 
            // _lblSize
            // 
            this._lblSize.Location = new System.Drawing.Point(260, 258);
            this._lblSize.Name = "_lblSize";
            this._lblSize.Size = new System.Drawing.Size(80, 15);
            this._lblSize.TabIndex = 14;
            this._lblSize.Text = "Width, height";
            // 
            // _txtImageWidth
            // 
            this._txtImageWidth.Location = new System.Drawing.Point(345, 255);
            this._txtImageWidth.Name = "_txtImageWidth";
            this._txtImageWidth.Size = new System.Drawing.Size(60, 20);
            this._txtImageWidth.TabIndex = 15;
            this._txtImageWidth.ReadOnly = true;
            // 
            // _txtImageHeight
            // 
            this._txtImageHeight.Location = new System.Drawing.Point(410, 255);
            this._txtImageHeight.Name = "_txtImageHeight";
            this._txtImageHeight.Size = new System.Drawing.Size(60, 20);
            this._txtImageHeight.TabIndex = 16;
            this._txtImageHeight.ReadOnly = true;
            // 
            // _lblRoi
            // 
            this._lblRoi.Location = new System.Drawing.Point(260, 287);
            this._lblRoi.Name = "_lblRoi";
            this._lblRoi.Size = new System.Drawing.Size(80, 15);
            this._lblRoi.TabIndex = 17;
            this._lblRoi.Text = "ROI x, y, w, h";
            // 
            // _txtRoiX
            // 
            this._txtRoiX.Location = new System.Drawing.Point(345, 284);
            this._txtRoiX.Name = "_txtRoiX";
            this._txtRoiX.Size = new System.Drawing.Size(45, 20);
            this._txtRoiX.TabIndex = 18;
            this._txtRoiX.Text = "0";
            // 
            // _txtRoiY
            // 
            this._txtRoiY.Location = new System.Drawing.Point(395, 284);
            this._txtRoiY.Name = "_txtRoiY";
            this._txtRoiY.Size = new System.Drawing.Size(45, 20);
            this._txtRoiY.TabIndex = 19;
            this._txtRoiY.Text = "0";
            // 
            // _txtRoiWidth
            // 
            this._txtRoiWidth.Location = new System.Drawing.Point(445, 284);
            this._txtRoiWidth.Name = "_txtRoiWidth";
            this._txtRoiWidth.Size = new System.Drawing.Size(45, 20);
            this._txtRoiWidth.TabIndex = 20;
            this._txtRoiWidth.Text = "100";
            // 
            // _txtRoiHeight
            // 
            this._txtRoiHeight.Location = new System.Drawing.Point(495, 284);
            this._txtRoiHeight.Name = "_txtRoiHeight";
            this._txtRoiHeight.Size = new System.Drawing.Size(45, 20);
            this._txtRoiHeight.TabIndex = 21;
            this._txtRoiHeight.Text = "100";
            // 
            // _btnOpenImageRoi
            // 
            this._btnOpenImageRoi.Location = new System.Drawing.Point(545, 282);
            this._btnOpenImageRoi.Name = "_btnOpenImageRoi";
            this._btnOpenImageRoi.Size = new System.Drawing.Size(85, 23);
            this._btnOpenImageRoi.TabIndex = 22;
            this._btnOpenImageRoi.Text = "Open ROI";
            this._btnOpenImageRoi.Click += new System.EventHandler(this.BtnOpenImageRoiClick);
            // 
            // _imageView
            // 
            this._imageView.Location = new System.Drawing.Point(640, 3);
            this._imageView.Name = "_imageView";
            this._imageView.Size = new System.Drawing.Size(400, 400);
            this._imageView.TabIndex = 23;
            this._imageView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._imageView.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this._imageView.TabStop = false;
            // 
            // UcLibraryMode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._lblResults);
            this.Controls.Add(this._lstResults);
            this.Controls.Add(this._btnRefresh);
            this.Controls.Add(this._btnDelete);
            this.Controls.Add(this._btnGetResult);
            this.Controls.Add(this._lblAssay);
            this.Controls.Add(this._txtAssay);
            this.Controls.Add(this._btnReanalyze);
            this.Controls.Add(this._btnAbortReanalyze);
            this.Controls.Add(this._progressBar);
            this.Controls.Add(this._lblImages);
            this.Controls.Add(this._lstImageIds);
            this.Controls.Add(this._btnOpenImage);
            this.Controls.Add(this._btnCloseImage);
            this.Controls.Add(this._lblSize);
            this.Controls.Add(this._txtImageWidth);
            this.Controls.Add(this._txtImageHeight);
            this.Controls.Add(this._lblRoi);
            this.Controls.Add(this._txtRoiX);
            this.Controls.Add(this._txtRoiY);
            this.Controls.Add(this._txtRoiWidth);
            this.Controls.Add(this._txtRoiHeight);
            this.Controls.Add(this._btnOpenImageRoi);
            this.Controls.Add(this._imageView);
            this.Name = "UcLibraryMode";
            this.Size = new System.Drawing.Size(1080, 466);
            ((System.ComponentModel.ISupportInitialize)(this._imageView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label _lblResults;
        private System.Windows.Forms.ListBox _lstResults;
        private System.Windows.Forms.Button _btnRefresh;
        private System.Windows.Forms.Button _btnDelete;
        private System.Windows.Forms.Button _btnGetResult;
        private System.Windows.Forms.Label _lblAssay;
        private System.Windows.Forms.TextBox _txtAssay;
        private System.Windows.Forms.Button _btnReanalyze;
        private System.Windows.Forms.Button _btnAbortReanalyze;
        private System.Windows.Forms.ProgressBar _progressBar;
        private System.Windows.Forms.Label _lblImages;
        private System.Windows.Forms.ListBox _lstImageIds;
        private System.Windows.Forms.Button _btnOpenImage;
        private System.Windows.Forms.Button _btnCloseImage;
        private System.Windows.Forms.Label _lblSize;
        private System.Windows.Forms.TextBox _txtImageWidth;
        private System.Windows.Forms.TextBox _txtImageHeight;
        private System.Windows.Forms.Label _lblRoi;
        private System.Windows.Forms.TextBox _txtRoiX;
        private System.Windows.Forms.TextBox _txtRoiY;
        private System.Windows.Forms.TextBox _txtRoiWidth;
        private System.Windows.Forms.TextBox _txtRoiHeight;
        private System.Windows.Forms.Button _btnOpenImageRoi;
        private System.Windows.Forms.PictureBox _imageView;
    }
}
