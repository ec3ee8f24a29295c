/*
 * Fills a list with the subfolders of a results folder, newest first, and lets the user pick one
 * of them. OnViewConfigStarted must run first to fill the list; until then the list is empty and
 * View stays disabled. Choosing raises ScanJobChosen, and the listener reads SelectedScanJob for
 * the folder name; Back raises Finished with the BACK step instead.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.View
{
    /// <summary>
    /// Lists the stored scan jobs (the folders of the results folder, newest first) to choose one
    /// to view.
    /// </summary>
    public class SVViewConfigGUI : UserControl
    {
        private Label m_lblTitle;
        private ListView m_lstScanJobs;
        private ColumnHeader m_colScanJob;
        private ColumnHeader m_colDate;
        private Button m_btnView;
        private Button m_btnBack;

        /// <summary>
        /// The user chose the selected scan job (View button or double click).
        /// </summary>
        public event EventHandler ScanJobChosen;

        /// <summary>
        /// The user left the choice (Back).
        /// </summary>
        public event EventHandler<ModeFinishedEventArgs> Finished;

        public SVViewConfigGUI()
        {
            InitializeComponent();
        }

        public string SelectedScanJob
        {
            // MultiSelect is off, so at most one item is selected; its text is the bare folder
            // name, not a path, and null means nothing is selected.
            get { return m_lstScanJobs.SelectedItems.Count > 0 ? m_lstScanJobs.SelectedItems[0].Text : null; }
        }

        /// <summary>
        /// Called on the GUI thread when the run starts; fills the list from the results folder.
        /// </summary>
        public void OnViewConfigStarted(string resultsDestPath)
        {
            m_lstScanJobs.BeginUpdate();
            m_lstScanJobs.Items.Clear();
            var resultsDir = new DirectoryInfo(resultsDestPath);
            // A results folder that does not exist leaves the list empty and View disabled rather
            // than throwing.
            if (resultsDir.Exists)
            {
                // Sorted by last write time, descending, so the newest job comes first and is the
                // one preselected below.
                foreach (var dir in resultsDir.GetDirectories().OrderByDescending(d => d.LastWriteTime))
                {
                    var item = m_lstScanJobs.Items.Add(dir.Name);
                    item.SubItems.Add(dir.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }
            m_lstScanJobs.EndUpdate();
            if (m_lstScanJobs.Items.Count > 0)
            {
                m_lstScanJobs.Items[0].Selected = true;
            }
            // Set directly as well as in the selection handler, so an empty list leaves View
            // disabled.
            m_btnView.Enabled = m_lstScanJobs.SelectedItems.Count > 0;
        }

        private void OnBtnView_Click(object sender, EventArgs e)
        {
            // Double clicks on the list come here too; with nothing selected they are ignored.
            if (SelectedScanJob == null)
            {
                return;
            }
            // The choice is made once; the controller replaces this page by the view.
            m_btnView.Enabled = false;
            m_lstScanJobs.Enabled = false;
            if (ScanJobChosen != null) ScanJobChosen(this, EventArgs.Empty);
        }

        private void OnBtnBack_Click(object sender, EventArgs e)
        {
            if (Finished != null) Finished(this, new ModeFinishedEventArgs(null, eModeNextStep.BACK));
        }

        private void OnLstScanJobs_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_btnView.Enabled = m_lstScanJobs.SelectedItems.Count > 0;
        }

        private void InitializeComponent()
        {
            m_lblTitle = new Label();
            m_lstScanJobs = new ListView();
            m_colScanJob = new ColumnHeader();
            m_colDate = new ColumnHeader();
            m_btnView = new Button();
            m_btnBack = new Button();
            SuspendLayout();
            // 
            // m_lblTitle
            // 
            m_lblTitle.AutoSize = true;
            m_lblTitle.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
            m_lblTitle.ForeColor = Color.MidnightBlue;
            m_lblTitle.Location = new Point(12, 12);
            m_lblTitle.Name = "m_lblTitle";
            m_lblTitle.Text = "View: choose a scan job";
            // 
            // m_lstScanJobs
            // 
            m_lstScanJobs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_lstScanJobs.Columns.AddRange(new[] { m_colScanJob, m_colDate });
            m_lstScanJobs.FullRowSelect = true;
            m_lstScanJobs.HideSelection = false;
            m_lstScanJobs.Location = new Point(12, 44);
            m_lstScanJobs.MultiSelect = false;
            m_lstScanJobs.Name = "m_lstScanJobs";
            m_lstScanJobs.Size = new Size(640, 494);
            m_lstScanJobs.TabIndex = 0;
            m_lstScanJobs.View = System.Windows.Forms.View.Details;
            m_lstScanJobs.SelectedIndexChanged += OnLstScanJobs_SelectedIndexChanged;
            m_lstScanJobs.DoubleClick += OnBtnView_Click;
            m_colScanJob.Text = "Scanjob ID";
            m_colScanJob.Width = 380;
            m_colDate.Text = "Date";
            m_colDate.Width = 200;
            // 
            // m_btnView
            // 
            m_btnView.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            m_btnView.Enabled = false;
            m_btnView.ForeColor = Color.MidnightBlue;
            m_btnView.Location = new Point(666, 44);
            m_btnView.Name = "m_btnView";
            m_btnView.Size = new Size(114, 41);
            m_btnView.TabIndex = 1;
            m_btnView.Text = "View";
            m_btnView.UseVisualStyleBackColor = true;
            m_btnView.Click += OnBtnView_Click;
            // 
            // m_btnBack
            // 
            m_btnBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_btnBack.ForeColor = Color.MidnightBlue;
            m_btnBack.Location = new Point(666, 497);
            m_btnBack.Name = "m_btnBack";
            m_btnBack.Size = new Size(114, 41);
            m_btnBack.TabIndex = 2;
            m_btnBack.Text = "Back";
            m_btnBack.UseVisualStyleBackColor = true;
            m_btnBack.Click += OnBtnBack_Click;
            // 
            // SVViewConfigGUI
            // 
            Controls.Add(m_lblTitle);
            Controls.Add(m_lstScanJobs);
            Controls.Add(m_btnView);
            Controls.Add(m_btnBack);
            Name = "SVViewConfigGUI";
            Size = new Size(792, 550);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
