namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.FileSelection
{
    #region

    using System.Windows.Forms;

    #endregion

    partial class FileSelectionGUI
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Methods

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_listAssayFiles = new System.Windows.Forms.ListView();
            this.m_toolStripArrayLayout = new System.Windows.Forms.ToolStrip();
            this.m_toolStripLblAssayFiles = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_stripBtnDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_stripBtnNew = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_stripBtnCopy = new System.Windows.Forms.ToolStripButton();
            this.svGroupBox1 = new WinFormsControls.SVGroupBox();
            this.m_toolStripArrayLayout.SuspendLayout();
            this.svGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_listAssayFiles
            // 
            this.m_listAssayFiles.Activation = System.Windows.Forms.ItemActivation.TwoClick;
            this.m_listAssayFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_listAssayFiles.BackColor = System.Drawing.Color.Beige;
            this.m_listAssayFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_listAssayFiles.FullRowSelect = true;
            this.m_listAssayFiles.GridLines = true;
            this.m_listAssayFiles.Location = new System.Drawing.Point(30, 82);
            this.m_listAssayFiles.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_listAssayFiles.Name = "m_listAssayFiles";
            this.m_listAssayFiles.Size = new System.Drawing.Size(608, 487);
            this.m_listAssayFiles.TabIndex = 31;
            this.m_listAssayFiles.UseCompatibleStateImageBehavior = false;
            this.m_listAssayFiles.View = System.Windows.Forms.View.Details;
            this.m_listAssayFiles.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listAssayFiles_AfterLabelEdit);
            this.m_listAssayFiles.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listAssayFiles_HeaderClicked);
            this.m_listAssayFiles.ItemActivate += new System.EventHandler(this.listAssayFiles_ItemActivate);
            // 
            // m_toolStripArrayLayout
            // 
            this.m_toolStripArrayLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_toolStripArrayLayout.AutoSize = false;
            this.m_toolStripArrayLayout.Dock = System.Windows.Forms.DockStyle.None;
            this.m_toolStripArrayLayout.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStripArrayLayout.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_toolStripLblAssayFiles,
            this.toolStripSeparator2,
            this.m_stripBtnDelete,
            this.toolStripSeparator1,
            this.m_stripBtnNew,
            this.toolStripSeparator3,
            this.m_stripBtnCopy});
            this.m_toolStripArrayLayout.Location = new System.Drawing.Point(30, 31);
            this.m_toolStripArrayLayout.Name = "m_toolStripArrayLayout";
            this.m_toolStripArrayLayout.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.m_toolStripArrayLayout.Size = new System.Drawing.Size(610, 46);
            this.m_toolStripArrayLayout.TabIndex = 41;
            this.m_toolStripArrayLayout.Text = "toolStrip1";
            // 
            // m_toolStripLblAssayFiles
            // 
            this.m_toolStripLblAssayFiles.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_toolStripLblAssayFiles.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.m_toolStripLblAssayFiles.Name = "m_toolStripLblAssayFiles";
            this.m_toolStripLblAssayFiles.Size = new System.Drawing.Size(206, 43);
            this.m_toolStripLblAssayFiles.Text = "Existing Assay Files";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 46);
            // 
            // m_stripBtnDelete
            // 
            this.m_stripBtnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_stripBtnDelete.Image = global::CYVELIA.SVReader.Properties.Resources.delete_file_24x24;
            this.m_stripBtnDelete.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.m_stripBtnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_stripBtnDelete.Name = "m_stripBtnDelete";
            this.m_stripBtnDelete.Size = new System.Drawing.Size(28, 43);
            this.m_stripBtnDelete.Text = "Delete";
            this.m_stripBtnDelete.Click += new System.EventHandler(this.OnStripBtnDelete_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 46);
            // 
            // m_stripBtnNew
            // 
            this.m_stripBtnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_stripBtnNew.Image = global::CYVELIA.SVReader.Properties.Resources.add_file_24x24;
            this.m_stripBtnNew.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.m_stripBtnNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_stripBtnNew.Name = "m_stripBtnNew";
            this.m_stripBtnNew.Size = new System.Drawing.Size(28, 43);
            this.m_stripBtnNew.Text = "New";
            this.m_stripBtnNew.Click += new System.EventHandler(this.OnStripBtnNew_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 46);
            // 
            // m_stripBtnCopy
            // 
            this.m_stripBtnCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_stripBtnCopy.Image = global::CYVELIA.SVReader.Properties.Resources.copy_24x24;
            this.m_stripBtnCopy.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.m_stripBtnCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_stripBtnCopy.Name = "m_stripBtnCopy";
            this.m_stripBtnCopy.Size = new System.Drawing.Size(28, 43);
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
            this.svGroupBox1.Controls.Add(this.m_listAssayFiles);
            this.svGroupBox1.Controls.Add(this.m_toolStripArrayLayout);
            this.svGroupBox1.CustomGroupBoxColor = System.Drawing.Color.White;
            this.svGroupBox1.GroupImage = null;
            this.svGroupBox1.GroupText = "";
            this.svGroupBox1.GroupTitle = "";
            this.svGroupBox1.InnerBorderColor = System.Drawing.Color.Black;
            this.svGroupBox1.InnerBorderControl = false;
            this.svGroupBox1.InnerBorderThickness = 1F;
            this.svGroupBox1.Location = new System.Drawing.Point(34, 35);
            this.svGroupBox1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.svGroupBox1.Name = "svGroupBox1";
            this.svGroupBox1.Padding = new System.Windows.Forms.Padding(30, 31, 30, 31);
            this.svGroupBox1.PaintGroupBox = false;
            this.svGroupBox1.RoundCorners = 10;
            this.svGroupBox1.ShadowColor = System.Drawing.SystemColors.ControlDark;
            this.svGroupBox1.ShadowControl = true;
            this.svGroupBox1.ShadowThickness = 3;
            this.svGroupBox1.Size = new System.Drawing.Size(675, 615);
            this.svGroupBox1.TabIndex = 43;
            // 
            // FileSelectionGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = BorderStyle.Fixed3D;
            this.Controls.Add(this.svGroupBox1);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "FileSelectionGUI";
            this.Padding = new System.Windows.Forms.Padding(30, 31, 30, 31);
            this.Size = new System.Drawing.Size(1150, 686);
            this.m_toolStripArrayLayout.ResumeLayout(false);
            this.m_toolStripArrayLayout.PerformLayout();
            this.svGroupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Fields

        private System.Windows.Forms.ListView m_listAssayFiles;
        private ToolStrip m_toolStripArrayLayout;
        private ToolStripLabel m_toolStripLblAssayFiles;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton m_stripBtnDelete;
        private ToolStripButton m_stripBtnNew;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator3;

        #endregion

        private WinFormsControls.SVGroupBox svGroupBox1;
        private System.Windows.Forms.ToolStripButton m_stripBtnCopy;

    }
}
