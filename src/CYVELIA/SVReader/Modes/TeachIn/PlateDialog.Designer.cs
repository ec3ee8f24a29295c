namespace CYVELIA.SVReader.Modes.TeachIn
{
    partial class PlateDialog
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.svGroupBox2 = new WinFormsControls.SVGroupBox();
            this.m_plateHolderMountLabel = new System.Windows.Forms.Label();
            this.m_plateHolderMountComboBox = new System.Windows.Forms.ComboBox();
            this.m_rackUserControl = new WinFormsControls.AreaSelection.UcAreaSelection();
            this.m_lblWellSelection = new System.Windows.Forms.Label();
            this.svGroupBox1 = new WinFormsControls.SVGroupBox();
            this.m_lblInsertWellPlate = new System.Windows.Forms.Label();
            this.m_btnTrayOpen = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_okButton = new System.Windows.Forms.Button();
            this.svGroupBox2.SuspendLayout();
            this.svGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // svGroupBox2
            // 
            this.svGroupBox2.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.svGroupBox2.BackgroundGradientColor = System.Drawing.Color.Silver;
            this.svGroupBox2.BackgroundGradientMode = WinFormsControls.SVGroupBox.GroupBoxGradientMode.Vertical;
            this.svGroupBox2.BorderColor = System.Drawing.Color.LightSteelBlue;
            this.svGroupBox2.BorderThickness = 1F;
            this.svGroupBox2.Controls.Add(this.m_plateHolderMountLabel);
            this.svGroupBox2.Controls.Add(this.m_plateHolderMountComboBox);
            this.svGroupBox2.Controls.Add(this.m_rackUserControl);
            this.svGroupBox2.Controls.Add(this.m_lblWellSelection);
            this.svGroupBox2.CustomGroupBoxColor = System.Drawing.Color.White;
            this.svGroupBox2.GroupImage = null;
            this.svGroupBox2.GroupText = "";
            this.svGroupBox2.GroupTitle = "";
            this.svGroupBox2.InnerBorderColor = System.Drawing.Color.Black;
            this.svGroupBox2.InnerBorderControl = false;
            this.svGroupBox2.InnerBorderThickness = 1F;
            this.svGroupBox2.Location = new System.Drawing.Point(275, 12);
            this.svGroupBox2.Name = "svGroupBox2";
            this.svGroupBox2.Padding = new System.Windows.Forms.Padding(20);
            this.svGroupBox2.PaintGroupBox = false;
            this.svGroupBox2.RoundCorners = 10;
            this.svGroupBox2.ShadowColor = System.Drawing.SystemColors.ControlDark;
            this.svGroupBox2.ShadowControl = true;
            this.svGroupBox2.ShadowThickness = 3;
            this.svGroupBox2.Size = new System.Drawing.Size(403, 385);
            this.svGroupBox2.TabIndex = 47;
            // 
            // m_plateHolderMountLabel
            // 
            this.m_plateHolderMountLabel.AutoSize = true;
            this.m_plateHolderMountLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.m_plateHolderMountLabel.Location = new System.Drawing.Point(11, 53);
            this.m_plateHolderMountLabel.Name = "m_plateHolderMountLabel";
            this.m_plateHolderMountLabel.Size = new System.Drawing.Size(120, 16);
            this.m_plateHolderMountLabel.TabIndex = 29;
            this.m_plateHolderMountLabel.Text = "Rack holder mount";
            // 
            // m_plateHolderMountComboBox
            // 
            this.m_plateHolderMountComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_plateHolderMountComboBox.Enabled = false;
            this.m_plateHolderMountComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.m_plateHolderMountComboBox.FormattingEnabled = true;
            this.m_plateHolderMountComboBox.Location = new System.Drawing.Point(144, 49);
            this.m_plateHolderMountComboBox.Name = "m_plateHolderMountComboBox";
            this.m_plateHolderMountComboBox.Size = new System.Drawing.Size(52, 24);
            this.m_plateHolderMountComboBox.TabIndex = 27;
            // 
            // m_rackUserControl
            // 
            this.m_rackUserControl.AllowInteraction = false;
            this.m_rackUserControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_rackUserControl.BackColor = System.Drawing.SystemColors.Control;
            this.m_rackUserControl.HeaderBackColor = System.Drawing.Color.DodgerBlue;
            this.m_rackUserControl.HeaderTextColor = System.Drawing.Color.Black;
            this.m_rackUserControl.IsHeaderVisibleX = true;
            this.m_rackUserControl.IsHeaderVisibleY = true;
            this.m_rackUserControl.Location = new System.Drawing.Point(14, 88);
            this.m_rackUserControl.Name = "m_rackUserControl";
            this.m_rackUserControl.RackBackColor = System.Drawing.Color.Navy;
            this.m_rackUserControl.SingleSelection = true;
            this.m_rackUserControl.Size = new System.Drawing.Size(374, 274);
            this.m_rackUserControl.TabIndex = 24;
            // 
            // m_lblWellSelection
            // 
            this.m_lblWellSelection.BackColor = System.Drawing.SystemColors.HotTrack;
            this.m_lblWellSelection.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_lblWellSelection.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblWellSelection.ForeColor = System.Drawing.Color.White;
            this.m_lblWellSelection.Location = new System.Drawing.Point(20, 10);
            this.m_lblWellSelection.Name = "m_lblWellSelection";
            this.m_lblWellSelection.Size = new System.Drawing.Size(362, 26);
            this.m_lblWellSelection.TabIndex = 25;
            this.m_lblWellSelection.Text = "2. Please click microarray position to teach";
            this.m_lblWellSelection.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // svGroupBox1
            // 
            this.svGroupBox1.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.svGroupBox1.BackgroundGradientColor = System.Drawing.Color.Silver;
            this.svGroupBox1.BackgroundGradientMode = WinFormsControls.SVGroupBox.GroupBoxGradientMode.Vertical;
            this.svGroupBox1.BorderColor = System.Drawing.Color.LightSteelBlue;
            this.svGroupBox1.BorderThickness = 1F;
            this.svGroupBox1.Controls.Add(this.m_lblInsertWellPlate);
            this.svGroupBox1.Controls.Add(this.m_btnTrayOpen);
            this.svGroupBox1.CustomGroupBoxColor = System.Drawing.Color.White;
            this.svGroupBox1.GroupImage = null;
            this.svGroupBox1.GroupText = "";
            this.svGroupBox1.GroupTitle = "";
            this.svGroupBox1.InnerBorderColor = System.Drawing.Color.Black;
            this.svGroupBox1.InnerBorderControl = false;
            this.svGroupBox1.InnerBorderThickness = 1F;
            this.svGroupBox1.Location = new System.Drawing.Point(12, 12);
            this.svGroupBox1.Name = "svGroupBox1";
            this.svGroupBox1.Padding = new System.Windows.Forms.Padding(20);
            this.svGroupBox1.PaintGroupBox = false;
            this.svGroupBox1.RoundCorners = 10;
            this.svGroupBox1.ShadowColor = System.Drawing.SystemColors.ControlDark;
            this.svGroupBox1.ShadowControl = true;
            this.svGroupBox1.ShadowThickness = 3;
            this.svGroupBox1.Size = new System.Drawing.Size(257, 129);
            this.svGroupBox1.TabIndex = 46;
            // 
            // m_lblInsertWellPlate
            // 
            this.m_lblInsertWellPlate.BackColor = System.Drawing.SystemColors.HotTrack;
            this.m_lblInsertWellPlate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_lblInsertWellPlate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblInsertWellPlate.ForeColor = System.Drawing.Color.White;
            this.m_lblInsertWellPlate.Location = new System.Drawing.Point(25, 10);
            this.m_lblInsertWellPlate.Name = "m_lblInsertWellPlate";
            this.m_lblInsertWellPlate.Size = new System.Drawing.Size(209, 25);
            this.m_lblInsertWellPlate.TabIndex = 22;
            this.m_lblInsertWellPlate.Text = "1. Please insert well plate ";
            this.m_lblInsertWellPlate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_btnTrayOpen
            // 
            this.m_btnTrayOpen.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_btnTrayOpen.Location = new System.Drawing.Point(70, 68);
            this.m_btnTrayOpen.Name = "m_btnTrayOpen";
            this.m_btnTrayOpen.Size = new System.Drawing.Size(104, 38);
            this.m_btnTrayOpen.TabIndex = 21;
            this.m_btnTrayOpen.Text = "Tray Open";
            this.m_btnTrayOpen.UseVisualStyleBackColor = true;
            this.m_btnTrayOpen.Click += new System.EventHandler(this.m_btnTrayOpen_Click);
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_cancelButton.Location = new System.Drawing.Point(603, 403);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(75, 34);
            this.m_cancelButton.TabIndex = 49;
            this.m_cancelButton.Text = "Cancel";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            this.m_cancelButton.Click += new System.EventHandler(this.m_cancelButton_Click);
            // 
            // m_okButton
            // 
            this.m_okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_okButton.Location = new System.Drawing.Point(522, 403);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new System.Drawing.Size(75, 34);
            this.m_okButton.TabIndex = 50;
            this.m_okButton.Text = "Ok";
            this.m_okButton.UseVisualStyleBackColor = true;
            this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
            // 
            // PlateDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(694, 448);
            this.ControlBox = false;
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.svGroupBox2);
            this.Controls.Add(this.svGroupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Name = "PlateDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlateDialog_Closing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PlateDialog_KeyDown);
            this.svGroupBox2.ResumeLayout(false);
            this.svGroupBox2.PerformLayout();
            this.svGroupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private WinFormsControls.SVGroupBox svGroupBox2;
        private System.Windows.Forms.Label m_plateHolderMountLabel;
        private System.Windows.Forms.ComboBox m_plateHolderMountComboBox;
        private WinFormsControls.AreaSelection.UcAreaSelection m_rackUserControl;
        private System.Windows.Forms.Label m_lblWellSelection;
        private WinFormsControls.SVGroupBox svGroupBox1;
        private System.Windows.Forms.Label m_lblInsertWellPlate;
        private System.Windows.Forms.Button m_btnTrayOpen;
        private System.Windows.Forms.Button m_cancelButton;
        private System.Windows.Forms.Button m_okButton;
    }
}
