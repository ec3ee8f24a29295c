/*
 * Drives an ImportStart through its steps from one wizard page. ShowStep derives every visible
 * control and caption from the import's Step, so the page keeps no step of its own and redraws
 * after each button. Next calls ReadFile on the first step or Import on the second. A thrown
 * exception becomes a red message and leaves the step unchanged, because ImportStart moves Step
 * forward only at the end of a successful call. Back returns to the file step; Accept and Cancel
 * raise the base form's finished and aborted events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.SVReader.UserControls;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.Import
{
    /// <summary>
    /// Wizard pages of the GAL import: the file (NONE), the parameters (GAL_PARAMETER) and the
    /// created assay (FINISHED). Next reads the file or imports, back returns to the file, accept
    /// ends the import, cancel aborts it; errors show on the page.
    /// </summary>
    public class ImportStartGUI : WizardBaseForm
    {
        private ImportStart _import;
        /// <summary>
        /// This is the object ReadFile returned. The grid edits it in place, and Import receives
        /// the same object.
        /// </summary>
        private GalImportParameters _parameters;

        private GroupBox m_grpFile;
        private TextBox m_txtFile;
        private Button m_btnBrowse;
        private PropertyGrid m_propertyGrid;
        private Label m_lblMessage;

        public ImportStartGUI()
        {
            InitializeComponent();
        }

        public void Init(ImportStart import)
        {
            _import = import;
            ShowStep();
        }

        private void ShowStep()
        {
            eImportSteps step = _import.Step;
            // At FINISHED, Accept is the only one of the four wizard buttons left visible, so the
            // page can then only finish.
            m_txtFile.Enabled = m_btnBrowse.Enabled = step == eImportSteps.NONE;
            m_propertyGrid.Visible = step == eImportSteps.GAL_PARAMETER;
            // Clearing the grid outside the parameter step keeps an earlier file's parameters from
            // showing.
            m_propertyGrid.SelectedObject = step == eImportSteps.GAL_PARAMETER ? _parameters : null;
            m_btnBack.Visible = step == eImportSteps.GAL_PARAMETER;
            m_btnNext.Visible = step != eImportSteps.FINISHED;
            m_btnAccept.Visible = step == eImportSteps.FINISHED;
            m_btnCancel.Visible = step != eImportSteps.FINISHED;
            m_grpFile.Text = step == eImportSteps.NONE ? "GAL file" : step == eImportSteps.GAL_PARAMETER ? "GAL import parameters" : "GAL import finished";
        }

        private void ShowMessage(string text, bool error)
        {
            m_lblMessage.ForeColor = error ? Color.DarkRed : Color.MidnightBlue;
            m_lblMessage.Text = text;
        }

        private void OnBtnBrowse_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "GAL files (*.gal)|*.gal|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    m_txtFile.Text = dialog.FileName;
                }
            }
        }

        private void OnBtnNext_Click(object sender, EventArgs e)
        {
            try
            {
                if (_import.Step == eImportSteps.NONE)
                {
                    // An empty or unreadable path throws inside ReadFile and lands in the catch
                    // below, so the user stays on the file step.
                    _parameters = _import.ReadFile(m_txtFile.Text);
                    ShowMessage("", false);
                }
                else
                {
                    var assay = _import.Import(_parameters);
                    ShowMessage(String.Format("The assay '{0}' was created from {1}.", assay.Name, m_txtFile.Text), false);
                }
            }
            catch (Exception ex)
            {
                // ErrorText writes the message of the exception and each inner exception, one per
                // line.
                ShowMessage(ImportStart.ErrorText(ex), true);
            }
            // Runs after success and failure alike, so the buttons always match the import's
            // current Step.
            ShowStep();
        }

        private void OnBtnBack_Click(object sender, EventArgs e)
        {
            // Back resets ImportStart to NONE and drops its parsed data. _parameters stays set,
            // but the grid is cleared until the next ReadFile replaces it.
            _import.Back();
            ShowMessage("", false);
            ShowStep();
        }

        private void OnBtnAccept_Click(object sender, EventArgs e)
        {
            // The import passes no result object on to the mode's finish.
            OnFinished(new ModeFinishedEventArgs(null, eModeNextStep.FINISHED));
        }

        private void OnBtnCancel_Click(object sender, EventArgs e)
        {
            OnAborted(new ModeAbortedEventArgs());
        }

        /// <summary>
        /// The four wizard buttons are not created here; they are inherited from WizardBaseForm,
        /// and only their texts and click handlers are set.
        /// </summary>
        private void InitializeComponent()
        {
            m_grpFile = new GroupBox();
            m_txtFile = new TextBox();
            m_btnBrowse = new Button();
            m_propertyGrid = new PropertyGrid();
            m_lblMessage = new Label();
            m_grpFile.SuspendLayout();
            SuspendLayout();
            m_btnBack.Text = "Back";
            m_btnBack.Click += OnBtnBack_Click;
            m_btnNext.Text = "Next";
            m_btnNext.Click += OnBtnNext_Click;
            m_btnAccept.Text = "Close";
            m_btnAccept.Click += OnBtnAccept_Click;
            m_btnCancel.Text = "Cancel";
            m_btnCancel.Click += OnBtnCancel_Click;
            m_grpFile.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_grpFile.Controls.Add(m_txtFile);
            m_grpFile.Controls.Add(m_btnBrowse);
            m_grpFile.Controls.Add(m_propertyGrid);
            m_grpFile.Controls.Add(m_lblMessage);
            m_grpFile.Location = new Point(9, 3);
            m_grpFile.Name = "m_grpFile";
            m_grpFile.Size = new Size(780, 524);
            m_txtFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_txtFile.Location = new Point(12, 22);
            m_txtFile.Name = "m_txtFile";
            m_txtFile.Size = new Size(660, 20);
            m_btnBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            m_btnBrowse.Location = new Point(680, 20);
            m_btnBrowse.Name = "m_btnBrowse";
            m_btnBrowse.Size = new Size(88, 24);
            m_btnBrowse.Text = "Browse...";
            m_btnBrowse.Click += OnBtnBrowse_Click;
            m_propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_propertyGrid.Location = new Point(12, 54);
            m_propertyGrid.Name = "m_propertyGrid";
            m_propertyGrid.Size = new Size(756, 340);
            m_propertyGrid.ToolbarVisible = false;
            m_lblMessage.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_lblMessage.Location = new Point(12, 404);
            m_lblMessage.Name = "m_lblMessage";
            m_lblMessage.Size = new Size(756, 110);
            Controls.Add(m_grpFile);
            Name = "ImportStartGUI";
            m_grpFile.ResumeLayout(false);
            m_grpFile.PerformLayout();
            ResumeLayout(false);
        }
    }
}
