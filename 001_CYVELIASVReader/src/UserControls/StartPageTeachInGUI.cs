using System;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.SVReader.Controller;
using CYVELIA.SVReader.Properties;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.UserControls
{
    /// <summary>
    /// The teach-in selection page: assay teach-in, rack teach-in, GAL file import, or back to the
    /// start page. Each button ends the page with a StartPageResult naming the chosen run.
    /// </summary>
    public class StartPageTeachInGUI : UserControl
    {
        public event EventHandler<ModeFinishedEventArgs> OnFinished;

        private Panel m_panSelect;
        private Label m_lblTitle;
        private Button m_btnAssayTeachIn;
        private Button m_btnRackTeachIn;
        private Button m_btnImportGal;
        private Button m_btnBack;

        public StartPageTeachInGUI()
        {
            InitializeComponent();
        }

        private void Finish(eRuns runMode)
        {
            var handler = OnFinished;
            if (handler != null) handler(this, new ModeFinishedEventArgs(new StartPageResult(runMode), eModeNextStep.FINISHED));
        }

        private void OnBtnAssayTeachIn_Click(object sender, EventArgs e)
        {
            Finish(eRuns.ASSAY_TEACHIN_MODE);
        }

        private void OnBtnRackTeachIn_Click(object sender, EventArgs e)
        {
            Finish(eRuns.RACK_TEACHIN_MODE);
        }

        private void OnBtnImportGal_Click(object sender, EventArgs e)
        {
            Finish(eRuns.IMPORT_GAL_FILE);
        }

        private void OnBtnBack_Click(object sender, EventArgs e)
        {
            Finish(eRuns.START_PAGE);
        }

        private static Button CreateButton(string name, string text, Image image, int top, EventHandler click)
        {
            var button = new Button
            {
                Name = name,
                Text = text,
                Image = image,
                ImageAlign = ContentAlignment.MiddleLeft,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                ForeColor = Color.MidnightBlue,
                Location = new Point(300, top),
                Size = new Size(200, 50),
                UseVisualStyleBackColor = true
            };
            button.Click += click;
            return button;
        }

        private void InitializeComponent()
        {
            m_panSelect = new Panel();
            m_lblTitle = new Label();
            m_btnAssayTeachIn = CreateButton("m_btnAssayTeachIn", "Assay", Resources.window_spreadsheet_edit_32x32, 120, OnBtnAssayTeachIn_Click);
            m_btnRackTeachIn = CreateButton("m_btnRackTeachIn", "Rack", Resources.window_spreadsheet_edit_32x32, 190, OnBtnRackTeachIn_Click);
            m_btnImportGal = CreateButton("m_btnImportGal", "GAL File Import", Resources.window_spreadsheet_edit_32x32, 260, OnBtnImportGal_Click);
            m_btnBack = CreateButton("m_btnBack", "Back", Resources.button_blue_back_32x32, 360, OnBtnBack_Click);
            m_panSelect.SuspendLayout();
            SuspendLayout();
            // 
            // m_lblTitle
            // 
            m_lblTitle.Font = new Font("Microsoft Sans Serif", 14F, FontStyle.Bold);
            m_lblTitle.ForeColor = Color.MidnightBlue;
            m_lblTitle.Location = new Point(200, 50);
            m_lblTitle.Size = new Size(400, 40);
            m_lblTitle.Name = "m_lblTitle";
            m_lblTitle.Text = "Setup";
            m_lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_panSelect
            // 
            m_panSelect.Dock = DockStyle.Fill;
            m_panSelect.Controls.Add(m_lblTitle);
            m_panSelect.Controls.Add(m_btnAssayTeachIn);
            m_panSelect.Controls.Add(m_btnRackTeachIn);
            m_panSelect.Controls.Add(m_btnImportGal);
            m_panSelect.Controls.Add(m_btnBack);
            m_panSelect.Name = "m_panSelect";
            // 
            // StartPageTeachInGUI
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_panSelect);
            Name = "StartPageTeachInGUI";
            Size = new Size(800, 600);
            m_panSelect.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
