/*
 * Lets the user pick an assay for the teach-in wizard from a list built from the data layer, or
 * add, copy or delete one. Init must run first, because it stores the data layer and fills the
 * list. Next, or activating a row, turns the first selected row into a FileResult and raises
 * Finished with NEXT. Back and Accept raise Finished without a result. Delete and copy report
 * assay names through the two Action callbacks, and copying leaves the list unchanged.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CYVELIA.SVCARCommon;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.FileSelection.Model;
using WinFormsControls;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.FileSelection
{
    internal partial class FileSelectionGUI : UserControl, ITeachInModeGUI, IRunGui
    {
        #region Declarations

        #region Event Declarations
        /// <summary>
        /// <see cref="BackButtonEnabledChanged"/>
        /// </summary>
        public event EventHandler<ButtonEnabledEventArgs> BackButtonEnabledChanged;

        /// <summary>
        /// <see cref="NextButtonEnabledChanged"/>
        /// </summary>
        public event EventHandler<ButtonEnabledEventArgs> NextButtonEnabledChanged;

        /// <summary>
        /// <see cref="AcceptButtonEnabledChanged"/>
        /// </summary>
        public event EventHandler<ButtonEnabledEventArgs> AcceptButtonEnabledChanged;

        /// <summary>
        /// <see cref="CancelButtonEnabledChanged"/>
        /// </summary>
        public event EventHandler<ButtonEnabledEventArgs> CancelButtonEnabledChanged;

        /// <summary>
        /// <see cref="TeachInModeButtonChanged"/>
        /// </summary>
        public event EventHandler<TeachInModeEventArgs> TeachInModeButtonChanged;

        /// <summary>
        /// <see cref="Finished"/>
        /// </summary>
        public event EventHandler<Utils.Mode.ModeFinishedEventArgs> Finished;

        #endregion

        #region Actions

        /// <summary>
        /// Called with the row's plain name after the user confirms a delete; the row is removed
        /// from the list whether or not this is set.
        /// </summary>
        public Action<string> AssayFileDeleted;

        /// <summary>
        /// Called with the source name and the name entered in the copy dialog, and only when that
        /// dialog returns OK.
        /// </summary>
        public Action<string, string> AssayCopied;

        #endregion

        #region Variables Declaration

        /// <summary>
        /// Set by Init; FillFileList and the label-edit name check both dereference it, so they
        /// must not run before Init.
        /// </summary>
        private DataLayer2 m_dataLayer;

        private readonly ListViewColumnSorter m_columnSorter;

        #endregion

        #endregion

        #region Construction

        public FileSelectionGUI()
        {
            InitializeComponent();

            m_columnSorter = new ListViewColumnSorter();
            // Assigned after InitializeComponent because the list view exists only from that call
            // on; every Sort call and header click goes through this sorter.
            m_listAssayFiles.ListViewItemSorter = m_columnSorter;
        }

        #endregion

        #region Methods

        public void DeInit()
        {
        }

        /// <summary>
        ///     Init Method for <see cref="FileSelectionGUI" />.
        /// </summary>
        /// <param name="dataLayer">
        /// </param>
        public void Init(DataLayer2 dataLayer)
        {
            m_dataLayer = dataLayer;

            FillFileList();
        }

        #region Events Handling

        /// <summary>
        /// <see cref="ITeachInModeGUI.OnButtonBackClicked"/>
        /// </summary>
        public void OnButtonBackClicked(object sender, EventArgs e)
        {
            if (Finished != null)
            {
                Finished(this, new Utils.Mode.ModeFinishedEventArgs(null, Utils.Mode.eModeNextStep.BACK));
            }
        }

        /// <summary>
        /// <see cref="ITeachInModeGUI.OnButtonNextClicked"/>
        /// </summary>
        public void OnButtonNextClicked(object sender, EventArgs e)
        {
            var fileResult = ActualizeAssayFileResult();

            // A null result means a message was already shown (no selection or blank name), so the
            // wizard does not advance.
            if (Finished != null && fileResult != null)
            {
                Finished(this, new Utils.Mode.ModeFinishedEventArgs(fileResult, Utils.Mode.eModeNextStep.NEXT));
            }
        }

        public void OnButtonAcceptClicked(object sender, EventArgs e)
        {
            if (Finished != null)
            {
                // Accept finishes with a null result, so any selected row is ignored here.
                Finished(this, new Utils.Mode.ModeFinishedEventArgs(null, Utils.Mode.eModeNextStep.FINISHED));
            }
        }

        /// <summary>
        /// <see cref="ITeachInModeGUI.OnChangeTeachInModeClicked"/>
        /// </summary>
        public void OnChangeTeachInModeClicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// <see cref="ITeachInModeGUI.OnButtonCancelClicked"/>
        /// </summary>
        public void OnButtonCancelClicked(object sender, EventArgs e)
        {
        }

        #endregion

        #region Private Functions

        private void FillFileList()
        {
            Cursor.Current = Cursors.WaitCursor;

            m_listAssayFiles.BeginUpdate();
            // Clear removes the columns as well as the rows, which is why both columns are added
            // again on each fill.
            m_listAssayFiles.Clear();
            m_listAssayFiles.Columns.Add("Assay Name", 250);
            m_listAssayFiles.Columns.Add("Date / Time", 130);

            var assayList = m_dataLayer.AssayGetAll(true);
            foreach (var assay in assayList)
            {
                var item = m_listAssayFiles.Items.Add(assay.Name);
                item.SubItems.Add(assay.LastWriteTime.ToString());
            }

            // Sorts once on the date column, descending, then points the sorter back at the name
            // column without sorting again. So the first click on Assay Name finds the same column
            // and flips Descending to Ascending, while the first click on Date / Time starts that
            // column at Ascending.
            m_columnSorter.SortColumn = 1;
            m_columnSorter.Order = SortOrder.Descending;
            m_listAssayFiles.Sort();
            m_columnSorter.SortColumn = 0;

            m_listAssayFiles.EndUpdate();
        }

        private FileResult ActualizeAssayFileResult()
        {
            FileResult ret = null;

            if (m_listAssayFiles.SelectedIndices.Count > 0)
            {
                // Only the first selected index counts, even when several rows are selected.
                var selectedItem = m_listAssayFiles.Items[m_listAssayFiles.SelectedIndices[0]];
                var assayName = selectedItem.Text;

                if (string.IsNullOrWhiteSpace(assayName))
                {
                    MessageBox.Show(this, "Please enter Assay name", "Assay name missing",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    // Turns on label editing for the whole list so the blank row can be named;
                    // nothing here turns it off again.
                    selectedItem.ListView.LabelEdit = true;
                    selectedItem.BeginEdit();
                    return null;
                }

                // Rows of saved assays are edited; only the row that New adds carries CREATE_FILE
                // in its Tag.
                ret = new FileResult(assayName, selectedItem.Tag as eFileEditMode? ?? eFileEditMode.EDIT_FILE);
            }
            else
            {
                MessageBox.Show(this, "Please select Assay to edit", "Select Assay",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }

            return ret;
        }

        #endregion

        #region Event Handlers

        private void listAssayFiles_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            var item = m_listAssayFiles.Items[e.Item];
            // A null label, which the list view reports when an edit ends without a change, also
            // lands here, so a new row left empty is put back into edit mode.
            if (string.IsNullOrEmpty(e.Label))
            {
                item.BeginEdit();
            }
            else
            {
                // The name is checked against the stored assays through the data layer, not
                // against the other rows in the list.
                if (m_dataLayer.AssayExists(e.Label))
                {
                    MessageBox.Show("An assay configuration with the given name already exists.");
                    item.BeginEdit();
                }
                else
                {
                    // The text is set directly and the control's own edit is cancelled, so the row
                    // ends up holding exactly the accepted label.
                    item.Text = e.Label;
                    e.CancelEdit = true;
                }
            }
        }

        private void listAssayFiles_ItemActivate(object sender, EventArgs e)
        {
            // Activating a row takes the same path as Next, including the messages for a missing
            // selection or name.
            var fileResult = ActualizeAssayFileResult();

            if (Finished != null && fileResult != null)
            {
                Finished(this, new Utils.Mode.ModeFinishedEventArgs(fileResult, Utils.Mode.eModeNextStep.NEXT));
            }
        }

        private void listAssayFiles_HeaderClicked(object sender, ColumnClickEventArgs e)
        {
            // Determine if clicked column is already the column that is being sorted.
            if (e.Column == m_columnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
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
                // Set the column number that is to be sorted; default to ascending.
                m_columnSorter.SortColumn = e.Column;
                m_columnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            m_listAssayFiles.Sort();
        }

        private void OnStripBtnNew_Click(object sender, EventArgs e)
        {
            // Points the sorter at the name column; the current sort order is kept.
            m_columnSorter.SortColumn = 0;
            // Clearing the selection first makes the new row the only selected one, so
            // SelectedIndices[0] in ActualizeAssayFileResult and Delete refers to it.
            m_listAssayFiles.SelectedIndices.Clear();
            // While the row's text is empty, Next asks for a name instead of producing a result.
            var newItem = m_listAssayFiles.Items.Add("");
            newItem.SubItems.Add(DateTime.Now.ToString());
            newItem.ListView.LabelEdit = true;
            newItem.BeginEdit();
            newItem.Selected = true;
            newItem.Tag = eFileEditMode.CREATE_FILE;
        }

        private void OnStripBtnDelete_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            if (m_listAssayFiles.SelectedIndices.Count > 0)
            {
                var selectedItem = m_listAssayFiles.Items[m_listAssayFiles.SelectedIndices[0]];
                // Quotes are added only for the dialog texts; the callback receives the plain
                // name.
                string itemText = '\'' + selectedItem.Text + '\'';

                if (MessageBox.Show(this, itemText + " will be deleted permanently!",
                    "Delete " + itemText,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    if (AssayFileDeleted != null)
                    {
                        AssayFileDeleted(selectedItem.Text);
                    }

                    // Removes the row at the same first selected index that was read before the
                    // dialog opened.
                    m_listAssayFiles.Items.RemoveAt(m_listAssayFiles.SelectedIndices[0]);
                }
            }
            else
            {
                MessageBox.Show(this, "Please select Assay to delete", "Select Assay",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
        }

        private void OnStripBtnCopy_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            m_columnSorter.SortColumn = 0;

            if (m_listAssayFiles.SelectedIndices.Count > 0)
            {
                var selectedItem = m_listAssayFiles.Items[m_listAssayFiles.SelectedIndices[0]];

                // The dialog gets the source name and every name currently in the list, unsaved
                // new rows included.
                var copyDialog = new TeachIn.DialogForms.DlgFileCopy("Assay File Copy", selectedItem.Text,
                    (from ListViewItem item in m_listAssayFiles.Items select item.Text));

                if (copyDialog.ShowDialog() == DialogResult.OK && AssayCopied != null)
                {
                    // Only the names are reported; the list is not refreshed here, so the copy
                    // appears only once the list is filled again.
                    AssayCopied(selectedItem.Text, copyDialog.NewFileName);
                }
            }
            else
            {
                MessageBox.Show(this, "Please select Assay to copy", "Select Assay",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
        }
        #endregion

        #endregion

    }
}
