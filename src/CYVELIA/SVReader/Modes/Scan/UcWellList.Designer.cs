namespace CYVELIA.SVReader.Modes.Scan
{
    partial class UcWellList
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
            this._grpScanOverview = new System.Windows.Forms.GroupBox();
            this._rackUserControl = new WinFormsControls.AreaSelection.UcAreaSelection();
            this._grpScanOverview.SuspendLayout();
            this.SuspendLayout();
            // 
            // _grpScanOverview
            // 
            this._grpScanOverview.Controls.Add(this._rackUserControl);
            this._grpScanOverview.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grpScanOverview.Location = new System.Drawing.Point(0, 0);
            this._grpScanOverview.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._grpScanOverview.Name = "_grpScanOverview";
            this._grpScanOverview.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._grpScanOverview.Size = new System.Drawing.Size(1400, 1003);
            this._grpScanOverview.TabIndex = 5;
            this._grpScanOverview.TabStop = false;
            this._grpScanOverview.Text = "Well list";
            // 
            // _rackUserControl
            // 
            this._rackUserControl.AllowInteraction = false;
            this._rackUserControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._rackUserControl.BackColor = System.Drawing.SystemColors.Control;
            this._rackUserControl.HeaderBackColor = System.Drawing.Color.DodgerBlue;
            this._rackUserControl.HeaderTextColor = System.Drawing.Color.Black;
            this._rackUserControl.IsHeaderVisibleX = true;
            this._rackUserControl.IsHeaderVisibleY = true;
            this._rackUserControl.Location = new System.Drawing.Point(9, 29);
            this._rackUserControl.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            this._rackUserControl.Name = "_rackUserControl";
            this._rackUserControl.RackBackColor = System.Drawing.Color.Navy;
            this._rackUserControl.SingleSelection = true;
            this._rackUserControl.Size = new System.Drawing.Size(1382, 965);
            this._rackUserControl.TabIndex = 0;
            // 
            // UcWellList
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this._grpScanOverview);
            this.Name = "UcWellList";
            this.Size = new System.Drawing.Size(1400, 1003);
            this._grpScanOverview.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox _grpScanOverview;
        private WinFormsControls.AreaSelection.UcAreaSelection _rackUserControl;        
    }
}
