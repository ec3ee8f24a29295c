namespace CYVELIA.AR.Remote.ClientApplication
{
    internal partial class UcSetupMode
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
            this._txtMicroplate = new System.Windows.Forms.TextBox();
            this._lblMicroplate = new System.Windows.Forms.Label();
            this._btnInit = new System.Windows.Forms.Button();
            this._lblZPosition = new System.Windows.Forms.Label();
            this._btnMoveZPosition = new System.Windows.Forms.Button();
            this._grpMovement = new System.Windows.Forms.GroupBox();
            this._lblZPositionCur = new System.Windows.Forms.Label();
            this._lblYPositionCur = new System.Windows.Forms.Label();
            this._lblXPositionCur = new System.Windows.Forms.Label();
            this._btnMoveXYPosition = new System.Windows.Forms.Button();
            this._tbXPosition = new System.Windows.Forms.TrackBar();
            this._tbYPosition = new System.Windows.Forms.TrackBar();
            this._lblYPosition = new System.Windows.Forms.Label();
            this._lblXPosition = new System.Windows.Forms.Label();
            this._tbZPosition = new System.Windows.Forms.TrackBar();
            this._grpOther = new System.Windows.Forms.GroupBox();
            this._lblExpTimeMsCur = new System.Windows.Forms.Label();
            this._lblExpTimeMs = new System.Windows.Forms.Label();
            this._tbExpTimeMs = new System.Windows.Forms.TrackBar();
            this._cboIllumination = new System.Windows.Forms.ComboBox();
            this._lblIllumination = new System.Windows.Forms.Label();
            this._lblScanarea = new System.Windows.Forms.Label();
            this._cboMount = new System.Windows.Forms.ComboBox();
            this._cboScanarea = new System.Windows.Forms.ComboBox();
            this._pbImage = new System.Windows.Forms.PictureBox();
            this._btnStartCamera = new System.Windows.Forms.Button();
            this._btnFreezeCamera = new System.Windows.Forms.Button();
            this._chkEnhancedImageMode = new System.Windows.Forms.CheckBox();
            this._btnSingleImage = new System.Windows.Forms.Button();
            this._rbMicroplateServer = new System.Windows.Forms.RadioButton();
            this._rbMicroplateUpload = new System.Windows.Forms.RadioButton();
            this._openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this._btnOpenfile = new System.Windows.Forms.Button();
            this._pnlMicroplate = new System.Windows.Forms.Panel();
            this._lblImageCounter = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this._grpMovement.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._tbXPosition)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbYPosition)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbZPosition)).BeginInit();
            this._grpOther.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._tbExpTimeMs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._pbImage)).BeginInit();
            this._pnlMicroplate.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _txtMicroplate
            // 
            this._txtMicroplate.Location = new System.Drawing.Point(93, 15);
            this._txtMicroplate.Name = "_txtMicroplate";
            this._txtMicroplate.Size = new System.Drawing.Size(157, 20);
            this._txtMicroplate.TabIndex = 0;
            // 
            // _lblMicroplate
            // 
            this._lblMicroplate.AutoSize = true;
            this._lblMicroplate.Location = new System.Drawing.Point(12, 19);
            this._lblMicroplate.Name = "_lblMicroplate";
            this._lblMicroplate.Size = new System.Drawing.Size(56, 13);
            this._lblMicroplate.TabIndex = 1;
            this._lblMicroplate.Text = "Microplate";
            // 
            // _btnInit
            // 
            this._btnInit.Location = new System.Drawing.Point(333, 14);
            this._btnInit.Name = "_btnInit";
            this._btnInit.Size = new System.Drawing.Size(98, 23);
            this._btnInit.TabIndex = 2;
            this._btnInit.Text = "Init";
            this._btnInit.UseVisualStyleBackColor = true;
            this._btnInit.Click += new System.EventHandler(this.BtnInitClick);
            // 
            // _lblZPosition
            // 
            this._lblZPosition.AutoSize = true;
            this._lblZPosition.Location = new System.Drawing.Point(10, 117);
            this._lblZPosition.Name = "_lblZPosition";
            this._lblZPosition.Size = new System.Drawing.Size(53, 13);
            this._lblZPosition.TabIndex = 5;
            this._lblZPosition.Text = "Z position";
            // 
            // _btnMoveZPosition
            // 
            this._btnMoveZPosition.Location = new System.Drawing.Point(330, 117);
            this._btnMoveZPosition.Name = "_btnMoveZPosition";
            this._btnMoveZPosition.Size = new System.Drawing.Size(98, 23);
            this._btnMoveZPosition.TabIndex = 6;
            this._btnMoveZPosition.Text = "Move Z axis";
            this._btnMoveZPosition.UseVisualStyleBackColor = true;
            this._btnMoveZPosition.Click += new System.EventHandler(this.BtnMoveZPositionClick);
            // 
            // _grpMovement
            // 
            this._grpMovement.Controls.Add(this._lblZPositionCur);
            this._grpMovement.Controls.Add(this._lblYPositionCur);
            this._grpMovement.Controls.Add(this._lblXPositionCur);
            this._grpMovement.Controls.Add(this._btnMoveXYPosition);
            this._grpMovement.Controls.Add(this._tbXPosition);
            this._grpMovement.Controls.Add(this._tbYPosition);
            this._grpMovement.Controls.Add(this._lblYPosition);
            this._grpMovement.Controls.Add(this._lblXPosition);
            this._grpMovement.Controls.Add(this._lblZPosition);
            this._grpMovement.Controls.Add(this._btnMoveZPosition);
            this._grpMovement.Controls.Add(this._tbZPosition);
            this._grpMovement.Location = new System.Drawing.Point(7, 128);
            this._grpMovement.Name = "_grpMovement";
            this._grpMovement.Size = new System.Drawing.Size(441, 178);
            this._grpMovement.TabIndex = 7;
            this._grpMovement.TabStop = false;
            this._grpMovement.Text = "Move control";
            // 
            // _lblZPositionCur
            // 
            this._lblZPositionCur.AutoSize = true;
            this._lblZPositionCur.Location = new System.Drawing.Point(10, 133);
            this._lblZPositionCur.Name = "_lblZPositionCur";
            this._lblZPositionCur.Size = new System.Drawing.Size(0, 13);
            this._lblZPositionCur.TabIndex = 14;
            // 
            // _lblYPositionCur
            // 
            this._lblYPositionCur.AutoSize = true;
            this._lblYPositionCur.Location = new System.Drawing.Point(10, 88);
            this._lblYPositionCur.Name = "_lblYPositionCur";
            this._lblYPositionCur.Size = new System.Drawing.Size(0, 13);
            this._lblYPositionCur.TabIndex = 13;
            // 
            // _lblXPositionCur
            // 
            this._lblXPositionCur.AutoSize = true;
            this._lblXPositionCur.Location = new System.Drawing.Point(10, 38);
            this._lblXPositionCur.Name = "_lblXPositionCur";
            this._lblXPositionCur.Size = new System.Drawing.Size(0, 13);
            this._lblXPositionCur.TabIndex = 12;
            // 
            // _btnMoveXYPosition
            // 
            this._btnMoveXYPosition.Location = new System.Drawing.Point(330, 61);
            this._btnMoveXYPosition.Name = "_btnMoveXYPosition";
            this._btnMoveXYPosition.Size = new System.Drawing.Size(98, 23);
            this._btnMoveXYPosition.TabIndex = 11;
            this._btnMoveXYPosition.Text = "Move X/Y axis";
            this._btnMoveXYPosition.UseVisualStyleBackColor = true;
            this._btnMoveXYPosition.Click += new System.EventHandler(this.BtnMoveXyPositionClick);
            // 
            // _tbXPosition
            // 
            this._tbXPosition.Location = new System.Drawing.Point(119, 15);
            this._tbXPosition.Name = "_tbXPosition";
            this._tbXPosition.Size = new System.Drawing.Size(205, 45);
            this._tbXPosition.TabIndex = 10;
            this._tbXPosition.ValueChanged += new System.EventHandler(this.TbXPositionValueChanged);
            // 
            // _tbYPosition
            // 
            this._tbYPosition.Location = new System.Drawing.Point(119, 66);
            this._tbYPosition.Name = "_tbYPosition";
            this._tbYPosition.Size = new System.Drawing.Size(205, 45);
            this._tbYPosition.TabIndex = 9;
            this._tbYPosition.ValueChanged += new System.EventHandler(this.TbYPositionValueChanged);
            // 
            // _lblYPosition
            // 
            this._lblYPosition.AutoSize = true;
            this._lblYPosition.Location = new System.Drawing.Point(10, 71);
            this._lblYPosition.Name = "_lblYPosition";
            this._lblYPosition.Size = new System.Drawing.Size(53, 13);
            this._lblYPosition.TabIndex = 8;
            this._lblYPosition.Text = "Y position";
            // 
            // _lblXPosition
            // 
            this._lblXPosition.AutoSize = true;
            this._lblXPosition.Location = new System.Drawing.Point(10, 21);
            this._lblXPosition.Name = "_lblXPosition";
            this._lblXPosition.Size = new System.Drawing.Size(53, 13);
            this._lblXPosition.TabIndex = 7;
            this._lblXPosition.Text = "X position";
            // 
            // _tbZPosition
            // 
            this._tbZPosition.Location = new System.Drawing.Point(119, 117);
            this._tbZPosition.Name = "_tbZPosition";
            this._tbZPosition.Size = new System.Drawing.Size(205, 45);
            this._tbZPosition.TabIndex = 4;
            this._tbZPosition.ValueChanged += new System.EventHandler(this.TbZPositionValueChanged);
            // 
            // _grpOther
            // 
            this._grpOther.Controls.Add(this._lblExpTimeMsCur);
            this._grpOther.Controls.Add(this._lblExpTimeMs);
            this._grpOther.Controls.Add(this._tbExpTimeMs);
            this._grpOther.Controls.Add(this._cboIllumination);
            this._grpOther.Controls.Add(this._lblIllumination);
            this._grpOther.Controls.Add(this._lblScanarea);
            this._grpOther.Controls.Add(this._cboMount);
            this._grpOther.Controls.Add(this._cboScanarea);
            this._grpOther.Location = new System.Drawing.Point(7, 312);
            this._grpOther.Name = "_grpOther";
            this._grpOther.Size = new System.Drawing.Size(441, 148);
            this._grpOther.TabIndex = 8;
            this._grpOther.TabStop = false;
            // 
            // _lblExpTimeMsCur
            // 
            this._lblExpTimeMsCur.AutoSize = true;
            this._lblExpTimeMsCur.Location = new System.Drawing.Point(10, 110);
            this._lblExpTimeMsCur.Name = "_lblExpTimeMsCur";
            this._lblExpTimeMsCur.Size = new System.Drawing.Size(0, 13);
            this._lblExpTimeMsCur.TabIndex = 17;
            // 
            // _lblExpTimeMs
            // 
            this._lblExpTimeMs.AutoSize = true;
            this._lblExpTimeMs.Location = new System.Drawing.Point(10, 94);
            this._lblExpTimeMs.Name = "_lblExpTimeMs";
            this._lblExpTimeMs.Size = new System.Drawing.Size(92, 13);
            this._lblExpTimeMs.TabIndex = 16;
            this._lblExpTimeMs.Text = "Exposure time(ms)";
            // 
            // _tbExpTimeMs
            // 
            this._tbExpTimeMs.Location = new System.Drawing.Point(119, 94);
            this._tbExpTimeMs.Name = "_tbExpTimeMs";
            this._tbExpTimeMs.Size = new System.Drawing.Size(205, 45);
            this._tbExpTimeMs.TabIndex = 15;
            this._tbExpTimeMs.ValueChanged += new System.EventHandler(this.TbExpTimeMsValueChanged);
            // 
            // _cboIllumination
            // 
            this._cboIllumination.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboIllumination.FormattingEnabled = true;
            this._cboIllumination.Location = new System.Drawing.Point(130, 67);
            this._cboIllumination.Name = "_cboIllumination";
            this._cboIllumination.Size = new System.Drawing.Size(180, 21);
            this._cboIllumination.TabIndex = 3;
            this._cboIllumination.SelectedIndexChanged += new System.EventHandler(this.CboIlluminationSelectedIndexChanged);
            // 
            // _lblIllumination
            // 
            this._lblIllumination.AutoSize = true;
            this._lblIllumination.Location = new System.Drawing.Point(9, 70);
            this._lblIllumination.Name = "_lblIllumination";
            this._lblIllumination.Size = new System.Drawing.Size(59, 13);
            this._lblIllumination.TabIndex = 2;
            this._lblIllumination.Text = "Illumination";
            // 
            // _lblScanarea
            // 
            this._lblScanarea.AutoSize = true;
            this._lblScanarea.Location = new System.Drawing.Point(6, 35);
            this._lblScanarea.Name = "_lblScanarea";
            this._lblScanarea.Size = new System.Drawing.Size(106, 13);
            this._lblScanarea.TabIndex = 1;
            this._lblScanarea.Text = "Mount id / scan area";
            // 
            // _cboMount
            // 
            this._cboMount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboMount.FormattingEnabled = true;
            this._cboMount.Location = new System.Drawing.Point(130, 32);
            this._cboMount.Name = "_cboMount";
            this._cboMount.Size = new System.Drawing.Size(81, 21);
            this._cboMount.TabIndex = 0;
            this._cboMount.SelectedIndexChanged += new System.EventHandler(this.CboMountSelectedIndexChanged);
            // 
            // _cboScanarea
            // 
            this._cboScanarea.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboScanarea.FormattingEnabled = true;
            this._cboScanarea.Location = new System.Drawing.Point(229, 32);
            this._cboScanarea.Name = "_cboScanarea";
            this._cboScanarea.Size = new System.Drawing.Size(81, 21);
            this._cboScanarea.TabIndex = 0;
            this._cboScanarea.SelectedIndexChanged += new System.EventHandler(this.CboScanareaSelectedIndexChanged);
            // 
            // _pbImage
            // 
            this._pbImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._pbImage.Location = new System.Drawing.Point(6, 37);
            this._pbImage.Name = "_pbImage";
            this._pbImage.Size = new System.Drawing.Size(400, 400);
            this._pbImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this._pbImage.TabIndex = 9;
            this._pbImage.TabStop = false;
            // 
            // _btnStartCamera
            // 
            this._btnStartCamera.Location = new System.Drawing.Point(12, 84);
            this._btnStartCamera.Name = "_btnStartCamera";
            this._btnStartCamera.Size = new System.Drawing.Size(143, 23);
            this._btnStartCamera.TabIndex = 10;
            this._btnStartCamera.Text = "Continuously acquisition";
            this._btnStartCamera.UseVisualStyleBackColor = true;
            this._btnStartCamera.Click += new System.EventHandler(this.BtnStartCameraClick);
            // 
            // _btnFreezeCamera
            // 
            this._btnFreezeCamera.Location = new System.Drawing.Point(190, 84);
            this._btnFreezeCamera.Name = "_btnFreezeCamera";
            this._btnFreezeCamera.Size = new System.Drawing.Size(102, 23);
            this._btnFreezeCamera.TabIndex = 11;
            this._btnFreezeCamera.Text = "Stop acquisition";
            this._btnFreezeCamera.UseVisualStyleBackColor = true;
            this._btnFreezeCamera.Click += new System.EventHandler(this.BtnFreezeCameraClick);
            // 
            // _chkEnhancedImageMode
            // 
            this._chkEnhancedImageMode.AutoSize = true;
            this._chkEnhancedImageMode.Location = new System.Drawing.Point(271, 14);
            this._chkEnhancedImageMode.Name = "_chkEnhancedImageMode";
            this._chkEnhancedImageMode.Size = new System.Drawing.Size(135, 17);
            this._chkEnhancedImageMode.TabIndex = 4;
            this._chkEnhancedImageMode.Text = "Enhanced image mode";
            this._chkEnhancedImageMode.UseVisualStyleBackColor = true;
            this._chkEnhancedImageMode.CheckedChanged += new System.EventHandler(this.ChkEnhancedImageModeCheckedChanged);
            // 
            // _btnSingleImage
            // 
            this._btnSingleImage.Location = new System.Drawing.Point(341, 84);
            this._btnSingleImage.Name = "_btnSingleImage";
            this._btnSingleImage.Size = new System.Drawing.Size(99, 23);
            this._btnSingleImage.TabIndex = 12;
            this._btnSingleImage.Text = "Single image";
            this._btnSingleImage.UseVisualStyleBackColor = true;
            this._btnSingleImage.Click += new System.EventHandler(this.BtnSingleImageClick);
            // 
            // _rbMicroplateServer
            // 
            this._rbMicroplateServer.AutoSize = true;
            this._rbMicroplateServer.Checked = true;
            this._rbMicroplateServer.Location = new System.Drawing.Point(16, 45);
            this._rbMicroplateServer.Name = "_rbMicroplateServer";
            this._rbMicroplateServer.Size = new System.Drawing.Size(180, 17);
            this._rbMicroplateServer.TabIndex = 13;
            this._rbMicroplateServer.TabStop = true;
            this._rbMicroplateServer.Text = "Use existing microplate on server";
            this._rbMicroplateServer.UseVisualStyleBackColor = true;
            this._rbMicroplateServer.CheckedChanged += new System.EventHandler(this.RadioButtonCheckedChanged);
            // 
            // _rbMicroplateUpload
            // 
            this._rbMicroplateUpload.AutoSize = true;
            this._rbMicroplateUpload.Location = new System.Drawing.Point(261, 45);
            this._rbMicroplateUpload.Name = "_rbMicroplateUpload";
            this._rbMicroplateUpload.Size = new System.Drawing.Size(170, 17);
            this._rbMicroplateUpload.TabIndex = 14;
            this._rbMicroplateUpload.Text = "Upload microplate file to server";
            this._rbMicroplateUpload.UseVisualStyleBackColor = true;
            this._rbMicroplateUpload.CheckedChanged += new System.EventHandler(this.RadioButtonCheckedChanged);
            // 
            // _openFileDialog1
            // 
            this._openFileDialog1.FileName = "openFileDialog1";
            // 
            // _btnOpenfile
            // 
            this._btnOpenfile.Location = new System.Drawing.Point(256, 14);
            this._btnOpenfile.Name = "_btnOpenfile";
            this._btnOpenfile.Size = new System.Drawing.Size(38, 23);
            this._btnOpenfile.TabIndex = 15;
            this._btnOpenfile.Text = "...";
            this._btnOpenfile.UseVisualStyleBackColor = true;
            this._btnOpenfile.Click += new System.EventHandler(this.BtnOpenfileClick);
            // 
            // _pnlMicroplate
            // 
            this._pnlMicroplate.Controls.Add(this._txtMicroplate);
            this._pnlMicroplate.Controls.Add(this._btnOpenfile);
            this._pnlMicroplate.Controls.Add(this._lblMicroplate);
            this._pnlMicroplate.Controls.Add(this._rbMicroplateUpload);
            this._pnlMicroplate.Controls.Add(this._btnInit);
            this._pnlMicroplate.Controls.Add(this._rbMicroplateServer);
            this._pnlMicroplate.Location = new System.Drawing.Point(0, 3);
            this._pnlMicroplate.Name = "_pnlMicroplate";
            this._pnlMicroplate.Size = new System.Drawing.Size(452, 75);
            this._pnlMicroplate.TabIndex = 16;
            // 
            // _lblImageCounter
            // 
            this._lblImageCounter.AutoSize = true;
            this._lblImageCounter.Location = new System.Drawing.Point(84, 17);
            this._lblImageCounter.Name = "_lblImageCounter";
            this._lblImageCounter.Size = new System.Drawing.Size(13, 13);
            this._lblImageCounter.TabIndex = 15;
            this._lblImageCounter.Text = "0";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this._pbImage);
            this.groupBox1.Controls.Add(this._lblImageCounter);
            this.groupBox1.Controls.Add(this._chkEnhancedImageMode);
            this.groupBox1.Location = new System.Drawing.Point(458, 17);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(415, 443);
            this.groupBox1.TabIndex = 17;
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 16;
            this.label1.Text = "Image counter:";
            // 
            // UcSetupMode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._pnlMicroplate);
            this.Controls.Add(this._btnSingleImage);
            this.Controls.Add(this._btnFreezeCamera);
            this.Controls.Add(this._btnStartCamera);
            this.Controls.Add(this._grpOther);
            this.Controls.Add(this._grpMovement);
            this.Name = "UcSetupMode";
            this.Size = new System.Drawing.Size(880, 469);
            this._grpMovement.ResumeLayout(false);
            this._grpMovement.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._tbXPosition)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbYPosition)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbZPosition)).EndInit();
            this._grpOther.ResumeLayout(false);
            this._grpOther.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._tbExpTimeMs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._pbImage)).EndInit();
            this._pnlMicroplate.ResumeLayout(false);
            this._pnlMicroplate.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TextBox _txtMicroplate;
        private System.Windows.Forms.Label _lblMicroplate;
        private System.Windows.Forms.Button _btnInit;
        private System.Windows.Forms.Label _lblZPosition;
        private System.Windows.Forms.Button _btnMoveZPosition;
        private System.Windows.Forms.GroupBox _grpMovement;
        private System.Windows.Forms.Button _btnMoveXYPosition;
        private System.Windows.Forms.TrackBar _tbXPosition;
        private System.Windows.Forms.TrackBar _tbYPosition;
        private System.Windows.Forms.Label _lblYPosition;
        private System.Windows.Forms.Label _lblXPosition;
        private System.Windows.Forms.TrackBar _tbZPosition;
        private System.Windows.Forms.GroupBox _grpOther;
        private System.Windows.Forms.Label _lblScanarea;
        private System.Windows.Forms.ComboBox _cboScanarea;
        private System.Windows.Forms.ComboBox _cboIllumination;
        private System.Windows.Forms.Label _lblIllumination;
        private System.Windows.Forms.Label _lblZPositionCur;
        private System.Windows.Forms.Label _lblYPositionCur;
        private System.Windows.Forms.Label _lblXPositionCur;
        private System.Windows.Forms.PictureBox _pbImage;
        private System.Windows.Forms.Button _btnStartCamera;
        private System.Windows.Forms.Button _btnFreezeCamera;
        private System.Windows.Forms.CheckBox _chkEnhancedImageMode;
        private System.Windows.Forms.Button _btnSingleImage;
        private System.Windows.Forms.RadioButton _rbMicroplateServer;
        private System.Windows.Forms.RadioButton _rbMicroplateUpload;
        private System.Windows.Forms.OpenFileDialog _openFileDialog1;
        private System.Windows.Forms.Button _btnOpenfile;
        private System.Windows.Forms.Panel _pnlMicroplate;
        private System.Windows.Forms.Label _lblExpTimeMsCur;
        private System.Windows.Forms.Label _lblExpTimeMs;
        private System.Windows.Forms.TrackBar _tbExpTimeMs;
        private System.Windows.Forms.ComboBox _cboMount;
        private System.Windows.Forms.Label _lblImageCounter;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
    }
}
