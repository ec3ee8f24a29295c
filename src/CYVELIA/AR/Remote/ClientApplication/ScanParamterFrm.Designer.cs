namespace CYVELIA.AR.Remote.ClientApplication
{
    partial class ScanParamterFrm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this._lblScanJobId = new System.Windows.Forms.Label();
            this._txtScanJobId = new System.Windows.Forms.TextBox();
            this._lblMicroplate = new System.Windows.Forms.Label();
            this._txtMicroplate = new System.Windows.Forms.TextBox();
            this._lblMountId = new System.Windows.Forms.Label();
            this._numMountId = new System.Windows.Forms.NumericUpDown();
            this._gridPositions = new System.Windows.Forms.DataGridView();
            this._colPosition = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colExperiment = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._btnOk = new System.Windows.Forms.Button();
            this._btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._numMountId)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridPositions)).BeginInit();
            this.SuspendLayout();
            // 
            // _lblScanJobId
            // 
            this._lblScanJobId.AutoSize = true;
            this._lblScanJobId.Location = new System.Drawing.Point(12, 15);
            this._lblScanJobId.Name = "_lblScanJobId";
            this._lblScanJobId.Text = "Scan job id:";
            // 
            // _txtScanJobId
            // 
            this._txtScanJobId.Location = new System.Drawing.Point(110, 12);
            this._txtScanJobId.Name = "_txtScanJobId";
            this._txtScanJobId.Size = new System.Drawing.Size(260, 20);
            this._txtScanJobId.TabIndex = 0;
            // 
            // _lblMicroplate
            // 
            this._lblMicroplate.AutoSize = true;
            this._lblMicroplate.Location = new System.Drawing.Point(12, 41);
            this._lblMicroplate.Name = "_lblMicroplate";
            this._lblMicroplate.Text = "Microplate:";
            // 
            // _txtMicroplate
            // 
            this._txtMicroplate.Location = new System.Drawing.Point(110, 38);
            this._txtMicroplate.Name = "_txtMicroplate";
            this._txtMicroplate.Size = new System.Drawing.Size(260, 20);
            this._txtMicroplate.TabIndex = 1;
            // 
            // _lblMountId
            // 
            this._lblMountId.AutoSize = true;
            this._lblMountId.Location = new System.Drawing.Point(12, 67);
            this._lblMountId.Name = "_lblMountId";
            this._lblMountId.Text = "Mount id:";
            // 
            // _numMountId
            // 
            this._numMountId.Location = new System.Drawing.Point(110, 64);
            this._numMountId.Name = "_numMountId";
            this._numMountId.Size = new System.Drawing.Size(80, 20);
            this._numMountId.TabIndex = 2;
            // 
            // _gridPositions
            // 
            this._gridPositions.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._colPosition,
            this._colExperiment});
            this._gridPositions.Location = new System.Drawing.Point(12, 94);
            this._gridPositions.Name = "_gridPositions";
            this._gridPositions.Size = new System.Drawing.Size(358, 180);
            this._gridPositions.TabIndex = 3;
            // 
            // _colPosition
            // 
            this._colPosition.HeaderText = "Position";
            this._colPosition.Name = "_colPosition";
            this._colPosition.Width = 140;
            // 
            // _colExperiment
            // 
            this._colExperiment.HeaderText = "Experiment";
            this._colExperiment.Name = "_colExperiment";
            this._colExperiment.Width = 170;
            // 
            // _btnOk
            // 
            this._btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnOk.Location = new System.Drawing.Point(214, 284);
            this._btnOk.Name = "_btnOk";
            this._btnOk.Size = new System.Drawing.Size(75, 23);
            this._btnOk.TabIndex = 4;
            this._btnOk.Text = "OK";
            // 
            // _btnCancel
            // 
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.Location = new System.Drawing.Point(295, 284);
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Size = new System.Drawing.Size(75, 23);
            this._btnCancel.TabIndex = 5;
            this._btnCancel.Text = "Cancel";
            // 
            // ScanParamterFrm
            // 
            this.AcceptButton = this._btnOk;
            this.CancelButton = this._btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 318);
            this.Controls.Add(this._lblScanJobId);
            this.Controls.Add(this._txtScanJobId);
            this.Controls.Add(this._lblMicroplate);
            this.Controls.Add(this._txtMicroplate);
            this.Controls.Add(this._lblMountId);
            this.Controls.Add(this._numMountId);
            this.Controls.Add(this._gridPositions);
            this.Controls.Add(this._btnOk);
            this.Controls.Add(this._btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScanParamterFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Scan parameters";
            ((System.ComponentModel.ISupportInitialize)(this._numMountId)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridPositions)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label _lblScanJobId;
        private System.Windows.Forms.TextBox _txtScanJobId;
        private System.Windows.Forms.Label _lblMicroplate;
        private System.Windows.Forms.TextBox _txtMicroplate;
        private System.Windows.Forms.Label _lblMountId;
        private System.Windows.Forms.NumericUpDown _numMountId;
        private System.Windows.Forms.DataGridView _gridPositions;
        private System.Windows.Forms.DataGridViewTextBoxColumn _colPosition;
        private System.Windows.Forms.DataGridViewTextBoxColumn _colExperiment;
        private System.Windows.Forms.Button _btnOk;
        private System.Windows.Forms.Button _btnCancel;
    }
}
