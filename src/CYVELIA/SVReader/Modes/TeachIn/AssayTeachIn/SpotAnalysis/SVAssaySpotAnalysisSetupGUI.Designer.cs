namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.SpotAnalysis
{
    partial class SVAssaySpotAnalysisSetupGUI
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

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this._splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._txtPropertyGridHelp = new System.Windows.Forms.RichTextBox();
            this._toolStripArrayLayout = new System.Windows.Forms.ToolStrip();
            this._toolStripLblSpotAnalysis = new System.Windows.Forms.ToolStripLabel();
            this._toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._btnSave = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._btnApplyChanges = new System.Windows.Forms.Button();
            this._toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._btnZoomOut = new System.Windows.Forms.ToolStripButton();
            this._btnZoomIn = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._cboImageToDisp = new System.Windows.Forms.ToolStripComboBox();
            this._toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._lblChannelconfig = new System.Windows.Forms.ToolStripLabel();
            this._cboChannelConfig = new System.Windows.Forms.ToolStripComboBox();
            this._imageDisplay = new CYVELIA.LORROLIO.SVImageDisplayControl();
            this._btnMicroArrayPosition = new System.Windows.Forms.Button();
            this._btnSaveResult = new System.Windows.Forms.Button();
            this._btnSaveImages = new System.Windows.Forms.Button();
            this._propGridSpotAnalysis = new System.Windows.Forms.PropertyGrid();
            this._groupBox5 = new System.Windows.Forms.GroupBox();
            this._txtEditResults = new System.Windows.Forms.TextBox();
            this._resultListView = new System.Windows.Forms.ListView();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer1)).BeginInit();
            this._splitContainer1.Panel1.SuspendLayout();
            this._splitContainer1.Panel2.SuspendLayout();
            this._splitContainer1.SuspendLayout();
            this._toolStripArrayLayout.SuspendLayout();
            this._toolStrip1.SuspendLayout();
            this._groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _splitContainer1
            // 
            this._splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._splitContainer1.BackColor = System.Drawing.SystemColors.Control;
            this._splitContainer1.Location = new System.Drawing.Point(3, 3);
            this._splitContainer1.Name = "_splitContainer1";
            this._splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // _splitContainer1.Panel1
            // 
            this._splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Window;
            this._splitContainer1.Panel1.Controls.Add(this.splitContainer1);
            this._splitContainer1.Panel1.Controls.Add(this._toolStripArrayLayout);
            this._splitContainer1.Panel1.Controls.Add(this._btnApplyChanges);
            this._splitContainer1.Panel1.Controls.Add(this._toolStrip1);
            this._splitContainer1.Panel1.Controls.Add(this._imageDisplay);
            this._splitContainer1.Panel1.Controls.Add(this._btnMicroArrayPosition);
            this._splitContainer1.Panel1.Controls.Add(this._btnSaveResult);
            this._splitContainer1.Panel1.Controls.Add(this._btnSaveImages);
            // 
            // _splitContainer1.Panel2
            // 
            this._splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Window;
            this._splitContainer1.Panel2.Controls.Add(this._groupBox5);
            this._splitContainer1.Size = new System.Drawing.Size(853, 625);
            this._splitContainer1.SplitterDistance = 431;
            this._splitContainer1.TabIndex = 10;
            // 
            // _txtPropertyGridHelp
            // 
            this._txtPropertyGridHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this._txtPropertyGridHelp.Location = new System.Drawing.Point(0, 0);
            this._txtPropertyGridHelp.Name = "_txtPropertyGridHelp";
            this._txtPropertyGridHelp.ReadOnly = true;
            this._txtPropertyGridHelp.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this._txtPropertyGridHelp.Size = new System.Drawing.Size(391, 90);
            this._txtPropertyGridHelp.TabIndex = 69;
            this._txtPropertyGridHelp.Text = "";
            // 
            // _toolStripArrayLayout
            // 
            this._toolStripArrayLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._toolStripArrayLayout.AutoSize = false;
            this._toolStripArrayLayout.Dock = System.Windows.Forms.DockStyle.None;
            this._toolStripArrayLayout.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStripArrayLayout.ImageScalingSize = new System.Drawing.Size(24, 24);
            this._toolStripArrayLayout.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolStripLblSpotAnalysis,
            this._toolStripSeparator1,
            this._btnSave,
            this._toolStripSeparator3});
            this._toolStripArrayLayout.Location = new System.Drawing.Point(455, 3);
            this._toolStripArrayLayout.Name = "_toolStripArrayLayout";
            this._toolStripArrayLayout.Size = new System.Drawing.Size(395, 30);
            this._toolStripArrayLayout.TabIndex = 67;
            this._toolStripArrayLayout.Text = "toolStrip1";
            // 
            // _toolStripLblSpotAnalysis
            // 
            this._toolStripLblSpotAnalysis.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._toolStripLblSpotAnalysis.ForeColor = System.Drawing.SystemColors.HotTrack;
            this._toolStripLblSpotAnalysis.Name = "_toolStripLblSpotAnalysis";
            this._toolStripLblSpotAnalysis.Size = new System.Drawing.Size(96, 27);
            this._toolStripLblSpotAnalysis.Text = "Spot Analysis";
            // 
            // _toolStripSeparator1
            // 
            this._toolStripSeparator1.Name = "_toolStripSeparator1";
            this._toolStripSeparator1.Size = new System.Drawing.Size(6, 30);
            // 
            // _btnSave
            // 
            this._btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._btnSave.Image = global::CYVELIA.SVReader.Properties.Resources.save_24x241;
            this._btnSave.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnSave.Name = "_btnSave";
            this._btnSave.Size = new System.Drawing.Size(28, 27);
            this._btnSave.Text = "Save";
            this._btnSave.Click += new System.EventHandler(this.m_toolStripBtnSave_Click);
            // 
            // _toolStripSeparator3
            // 
            this._toolStripSeparator3.Name = "_toolStripSeparator3";
            this._toolStripSeparator3.Size = new System.Drawing.Size(6, 30);
            // 
            // _btnApplyChanges
            // 
            this._btnApplyChanges.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._btnApplyChanges.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnApplyChanges.Location = new System.Drawing.Point(455, 399);
            this._btnApplyChanges.Name = "_btnApplyChanges";
            this._btnApplyChanges.Size = new System.Drawing.Size(395, 29);
            this._btnApplyChanges.TabIndex = 68;
            this._btnApplyChanges.Text = "Apply changes";
            this._btnApplyChanges.UseVisualStyleBackColor = true;
            this._btnApplyChanges.Click += new System.EventHandler(this.m_applyChangesButton_Click);
            // 
            // _toolStrip1
            // 
            this._toolStrip1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._toolStrip1.AutoSize = false;
            this._toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this._toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this._toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._btnZoomOut,
            this._btnZoomIn,
            this._toolStripSeparator2,
            this._cboImageToDisp,
            this._toolStripSeparator4,
            this._lblChannelconfig,
            this._cboChannelConfig});
            this._toolStrip1.Location = new System.Drawing.Point(3, 3);
            this._toolStrip1.Name = "_toolStrip1";
            this._toolStrip1.Size = new System.Drawing.Size(456, 30);
            this._toolStrip1.TabIndex = 3;
            this._toolStrip1.Text = "toolStrip1";
            // 
            // _btnZoomOut
            // 
            this._btnZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._btnZoomOut.Image = global::CYVELIA.SVReader.Properties.Resources.zoom_out_24x24;
            this._btnZoomOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._btnZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnZoomOut.Name = "_btnZoomOut";
            this._btnZoomOut.Size = new System.Drawing.Size(28, 27);
            this._btnZoomOut.Text = "Zoom Out";
            this._btnZoomOut.Click += new System.EventHandler(this.OnToolStripBtnZoomOut_Click);
            // 
            // _btnZoomIn
            // 
            this._btnZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._btnZoomIn.Image = global::CYVELIA.SVReader.Properties.Resources.zoom_in_24x24;
            this._btnZoomIn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._btnZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnZoomIn.Name = "_btnZoomIn";
            this._btnZoomIn.Size = new System.Drawing.Size(28, 27);
            this._btnZoomIn.Text = "Zoom In";
            this._btnZoomIn.Click += new System.EventHandler(this.OnToolStripBtnZoomIn_Click);
            // 
            // _toolStripSeparator2
            // 
            this._toolStripSeparator2.Name = "_toolStripSeparator2";
            this._toolStripSeparator2.Size = new System.Drawing.Size(6, 30);
            // 
            // _cboImageToDisp
            // 
            this._cboImageToDisp.AutoSize = false;
            this._cboImageToDisp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboImageToDisp.Margin = new System.Windows.Forms.Padding(0);
            this._cboImageToDisp.Name = "_cboImageToDisp";
            this._cboImageToDisp.Size = new System.Drawing.Size(98, 23);
            this._cboImageToDisp.SelectedIndexChanged += new System.EventHandler(this.OnComboImageToDisplay_SelectionChanged);
            // 
            // _toolStripSeparator4
            // 
            this._toolStripSeparator4.Name = "_toolStripSeparator4";
            this._toolStripSeparator4.Size = new System.Drawing.Size(6, 30);
            // 
            // _lblChannelconfig
            // 
            this._lblChannelconfig.Name = "_lblChannelconfig";
            this._lblChannelconfig.Size = new System.Drawing.Size(90, 27);
            this._lblChannelconfig.Text = "ChannelConfig:";
            // 
            // _cboChannelConfig
            // 
            this._cboChannelConfig.AutoSize = false;
            this._cboChannelConfig.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboChannelConfig.Margin = new System.Windows.Forms.Padding(0);
            this._cboChannelConfig.Name = "_cboChannelConfig";
            this._cboChannelConfig.Size = new System.Drawing.Size(120, 23);
            this._cboChannelConfig.SelectedIndexChanged += new System.EventHandler(this.OnChannelSelectChanged);
            // 
            // _imageDisplay
            // 
            this._imageDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._imageDisplay.FalseColorMode = SVAPI.SVImageDisplayControl.eFalseColorMode.None;
            this._imageDisplay.Location = new System.Drawing.Point(3, 36);
            this._imageDisplay.MouseLBtnMode = SVAPI.SVImageDisplayControl.eMouseLBtnMode.None;
            this._imageDisplay.MouseRBtnMode = SVAPI.SVImageDisplayControl.eMouseRBtnMode.None;
            this._imageDisplay.MouseWheelMode = SVAPI.SVImageDisplayControl.eMouseWheelMode.Zoom;
            this._imageDisplay.Name = "_imageDisplay";
            this._imageDisplay.OptimizationMode = SVAPI.SVImageDisplayControl.eOptimizationMode.Manual;
            this._imageDisplay.ShowGOOs = true;
            this._imageDisplay.ShowIGOOs = true;
            this._imageDisplay.ShowInfoText = false;
            this._imageDisplay.ShowOptimizationCombo = false;
            this._imageDisplay.ShowUserLimitEdits = false;
            this._imageDisplay.Size = new System.Drawing.Size(450, 392);
            this._imageDisplay.TabIndex = 2;
            this._imageDisplay.ZoomFactor = 1D;
            this._imageDisplay.MouseInteraction += new System.EventHandler<CYVELIA.LORROLIO.SVImageDisplayControl.SVMouseEventArgs>(this.m_ImageDisplay_MouseInteraction);
            // 
            // _btnMicroArrayPosition
            // 
            this._btnMicroArrayPosition.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._btnMicroArrayPosition.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnMicroArrayPosition.Image = global::CYVELIA.SVReader.Properties.Resources.Plate;
            this._btnMicroArrayPosition.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._btnMicroArrayPosition.Location = new System.Drawing.Point(593, 331);
            this._btnMicroArrayPosition.Margin = new System.Windows.Forms.Padding(1);
            this._btnMicroArrayPosition.Name = "_btnMicroArrayPosition";
            this._btnMicroArrayPosition.Size = new System.Drawing.Size(257, 64);
            this._btnMicroArrayPosition.TabIndex = 60;
            this._btnMicroArrayPosition.Text = "Microarray position";
            this._btnMicroArrayPosition.UseVisualStyleBackColor = true;
            this._btnMicroArrayPosition.Click += new System.EventHandler(this.m_microArrayPositionButton_Click);
            // 
            // _btnSaveResult
            // 
            this._btnSaveResult.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._btnSaveResult.Enabled = false;
            this._btnSaveResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnSaveResult.Location = new System.Drawing.Point(455, 365);
            this._btnSaveResult.Margin = new System.Windows.Forms.Padding(1);
            this._btnSaveResult.Name = "_btnSaveResult";
            this._btnSaveResult.Size = new System.Drawing.Size(136, 30);
            this._btnSaveResult.TabIndex = 27;
            this._btnSaveResult.Text = "Save Result";
            this._btnSaveResult.UseVisualStyleBackColor = true;
            // 
            // _btnSaveImages
            // 
            this._btnSaveImages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._btnSaveImages.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnSaveImages.Location = new System.Drawing.Point(455, 331);
            this._btnSaveImages.Margin = new System.Windows.Forms.Padding(1);
            this._btnSaveImages.Name = "_btnSaveImages";
            this._btnSaveImages.Size = new System.Drawing.Size(136, 32);
            this._btnSaveImages.TabIndex = 26;
            this._btnSaveImages.Text = "Save Images...";
            this._btnSaveImages.UseVisualStyleBackColor = true;
            this._btnSaveImages.Click += new System.EventHandler(this.m_saveImagesButton_Click);
            // 
            // _propGridSpotAnalysis
            // 
            this._propGridSpotAnalysis.BackColor = System.Drawing.SystemColors.Control;
            this._propGridSpotAnalysis.Dock = System.Windows.Forms.DockStyle.Fill;
            this._propGridSpotAnalysis.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._propGridSpotAnalysis.HelpVisible = false;
            this._propGridSpotAnalysis.LineColor = System.Drawing.Color.LightSteelBlue;
            this._propGridSpotAnalysis.Location = new System.Drawing.Point(0, 0);
            this._propGridSpotAnalysis.Name = "_propGridSpotAnalysis";
            this._propGridSpotAnalysis.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this._propGridSpotAnalysis.Size = new System.Drawing.Size(391, 197);
            this._propGridSpotAnalysis.TabIndex = 36;
            this._propGridSpotAnalysis.ToolbarVisible = false;
            this._propGridSpotAnalysis.ViewBackColor = System.Drawing.Color.Beige;
            this._propGridSpotAnalysis.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this._propGridSpotAnalysis_SelectedGridItemChanged);
            // 
            // _groupBox5
            // 
            this._groupBox5.Controls.Add(this._txtEditResults);
            this._groupBox5.Controls.Add(this._resultListView);
            this._groupBox5.Dock = System.Windows.Forms.DockStyle.Fill;
            this._groupBox5.Location = new System.Drawing.Point(0, 0);
            this._groupBox5.Name = "_groupBox5";
            this._groupBox5.Size = new System.Drawing.Size(853, 190);
            this._groupBox5.TabIndex = 8;
            this._groupBox5.TabStop = false;
            this._groupBox5.Text = "Results";
            // 
            // _txtEditResults
            // 
            this._txtEditResults.Location = new System.Drawing.Point(336, 49);
            this._txtEditResults.Name = "_txtEditResults";
            this._txtEditResults.Size = new System.Drawing.Size(100, 20);
            this._txtEditResults.TabIndex = 1;
            this._txtEditResults.Visible = false;
            this._txtEditResults.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtEditResults_KeyPress);
            this._txtEditResults.Leave += new System.EventHandler(this.txtEditResults_Leave);
            // 
            // _resultListView
            // 
            this._resultListView.BackColor = System.Drawing.Color.Beige;
            this._resultListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._resultListView.FullRowSelect = true;
            this._resultListView.GridLines = true;
            this._resultListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._resultListView.LabelEdit = true;
            this._resultListView.Location = new System.Drawing.Point(3, 16);
            this._resultListView.Name = "_resultListView";
            this._resultListView.Size = new System.Drawing.Size(847, 171);
            this._resultListView.TabIndex = 0;
            this._resultListView.UseCompatibleStateImageBehavior = false;
            this._resultListView.View = System.Windows.Forms.View.Details;
            this._resultListView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_ResultListView_MouseClick);
            
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(459, 36);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this._propGridSpotAnalysis);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this._txtPropertyGridHelp);
            this.splitContainer1.Size = new System.Drawing.Size(391, 291);
            this.splitContainer1.SplitterDistance = 197;
            this.splitContainer1.TabIndex = 70;
            // 
            // SVAssaySpotAnalysisSetupGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this._splitContainer1);
            this.Name = "SVAssaySpotAnalysisSetupGUI";
            this.Size = new System.Drawing.Size(859, 631);
            this._splitContainer1.Panel1.ResumeLayout(false);
            this._splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer1)).EndInit();
            this._splitContainer1.ResumeLayout(false);
            this._toolStripArrayLayout.ResumeLayout(false);
            this._toolStripArrayLayout.PerformLayout();
            this._toolStrip1.ResumeLayout(false);
            this._toolStrip1.PerformLayout();
            this._groupBox5.ResumeLayout(false);
            this._groupBox5.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.SplitContainer _splitContainer1;
        private System.Windows.Forms.ToolStrip _toolStrip1;
        private System.Windows.Forms.ToolStripButton _btnZoomOut;
        private System.Windows.Forms.ToolStripButton _btnZoomIn;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator2;
        private global::CYVELIA.LORROLIO.SVImageDisplayControl _imageDisplay;
        private System.Windows.Forms.GroupBox _groupBox5;
        private System.Windows.Forms.ListView _resultListView;
        private System.Windows.Forms.ToolStripComboBox _cboImageToDisp;
        private System.Windows.Forms.PropertyGrid _propGridSpotAnalysis;
        private System.Windows.Forms.Button _btnSaveResult;
        private System.Windows.Forms.TextBox _txtEditResults;
        private System.Windows.Forms.ToolStripComboBox _cboChannelConfig;
        private System.Windows.Forms.ToolStrip _toolStripArrayLayout;
        private System.Windows.Forms.ToolStripLabel _toolStripLblSpotAnalysis;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _btnSave;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator4;
        private System.Windows.Forms.Button _btnMicroArrayPosition;
        private System.Windows.Forms.Button _btnSaveImages;
        private System.Windows.Forms.Button _btnApplyChanges;
        private System.Windows.Forms.ToolStripLabel _lblChannelconfig;
        private System.Windows.Forms.RichTextBox _txtPropertyGridHelp;
        private System.Windows.Forms.SplitContainer splitContainer1;
    }
}
