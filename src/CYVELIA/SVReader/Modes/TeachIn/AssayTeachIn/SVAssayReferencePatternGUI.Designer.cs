namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn
{
	partial class SVAssayReferencePatternGUI
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._splitContainer2 = new System.Windows.Forms.SplitContainer();
            this._toolStripRefPattern = new System.Windows.Forms.ToolStrip();
            this._toolStripLblRefPattern = new System.Windows.Forms.ToolStripLabel();
            this._toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._btnDelete = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._btnSave = new System.Windows.Forms.ToolStripButton();
            this._prpGridRefPattern = new System.Windows.Forms.PropertyGrid();
            this._propGridArrayLayout = new System.Windows.Forms.PropertyGrid();
            this._grpBoxControl = new System.Windows.Forms.GroupBox();
            this._label1 = new System.Windows.Forms.Label();
            this._txtBinThreshold = new System.Windows.Forms.TextBox();
            this._btnBinThresholdDown = new System.Windows.Forms.Button();
            this._btnBinThresholdUp = new System.Windows.Forms.Button();
            this._toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._btnZoomOut = new System.Windows.Forms.ToolStripButton();
            this._btnZoomIn = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._cboImageToDisp = new System.Windows.Forms.ToolStripComboBox();
            this._imageDisplay = new CYVELIA.LORROLIO.SVImageDisplayControl();
            this._chkShowSaturation = new System.Windows.Forms.CheckBox();
            this._panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer1)).BeginInit();
            this._splitContainer1.Panel1.SuspendLayout();
            this._splitContainer1.Panel2.SuspendLayout();
            this._splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer2)).BeginInit();
            this._splitContainer2.Panel1.SuspendLayout();
            this._splitContainer2.Panel2.SuspendLayout();
            this._splitContainer2.SuspendLayout();
            this._toolStripRefPattern.SuspendLayout();
            this._grpBoxControl.SuspendLayout();
            this._toolStrip1.SuspendLayout();
            this._panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _splitContainer1
            // 
            this._splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this._splitContainer1.IsSplitterFixed = true;
            this._splitContainer1.Location = new System.Drawing.Point(464, 12);
            this._splitContainer1.Name = "_splitContainer1";
            this._splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // _splitContainer1.Panel1
            // 
            this._splitContainer1.Panel1.Controls.Add(this._splitContainer2);
            this._splitContainer1.Panel1MinSize = 75;
            // 
            // _splitContainer1.Panel2
            // 
            this._splitContainer1.Panel2.Controls.Add(this._grpBoxControl);
            this._splitContainer1.Size = new System.Drawing.Size(309, 522);
            this._splitContainer1.SplitterDistance = 455;
            this._splitContainer1.SplitterWidth = 2;
            this._splitContainer1.TabIndex = 48;
            // 
            // _splitContainer2
            // 
            this._splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this._splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this._splitContainer2.Location = new System.Drawing.Point(0, 0);
            this._splitContainer2.Name = "_splitContainer2";
            this._splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // _splitContainer2.Panel1
            // 
            this._splitContainer2.Panel1.Controls.Add(this._toolStripRefPattern);
            this._splitContainer2.Panel1.Controls.Add(this._prpGridRefPattern);
            // 
            // _splitContainer2.Panel2
            // 
            this._splitContainer2.Panel2.Controls.Add(this._propGridArrayLayout);
            this._splitContainer2.Size = new System.Drawing.Size(309, 455);
            this._splitContainer2.SplitterDistance = 296;
            this._splitContainer2.SplitterWidth = 2;
            this._splitContainer2.TabIndex = 41;
            // 
            // _toolStripRefPattern
            // 
            this._toolStripRefPattern.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._toolStripRefPattern.AutoSize = false;
            this._toolStripRefPattern.Dock = System.Windows.Forms.DockStyle.None;
            this._toolStripRefPattern.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStripRefPattern.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolStripLblRefPattern,
            this._toolStripSeparator1,
            this._btnDelete,
            this._toolStripSeparator3,
            this._btnSave});
            this._toolStripRefPattern.Location = new System.Drawing.Point(3, 0);
            this._toolStripRefPattern.Name = "_toolStripRefPattern";
            this._toolStripRefPattern.Size = new System.Drawing.Size(306, 30);
            this._toolStripRefPattern.TabIndex = 39;
            this._toolStripRefPattern.Text = "toolStrip1";
            // 
            // _toolStripLblRefPattern
            // 
            this._toolStripLblRefPattern.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._toolStripLblRefPattern.Name = "_toolStripLblRefPattern";
            this._toolStripLblRefPattern.Size = new System.Drawing.Size(111, 27);
            this._toolStripLblRefPattern.Text = "Reference Pattern";
            // 
            // _toolStripSeparator1
            // 
            this._toolStripSeparator1.Name = "_toolStripSeparator1";
            this._toolStripSeparator1.Size = new System.Drawing.Size(6, 30);
            // 
            // _btnDelete
            // 
            this._btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._btnDelete.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnDelete.Image = global::CYVELIA.SVReader.Properties.Resources.remove_ref_point_24x24;
            this._btnDelete.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnDelete.Name = "_btnDelete";
            this._btnDelete.Size = new System.Drawing.Size(28, 27);
            this._btnDelete.Text = "Delete";
            this._btnDelete.Click += new System.EventHandler(this.OnstripBtnDelete_Click);
            // 
            // _toolStripSeparator3
            // 
            this._toolStripSeparator3.Name = "_toolStripSeparator3";
            this._toolStripSeparator3.Size = new System.Drawing.Size(6, 30);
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
            // _prpGridRefPattern
            // 
            this._prpGridRefPattern.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._prpGridRefPattern.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._prpGridRefPattern.HelpVisible = false;
            this._prpGridRefPattern.LineColor = System.Drawing.Color.Lavender;
            this._prpGridRefPattern.Location = new System.Drawing.Point(3, 33);
            this._prpGridRefPattern.Name = "_prpGridRefPattern";
            this._prpGridRefPattern.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this._prpGridRefPattern.Size = new System.Drawing.Size(303, 266);
            this._prpGridRefPattern.TabIndex = 38;
            this._prpGridRefPattern.ToolbarVisible = false;
            // 
            // _propGridArrayLayout
            // 
            this._propGridArrayLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._propGridArrayLayout.BackColor = System.Drawing.SystemColors.Control;
            this._propGridArrayLayout.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._propGridArrayLayout.LineColor = System.Drawing.Color.LightSteelBlue;
            this._propGridArrayLayout.Location = new System.Drawing.Point(3, 3);
            this._propGridArrayLayout.Name = "_propGridArrayLayout";
            this._propGridArrayLayout.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            this._propGridArrayLayout.Size = new System.Drawing.Size(303, 157);
            this._propGridArrayLayout.TabIndex = 40;
            this._propGridArrayLayout.ToolbarVisible = false;
            this._propGridArrayLayout.ViewBackColor = System.Drawing.Color.Beige;
            this._propGridArrayLayout.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.m_propGridArrayLayout_PropertyValueChanged);
            // 
            // _grpBoxControl
            // 
            this._grpBoxControl.Controls.Add(this._label1);
            this._grpBoxControl.Controls.Add(this._txtBinThreshold);
            this._grpBoxControl.Controls.Add(this._btnBinThresholdDown);
            this._grpBoxControl.Controls.Add(this._btnBinThresholdUp);
            this._grpBoxControl.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._grpBoxControl.Location = new System.Drawing.Point(3, 3);
            this._grpBoxControl.Name = "_grpBoxControl";
            this._grpBoxControl.Size = new System.Drawing.Size(300, 62);
            this._grpBoxControl.TabIndex = 47;
            this._grpBoxControl.TabStop = false;
            this._grpBoxControl.Text = "Binarization Threshold";
            // 
            // _label1
            // 
            this._label1.AutoSize = true;
            this._label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._label1.Location = new System.Drawing.Point(168, 29);
            this._label1.Name = "_label1";
            this._label1.Size = new System.Drawing.Size(21, 16);
            this._label1.TabIndex = 4;
            this._label1.Text = "%";
            // 
            // _txtBinThreshold
            // 
            this._txtBinThreshold.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._txtBinThreshold.Location = new System.Drawing.Point(111, 26);
            this._txtBinThreshold.Name = "_txtBinThreshold";
            this._txtBinThreshold.Size = new System.Drawing.Size(53, 22);
            this._txtBinThreshold.TabIndex = 3;
            this._txtBinThreshold.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_txtBoxBinThreshold_KeyDown);
            // 
            // _btnBinThresholdDown
            // 
            this._btnBinThresholdDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnBinThresholdDown.Location = new System.Drawing.Point(54, 17);
            this._btnBinThresholdDown.Name = "_btnBinThresholdDown";
            this._btnBinThresholdDown.Size = new System.Drawing.Size(45, 42);
            this._btnBinThresholdDown.TabIndex = 2;
            this._btnBinThresholdDown.Text = "-";
            this._btnBinThresholdDown.UseVisualStyleBackColor = true;
            this._btnBinThresholdDown.Click += new System.EventHandler(this.OnBtnBinThresholdDown_Click);
            // 
            // _btnBinThresholdUp
            // 
            this._btnBinThresholdUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnBinThresholdUp.Location = new System.Drawing.Point(197, 17);
            this._btnBinThresholdUp.Name = "_btnBinThresholdUp";
            this._btnBinThresholdUp.Size = new System.Drawing.Size(45, 42);
            this._btnBinThresholdUp.TabIndex = 1;
            this._btnBinThresholdUp.Text = "+";
            this._btnBinThresholdUp.UseVisualStyleBackColor = true;
            this._btnBinThresholdUp.Click += new System.EventHandler(this.OnBtnBinThresholdUp_Click);
            // 
            // _toolStrip1
            // 
            this._toolStrip1.AutoSize = false;
            this._toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this._toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._btnZoomOut,
            this._btnZoomIn,
            this._toolStripSeparator4,
            this._cboImageToDisp});
            this._toolStrip1.Location = new System.Drawing.Point(8, 12);
            this._toolStrip1.Name = "_toolStrip1";
            this._toolStrip1.Size = new System.Drawing.Size(245, 30);
            this._toolStrip1.TabIndex = 50;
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
            this._btnZoomOut.Text = "Zoom -";
            this._btnZoomOut.Click += new System.EventHandler(this.m_stripBtnZoomOut_Click);
            // 
            // _btnZoomIn
            // 
            this._btnZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._btnZoomIn.Image = global::CYVELIA.SVReader.Properties.Resources.zoom_in_24x24;
            this._btnZoomIn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._btnZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnZoomIn.Name = "_btnZoomIn";
            this._btnZoomIn.Size = new System.Drawing.Size(28, 27);
            this._btnZoomIn.Text = "Zoom +";
            this._btnZoomIn.Click += new System.EventHandler(this.m_stripBtnZoomIn_Click);
            // 
            // _toolStripSeparator4
            // 
            this._toolStripSeparator4.Name = "_toolStripSeparator4";
            this._toolStripSeparator4.Size = new System.Drawing.Size(6, 30);
            // 
            // _cboImageToDisp
            // 
            this._cboImageToDisp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboImageToDisp.Name = "_cboImageToDisp";
            this._cboImageToDisp.Size = new System.Drawing.Size(140, 30);
            this._cboImageToDisp.SelectedIndexChanged += new System.EventHandler(this.OnComboImageToDisplay_SelectionChanged);
            // 
            // _imageDisplay
            // 
            this._imageDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._imageDisplay.FalseColorMode = CYVELIA.LORROLIO.SVImageDisplayControl.eFalseColorMode.None;
            this._imageDisplay.Location = new System.Drawing.Point(10, 42);
            this._imageDisplay.MouseLBtnMode = CYVELIA.LORROLIO.SVImageDisplayControl.eMouseLBtnMode.PanMode;
            this._imageDisplay.MouseRBtnMode = CYVELIA.LORROLIO.SVImageDisplayControl.eMouseRBtnMode.PanMode;
            this._imageDisplay.MouseWheelMode = CYVELIA.LORROLIO.SVImageDisplayControl.eMouseWheelMode.ZoomWheel;
            this._imageDisplay.Name = "_imageDisplay";
            this._imageDisplay.OptimizationMode = CYVELIA.LORROLIO.SVImageDisplayControl.eOptimizationMode.Standard;
            this._imageDisplay.ShowGOOs = true;
            this._imageDisplay.ShowIGOOs = true;
            this._imageDisplay.ShowInfoText = false;
            this._imageDisplay.ShowOptimizationCombo = false;
            this._imageDisplay.ShowUserLimitEdits = false;
            this._imageDisplay.Size = new System.Drawing.Size(450, 492);
            this._imageDisplay.TabIndex = 49;
            this._imageDisplay.ZoomFactor = 1;
            this._imageDisplay.MouseInteraction += new System.EventHandler<CYVELIA.LORROLIO.SVImageDisplayControl.SVMouseEventArgs>(this.m_ImageDisplay_MouseInteraction);
            // 
            // _chkShowSaturation
            // 
            this._chkShowSaturation.AutoSize = true;
            this._chkShowSaturation.Location = new System.Drawing.Point(3, 7);
            this._chkShowSaturation.Name = "_chkShowSaturation";
            this._chkShowSaturation.Size = new System.Drawing.Size(104, 17);
            this._chkShowSaturation.TabIndex = 51;
            this._chkShowSaturation.Text = "Show Saturation";
            this._chkShowSaturation.UseVisualStyleBackColor = true;
            this._chkShowSaturation.CheckedChanged += new System.EventHandler(this.m_showSaturationCheckBox_CheckedChanged);
            // 
            // _panel1
            // 
            this._panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this._panel1.Controls.Add(this._chkShowSaturation);
            this._panel1.Location = new System.Drawing.Point(258, 12);
            this._panel1.Name = "_panel1";
            this._panel1.Size = new System.Drawing.Size(115, 30);
            this._panel1.TabIndex = 52;
            // 
            // SVAssayReferencePatternGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this._imageDisplay);
            this.Controls.Add(this._splitContainer1);
            this.Controls.Add(this._toolStrip1);
            this.Controls.Add(this._panel1);
            this.MinimumSize = new System.Drawing.Size(303, 150);
            this.Name = "SVAssayReferencePatternGUI";
            this.Size = new System.Drawing.Size(776, 537);
            this._splitContainer1.Panel1.ResumeLayout(false);
            this._splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer1)).EndInit();
            this._splitContainer1.ResumeLayout(false);
            this._splitContainer2.Panel1.ResumeLayout(false);
            this._splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer2)).EndInit();
            this._splitContainer2.ResumeLayout(false);
            this._toolStripRefPattern.ResumeLayout(false);
            this._toolStripRefPattern.PerformLayout();
            this._grpBoxControl.ResumeLayout(false);
            this._grpBoxControl.PerformLayout();
            this._toolStrip1.ResumeLayout(false);
            this._toolStrip1.PerformLayout();
            this._panel1.ResumeLayout(false);
            this._panel1.PerformLayout();
            this.ResumeLayout(false);

		}

		#endregion

        private System.Windows.Forms.SplitContainer _splitContainer1;
        private System.Windows.Forms.GroupBox _grpBoxControl;
        private System.Windows.Forms.Label _label1;
        private System.Windows.Forms.TextBox _txtBinThreshold;
        private System.Windows.Forms.Button _btnBinThresholdDown;
        private System.Windows.Forms.Button _btnBinThresholdUp;
        private System.Windows.Forms.ToolStrip _toolStripRefPattern;
        private System.Windows.Forms.ToolStripLabel _toolStripLblRefPattern;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator1;
        private System.Windows.Forms.PropertyGrid _prpGridRefPattern;
        private System.Windows.Forms.ToolStripButton _btnSave;
        private System.Windows.Forms.ToolStrip _toolStrip1;
        private System.Windows.Forms.ToolStripButton _btnZoomOut;
        private System.Windows.Forms.ToolStripButton _btnZoomIn;
        private System.Windows.Forms.ToolStripComboBox _cboImageToDisp;
        private CYVELIA.LORROLIO.SVImageDisplayControl _imageDisplay;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton _btnDelete;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator3;
        private System.Windows.Forms.CheckBox _chkShowSaturation;
        private System.Windows.Forms.Panel _panel1;
        private System.Windows.Forms.PropertyGrid _propGridArrayLayout;
        private System.Windows.Forms.SplitContainer _splitContainer2;
	}
}
