namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
    partial class SVRackFileSelectionGUI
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
            this.m_listRackFiles = new System.Windows.Forms.ListView();
            this.m_toolStripExistingRackFiles = new System.Windows.Forms.ToolStrip();
            this.m_toolStripLblRackFiles = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_stripBtnDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_stripBtnNew = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_stripBtnCopy = new System.Windows.Forms.ToolStripButton();
            this.svGroupBox1 = new WinFormsControls.SVGroupBox();
            this.m_toolStripExistingRackFiles.SuspendLayout();
            this.svGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_listRackFiles
            // 
            this.m_listRackFiles.Activation = System.Windows.Forms.ItemActivation.TwoClick;
            this.m_listRackFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_listRackFiles.BackColor = System.Drawing.Color.Beige;
            this.m_listRackFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_listRackFiles.FullRowSelect = true;
            this.m_listRackFiles.GridLines = true;
            this.m_listRackFiles.Location = new System.Drawing.Point(23, 56);
            this.m_listRackFiles.Name = "m_listRackFiles";
            this.m_listRackFiles.Size = new System.Drawing.Size(436, 304);
            this.m_listRackFiles.TabIndex = 31;
            this.m_listRackFiles.UseCompatibleStateImageBehavior = false;
            this.m_listRackFiles.View = System.Windows.Forms.View.Details;
            this.m_listRackFiles.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listRackFiles_AfterLabelEdit);
            this.m_listRackFiles.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listRackFiles_HeaderClicked);
            this.m_listRackFiles.ItemActivate += new System.EventHandler(this.listRackFiles_ItemActivate);
            // 
            // m_toolStripExistingRackFiles
            // 
            this.m_toolStripExistingRackFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_toolStripExistingRackFiles.AutoSize = false;
            this.m_toolStripExistingRackFiles.Dock = System.Windows.Forms.DockStyle.None;
            this.m_toolStripExistingRackFiles.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStripExistingRackFiles.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_toolStripLblRackFiles,
            this.toolStripSeparator2,
            this.m_stripBtnDelete,
            this.toolStripSeparator1,
            this.m_stripBtnNew,
            this.toolStripSeparator3,
            this.m_stripBtnCopy});
            this.m_toolStripExistingRackFiles.Location = new System.Drawing.Point(23, 23);
            this.m_toolStripExistingRackFiles.Name = "m_toolStripExistingRackFiles";
            this.m_toolStripExistingRackFiles.Size = new System.Drawing.Size(436, 30);
            this.m_toolStripExistingRackFiles.TabIndex = 41;
            this.m_toolStripExistingRackFiles.Text = "toolStrip1";
            // 
            // m_toolStripLblRackFiles
            // 
            this.m_toolStripLblRackFiles.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_toolStripLblRackFiles.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.m_toolStripLblRackFiles.Name = "m_toolStripLblRackFiles";
            this.m_toolStripLblRackFiles.Size = new System.Drawing.Size(123, 27);
            this.m_toolStripLblRackFiles.Text = "Existing Rack Files";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 30);
            // 
            // m_stripBtnDelete
            // 
            this.m_stripBtnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_stripBtnDelete.Image = global::CYVELIA.SVReader.Properties.Resources.delete_file_24x24;
            this.m_stripBtnDelete.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.m_stripBtnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_stripBtnDelete.Name = "m_stripBtnDelete";
            this.m_stripBtnDelete.Size = new System.Drawing.Size(28, 27);
            this.m_stripBtnDelete.Text = "Delete";
            this.m_stripBtnDelete.Click += new System.EventHandler(this.OnStripBtnDelete_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 30);
            // 
            // m_stripBtnNew
            // 
            this.m_stripBtnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_stripBtnNew.Image = global::CYVELIA.SVReader.Properties.Resources.add_file_24x24;
            this.m_stripBtnNew.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.m_stripBtnNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_stripBtnNew.Name = "m_stripBtnNew";
            this.m_stripBtnNew.Size = new System.Drawing.Size(28, 27);
            this.m_stripBtnNew.Text = "New";
            this.m_stripBtnNew.Click += new System.EventHandler(this.OnStripBtnNew_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 30);
            // 
            // m_stripBtnCopy
            // 
            this.m_stripBtnCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_stripBtnCopy.Image = global::CYVELIA.SVReader.Properties.Resources.copy_24x24;
            this.m_stripBtnCopy.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.m_stripBtnCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_stripBtnCopy.Name = "m_stripBtnCopy";
            this.m_stripBtnCopy.Size = new System.Drawing.Size(28, 27);
            this.m_stripBtnCopy.Text = "Copy";
            this.m_stripBtnCopy.Click += new System.EventHandler(this.OnStripBtnCopy_Click);
            // 
            // svGroupBox1
            // 
            this.svGroupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.svGroupBox1.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.svGroupBox1.BackgroundGradientColor = System.Drawing.Color.Silver;
            this.svGroupBox1.BackgroundGradientMode = WinFormsControls.SVGroupBox.GroupBoxGradientMode.Vertical;
            this.svGroupBox1.BorderColor = System.Drawing.Color.LightSteelBlue;
            this.svGroupBox1.BorderThickness = 1F;
            this.svGroupBox1.Controls.Add(this.m_listRackFiles);
            this.svGroupBox1.Controls.Add(this.m_toolStripExistingRackFiles);
            this.svGroupBox1.CustomGroupBoxColor = System.Drawing.Color.White;
            this.svGroupBox1.GroupImage = null;
            this.svGroupBox1.GroupText = "";
            this.svGroupBox1.GroupTitle = "";
            this.svGroupBox1.InnerBorderColor = System.Drawing.Color.Black;
            this.svGroupBox1.InnerBorderControl = false;
            this.svGroupBox1.InnerBorderThickness = 1F;
            this.svGroupBox1.Location = new System.Drawing.Point(23, 23);
            this.svGroupBox1.Name = "svGroupBox1";
            this.svGroupBox1.Padding = new System.Windows.Forms.Padding(20);
            this.svGroupBox1.PaintGroupBox = false;
            this.svGroupBox1.RoundCorners = 10;
            this.svGroupBox1.ShadowColor = System.Drawing.SystemColors.ControlDark;
            this.svGroupBox1.ShadowControl = true;
            this.svGroupBox1.ShadowThickness = 3;
            this.svGroupBox1.Size = new System.Drawing.Size(482, 386);
            this.svGroupBox1.TabIndex = 43;
            // 
            // SVRackFileSelectionGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.svGroupBox1);
            this.Name = "SVRackFileSelectionGUI";
            this.Padding = new System.Windows.Forms.Padding(20);
            this.Size = new System.Drawing.Size(767, 446);
            this.m_toolStripExistingRackFiles.ResumeLayout(false);
            this.m_toolStripExistingRackFiles.PerformLayout();
            this.svGroupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView m_listRackFiles;
        private System.Windows.Forms.ToolStrip m_toolStripExistingRackFiles;
        private System.Windows.Forms.ToolStripLabel m_toolStripLblRackFiles;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton m_stripBtnDelete;
        private System.Windows.Forms.ToolStripButton m_stripBtnNew;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private WinFormsControls.SVGroupBox svGroupBox1;
        private System.Windows.Forms.ToolStripButton m_stripBtnCopy;
    }
}
