/*
 * Modal dialog that asks the user to supply the calibration container whose file name carries an
 * expected hash. The constructor stores the destination folder and shows the hash in a read-only
 * box. Import opens a file picker filtered on that hash, checks the chosen name, copies the file
 * into the destination folder and closes with OK. Cancel closes with Abort. Any failure, including
 * cancelling the picker, is shown in an error box and leaves the dialog open.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace CYVELIA.AR.CalibDataManager
{
    public class DataImporterForm : Form
    {
        #region Members

        /// <summary>
        /// Serves both as the picker's starting folder and as the copy target.
        /// </summary>
        private string m_destCalibPath = null;
        private System.ComponentModel.IContainer components;
        private Button m_btnImport;
        private OpenFileDialog m_openFileDialog;
        private Button m_btnCancel;
        private TextBox m_txtUdi;
        private Label label1;
        private Label label2;

        #endregion

        #region Constructor
        public DataImporterForm(string defDestPath, string expectedHashCode)
        {
            InitializeComponent();

            this.m_destCalibPath = defDestPath;
            this.m_txtUdi.Text = expectedHashCode;
            this.m_btnImport.Enabled = true;
            this.m_btnCancel.Enabled = true;
        }
        #endregion

        #region Events

        private void m_btnImport_Click(object sender, System.EventArgs e)
        {
            try
            {
                m_openFileDialog.Title = string.Format("Select Data Container with: {0}", m_txtUdi.Text);
                m_openFileDialog.ShowReadOnly = true;
                // With the hash "AB12", the filter becomes "Calib container(*AB12*)|*AB12*", so
                // only names containing the hash are listed.
                m_openFileDialog.Filter = string.Format("Calib container(*{0}*)|*{0}*", m_txtUdi.Text);

                m_openFileDialog.InitialDirectory = m_destCalibPath;
                // Cancelling the picker is turned into an exception so the catch block reports it
                // and the dialog stays open for another try.
                if (m_openFileDialog.ShowDialog(this) == DialogResult.Cancel)
                    throw new System.Exception("Aborted by user!");

                // SafeFileName holds only the name, so the copy keeps that name inside
                // m_destCalibPath.
                string destFile =System.IO.Path.Combine(m_destCalibPath, m_openFileDialog.SafeFileName);
                // Only the path is upper-cased, so this check passes only when the expected hash
                // text is already in upper case.
                if (!destFile.ToUpper().Contains(m_txtUdi.Text))
                    throw new System.Exception("Selected file name does not contain expected UDI!");

                Cursor.Current = Cursors.WaitCursor;
                // Overwrite is true, so an existing container with the same name is replaced.
                System.IO.File.Copy(
                    m_openFileDialog.FileName, destFile, true);

                MessageBox.Show(this,
                     string.Format("File: {0} successfully imported!",
                                    m_openFileDialog.FileName), "Success",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk,
                                    MessageBoxDefaultButton.Button1);

                 DialogResult = DialogResult.OK;
                 Close();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(this,
                    ex.ToString(), "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
            finally
            {
                 // Restores the cursor on every path, including errors raised after the wait
                 // cursor was set.
                 Cursor.Current = Cursors.Default;
            }
        }


        private void m_btnCancel_Click(object sender, System.EventArgs e)
        {
            // Abort, rather than OK, tells the caller that nothing was imported.
            DialogResult = DialogResult.Abort;
            Close();
        }

        #endregion

        #region Inherited

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer generated code

        /// <summary>
        /// ControlBox is false, so the title bar has no close button and the two buttons are the
        /// dialog's intended exits.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_btnImport = new System.Windows.Forms.Button();
            this.m_openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_txtUdi = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_btnImport
            // 
            this.m_btnImport.Location = new System.Drawing.Point(344, 214);
            this.m_btnImport.Name = "m_btnImport";
            this.m_btnImport.Size = new System.Drawing.Size(75, 23);
            this.m_btnImport.TabIndex = 14;
            this.m_btnImport.Text = "Import";
            this.m_btnImport.UseVisualStyleBackColor = true;
            this.m_btnImport.Click += new System.EventHandler(this.m_btnImport_Click);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Location = new System.Drawing.Point(437, 214);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
            this.m_btnCancel.TabIndex = 16;
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_txtUdi
            // 
            this.m_txtUdi.Location = new System.Drawing.Point(119, 126);
            this.m_txtUdi.Name = "m_txtUdi";
            this.m_txtUdi.ReadOnly = true;
            this.m_txtUdi.Size = new System.Drawing.Size(300, 20);
            this.m_txtUdi.TabIndex = 17;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(118, 107);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(301, 16);
            this.label1.TabIndex = 12;
            this.label1.Text = "Please import calibration data with following hash:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(94, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(348, 18);
            this.label2.TabIndex = 12;
            this.label2.Text = "Calibration data for the connected device is missing!";
            // 
            // DataImporterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(537, 262);
            this.ControlBox = false;
            this.Controls.Add(this.m_txtUdi);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnImport);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataImporterForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Calibration Data Importer";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
