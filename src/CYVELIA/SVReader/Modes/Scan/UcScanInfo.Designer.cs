namespace CYVELIA.SVReader.Modes.Scan
{
    partial class UcScanInfo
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
            this._grpBoxScanjobInfo = new System.Windows.Forms.GroupBox();
            this._txtRackMount = new System.Windows.Forms.TextBox();
            this._label4 = new System.Windows.Forms.Label();
            this._txtRackType = new System.Windows.Forms.TextBox();
            this._label5 = new System.Windows.Forms.Label();
            this._label6 = new System.Windows.Forms.Label();
            this._txtScanJobID = new System.Windows.Forms.TextBox();
            this._grpBoxProgress = new System.Windows.Forms.GroupBox();
            this._labelProgressPercent = new System.Windows.Forms.Label();
            this._label2 = new System.Windows.Forms.Label();
            this._labelScanTime = new System.Windows.Forms.Label();
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._grpBoxWellInfo = new System.Windows.Forms.GroupBox();
            this._txtResultStatus = new System.Windows.Forms.TextBox();
            this._label3 = new System.Windows.Forms.Label();
            this._txtAssayType = new System.Windows.Forms.TextBox();
            this._lblAssayType = new System.Windows.Forms.Label();
            this._lblWellID = new System.Windows.Forms.Label();
            this._txtWellId = new System.Windows.Forms.TextBox();
            this._grpBoxScanjobInfo.SuspendLayout();
            this._grpBoxProgress.SuspendLayout();
            this._grpBoxWellInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // _grpBoxScanjobInfo
            // 
            this._grpBoxScanjobInfo.Controls.Add(this._txtRackMount);
            this._grpBoxScanjobInfo.Controls.Add(this._label4);
            this._grpBoxScanjobInfo.Controls.Add(this._txtRackType);
            this._grpBoxScanjobInfo.Controls.Add(this._label5);
            this._grpBoxScanjobInfo.Controls.Add(this._label6);
            this._grpBoxScanjobInfo.Controls.Add(this._txtScanJobID);
            this._grpBoxScanjobInfo.Location = new System.Drawing.Point(4, 5);
            this._grpBoxScanjobInfo.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._grpBoxScanjobInfo.Name = "_grpBoxScanjobInfo";
            this._grpBoxScanjobInfo.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._grpBoxScanjobInfo.Size = new System.Drawing.Size(340, 136);
            this._grpBoxScanjobInfo.TabIndex = 18;
            this._grpBoxScanjobInfo.TabStop = false;
            this._grpBoxScanjobInfo.Text = "Scanjob Info";
            // 
            // _txtRackMount
            // 
            this._txtRackMount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._txtRackMount.Location = new System.Drawing.Point(134, 98);
            this._txtRackMount.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._txtRackMount.Name = "_txtRackMount";
            this._txtRackMount.ReadOnly = true;
            this._txtRackMount.Size = new System.Drawing.Size(186, 26);
            this._txtRackMount.TabIndex = 11;
            // 
            // _label4
            // 
            this._label4.AutoSize = true;
            this._label4.Location = new System.Drawing.Point(20, 101);
            this._label4.Name = "_label4";
            this._label4.Size = new System.Drawing.Size(99, 20);
            this._label4.TabIndex = 10;
            this._label4.Text = "Rack Mount:";
            // 
            // _txtRackType
            // 
            this._txtRackType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._txtRackType.Location = new System.Drawing.Point(134, 65);
            this._txtRackType.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._txtRackType.Name = "_txtRackType";
            this._txtRackType.ReadOnly = true;
            this._txtRackType.Size = new System.Drawing.Size(186, 26);
            this._txtRackType.TabIndex = 9;
            // 
            // _label5
            // 
            this._label5.AutoSize = true;
            this._label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._label5.Location = new System.Drawing.Point(21, 68);
            this._label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._label5.Name = "_label5";
            this._label5.Size = new System.Drawing.Size(93, 20);
            this._label5.TabIndex = 8;
            this._label5.Text = "Rack Type:";
            // 
            // _label6
            // 
            this._label6.AutoSize = true;
            this._label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._label6.Location = new System.Drawing.Point(20, 35);
            this._label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._label6.Name = "_label6";
            this._label6.Size = new System.Drawing.Size(96, 20);
            this._label6.TabIndex = 7;
            this._label6.Text = "Scanjob ID:";
            // 
            // _txtScanJobID
            // 
            this._txtScanJobID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._txtScanJobID.Location = new System.Drawing.Point(134, 32);
            this._txtScanJobID.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._txtScanJobID.Name = "_txtScanJobID";
            this._txtScanJobID.ReadOnly = true;
            this._txtScanJobID.Size = new System.Drawing.Size(186, 26);
            this._txtScanJobID.TabIndex = 6;
            // 
            // _grpBoxProgress
            // 
            this._grpBoxProgress.Controls.Add(this._labelProgressPercent);
            this._grpBoxProgress.Controls.Add(this._label2);
            this._grpBoxProgress.Controls.Add(this._labelScanTime);
            this._grpBoxProgress.Controls.Add(this._progressBar);
            this._grpBoxProgress.Location = new System.Drawing.Point(8, 409);
            this._grpBoxProgress.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._grpBoxProgress.Name = "_grpBoxProgress";
            this._grpBoxProgress.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._grpBoxProgress.Size = new System.Drawing.Size(340, 122);
            this._grpBoxProgress.TabIndex = 17;
            this._grpBoxProgress.TabStop = false;
            this._grpBoxProgress.Text = "Progress";
            // 
            // _labelProgressPercent
            // 
            this._labelProgressPercent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._labelProgressPercent.Location = new System.Drawing.Point(268, 57);
            this._labelProgressPercent.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._labelProgressPercent.Name = "_labelProgressPercent";
            this._labelProgressPercent.Size = new System.Drawing.Size(63, 20);
            this._labelProgressPercent.TabIndex = 6;
            this._labelProgressPercent.Text = "0.0 %";
            this._labelProgressPercent.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _label2
            // 
            this._label2.AutoSize = true;
            this._label2.Location = new System.Drawing.Point(18, 89);
            this._label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._label2.Name = "_label2";
            this._label2.Size = new System.Drawing.Size(88, 20);
            this._label2.TabIndex = 4;
            this._label2.Text = "Scan time :";
            // 
            // _labelScanTime
            // 
            this._labelScanTime.AutoSize = true;
            this._labelScanTime.Location = new System.Drawing.Point(117, 89);
            this._labelScanTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._labelScanTime.Name = "_labelScanTime";
            this._labelScanTime.Size = new System.Drawing.Size(30, 20);
            this._labelScanTime.TabIndex = 4;
            this._labelScanTime.Text = "0 s";
            // 
            // _progressBar
            // 
            this._progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._progressBar.Location = new System.Drawing.Point(9, 29);
            this._progressBar.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._progressBar.Name = "_progressBar";
            this._progressBar.Size = new System.Drawing.Size(250, 48);
            this._progressBar.TabIndex = 0;
            // 
            // _grpBoxWellInfo
            // 
            this._grpBoxWellInfo.Controls.Add(this._txtResultStatus);
            this._grpBoxWellInfo.Controls.Add(this._label3);
            this._grpBoxWellInfo.Controls.Add(this._txtAssayType);
            this._grpBoxWellInfo.Controls.Add(this._lblAssayType);
            this._grpBoxWellInfo.Controls.Add(this._lblWellID);
            this._grpBoxWellInfo.Controls.Add(this._txtWellId);
            this._grpBoxWellInfo.Location = new System.Drawing.Point(4, 151);
            this._grpBoxWellInfo.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._grpBoxWellInfo.Name = "_grpBoxWellInfo";
            this._grpBoxWellInfo.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._grpBoxWellInfo.Size = new System.Drawing.Size(340, 248);
            this._grpBoxWellInfo.TabIndex = 19;
            this._grpBoxWellInfo.TabStop = false;
            this._grpBoxWellInfo.Text = "Scan Position Info";
            // 
            // _txtResultStatus
            // 
            this._txtResultStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._txtResultStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._txtResultStatus.Location = new System.Drawing.Point(134, 114);
            this._txtResultStatus.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._txtResultStatus.Multiline = true;
            this._txtResultStatus.Name = "_txtResultStatus";
            this._txtResultStatus.ReadOnly = true;
            this._txtResultStatus.Size = new System.Drawing.Size(186, 107);
            this._txtResultStatus.TabIndex = 11;
            // 
            // _label3
            // 
            this._label3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._label3.AutoSize = true;
            this._label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._label3.Location = new System.Drawing.Point(18, 118);
            this._label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._label3.Name = "_label3";
            this._label3.Size = new System.Drawing.Size(115, 20);
            this._label3.TabIndex = 10;
            this._label3.Text = "Result Status:";
            // 
            // _txtAssayType
            // 
            this._txtAssayType.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._txtAssayType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._txtAssayType.Location = new System.Drawing.Point(134, 71);
            this._txtAssayType.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._txtAssayType.Name = "_txtAssayType";
            this._txtAssayType.ReadOnly = true;
            this._txtAssayType.Size = new System.Drawing.Size(186, 26);
            this._txtAssayType.TabIndex = 9;
            // 
            // _lblAssayType
            // 
            this._lblAssayType.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._lblAssayType.AutoSize = true;
            this._lblAssayType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblAssayType.Location = new System.Drawing.Point(18, 75);
            this._lblAssayType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblAssayType.Name = "_lblAssayType";
            this._lblAssayType.Size = new System.Drawing.Size(101, 20);
            this._lblAssayType.TabIndex = 8;
            this._lblAssayType.Text = "Assay Type:";
            // 
            // _lblWellID
            // 
            this._lblWellID.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._lblWellID.AutoSize = true;
            this._lblWellID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblWellID.Location = new System.Drawing.Point(18, 35);
            this._lblWellID.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblWellID.Name = "_lblWellID";
            this._lblWellID.Size = new System.Drawing.Size(69, 20);
            this._lblWellID.TabIndex = 7;
            this._lblWellID.Text = "Scan Position:";
            // 
            // _txtWellId
            // 
            this._txtWellId.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._txtWellId.BackColor = System.Drawing.SystemColors.Control;
            this._txtWellId.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._txtWellId.Location = new System.Drawing.Point(134, 31);
            this._txtWellId.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._txtWellId.Name = "_txtWellId";
            this._txtWellId.ReadOnly = true;
            this._txtWellId.Size = new System.Drawing.Size(186, 26);
            this._txtWellId.TabIndex = 6;
            // 
            // UcScanInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._grpBoxScanjobInfo);
            this.Controls.Add(this._grpBoxProgress);
            this.Controls.Add(this._grpBoxWellInfo);
            this.MinimumSize = new System.Drawing.Size(0, 540);
            this.Name = "UcScanInfo";
            this.Size = new System.Drawing.Size(355, 540);
            this._grpBoxScanjobInfo.ResumeLayout(false);
            this._grpBoxScanjobInfo.PerformLayout();
            this._grpBoxProgress.ResumeLayout(false);
            this._grpBoxProgress.PerformLayout();
            this._grpBoxWellInfo.ResumeLayout(false);
            this._grpBoxWellInfo.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox _grpBoxScanjobInfo;
        private System.Windows.Forms.TextBox _txtRackMount;
        private System.Windows.Forms.Label _label4;
        private System.Windows.Forms.TextBox _txtRackType;
        private System.Windows.Forms.Label _label5;
        private System.Windows.Forms.Label _label6;
        private System.Windows.Forms.TextBox _txtScanJobID;
        private System.Windows.Forms.GroupBox _grpBoxProgress;
        private System.Windows.Forms.Label _labelProgressPercent;
        private System.Windows.Forms.Label _label2;
        private System.Windows.Forms.Label _labelScanTime;
        private System.Windows.Forms.ProgressBar _progressBar;
        private System.Windows.Forms.GroupBox _grpBoxWellInfo;
        private System.Windows.Forms.TextBox _txtResultStatus;
        private System.Windows.Forms.Label _label3;
        private System.Windows.Forms.TextBox _txtAssayType;
        private System.Windows.Forms.Label _lblAssayType;
        private System.Windows.Forms.Label _lblWellID;
        private System.Windows.Forms.TextBox _txtWellId;
    }
}
