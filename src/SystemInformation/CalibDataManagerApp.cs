/*
 * Lets a user build a calibration data container for one device and open the import dialog for
 * existing containers. The constructor fills both combo boxes with enum values, so each handler
 * can cast SelectedItem straight back to its enum. Create Package checks both selections, asks for
 * confirmation, lets the user pick a source folder, and passes it to DataContainerCreator.Create.
 * The destination is a folder under Calibration named after the product and serial, and the path
 * that Create returns is shown in the form. Import reads the identifier from the chosen storage
 * and opens DataImporterForm modally. In both handlers, failed checks and user aborts are raised
 * as exceptions, and one catch clears the path box and shows the message.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Valrarix.AppStd;
using CYVELIA.Hal.ArrayReader;
using CYVELIA.AR.CalibDataManager;

namespace SystemInformation
{
    public partial class CalibDataManagerApp : Form
    {
        /// <summary>
        /// Root folder shared by the constructor and both handlers, for the dialog start folder and
        /// the Calibration folder.
        /// </summary>
        private Paths m_defaultPath;

        public CalibDataManagerApp()
        {
            InitializeComponent();
            m_defaultPath = new Paths("ArrayReader", false);
            m_openFolderDlg.SelectedPath = m_defaultPath.CommonAppDataPath;

            m_txtSerialNr.Text = "000000";

            m_comBoxProductId.Items.Clear();
            // Binding an enum array makes each item a boxed enum value, which is why the casts in
            // the handlers work.
            m_comBoxProductId.DataSource = Enum.GetValues(typeof(ArrayReaderModelInfo.eSupportedModels));

            m_comBoxDataIdDest.Items.Clear();
            m_comBoxDataIdDest.DataSource = Enum.GetValues(typeof(eUDISource));
        }

        private void m_btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void m_btnCreatePackage_Click(object sender, EventArgs e)
        {
            string tempPath;
            string newPath;

            try
            {
                if( (eUDISource)m_comBoxDataIdDest.SelectedItem == eUDISource.undefined )
                {
                    throw new System.Exception("Undefined Data-Id storage!");
                }

                // Checks run before any prompt, so a bad selection never reaches the confirmation
                // or the folder dialog.
                if((ArrayReaderModelInfo.eSupportedModels)m_comBoxProductId.SelectedItem == ArrayReaderModelInfo.eSupportedModels.Unknown)
                {
                    throw new System.Exception("Unknown ArrayReader type!");
                } // if

                DialogResult result = MessageBox.Show("Data identification hash will be overwritten.\n" +
                                                      "Please be careful when selecting calibration data!\n\n" +
                                                      "Are you sure to proceed?", 
                                                      "Attention",
                                                      MessageBoxButtons.YesNo);
                // Answering No becomes an exception, so it takes the same path as a failure: the
                // path box is cleared and the message is shown.
                if (result == DialogResult.No)
                {
                    throw new System.Exception("Aborted by user!");
                } // if

                // The start folder is reset on every call, so a folder picked earlier is not
                // offered again.
                m_openFolderDlg.SelectedPath = m_defaultPath.CommonAppDataPath;
                if (m_openFolderDlg.ShowDialog(this) == DialogResult.Cancel)
                {
                    throw new System.Exception("Aborted by user!");
                }

                // path to store the data container
                tempPath = Path.Combine(m_defaultPath.CommonAppDataPath, "Calibration");
                // The enum's text plus the serial text: model M with serial 000000 gives
                // Calibration\M_000000. The serial is not checked, so an empty box gives M_.
                newPath = Path.Combine(tempPath, m_comBoxProductId.SelectedItem + "_" + m_txtSerialNr.Text);

                // The finally block restores the cursor even when Create throws.
                Cursor.Current = Cursors.WaitCursor;
                m_txtDataContainerPath.Text =  DataContainerCreator.Create(m_openFolderDlg.SelectedPath,
                                                                           newPath,
                                                                           (eUDISource)m_comBoxDataIdDest.SelectedItem);
            }
            catch (Exception exc)
            {
                // Clearing the box ensures an older path is not left showing after a failure.
                m_txtDataContainerPath.Text = "";
                MessageBox.Show(exc.Message);
            } finally
            {
                 Cursor.Current = Cursors.Default;
            } // try catch finally
        }

        private void m_btnImport_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the storage choice is checked here, since the product selection is not used
                // by import.
                if ((eUDISource)m_comBoxDataIdDest.SelectedItem == eUDISource.undefined)
                {
                    throw new System.Exception("Undefined Data-Id storage!");
                }

                // path to calibration data container folder
                string calibDataContainerFolder = Path.Combine(m_defaultPath.CommonAppDataPath, "Calibration");

                // module identification
                string udi = DataContainerCreator.GetUDIFromStorage(calibDataContainerFolder,
                                                                    (eUDISource)m_comBoxDataIdDest.SelectedItem);

                // create form to import calibration data
                using (DataImporterForm tempForm = new DataImporterForm(calibDataContainerFolder, udi))
                {
                    // Modal, so the handler waits until the dialog closes, and using then disposes
                    // it.
                    tempForm.ShowDialog();
                }
            }
            catch (Exception exc)
            {
                m_txtDataContainerPath.Text = "";
                MessageBox.Show(exc.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            } // try catch finally
        }

    }
}
