/*
 * Shows a SystemConfig in a property grid that edits that object directly, so changes reach it as
 * they are made. Save finishes the mode with no result and Cancel aborts it; neither copies nor
 * reverts the values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.SVReader.UserControls;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.GlobalSettings
{
    /// <summary>
    /// Wizard page with the program's settings in a property grid; accept (save) finishes, cancel
    /// aborts.
    /// </summary>
    public class SVGlobalSettingsGUI : WizardBaseForm
    {
        private GroupBox m_grpSettings;
        private PropertyGrid m_propertyGrid;

        public SVGlobalSettingsGUI()
        {
            InitializeComponent();
        }

        public void ShowSettings(SystemConfig config)
        {
            m_propertyGrid.SelectedObject = config;
        }

        private void OnBtnAccept_Click(object sender, EventArgs e)
        {
            OnFinished(new ModeFinishedEventArgs(null, eModeNextStep.FINISHED));
        }

        private void OnBtnCancel_Click(object sender, EventArgs e)
        {
            OnAborted(new ModeAbortedEventArgs());
        }

        /// <summary>
        /// Hides the base page's back and next buttons and wires accept and cancel to the handlers
        /// above.
        /// </summary>
        private void InitializeComponent()
        {
            m_grpSettings = new GroupBox();
            m_propertyGrid = new PropertyGrid();
            m_grpSettings.SuspendLayout();
            SuspendLayout();
            m_btnBack.Visible = false;
            m_btnNext.Visible = false;
            m_btnAccept.Visible = true;
            m_btnAccept.Text = "Save";
            m_btnAccept.Click += OnBtnAccept_Click;
            m_btnCancel.Text = "Cancel";
            m_btnCancel.Click += OnBtnCancel_Click;
            m_grpSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_grpSettings.Controls.Add(m_propertyGrid);
            m_grpSettings.Location = new Point(9, 3);
            m_grpSettings.Name = "m_grpSettings";
            m_grpSettings.Size = new Size(780, 524);
            m_grpSettings.Text = "Global settings";
            m_propertyGrid.Dock = DockStyle.Fill;
            m_propertyGrid.Name = "m_propertyGrid";
            m_propertyGrid.ToolbarVisible = false;
            Controls.Add(m_grpSettings);
            Name = "SVGlobalSettingsGUI";
            m_grpSettings.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
