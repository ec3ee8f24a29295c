namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
	partial class SVRackLayoutGUI
	{
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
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
			this.svGroupBox1 = new WinFormsControls.SVGroupBox();
			this._rackUserControl = new WinFormsControls.AreaSelection.UcAreaSelection();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this._toolStripRackLayout = new System.Windows.Forms.ToolStrip();
			this._toolStripLblRackLayout = new System.Windows.Forms.ToolStripLabel();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this._toolStripBtnSave = new System.Windows.Forms.ToolStripButton();
			this._propGridRackLayout = new System.Windows.Forms.PropertyGrid();
			this.svGroupBox1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this._toolStripRackLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// svGroupBox1
			// 
			this.svGroupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.svGroupBox1.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
			this.svGroupBox1.BackgroundGradientColor = System.Drawing.Color.Silver;
			this.svGroupBox1.BackgroundGradientMode = WinFormsControls.SVGroupBox.GroupBoxGradientMode.Horizontal;
			this.svGroupBox1.BorderColor = System.Drawing.Color.LightSteelBlue;
			this.svGroupBox1.BorderThickness = 1F;
			this.svGroupBox1.Controls.Add(this.toolStrip1);
			this.svGroupBox1.Controls.Add(this._rackUserControl);
			this.svGroupBox1.Controls.Add(this._toolStripRackLayout);
			this.svGroupBox1.Controls.Add(this._propGridRackLayout);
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
			this.svGroupBox1.Size = new System.Drawing.Size(1029, 606);
			this.svGroupBox1.TabIndex = 27;
			// 
			// _rackUserControl
			// 
			this._rackUserControl.AllowInteraction = false;
			this._rackUserControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._rackUserControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._rackUserControl.BackColor = System.Drawing.SystemColors.Control;
			this._rackUserControl.HeaderBackColor = System.Drawing.Color.DodgerBlue;
			this._rackUserControl.HeaderTextColor = System.Drawing.Color.Black;
			this._rackUserControl.Location = new System.Drawing.Point(438, 56);
			this._rackUserControl.RackBackColor = System.Drawing.Color.Navy;
			this._rackUserControl.Name = "_rackUserControl";
			this._rackUserControl.SingleSelection = true;
			this._rackUserControl.Size = new System.Drawing.Size(568, 527);
			this._rackUserControl.TabIndex = 28;
			// 
			// toolStrip1
			// 
			this.toolStrip1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.toolStrip1.AutoSize = false;
			this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1});
			this.toolStrip1.Location = new System.Drawing.Point(438, 23);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(568, 30);
			this.toolStrip1.TabIndex = 41;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.toolStripLabel1.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new System.Drawing.Size(53, 27);
			this.toolStripLabel1.Text = "Layout";
			// 
			// _toolStripRackLayout
			// 
			this._toolStripRackLayout.AutoSize = false;
			this._toolStripRackLayout.Dock = System.Windows.Forms.DockStyle.None;
			this._toolStripRackLayout.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._toolStripRackLayout.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolStripLblRackLayout,
            this.toolStripSeparator1,
            this._toolStripBtnSave});
			this._toolStripRackLayout.Location = new System.Drawing.Point(23, 23);
			this._toolStripRackLayout.Name = "_toolStripRackLayout";
			this._toolStripRackLayout.Size = new System.Drawing.Size(409, 30);
			this._toolStripRackLayout.TabIndex = 40;
			this._toolStripRackLayout.Text = "toolStrip1";
			// 
			// _toolStripLblRackLayout
			// 
			this._toolStripLblRackLayout.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._toolStripLblRackLayout.ForeColor = System.Drawing.SystemColors.HotTrack;
			this._toolStripLblRackLayout.Name = "_toolStripLblRackLayout";
			this._toolStripLblRackLayout.Size = new System.Drawing.Size(129, 27);
			this._toolStripLblRackLayout.Text = "Rack configuration";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 30);
			// 
			// _toolStripBtnSave
			// 
			this._toolStripBtnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._toolStripBtnSave.Image = global::CYVELIA.SVReader.Properties.Resources.save_24x241;
			this._toolStripBtnSave.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this._toolStripBtnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._toolStripBtnSave.Name = "_toolStripBtnSave";
			this._toolStripBtnSave.Size = new System.Drawing.Size(28, 27);
			this._toolStripBtnSave.Text = "Save";
			this._toolStripBtnSave.Click += new System.EventHandler(this.OnToolStripBtnSave_Click);
			// 
			// _propGridRackLayout
			// 
			this._propGridRackLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this._propGridRackLayout.BackColor = System.Drawing.SystemColors.Control;
			this._propGridRackLayout.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._propGridRackLayout.LineColor = System.Drawing.Color.LightSteelBlue;
			this._propGridRackLayout.Location = new System.Drawing.Point(23, 56);
			this._propGridRackLayout.Name = "_propGridRackLayout";
			this._propGridRackLayout.PropertySort = System.Windows.Forms.PropertySort.NoSort;
			this._propGridRackLayout.Size = new System.Drawing.Size(409, 527);
			this._propGridRackLayout.TabIndex = 35;
			this._propGridRackLayout.ToolbarVisible = false;
			this._propGridRackLayout.ViewBackColor = System.Drawing.Color.Beige;
			this._propGridRackLayout.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.OnPropGridArrayLayout_PropertyValueChanged);
			// 
			// SVRackLayoutGUI
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Controls.Add(this.svGroupBox1);
			this.Name = "SVRackLayoutGUI";
			this.Padding = new System.Windows.Forms.Padding(20);
			this.Size = new System.Drawing.Size(1075, 652);
			this.svGroupBox1.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this._toolStripRackLayout.ResumeLayout(false);
			this._toolStripRackLayout.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.PropertyGrid _propGridRackLayout;
		private System.Windows.Forms.ToolStrip _toolStripRackLayout;
		private System.Windows.Forms.ToolStripLabel _toolStripLblRackLayout;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton _toolStripBtnSave;
		private WinFormsControls.SVGroupBox svGroupBox1;
		private WinFormsControls.AreaSelection.UcAreaSelection _rackUserControl;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
	}
}
