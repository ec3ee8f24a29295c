namespace CYVELIA.SVReader.Modes.Scan
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using WinFormsControls.AreaSelection;
    using CYVELIA.Lib.Logging;
    using CYVELIA.SVReader.Utils.Mode;
    using CYVELIA.SVReader.DataLayer;
    using CYVELIA.SVReader.PlateHolderClasses;
    using CYVELIA.SVReader.RackClasses;
    using CYVELIA.SVReader.Utils.Actions;

    public partial class ScanConfigGUI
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
            this._panScanConfig = new System.Windows.Forms.Panel();
            this._groupBox1 = new WinFormsControls.SVGroupBox();
            this._btnPlateholderSelection = new System.Windows.Forms.Button();
            this._boxScanPos = new System.Windows.Forms.ComboBox();
            this._chkPlateholdermounts4 = new System.Windows.Forms.CheckBox();
            this._chkPlateholdermounts3 = new System.Windows.Forms.CheckBox();
            this._chkPlateholdermounts2 = new System.Windows.Forms.CheckBox();
            this._chkPlateholdermounts1 = new System.Windows.Forms.CheckBox();
            this._lblPlateHolderMountsNam = new System.Windows.Forms.Label();
            this._btnSave = new System.Windows.Forms.Button();
            this._btnOpenPosSelection = new System.Windows.Forms.Button();
            this._chkBoxRepeatScan = new System.Windows.Forms.CheckBox();
            this._lblScanJobParams = new System.Windows.Forms.Label();
            this._lblScanPos = new System.Windows.Forms.Label();
            this._lblScanJobName = new System.Windows.Forms.Label();
            this._boxScanJobName = new System.Windows.Forms.ComboBox();
            this._lblMicroarrayAssay = new System.Windows.Forms.Label();
            this._boxMicroarrayAssay = new System.Windows.Forms.ComboBox();
            this._boxPlateLayout = new System.Windows.Forms.ComboBox();
            this._lblPlateLayoutName = new System.Windows.Forms.Label();
            this._btnCancel = new System.Windows.Forms.Button();
            this._btnStartScan = new System.Windows.Forms.Button();
            this._label1 = new System.Windows.Forms.Label();
            this._panScanConfig.SuspendLayout();
            this._groupBox1.SuspendLayout();
            this.SuspendLayout();
            //
            // _panScanConfig
            //
            this._panScanConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._panScanConfig.Controls.Add(this._groupBox1);
            this._panScanConfig.Controls.Add(this._btnCancel);
            this._panScanConfig.Controls.Add(this._btnStartScan);
            this._panScanConfig.Controls.Add(this._label1);
            this._panScanConfig.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._panScanConfig.Location = new System.Drawing.Point(4, 5);
            this._panScanConfig.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._panScanConfig.Name = "_panScanConfig";
            this._panScanConfig.Size = new System.Drawing.Size(1192, 914);
            this._panScanConfig.TabIndex = 0;
            //
            // _groupBox1
            //
            this._groupBox1.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this._groupBox1.BackgroundGradientColor = System.Drawing.Color.Silver;
            this._groupBox1.BackgroundGradientMode = WinFormsControls.SVGroupBox.GroupBoxGradientMode.Vertical;
            this._groupBox1.BorderColor = System.Drawing.Color.LightSteelBlue;
            this._groupBox1.BorderThickness = 1F;
            this._groupBox1.Controls.Add(this._btnPlateholderSelection);
            this._groupBox1.Controls.Add(this._boxScanPos);
            this._groupBox1.Controls.Add(this._chkPlateholdermounts4);
            this._groupBox1.Controls.Add(this._chkPlateholdermounts3);
            this._groupBox1.Controls.Add(this._chkPlateholdermounts2);
            this._groupBox1.Controls.Add(this._chkPlateholdermounts1);
            this._groupBox1.Controls.Add(this._lblPlateHolderMountsNam);
            this._groupBox1.Controls.Add(this._btnSave);
            this._groupBox1.Controls.Add(this._btnOpenPosSelection);
            this._groupBox1.Controls.Add(this._chkBoxRepeatScan);
            this._groupBox1.Controls.Add(this._lblScanJobParams);
            this._groupBox1.Controls.Add(this._lblScanPos);
            this._groupBox1.Controls.Add(this._lblScanJobName);
            this._groupBox1.Controls.Add(this._boxScanJobName);
            this._groupBox1.Controls.Add(this._lblMicroarrayAssay);
            this._groupBox1.Controls.Add(this._boxMicroarrayAssay);
            this._groupBox1.Controls.Add(this._boxPlateLayout);
            this._groupBox1.Controls.Add(this._lblPlateLayoutName);
            this._groupBox1.CustomGroupBoxColor = System.Drawing.Color.White;
            this._groupBox1.GroupImage = null;
            this._groupBox1.GroupText = "";
            this._groupBox1.GroupTitle = "";
            this._groupBox1.InnerBorderColor = System.Drawing.Color.Black;
            this._groupBox1.InnerBorderControl = false;
            this._groupBox1.InnerBorderThickness = 1F;
            this._groupBox1.Location = new System.Drawing.Point(270, 192);
            this._groupBox1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._groupBox1.Name = "_groupBox1";
            this._groupBox1.Padding = new System.Windows.Forms.Padding(30, 31, 30, 31);
            this._groupBox1.PaintGroupBox = false;
            this._groupBox1.RoundCorners = 10;
            this._groupBox1.ShadowColor = System.Drawing.SystemColors.ControlDark;
            this._groupBox1.ShadowControl = true;
            this._groupBox1.ShadowThickness = 3;
            this._groupBox1.Size = new System.Drawing.Size(651, 442);
            this._groupBox1.TabIndex = 45;
            //
            // _btnPlateholderSelection
            //
            this._btnPlateholderSelection.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnPlateholderSelection.Location = new System.Drawing.Point(580, 192);
            this._btnPlateholderSelection.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._btnPlateholderSelection.Name = "_btnPlateholderSelection";
            this._btnPlateholderSelection.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this._btnPlateholderSelection.Size = new System.Drawing.Size(36, 40);
            this._btnPlateholderSelection.TabIndex = 27;
            this._btnPlateholderSelection.Text = "...";
            this._btnPlateholderSelection.UseVisualStyleBackColor = true;
            this._btnPlateholderSelection.Click += new System.EventHandler(this.btnPlateholderSelection_Click);
            //
            // _boxScanPos
            //
            this._boxScanPos.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
            this._boxScanPos.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._boxScanPos.FormattingEnabled = true;
            this._boxScanPos.Location = new System.Drawing.Point(244, 286);
            this._boxScanPos.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._boxScanPos.Name = "_boxScanPos";
            this._boxScanPos.Size = new System.Drawing.Size(325, 35);
            this._boxScanPos.TabIndex = 26;
            this._boxScanPos.SelectedValueChanged += new System.EventHandler(this.boxScanPos_SelectedValueChanged);
            //
            // _chkPlateholdermounts4
            //
            this._chkPlateholdermounts4.AutoSize = true;
            this._chkPlateholdermounts4.Location = new System.Drawing.Point(424, 197);
            this._chkPlateholdermounts4.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._chkPlateholdermounts4.Name = "_chkPlateholdermounts4";
            this._chkPlateholdermounts4.Size = new System.Drawing.Size(49, 29);
            this._chkPlateholdermounts4.TabIndex = 25;
            this._chkPlateholdermounts4.Text = "4";
            this._chkPlateholdermounts4.UseVisualStyleBackColor = true;
            //
            // _chkPlateholdermounts3
            //
            this._chkPlateholdermounts3.AutoSize = true;
            this._chkPlateholdermounts3.Location = new System.Drawing.Point(364, 197);
            this._chkPlateholdermounts3.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._chkPlateholdermounts3.Name = "_chkPlateholdermounts3";
            this._chkPlateholdermounts3.Size = new System.Drawing.Size(49, 29);
            this._chkPlateholdermounts3.TabIndex = 24;
            this._chkPlateholdermounts3.Text = "3";
            this._chkPlateholdermounts3.UseVisualStyleBackColor = true;
            //
            // _chkPlateholdermounts2
            //
            this._chkPlateholdermounts2.AutoSize = true;
            this._chkPlateholdermounts2.Location = new System.Drawing.Point(304, 197);
            this._chkPlateholdermounts2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._chkPlateholdermounts2.Name = "_chkPlateholdermounts2";
            this._chkPlateholdermounts2.Size = new System.Drawing.Size(49, 29);
            this._chkPlateholdermounts2.TabIndex = 23;
            this._chkPlateholdermounts2.Text = "2";
            this._chkPlateholdermounts2.UseVisualStyleBackColor = true;
            //
            // _chkPlateholdermounts1
            //
            this._chkPlateholdermounts1.AutoSize = true;
            this._chkPlateholdermounts1.Checked = true;
            this._chkPlateholdermounts1.CheckState = System.Windows.Forms.CheckState.Checked;
            this._chkPlateholdermounts1.Location = new System.Drawing.Point(244, 197);
            this._chkPlateholdermounts1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._chkPlateholdermounts1.Name = "_chkPlateholdermounts1";
            this._chkPlateholdermounts1.Size = new System.Drawing.Size(49, 29);
            this._chkPlateholdermounts1.TabIndex = 22;
            this._chkPlateholdermounts1.Text = "1";
            this._chkPlateholdermounts1.UseVisualStyleBackColor = true;
            //
            // _lblPlateHolderMountsNam
            //
            this._lblPlateHolderMountsNam.BackColor = System.Drawing.Color.Transparent;
            this._lblPlateHolderMountsNam.Location = new System.Drawing.Point(34, 194);
            this._lblPlateHolderMountsNam.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblPlateHolderMountsNam.Name = "_lblPlateHolderMountsNam";
            this._lblPlateHolderMountsNam.Size = new System.Drawing.Size(201, 37);
            this._lblPlateHolderMountsNam.TabIndex = 21;
            this._lblPlateHolderMountsNam.Text = "Rack holder mounts";
            this._lblPlateHolderMountsNam.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // _btnSave
            //
            this._btnSave.Location = new System.Drawing.Point(39, 348);
            this._btnSave.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._btnSave.Name = "_btnSave";
            this._btnSave.Size = new System.Drawing.Size(174, 48);
            this._btnSave.TabIndex = 20;
            this._btnSave.Text = "Export Method ...";
            this._btnSave.UseVisualStyleBackColor = true;
            this._btnSave.Click += new System.EventHandler(this.OnBtnSave_Click);
            //
            // _btnOpenPosSelection
            //
            this._btnOpenPosSelection.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnOpenPosSelection.Location = new System.Drawing.Point(580, 285);
            this._btnOpenPosSelection.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._btnOpenPosSelection.Name = "_btnOpenPosSelection";
            this._btnOpenPosSelection.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this._btnOpenPosSelection.Size = new System.Drawing.Size(36, 40);
            this._btnOpenPosSelection.TabIndex = 19;
            this._btnOpenPosSelection.Text = "...";
            this._btnOpenPosSelection.UseVisualStyleBackColor = true;
            this._btnOpenPosSelection.Click += new System.EventHandler(this.OnBtnOpenPosSelection_Click);
            //
            // _chkBoxRepeatScan
            //
            this._chkBoxRepeatScan.AutoSize = true;
            this._chkBoxRepeatScan.Location = new System.Drawing.Point(458, 348);
            this._chkBoxRepeatScan.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._chkBoxRepeatScan.Name = "_chkBoxRepeatScan";
            this._chkBoxRepeatScan.Size = new System.Drawing.Size(151, 29);
            this._chkBoxRepeatScan.TabIndex = 18;
            this._chkBoxRepeatScan.Text = "Repeat Scan";
            this._chkBoxRepeatScan.UseVisualStyleBackColor = true;
            this._chkBoxRepeatScan.Visible = false;
            //
            // _lblScanJobParams
            //
            this._lblScanJobParams.BackColor = System.Drawing.SystemColors.HotTrack;
            this._lblScanJobParams.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._lblScanJobParams.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblScanJobParams.ForeColor = System.Drawing.Color.White;
            this._lblScanJobParams.Location = new System.Drawing.Point(45, 15);
            this._lblScanJobParams.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblScanJobParams.Name = "_lblScanJobParams";
            this._lblScanJobParams.Size = new System.Drawing.Size(562, 38);
            this._lblScanJobParams.TabIndex = 14;
            this._lblScanJobParams.Text = "Scanjob parameters";
            this._lblScanJobParams.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // _lblScanPos
            //
            this._lblScanPos.BackColor = System.Drawing.Color.Transparent;
            this._lblScanPos.Location = new System.Drawing.Point(34, 286);
            this._lblScanPos.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblScanPos.Name = "_lblScanPos";
            this._lblScanPos.Size = new System.Drawing.Size(178, 37);
            this._lblScanPos.TabIndex = 15;
            this._lblScanPos.Text = "Scan positions";
            this._lblScanPos.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // _lblScanJobName
            //
            this._lblScanJobName.BackColor = System.Drawing.Color.Transparent;
            this._lblScanJobName.Location = new System.Drawing.Point(34, 102);
            this._lblScanJobName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblScanJobName.Name = "_lblScanJobName";
            this._lblScanJobName.Size = new System.Drawing.Size(178, 37);
            this._lblScanJobName.TabIndex = 0;
            this._lblScanJobName.Text = "Scanjob name";
            this._lblScanJobName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // _boxScanJobName
            //
            this._boxScanJobName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
            this._boxScanJobName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._boxScanJobName.FormattingEnabled = true;
            this._boxScanJobName.Location = new System.Drawing.Point(244, 102);
            this._boxScanJobName.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._boxScanJobName.Name = "_boxScanJobName";
            this._boxScanJobName.Size = new System.Drawing.Size(370, 35);
            this._boxScanJobName.TabIndex = 1;
            //
            // _lblMicroarrayAssay
            //
            this._lblMicroarrayAssay.BackColor = System.Drawing.Color.Transparent;
            this._lblMicroarrayAssay.Location = new System.Drawing.Point(34, 242);
            this._lblMicroarrayAssay.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblMicroarrayAssay.Name = "_lblMicroarrayAssay";
            this._lblMicroarrayAssay.Size = new System.Drawing.Size(178, 37);
            this._lblMicroarrayAssay.TabIndex = 0;
            this._lblMicroarrayAssay.Text = "Assay layout";
            this._lblMicroarrayAssay.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // _boxMicroarrayAssay
            //
            this._boxMicroarrayAssay.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._boxMicroarrayAssay.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._boxMicroarrayAssay.FormattingEnabled = true;
            this._boxMicroarrayAssay.Location = new System.Drawing.Point(244, 242);
            this._boxMicroarrayAssay.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._boxMicroarrayAssay.Name = "_boxMicroarrayAssay";
            this._boxMicroarrayAssay.Size = new System.Drawing.Size(370, 33);
            this._boxMicroarrayAssay.TabIndex = 3;
            //
            // _boxPlateLayout
            //
            this._boxPlateLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._boxPlateLayout.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._boxPlateLayout.FormattingEnabled = true;
            this._boxPlateLayout.Location = new System.Drawing.Point(244, 148);
            this._boxPlateLayout.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._boxPlateLayout.Name = "_boxPlateLayout";
            this._boxPlateLayout.Size = new System.Drawing.Size(370, 33);
            this._boxPlateLayout.TabIndex = 2;
            this._boxPlateLayout.SelectedIndexChanged += new System.EventHandler(this.boxPlateLayout_SelectedIndexChanged);
            //
            // _lblPlateLayoutName
            //
            this._lblPlateLayoutName.BackColor = System.Drawing.Color.Transparent;
            this._lblPlateLayoutName.Location = new System.Drawing.Point(34, 148);
            this._lblPlateLayoutName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblPlateLayoutName.Name = "_lblPlateLayoutName";
            this._lblPlateLayoutName.Size = new System.Drawing.Size(178, 37);
            this._lblPlateLayoutName.TabIndex = 0;
            this._lblPlateLayoutName.Text = "Rack layout";
            this._lblPlateLayoutName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // _btnCancel
            //
            this._btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._btnCancel.Image = global::CYVELIA.SVReader.Properties.Resources.close_32x32;
            this._btnCancel.Location = new System.Drawing.Point(48, 840);
            this._btnCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Size = new System.Drawing.Size(132, 63);
            this._btnCancel.TabIndex = 5;
            this._btnCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._btnCancel.UseVisualStyleBackColor = true;
            this._btnCancel.Click += new System.EventHandler(this.OnBtnCancel_Click);
            //
            // _btnStartScan
            //
            this._btnStartScan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._btnStartScan.Image = global::CYVELIA.SVReader.Properties.Resources.button_blue_next_32x32;
            this._btnStartScan.Location = new System.Drawing.Point(1014, 840);
            this._btnStartScan.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._btnStartScan.Name = "_btnStartScan";
            this._btnStartScan.Size = new System.Drawing.Size(132, 63);
            this._btnStartScan.TabIndex = 4;
            this._btnStartScan.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._btnStartScan.UseVisualStyleBackColor = true;
            this._btnStartScan.Click += new System.EventHandler(this.OnBtnStartScan_Click);
            //
            // _label1
            //
            this._label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._label1.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this._label1.Location = new System.Drawing.Point(4, 823);
            this._label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._label1.Name = "_label1";
            this._label1.Size = new System.Drawing.Size(1179, 8);
            this._label1.TabIndex = 11;
            //
            // ScanConfigGUI
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._panScanConfig);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "ScanConfigGUI";
            this.Size = new System.Drawing.Size(1203, 923);
            this._panScanConfig.ResumeLayout(false);
            this._groupBox1.ResumeLayout(false);
            this._groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        #region Fields

        private System.Windows.Forms.Panel _panScanConfig;
        private System.Windows.Forms.Label _label1;
        private System.Windows.Forms.Label _lblScanJobParams;
        private System.Windows.Forms.Button _btnStartScan;
        private System.Windows.Forms.Button _btnCancel;
        private System.Windows.Forms.Label _lblScanPos;
        private System.Windows.Forms.Label _lblScanJobName;
        private System.Windows.Forms.Label _lblMicroarrayAssay;
        private System.Windows.Forms.ComboBox _boxPlateLayout;
        private System.Windows.Forms.Label _lblPlateLayoutName;
        private System.Windows.Forms.ComboBox _boxMicroarrayAssay;
        private System.Windows.Forms.ComboBox _boxScanJobName;
        private WinFormsControls.SVGroupBox _groupBox1;
        private System.Windows.Forms.CheckBox _chkBoxRepeatScan;
        private System.Windows.Forms.Button _btnOpenPosSelection;
        private System.Windows.Forms.Button _btnSave;
        private System.Windows.Forms.Label _lblPlateHolderMountsNam;
        private System.Windows.Forms.CheckBox _chkPlateholdermounts4;
        private System.Windows.Forms.CheckBox _chkPlateholdermounts3;
        private System.Windows.Forms.CheckBox _chkPlateholdermounts2;
        private System.Windows.Forms.CheckBox _chkPlateholdermounts1;
        private System.Windows.Forms.ComboBox _boxScanPos;
        private System.Windows.Forms.Button _btnPlateholderSelection;

        private readonly List<CheckBox> _plateHolderCheckboxes = new List<CheckBox>(4);

        #endregion
    }
}
