namespace SystemInformation
{
    partial class CalibDataManagerApp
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_btnClose = new System.Windows.Forms.Button();
            this.m_btnCreatePackage = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_txtSerialNr = new System.Windows.Forms.TextBox();
            this.m_comBoxDataIdDest = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_openFolderDlg = new System.Windows.Forms.FolderBrowserDialog();
            this.m_txtDataContainerPath = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.m_btnImport = new System.Windows.Forms.Button();
            this.m_comBoxProductId = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // m_btnClose
            // 
            this.m_btnClose.Location = new System.Drawing.Point(454, 143);
            this.m_btnClose.Name = "m_btnClose";
            this.m_btnClose.Size = new System.Drawing.Size(73, 22);
            this.m_btnClose.TabIndex = 6;
            this.m_btnClose.Text = "Close";
            this.m_btnClose.UseVisualStyleBackColor = true;
            this.m_btnClose.Click += new System.EventHandler(this.m_btnClose_Click);
            // 
            // m_btnCreatePackage
            // 
            this.m_btnCreatePackage.Location = new System.Drawing.Point(266, 7);
            this.m_btnCreatePackage.Name = "m_btnCreatePackage";
            this.m_btnCreatePackage.Size = new System.Drawing.Size(113, 23);
            this.m_btnCreatePackage.TabIndex = 7;
            this.m_btnCreatePackage.Text = "Create Package";
            this.m_btnCreatePackage.UseVisualStyleBackColor = true;
            this.m_btnCreatePackage.Click += new System.EventHandler(this.m_btnCreatePackage_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Product-ID:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 37);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Serial Nr.:";
            // 
            // m_txtSerialNr
            // 
            this.m_txtSerialNr.Location = new System.Drawing.Point(91, 34);
            this.m_txtSerialNr.Name = "m_txtSerialNr";
            this.m_txtSerialNr.Size = new System.Drawing.Size(100, 20);
            this.m_txtSerialNr.TabIndex = 8;
            // 
            // m_comBoxDataIdDest
            // 
            this.m_comBoxDataIdDest.FormattingEnabled = true;
            this.m_comBoxDataIdDest.Location = new System.Drawing.Point(91, 60);
            this.m_comBoxDataIdDest.Name = "m_comBoxDataIdDest";
            this.m_comBoxDataIdDest.Size = new System.Drawing.Size(121, 21);
            this.m_comBoxDataIdDest.TabIndex = 11;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 63);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(73, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Data-ID dest.:";
            // 
            // m_txtDataContainerPath
            // 
            this.m_txtDataContainerPath.Location = new System.Drawing.Point(12, 111);
            this.m_txtDataContainerPath.Name = "m_txtDataContainerPath";
            this.m_txtDataContainerPath.ReadOnly = true;
            this.m_txtDataContainerPath.Size = new System.Drawing.Size(515, 20);
            this.m_txtDataContainerPath.TabIndex = 12;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 95);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(106, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Data Container Path:";
            // 
            // m_btnImport
            // 
            this.m_btnImport.Location = new System.Drawing.Point(402, 7);
            this.m_btnImport.Name = "m_btnImport";
            this.m_btnImport.Size = new System.Drawing.Size(113, 23);
            this.m_btnImport.TabIndex = 14;
            this.m_btnImport.Text = "Import Package";
            this.m_btnImport.UseVisualStyleBackColor = true;
            this.m_btnImport.Click += new System.EventHandler(this.m_btnImport_Click);
            // 
            // m_comBoxProductId
            // 
            this.m_comBoxProductId.FormattingEnabled = true;
            this.m_comBoxProductId.Location = new System.Drawing.Point(91, 7);
            this.m_comBoxProductId.Name = "m_comBoxProductId";
            this.m_comBoxProductId.Size = new System.Drawing.Size(121, 21);
            this.m_comBoxProductId.TabIndex = 11;
            // 
            // CalibDataManagerApp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(538, 177);
            this.ControlBox = false;
            this.Controls.Add(this.m_btnImport);
            this.Controls.Add(this.m_txtDataContainerPath);
            this.Controls.Add(this.m_comBoxProductId);
            this.Controls.Add(this.m_comBoxDataIdDest);
            this.Controls.Add(this.m_txtSerialNr);
            this.Controls.Add(this.m_btnCreatePackage);
            this.Controls.Add(this.m_btnClose);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CalibDataManagerApp";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ArrayReader Calibration Data Manager";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button m_btnClose;
        private System.Windows.Forms.Button m_btnCreatePackage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox m_txtSerialNr;
        private System.Windows.Forms.ComboBox m_comBoxDataIdDest;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.FolderBrowserDialog m_openFolderDlg;
        private System.Windows.Forms.TextBox m_txtDataContainerPath;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button m_btnImport;
        private System.Windows.Forms.ComboBox m_comBoxProductId;

    }
}
