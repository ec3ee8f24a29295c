namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
	internal partial class SVRackReferencePosGUI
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
            this._toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._btnZoomIn = new System.Windows.Forms.ToolStripButton();
            this._btnZoomOut = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._cboImageToDisp = new System.Windows.Forms.ToolStripComboBox();
            this._toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._imageDisplay = new CYVELIA.LORROLIO.SVImageDisplayControl();
            this._grpBoxZStage = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this._txtAxisZPosMm = new System.Windows.Forms.TextBox();
            this._btnRackDown = new System.Windows.Forms.Button();
            this._btnRackUp = new System.Windows.Forms.Button();
            this._cboRackMoveSteps = new System.Windows.Forms.ComboBox();
            this._propConfig = new System.Windows.Forms.PropertyGrid();
            this._grpBoxXYStage = new System.Windows.Forms.GroupBox();
            this._btnCenter = new System.Windows.Forms.Button();
            this._btnRackLeft = new System.Windows.Forms.Button();
            this._btnRackRight = new System.Windows.Forms.Button();
            this._btnRackBackward = new System.Windows.Forms.Button();
            this._btnRackForward = new System.Windows.Forms.Button();
            this._cboXYMoveSteps = new System.Windows.Forms.ComboBox();
            this._xyTravelPadControl = new WinFormsControls.SVXYTravelPadControl();
            this._btnPlate = new System.Windows.Forms.Button();
            this._label2 = new System.Windows.Forms.Label();
            this._btnReset = new System.Windows.Forms.Button();
            this._pnlSharpness = new System.Windows.Forms.Panel();
            this._chkShowArea = new System.Windows.Forms.CheckBox();
            this._lineProgressBarPanel = new WinFormsControls.LineProgressBarPanel();
            this._toolStrip1.SuspendLayout();
            this._grpBoxZStage.SuspendLayout();
            this._grpBoxXYStage.SuspendLayout();
            this._pnlSharpness.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolStrip1
            // 
            this._toolStrip1.AutoSize = false;
            this._toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this._toolStrip1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._btnZoomIn,
            this._btnZoomOut,
            this._toolStripSeparator4,
            this._cboImageToDisp,
            this._toolStripSeparator1});
            this._toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this._toolStrip1.Location = new System.Drawing.Point(10, 7);
            this._toolStrip1.MaximumSize = new System.Drawing.Size(190, 35);
            this._toolStrip1.MinimumSize = new System.Drawing.Size(190, 35);
            this._toolStrip1.Name = "_toolStrip1";
            this._toolStrip1.Size = new System.Drawing.Size(190, 35);
            this._toolStrip1.TabIndex = 50;
            this._toolStrip1.Text = "toolStrip1";
            // 
            // _btnZoomIn
            // 
            this._btnZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._btnZoomIn.Image = global::CYVELIA.SVReader.Properties.Resources.zoom_in_24x24;
            this._btnZoomIn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._btnZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnZoomIn.Name = "_btnZoomIn";
            this._btnZoomIn.Size = new System.Drawing.Size(28, 32);
            this._btnZoomIn.Text = "Zoom +";
            this._btnZoomIn.Click += new System.EventHandler(this.BtnZoomIn_Click);
            // 
            // _btnZoomOut
            // 
            this._btnZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._btnZoomOut.Image = global::CYVELIA.SVReader.Properties.Resources.zoom_out_24x24;
            this._btnZoomOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._btnZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnZoomOut.Name = "_btnZoomOut";
            this._btnZoomOut.Size = new System.Drawing.Size(28, 32);
            this._btnZoomOut.Text = "Zoom -";
            this._btnZoomOut.Click += new System.EventHandler(this.BtnZoomOut_Click);
            // 
            // _toolStripSeparator4
            // 
            this._toolStripSeparator4.Name = "_toolStripSeparator4";
            this._toolStripSeparator4.Size = new System.Drawing.Size(6, 35);
            // 
            // _cboImageToDisp
            // 
            this._cboImageToDisp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboImageToDisp.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._cboImageToDisp.Name = "_cboImageToDisp";
            this._cboImageToDisp.Size = new System.Drawing.Size(105, 35);
            this._cboImageToDisp.SelectedIndexChanged += new System.EventHandler(this.OnComboImageToDisplay_SelectionChanged);
            // 
            // _toolStripSeparator1
            // 
            this._toolStripSeparator1.Name = "_toolStripSeparator1";
            this._toolStripSeparator1.Size = new System.Drawing.Size(6, 35);
            // 
            // _imageDisplay
            // 
            this._imageDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._imageDisplay.FalseColorMode = CYVELIA.LORROLIO.SVImageDisplayControl.eFalseColorMode.NONE;
            this._imageDisplay.Location = new System.Drawing.Point(10, 41);
            this._imageDisplay.MouseLBtnMode = CYVELIA.LORROLIO.SVImageDisplayControl.eMouseLBtnMode.NONE;
            this._imageDisplay.MouseRBtnMode = CYVELIA.LORROLIO.SVImageDisplayControl.eMouseRBtnMode.NONE;
            this._imageDisplay.MouseWheelMode = CYVELIA.LORROLIO.SVImageDisplayControl.eMouseWheelMode.ZOOM;
            this._imageDisplay.Name = "_imageDisplay";
            this._imageDisplay.OptimizationMode = CYVELIA.LORROLIO.SVImageDisplayControl.eOptimizationMode.AREA_OF_INTEREST;
            this._imageDisplay.ShowGOOs = true;
            this._imageDisplay.ShowIGOOs = true;
            this._imageDisplay.ShowInfoText = false;
            this._imageDisplay.ShowOptimizationCombo = false;
            this._imageDisplay.ShowUserLimitEdits = false;
            this._imageDisplay.Size = new System.Drawing.Size(521, 457);
            this._imageDisplay.TabIndex = 49;
            this._imageDisplay.ZoomFactor = 1;
            // 
            // _grpBoxZStage
            // 
            this._grpBoxZStage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._grpBoxZStage.Controls.Add(this.label1);
            this._grpBoxZStage.Controls.Add(this._txtAxisZPosMm);
            this._grpBoxZStage.Controls.Add(this._btnRackDown);
            this._grpBoxZStage.Controls.Add(this._btnRackUp);
            this._grpBoxZStage.Controls.Add(this._cboRackMoveSteps);
            this._grpBoxZStage.Location = new System.Drawing.Point(536, 3);
            this._grpBoxZStage.Name = "_grpBoxZStage";
            this._grpBoxZStage.Size = new System.Drawing.Size(237, 103);
            this._grpBoxZStage.TabIndex = 53;
            this._grpBoxZStage.TabStop = false;
            this._grpBoxZStage.Text = "Position Z-Axis";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(59, 44);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(23, 13);
            this.label1.TabIndex = 57;
            this.label1.Text = "mm";
            // 
            // _txtAxisZPosMm
            // 
            this._txtAxisZPosMm.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._txtAxisZPosMm.Location = new System.Drawing.Point(12, 42);
            this._txtAxisZPosMm.Name = "_txtAxisZPosMm";
            this._txtAxisZPosMm.ReadOnly = true;
            this._txtAxisZPosMm.Size = new System.Drawing.Size(41, 20);
            this._txtAxisZPosMm.TabIndex = 2;
            // 
            // _btnRackDown
            // 
            this._btnRackDown.Image = global::CYVELIA.SVReader.Properties.Resources.icon_rack_dn;
            this._btnRackDown.Location = new System.Drawing.Point(84, 58);
            this._btnRackDown.Name = "_btnRackDown";
            this._btnRackDown.Size = new System.Drawing.Size(43, 35);
            this._btnRackDown.TabIndex = 55;
            this._btnRackDown.UseVisualStyleBackColor = true;
            this._btnRackDown.Click += new System.EventHandler(this.OnBtnRackDown_Click);
            // 
            // _btnRackUp
            // 
            this._btnRackUp.Image = global::CYVELIA.SVReader.Properties.Resources.icon_rack_up;
            this._btnRackUp.Location = new System.Drawing.Point(84, 17);
            this._btnRackUp.Name = "_btnRackUp";
            this._btnRackUp.Size = new System.Drawing.Size(43, 35);
            this._btnRackUp.TabIndex = 54;
            this._btnRackUp.UseVisualStyleBackColor = true;
            this._btnRackUp.Click += new System.EventHandler(this.OnBtnRackUp_Click);
            // 
            // _cboRackMoveSteps
            // 
            this._cboRackMoveSteps.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboRackMoveSteps.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._cboRackMoveSteps.FormattingEnabled = true;
            this._cboRackMoveSteps.Location = new System.Drawing.Point(131, 43);
            this._cboRackMoveSteps.Name = "_cboRackMoveSteps";
            this._cboRackMoveSteps.Size = new System.Drawing.Size(98, 21);
            this._cboRackMoveSteps.TabIndex = 1;
            // 
            // _propConfig
            // 
            this._propConfig.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._propConfig.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._propConfig.HelpVisible = false;
            this._propConfig.LineColor = System.Drawing.Color.LightSteelBlue;
            this._propConfig.Location = new System.Drawing.Point(536, 250);
            this._propConfig.Name = "_propConfig";
            this._propConfig.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            this._propConfig.Size = new System.Drawing.Size(237, 177);
            this._propConfig.TabIndex = 35;
            this._propConfig.ToolbarVisible = false;
            this._propConfig.ViewBackColor = System.Drawing.Color.Beige;
            this._propConfig.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.PropConfig_PropertyValueChanged);
            // 
            // _grpBoxXYStage
            // 
            this._grpBoxXYStage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._grpBoxXYStage.Controls.Add(this._btnCenter);
            this._grpBoxXYStage.Controls.Add(this._btnRackLeft);
            this._grpBoxXYStage.Controls.Add(this._btnRackRight);
            this._grpBoxXYStage.Controls.Add(this._btnRackBackward);
            this._grpBoxXYStage.Controls.Add(this._btnRackForward);
            this._grpBoxXYStage.Controls.Add(this._cboXYMoveSteps);
            this._grpBoxXYStage.Controls.Add(this._xyTravelPadControl);
            this._grpBoxXYStage.Location = new System.Drawing.Point(536, 112);
            this._grpBoxXYStage.Name = "_grpBoxXYStage";
            this._grpBoxXYStage.Size = new System.Drawing.Size(237, 132);
            this._grpBoxXYStage.TabIndex = 57;
            this._grpBoxXYStage.TabStop = false;
            this._grpBoxXYStage.Text = "X/Y Movement";
            // 
            // _btnCenter
            // 
            this._btnCenter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnCenter.Location = new System.Drawing.Point(106, 21);
            this._btnCenter.Name = "_btnCenter";
            this._btnCenter.Size = new System.Drawing.Size(29, 30);
            this._btnCenter.TabIndex = 62;
            this._btnCenter.Text = "o";
            this._btnCenter.UseVisualStyleBackColor = true;
            this._btnCenter.Click += new System.EventHandler(this.BtnCenter_Click);
            // 
            // _btnRackLeft
            // 
            this._btnRackLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnRackLeft.Location = new System.Drawing.Point(106, 57);
            this._btnRackLeft.Name = "_btnRackLeft";
            this._btnRackLeft.Size = new System.Drawing.Size(29, 30);
            this._btnRackLeft.TabIndex = 61;
            this._btnRackLeft.Text = "<";
            this._btnRackLeft.UseVisualStyleBackColor = true;
            this._btnRackLeft.Click += new System.EventHandler(this.BtnRackLeft_Click);
            // 
            // _btnRackRight
            // 
            this._btnRackRight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnRackRight.Location = new System.Drawing.Point(206, 57);
            this._btnRackRight.Name = "_btnRackRight";
            this._btnRackRight.Size = new System.Drawing.Size(29, 30);
            this._btnRackRight.TabIndex = 60;
            this._btnRackRight.Text = ">";
            this._btnRackRight.UseVisualStyleBackColor = true;
            this._btnRackRight.Click += new System.EventHandler(this.BtnRackRight_Click);
            // 
            // _btnRackBackward
            // 
            this._btnRackBackward.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnRackBackward.Location = new System.Drawing.Point(154, 88);
            this._btnRackBackward.Name = "_btnRackBackward";
            this._btnRackBackward.Size = new System.Drawing.Size(29, 30);
            this._btnRackBackward.TabIndex = 59;
            this._btnRackBackward.Text = "\\/";
            this._btnRackBackward.UseVisualStyleBackColor = true;
            this._btnRackBackward.Click += new System.EventHandler(this.BtnRackBackward_Click);
            // 
            // _btnRackForward
            // 
            this._btnRackForward.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnRackForward.Location = new System.Drawing.Point(154, 25);
            this._btnRackForward.Name = "_btnRackForward";
            this._btnRackForward.Size = new System.Drawing.Size(29, 30);
            this._btnRackForward.TabIndex = 58;
            this._btnRackForward.Text = "/\\";
            this._btnRackForward.UseVisualStyleBackColor = true;
            this._btnRackForward.Click += new System.EventHandler(this.BtnRackForward_Click);
            // 
            // _cboXYMoveSteps
            // 
            this._cboXYMoveSteps.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboXYMoveSteps.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._cboXYMoveSteps.FormattingEnabled = true;
            this._cboXYMoveSteps.Location = new System.Drawing.Point(136, 61);
            this._cboXYMoveSteps.Name = "_cboXYMoveSteps";
            this._cboXYMoveSteps.Size = new System.Drawing.Size(69, 21);
            this._cboXYMoveSteps.TabIndex = 57;
            // 
            // _xyTravelPadControl
            // 
            this._xyTravelPadControl.BackColor = System.Drawing.Color.Gray;
            this._xyTravelPadControl.Location = new System.Drawing.Point(5, 22);
            this._xyTravelPadControl.Name = "_xyTravelPadControl";
            this._xyTravelPadControl.Size = new System.Drawing.Size(100, 100);
            this._xyTravelPadControl.TabIndex = 56;
            // 
            // _btnPlate
            // 
            this._btnPlate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._btnPlate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnPlate.Image = global::CYVELIA.SVReader.Properties.Resources.Plate;
            this._btnPlate.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._btnPlate.Location = new System.Drawing.Point(536, 433);
            this._btnPlate.Name = "_btnPlate";
            this._btnPlate.Size = new System.Drawing.Size(237, 65);
            this._btnPlate.TabIndex = 58;
            this._btnPlate.Text = "Microarray position";
            this._btnPlate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._btnPlate.UseVisualStyleBackColor = true;
            this._btnPlate.Click += new System.EventHandler(this.PlateButtonClick);
            // 
            // _label2
            // 
            this._label2.AutoSize = true;
            this._label2.Location = new System.Drawing.Point(3, 10);
            this._label2.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this._label2.Name = "_label2";
            this._label2.Size = new System.Drawing.Size(60, 13);
            this._label2.TabIndex = 60;
            this._label2.Text = "Sharpness:";
            // 
            // _btnReset
            // 
            this._btnReset.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._btnReset.Location = new System.Drawing.Point(198, 6);
            this._btnReset.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this._btnReset.MaximumSize = new System.Drawing.Size(50, 23);
            this._btnReset.MinimumSize = new System.Drawing.Size(50, 23);
            this._btnReset.Name = "_btnReset";
            this._btnReset.Size = new System.Drawing.Size(50, 23);
            this._btnReset.TabIndex = 61;
            this._btnReset.Text = "Reset";
            this._btnReset.UseVisualStyleBackColor = true;
            this._btnReset.Click += new System.EventHandler(this.ResetButton_Click);
            // 
            // _pnlSharpness
            // 
            this._pnlSharpness.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._pnlSharpness.BackColor = System.Drawing.Color.WhiteSmoke;
            this._pnlSharpness.Controls.Add(this._chkShowArea);
            this._pnlSharpness.Controls.Add(this._lineProgressBarPanel);
            this._pnlSharpness.Controls.Add(this._btnReset);
            this._pnlSharpness.Controls.Add(this._label2);
            this._pnlSharpness.Location = new System.Drawing.Point(200, 7);
            this._pnlSharpness.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this._pnlSharpness.MaximumSize = new System.Drawing.Size(400, 34);
            this._pnlSharpness.Name = "_pnlSharpness";
            this._pnlSharpness.Size = new System.Drawing.Size(331, 34);
            this._pnlSharpness.TabIndex = 62;
            // 
            // _chkShowArea
            // 
            this._chkShowArea.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._chkShowArea.AutoSize = true;
            this._chkShowArea.Location = new System.Drawing.Point(251, 10);
            this._chkShowArea.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this._chkShowArea.Name = "_chkShowArea";
            this._chkShowArea.Size = new System.Drawing.Size(78, 17);
            this._chkShowArea.TabIndex = 62;
            this._chkShowArea.Text = "Show Area";
            this._chkShowArea.UseVisualStyleBackColor = true;
            this._chkShowArea.CheckedChanged += new System.EventHandler(this.ShowAreaCheckBox_CheckedChanged);
            // 
            // _lineProgressBarPanel
            // 
            this._lineProgressBarPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._lineProgressBarPanel.AutoSize = true;
            this._lineProgressBarPanel.BackColor = System.Drawing.Color.Transparent;
            this._lineProgressBarPanel.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this._lineProgressBarPanel.LineValue = 0;
            this._lineProgressBarPanel.Location = new System.Drawing.Point(66, 1);
            this._lineProgressBarPanel.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this._lineProgressBarPanel.MinimumSize = new System.Drawing.Size(35, 32);
            this._lineProgressBarPanel.Name = "_lineProgressBarPanel";
            this._lineProgressBarPanel.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this._lineProgressBarPanel.Size = new System.Drawing.Size(128, 32);
            this._lineProgressBarPanel.TabIndex = 59;
            // 
            // SVRackReferencePosGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this._grpBoxZStage);
            this.Controls.Add(this._pnlSharpness);
            this.Controls.Add(this._btnPlate);
            this.Controls.Add(this._grpBoxXYStage);
            this.Controls.Add(this._imageDisplay);
            this.Controls.Add(this._toolStrip1);
            this.Controls.Add(this._propConfig);
            this.Name = "SVRackReferencePosGUI";
            this.Size = new System.Drawing.Size(776, 506);
            this._toolStrip1.ResumeLayout(false);
            this._toolStrip1.PerformLayout();
            this._grpBoxZStage.ResumeLayout(false);
            this._grpBoxZStage.PerformLayout();
            this._grpBoxXYStage.ResumeLayout(false);
            this._pnlSharpness.ResumeLayout(false);
            this._pnlSharpness.PerformLayout();
            this.ResumeLayout(false);

		}

		#endregion

        private System.Windows.Forms.ToolStrip _toolStrip1;
        private System.Windows.Forms.ToolStripButton _btnZoomOut;
        private System.Windows.Forms.ToolStripButton _btnZoomIn;
        private System.Windows.Forms.ToolStripComboBox _cboImageToDisp;
        private CYVELIA.LORROLIO.SVImageDisplayControl _imageDisplay;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator4;
        private System.Windows.Forms.PropertyGrid _propConfig;
        private System.Windows.Forms.GroupBox _grpBoxZStage;
        private System.Windows.Forms.ComboBox _cboRackMoveSteps;
        private System.Windows.Forms.Button _btnRackDown;
        private System.Windows.Forms.Button _btnRackUp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _txtAxisZPosMm;
        private WinFormsControls.SVXYTravelPadControl _xyTravelPadControl;
        private System.Windows.Forms.GroupBox _grpBoxXYStage;
        private System.Windows.Forms.Button _btnCenter;
        private System.Windows.Forms.Button _btnRackLeft;
        private System.Windows.Forms.Button _btnRackRight;
        private System.Windows.Forms.Button _btnRackBackward;
        private System.Windows.Forms.Button _btnRackForward;
        private System.Windows.Forms.ComboBox _cboXYMoveSteps;
        private System.Windows.Forms.Button _btnPlate;
        private WinFormsControls.LineProgressBarPanel _lineProgressBarPanel;
        private System.Windows.Forms.Label _label2;
        private System.Windows.Forms.Button _btnReset;
        private System.Windows.Forms.Panel _pnlSharpness;
        private System.Windows.Forms.CheckBox _chkShowArea;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator1;
    }
}
