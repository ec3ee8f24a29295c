namespace CYVELIA.SVReader.Modes.TeachIn.DialogForms
{
    partial class PlateDialog
    {
        /// <summary>
        /// Componente para la serializaciµn
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private WinFormsControls.SVGroupBox grpBox2;
        private System.Windows.Forms.Label _plateHolderMountLabel;
        private System.Windows.Forms.ComboBox _plateHolderMountComboBox;
        private WinFormsControls.AreaSelection.UcAreaSelection _rackUserControl;
        private System.Windows.Forms.Label _lblWellSelection;
        private WinFormsControls.SVGroupBox grpBox1;
        private System.Windows.Forms.Label _lblInsertWellPlate;
        private System.Windows.Forms.Button _btnTrayOpen;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
        
        private void InitializeComponent()
        {
            this.grpBox2 = new WinFormsControls.SVGroupBox();
            this._plateHolderMountLabel = new System.Windows.Forms.Label();
            this._plateHolderMountComboBox = new System.Windows.Forms.ComboBox();
            this._rackUserControl = new WinFormsControls.AreaSelection.UcAreaSelection();
            this._lblWellSelection = new System.Windows.Forms.Label();
            this.grpBox1 = new WinFormsControls.SVGroupBox();
            this._lblInsertWellPlate = new System.Windows.Forms.Label();
            this._btnTrayOpen = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();

            this.grpBox2.SuspendLayout();
            this.grpBox1.SuspendLayout();
            this.SuspendLayout();

            // 
            // grpBox2
            // 
            this.grpBox2.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.grpBox2.BackgroundGradientColor = System.Drawing.Color.Silver;
            this.grpBox2.BackgroundGradientMode = WinFormsControls.SVGroupBox.GroupBoxGradientMode.Vertical;
            this.grpBox2.BorderColor = System.Drawing.Color.LightSteelBlue;
            this.grpBox2.BorderThickness = 1F;
            this.grpBox2.Controls.Add(this._plateHolderMountLabel);
            this.grpBox2.Controls.Add(this._plateHolderMountComboBox);
            this.grpBox2.Controls.Add(this._rackUserControl);
            this.grpBox2.Controls.Add(this._lblWellSelection);
            this.grpBox2.CustomGroupBoxColor = System.Drawing.Color.White;
            this.grpBox2.GroupImage = null;
            this.grpBox2.GroupText = "";
            this.grpBox2.GroupTitle = "";
            this.grpBox2.InnerBorderColor = System.Drawing.Color.Black;
            this.grpBox2.InnerBorderControl = false;
            this.grpBox2.InnerBorderThickness = 1F;
            this.grpBox2.Location = new System.Drawing.Point(275, 12);
            this.grpBox2.Name = "grpBox2";
            this.grpBox2.Padding = new System.Windows.Forms.Padding(20);
            this.grpBox2.PaintGroupBox = false;
            this.grpBox2.RoundCorners = 10;
            this.grpBox2.ShadowColor = System.Drawing.SystemColors.ControlDark;
            this.grpBox2.ShadowControl = true;
            this.grpBox2.ShadowThickness = 3;
            this.grpBox2.Size = new System.Drawing.Size(403, 385);
            this.grpBox2.TabIndex = 47;
            // 
            // _plateHolderMountLabel
            // 
            this._plateHolderMountLabel.AutoSize = true;
            this._plateHolderMountLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this._plateHolderMountLabel.Location = new System.Drawing.Point(11, 53);
            this._plateHolderMountLabel.Name = "_plateHolderMountLabel";
            this._plateHolderMountLabel.Size = new System.Drawing.Size(120, 16);
            this._plateHolderMountLabel.TabIndex = 29;
            this._plateHolderMountLabel.Text = "Rack holder mount";
            // 
            // _plateHolderMountComboBox
            // 
            this._plateHolderMountComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._plateHolderMountComboBox.Enabled = false;
            this._plateHolderMountComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this._plateHolderMountComboBox.FormattingEnabled = true;
            this._plateHolderMountComboBox.Location = new System.Drawing.Point(144, 49);
            this._plateHolderMountComboBox.Name = "_plateHolderMountComboBox";
            this._plateHolderMountComboBox.Size = new System.Drawing.Size(52, 24);
            this._plateHolderMountComboBox.TabIndex = 27;
            // 
            // _rackUserControl
            // 
            this._rackUserControl.AllowInteraction = false;
            this._rackUserControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._rackUserControl.BackColor = System.Drawing.SystemColors.Control;
            this._rackUserControl.HeaderBackColor = System.Drawing.Color.DodgerBlue;
            this._rackUserControl.HeaderTextColor = System.Drawing.Color.Black;
            this._rackUserControl.IsHeaderVisibleX = true;
            this._rackUserControl.IsHeaderVisibleY = true;
            this._rackUserControl.Location = new System.Drawing.Point(14, 88);
            this._rackUserControl.Name = "_rackUserControl";
            this._rackUserControl.RackBackColor = System.Drawing.Color.Navy;
            this._rackUserControl.SingleSelection = true;
            this._rackUserControl.Size = new System.Drawing.Size(374, 274);
            this._rackUserControl.TabIndex = 24;
            // 
            // _lblWellSelection
            // 
            this._lblWellSelection.BackColor = System.Drawing.SystemColors.HotTrack;
            this._lblWellSelection.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._lblWellSelection.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this._lblWellSelection.ForeColor = System.Drawing.Color.White;
            this._lblWellSelection.Location = new System.Drawing.Point(20, 10);
            this._lblWellSelection.Name = "_lblWellSelection";
            this._lblWellSelection.Size = new System.Drawing.Size(362, 26);
            this._lblWellSelection.TabIndex = 25;
            this._lblWellSelection.Text = "2. Please click microarray position to teach";
            this._lblWellSelection.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // grpBox1
            // 
            this.grpBox1.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.grpBox1.BackgroundGradientColor = System.Drawing.Color.Silver;
            this.grpBox1.BackgroundGradientMode = WinFormsControls.SVGroupBox.GroupBoxGradientMode.Vertical;
            this.grpBox1.BorderColor = System.Drawing.Color.LightSteelBlue;
            this.grpBox1.BorderThickness = 1F;
            this.grpBox1.Controls.Add(this._lblInsertWellPlate);
            this.grpBox1.Controls.Add(this._btnTrayOpen);
            this.grpBox1.CustomGroupBoxColor = System.Drawing.Color.White;
            this.grpBox1.GroupImage = null;
            this.grpBox1.GroupText = "";
            this.grpBox1.GroupTitle = "";
            this.grpBox1.InnerBorderColor = System.Drawing.Color.Black;
            this.grpBox1.InnerBorderControl = false;
            this.grpBox1.InnerBorderThickness = 1F;
            this.grpBox1.Location = new System.Drawing.Point(12, 12);
            this.grpBox1.Name = "grpBox1";
            this.grpBox1.Padding = new System.Windows.Forms.Padding(20);
            this.grpBox1.PaintGroupBox = false;
            this.grpBox1.RoundCorners = 10;
            this.grpBox1.ShadowColor = System.Drawing.SystemColors.ControlDark;
            this.grpBox1.ShadowControl = true;
            this.grpBox1.ShadowThickness = 3;
            this.grpBox1.Size = new System.Drawing.Size(257, 129);
            this.grpBox1.TabIndex = 46;
            // 
            // _lblInsertWellPlate
            // 
            this._lblInsertWellPlate.BackColor = System.Drawing.SystemColors.HotTrack;
            this._lblInsertWellPlate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._lblInsertWellPlate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this._lblInsertWellPlate.ForeColor = System.Drawing.Color.White;
            this._lblInsertWellPlate.Location = new System.Drawing.Point(25, 10);
            this._lblInsertWellPlate.Name = "_lblInsertWellPlate";
            this._lblInsertWellPlate.Size = new System.Drawing.Size(209, 25);
            this._lblInsertWellPlate.TabIndex = 22;
            this._lblInsertWellPlate.Text = "1. Please insert well plate ";
            this._lblInsertWellPlate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _btnTrayOpen
            // 
            this._btnTrayOpen.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnTrayOpen.Location = new System.Drawing.Point(70, 68);
            this._btnTrayOpen.Name = "_btnTrayOpen";
            this._btnTrayOpen.Size = new System.Drawing.Size(104, 38);
            this._btnTrayOpen.TabIndex = 21;
            this._btnTrayOpen.Text = "Tray Open";
            this._btnTrayOpen.UseVisualStyleBackColor = true;
            this._btnTrayOpen.Click += new System.EventHandler(this.m_btnTrayOpen_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._cancelButton.Location = new System.Drawing.Point(603, 403);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(75, 34);
            this._cancelButton.TabIndex = 49;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this.m_cancelButton_Click);
            // 
            // _okButton
            // 
            this._okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._okButton.Location = new System.Drawing.Point(522, 403);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(75, 34);
            this._okButton.TabIndex = 50;
            this._okButton.Text = "Ok";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this.m_okButton_Click);

            // PlateDialog
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(694, 448);
            this.ControlBox = false;
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this.grpBox2);
            this.Controls.Add(this.grpBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Name = "PlateDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlateDialog_Closing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PlateDialog_KeyDown);

            this.grpBox2.ResumeLayout(false);
            this.grpBox2.PerformLayout();
            this.grpBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
