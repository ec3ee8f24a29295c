/*
 * Shows one plug-in configuration at a time in a property grid, picked from a drop-down that Init
 * fills from the experiment configuration's plug-in configs. The grid edits those config objects
 * directly, and nothing is written until Save, which the change-teach-in-mode handler calls. Back,
 * Next and Accept raise Finished with no result, so this step's changes travel only through the
 * experiment configuration.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CYVELIA.AR.PlugIn;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.Workbook
{
    /// <summary>
    /// Teach-in step WORKBOOK_ANALYSIS: the settings of the workbook plug-ins (found by MEF with
    /// the assay's configuration) for this assay, one property grid per plug-in chosen in the
    /// list. Save writes them with the assay configuration.
    /// </summary>
    internal class WorkbookAnalysisGUI : UserControl, ITeachInModeGUI, IRunGui
    {
        /// <summary>
        /// Of these events, this class raises only Finished.
        /// </summary>
        public event EventHandler<ButtonEnabledEventArgs> BackButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs> NextButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs> AcceptButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs> CancelButtonEnabledChanged;
        public event EventHandler<TeachInModeEventArgs> TeachInModeButtonChanged;
        public event EventHandler<ModeFinishedEventArgs> Finished;

        /// <summary>
        /// Set by Init; Save depends on it.
        /// </summary>
        private SVExperimentConfig _experimentConfig;
        private Label _lblTitle;
        private ComboBox _cboPlugins;
        private PropertyGrid _propGridPlugin;

        public WorkbookAnalysisGUI()
        {
            InitializeComponent();
        }

        public void Init(SVExperimentConfig experimentConfig)
        {
            _experimentConfig = experimentConfig;
            // The list is cleared first so that a repeated Init does not add duplicate entries.
            _cboPlugins.Items.Clear();
            // A null PluginConfigs counts as no plug-ins; with no DisplayMember set, the drop-down
            // shows each config's ToString.
            foreach (IPluginConfig config in experimentConfig.PluginConfigs ?? Enumerable.Empty<IPluginConfig>())
            {
                _cboPlugins.Items.Add(config);
            }
            if (_cboPlugins.Items.Count > 0)
            {
                // Setting the index raises SelectedIndexChanged, which fills the grid; with no
                // items the grid stays empty and the title changes instead.
                _cboPlugins.SelectedIndex = 0;
            }
            else
            {
                _lblTitle.Text = "No workbook analysis plug-in is installed.";
            }
        }

        /// <summary>
        /// Writes the plug-in settings with the assay configuration.
        /// </summary>
        public void Save()
        {
            _experimentConfig.Save();
        }

        public void DeInit()
        {
        }

        public void OnButtonBackClicked(object sender, EventArgs e)
        {
            Finish(eModeNextStep.BACK);
        }

        public void OnButtonNextClicked(object sender, EventArgs e)
        {
            // Next and Accept do not save; they only report the next step.
            Finish(eModeNextStep.NEXT);
        }

        public void OnButtonAcceptClicked(object sender, EventArgs e)
        {
            Finish(eModeNextStep.FINISHED);
        }

        public void OnButtonCancelClicked(object sender, EventArgs e)
        {
        }

        public void OnChangeTeachInModeClicked(object sender, EventArgs e)
        {
            // In this class, this is the only caller of Save.
            Save();
        }

        private void Finish(eModeNextStep nextStep)
        {
            var handler = Finished;
            if (handler != null) handler(this, new ModeFinishedEventArgs(null, nextStep));
        }

        private void OnCboPlugins_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is the config object itself, so grid edits go straight into it.
            _propGridPlugin.SelectedObject = _cboPlugins.SelectedItem;
            _propGridPlugin.ExpandAllGridItems();
        }

        private void InitializeComponent()
        {
            _lblTitle = new Label();
            _cboPlugins = new ComboBox();
            _propGridPlugin = new PropertyGrid();
            SuspendLayout();
            // 
            // _lblTitle
            // 
            _lblTitle.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            _lblTitle.Location = new Point(8, 8);
            _lblTitle.Size = new Size(500, 20);
            _lblTitle.Name = "_lblTitle";
            _lblTitle.Text = "Workbook analysis";
            // 
            // _cboPlugins
            // 
            _cboPlugins.DropDownStyle = ComboBoxStyle.DropDownList;
            _cboPlugins.Location = new Point(8, 32);
            _cboPlugins.Name = "_cboPlugins";
            _cboPlugins.Size = new Size(400, 21);
            _cboPlugins.SelectedIndexChanged += OnCboPlugins_SelectedIndexChanged;
            // 
            // _propGridPlugin
            // 
            _propGridPlugin.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _propGridPlugin.Location = new Point(8, 60);
            _propGridPlugin.Name = "_propGridPlugin";
            _propGridPlugin.Size = new Size(744, 412);
            _propGridPlugin.ToolbarVisible = false;
            // 
            // WorkbookAnalysisGUI
            // 
            Controls.Add(_lblTitle);
            Controls.Add(_cboPlugins);
            Controls.Add(_propGridPlugin);
            Name = "WorkbookAnalysisGUI";
            Size = new Size(760, 480);
            ResumeLayout(false);
        }
    }
}
