/*
 * First step of the rack teach-in wizard: it lists the saved racks from the data layer and lets
 * the user pick one, start a new one, copy one or delete one, then reports the choice to the host
 * through Finished. OnRackTeachInStepStarted must run first, because it stores the DataLayer2 that
 * FillFileList reads. The Next button and row activation both go through ActualizeRackFileResult.
 * When that returns null, it has already shown a prompt and Finished is not raised. Delete and
 * copy only confirm with the user and raise OnRackFileDelete or OnRackCopy; a copy adds no row to
 * the list here.
 */
using System;
using System.Windows.Forms;
using CYVELIA.SVReader.DataLayer;
using WinFormsControls;
using CYVELIA.SVReader.Utils.Mode;
using CYVELIA.SVReader.Interfaces;
using System.Linq;

namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
    /// <summary>
    /// Step 1 of RackTeachInMode: SVRackFileSelectionGUI GUI
    /// </summary>
    internal partial class SVRackFileSelectionGUI : UserControl, ITeachInModeGUI, IRunGui
    {
        #region Events

        public event EventHandler<ButtonEnabledEventArgs> BackButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs> NextButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs> AcceptButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs> CancelButtonEnabledChanged;
        public event EventHandler<TeachInModeEventArgs> TeachInModeButtonChanged;
                
        /// <summary>
        /// Event raised when modus is finished
        /// </summary>
        public event EventHandler<ModeFinishedEventArgs> Finished;

        #endregion

        #region Private members

        private DataLayer2 m_dataLayer;
        /// <summary>
        /// One sorter instance is shared by FillFileList, header clicks, New and Copy, and each of
        /// them changes its SortColumn or Order, so the sort state carries over between these
        /// calls.
        /// </summary>
        private readonly ListViewColumnSorter m_columnSorter;
        #endregion

        #region Constructor

        public SVRackFileSelectionGUI()
        {
            InitializeComponent();
            // The sorter is attached after InitializeComponent, because the ListView only exists
            // once that has run.
            m_columnSorter = new ListViewColumnSorter();
            m_listRackFiles.ListViewItemSorter = m_columnSorter;
        }

        #endregion
        
        public void DeInit()
        {
        }
        #region GUI callbacks

        /// <summary>
        /// Callback method for the back button
        /// </summary>
        public void  OnButtonBackClicked(object sender, EventArgs e)
        {
            // send back mode result
            if (Finished != null) Finished(this, new ModeFinishedEventArgs(null, eModeNextStep.BACK));
        }

        /// <summary>
        /// Callback method for the next button
        /// </summary>
        public void  OnButtonNextClicked(object sender, EventArgs e)
        {
            // A null result means a message box or a reopened name edit is already in front of the
            // user, so the wizard stays on this step.
            RackFileResult rackFileResult = ActualizeRackFileResult();
            if (Finished != null && rackFileResult != null)
            {
                Finished(this, new ModeFinishedEventArgs(rackFileResult, eModeNextStep.NEXT));
            }
        }
        
        /// <summary>
        /// Callback method for the accept button
        /// </summary>
        public void  OnButtonAcceptClicked(object sender, EventArgs e)
        {
            // send back mode result
            if (Finished != null) Finished(this, new ModeFinishedEventArgs(null, eModeNextStep.FINISHED));
        }


        /// <summary>
        /// Callback method for the change teach in mode button
        /// </summary>
        public void OnChangeTeachInModeClicked(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Callback method for the Cancel button
        /// </summary>
        public void  OnButtonCancelClicked(object sender, EventArgs e)
        {
        }

        #endregion
        #region Public API

        /// <summary>
        /// TeachIn step f.e. wizard page shows.
        /// </summary>
        public void OnRackTeachInStepStarted(DataLayer2 dataLayer)
        {
            // Rebuilding the list drops a new row that was never finished.
            m_dataLayer = dataLayer;
            // The list is rebuilt from the data layer every time this step starts, so any row
            // added by New or renamed in place is discarded.
            FillFileList();
   

        }

        /// <summary>
        /// Subscribers receive the row's plain text as the rack name; this class removes only the
        /// list row and leaves any deletion of stored data to the handler.
        /// </summary>
        public delegate void RackFileDeleteHandler(string RackName);
        public event RackFileDeleteHandler OnRackFileDelete;

        public delegate void RackFileCopyHandler(string ExistingRackName, string NewRackName);
        public event RackFileCopyHandler OnRackCopy;

        #endregion

        #region Private methods

        /// <summary>
        /// Fill the file list box with the file names which match for available tool files
        /// </summary>
        private void FillFileList()
        {
            Cursor.Current = Cursors.WaitCursor;

            m_listRackFiles.BeginUpdate();

            // clear and sort item list
            m_listRackFiles.Clear();
            // ListView.Clear removes the columns as well as the items, so both columns are added
            // again on every fill.
            m_listRackFiles.Columns.Add("Rack Name", 250);
            m_listRackFiles.Columns.Add("Date / Time", 140);

            // calculate rack file names
            var rackInfos = m_dataLayer.RackGetAll();

            foreach (var rackFile in rackInfos)
            {
                // The first column holds the name that is later handed to RackFileResult,
                // OnRackFileDelete and OnRackCopy.
                var item = m_listRackFiles.Items.Add(rackFile.Name);

                // add date time of last write time to item
                item.SubItems.Add(rackFile.LastWriteTime.ToString());
            }

            // sort by last write time (newest first)
            m_columnSorter.SortColumn = 1;
            // After this block SortColumn is 0 but Order is still Descending. A first click on the
            // Rack Name header therefore hits the same-column branch of
            // listRackFiles_HeaderClicked and switches to Ascending.
            m_columnSorter.Order = SortOrder.Descending;
            m_listRackFiles.Sort();

            // and reset comlumn sorter to initial value
            m_columnSorter.SortColumn = 0;

            // Closes the BeginUpdate above, so the list is redrawn once rather than after each
            // added row.
            m_listRackFiles.EndUpdate();
        }

        private RackFileResult ActualizeRackFileResult()
        {
            RackFileResult rackFileResult = null;

            // Only the first selected row is used, even if several are selected.
            if (m_listRackFiles.SelectedIndices.Count > 0)
            {
                var item = m_listRackFiles.Items[m_listRackFiles.SelectedIndices[0]];

                var selectedFileName = item.Text;
                // A blank name can only come from a row added by New. Editing is reopened on that
                // row and null is returned, so the caller does not raise Finished.
                if (String.IsNullOrWhiteSpace(selectedFileName))
                {
                    MessageBox.Show(this, "Please enter Rack name", "Rack name missing", MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    item.ListView.LabelEdit = true;
                    item.BeginEdit();
                    return rackFileResult;
                }
                // Rows of saved racks are edited; only the row that New adds carries CREATE_FILE
                // in its Tag.
                rackFileResult = new RackFileResult(selectedFileName, item.Tag as SVCARCommon.eFileEditMode? ?? SVCARCommon.eFileEditMode.EDIT_FILE);
            }
            else
            {
                MessageBox.Show(this, "Please select Rack to edit", "Select Rack", MessageBoxButtons.OK,
                       MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }

            // This is still null when nothing was selected.
            return rackFileResult;
        }

        private void listRackFiles_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            var item = m_listRackFiles.Items[e.Item];

            // A null label is reported when the edit ends with no new text. Editing is restarted,
            // so a new row cannot be left with an empty name by leaving the field.
            if (e.Label == null)
            {
                item.BeginEdit();
                return;
            }
            if (String.IsNullOrEmpty(e.Label))
            {
                item.BeginEdit();
                return;
            }
            // A label made only of spaces gets through here and is rejected later by
            // ActualizeRackFileResult.
            item.Text = e.Label;
           
            // The text has already been written to the item, so the edit is cancelled to stop the
            // control from applying e.Label a second time; the row keeps the text set above.
            e.CancelEdit = true;
        }

        private void listRackFiles_ItemActivate(object sender, EventArgs e)
        {
            // Activating a row has the same effect as pressing Next.
            RackFileResult rackFileResult = ActualizeRackFileResult();
            if (Finished != null && rackFileResult != null)
            {
                Finished(this, new ModeFinishedEventArgs(rackFileResult, eModeNextStep.NEXT));
            }
        }
        private void listRackFiles_HeaderClicked(object sender, ColumnClickEventArgs e)
        {
            // Clicking the column that is already sorted flips the order, for example from
            // Descending to Ascending. Clicking any other column sorts that column Ascending.
            if (e.Column == m_columnSorter.SortColumn)
            {
                if (m_columnSorter.Order == SortOrder.Ascending)
                {
                    m_columnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    m_columnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                m_columnSorter.SortColumn = e.Column;
                m_columnSorter.Order = SortOrder.Ascending;
            }

            m_listRackFiles.Sort();
        }

        private void OnStripBtnNew_Click(object sender, EventArgs e)
        {
            // SortColumn is reset without calling Sort, so the current row order is not changed by
            // this line.
            m_columnSorter.SortColumn = 0;
            m_listRackFiles.SelectedIndices.Clear();
            var item = m_listRackFiles.Items.Add("");
            item.SubItems.Add(DateTime.Now.ToString());
            // LabelEdit stays enabled after this, so from now on every row in the list can be
            // renamed in place.
            item.ListView.LabelEdit = true;
            item.BeginEdit();
            item.Selected = true;
            // This tag is the only thing that makes ActualizeRackFileResult pass CREATE_FILE.
            // Untagged rows fall back to EDIT_FILE.
            item.Tag = SVCARCommon.eFileEditMode.CREATE_FILE;
        }

        private void OnStripBtnDelete_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            // As in ActualizeRackFileResult, only the first selected row is acted on.
            if (m_listRackFiles.SelectedIndices.Count > 0)
            {
                var item = m_listRackFiles.Items[m_listRackFiles.SelectedIndices[0]];
                // messege text
                var rackName = "'" + item.Text + "'";
                if (MessageBox.Show(this, rackName + " will be deleted permanently!", "Delete " + rackName,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) ==
                    DialogResult.Yes)
                {
                    // delete request
                    if (OnRackFileDelete != null)
                    {
                        // The handler receives the name without the quotes added for the message
                        // text.
                        OnRackFileDelete(item.Text);
                    }
                    // and delete item within list
                    m_listRackFiles.Items.RemoveAt(m_listRackFiles.SelectedIndices[0]);
                }
            }
            else
            {
                MessageBox.Show(this, "Please select Rack to delete", "Select Rack", MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
        }

        private void OnStripBtnCopy_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            // As in New, the sort column is reset without re-sorting the list.
            m_columnSorter.SortColumn = 0;
            if (m_listRackFiles.SelectedIndices.Count > 0)
            {
                var item = m_listRackFiles.Items[m_listRackFiles.SelectedIndices[0]];
                // The dialog receives the source name together with the names of all rows
                // currently in the list.
                var dlg = new DialogForms.DlgFileCopy("Rack File Copy", item.Text, m_listRackFiles.Items.Cast<ListViewItem>().Select(item2 => item2.Text));
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (OnRackCopy != null)
                    {
                        // The handler is raised only when the dialog returns OK; the list is not
                        // refreshed here, so the copy appears once the step is started again.
                        OnRackCopy(item.Text,dlg.NewFileName);
                    }
                }
            }
            else
            {
                MessageBox.Show(this, "Please select Rack to copy", "Select Rack", MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
        }
        #endregion


    }
}
