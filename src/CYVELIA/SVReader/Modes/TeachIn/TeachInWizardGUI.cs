using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn;
using CYVELIA.SVReader.UserControls;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.TeachIn
{
    /// <summary>
    /// The host of a teach-in run: shows one ITeachInModeGUI page at a time above the wizard
    /// buttons, routes Back, Next, Accept and Cancel to the page, and sets the buttons as the page
    /// asks. The optional step buttons on top jump to another step (after the page's
    /// OnChangeTeachInModeClicked). The page's Finished is handed on as the wizard's Finished, the
    /// Cancel button as the wizard's Aborted; the run decides what follows.
    /// </summary>
    internal class TeachInWizardGUI : WizardBaseForm
    {
        private readonly Panel _pnlPage;
        private readonly FlowLayoutPanel _pnlSteps;
        private readonly Dictionary<TeachInSteps, Button> _stepButtons = new Dictionary<TeachInSteps, Button>();
        private ITeachInModeGUI _page;

        /// <summary>
        /// The user chose another step with the step buttons.
        /// </summary>
        public event EventHandler<TeachInModeEventArgs> StepSelected;

        public TeachInWizardGUI()
        {
            _pnlSteps = new FlowLayoutPanel
            {
                Location = new Point(3, 3),
                Size = new Size(791, 40),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Name = "_pnlSteps",
                Visible = false
            };
            _pnlPage = new Panel
            {
                Location = new Point(3, 3),
                Size = new Size(791, 527),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Name = "_pnlPage"
            };
            Controls.Add(_pnlSteps);
            Controls.Add(_pnlPage);

            m_btnBack.Text = "Back";
            m_btnNext.Text = "Next";
            m_btnAccept.Text = "Accept";
            m_btnCancel.Text = "Cancel";
            m_btnAccept.Visible = true;
            m_btnBack.Click += (s, e) => { if (_page != null) _page.OnButtonBackClicked(m_btnBack, e); };
            m_btnNext.Click += (s, e) => { if (_page != null) _page.OnButtonNextClicked(m_btnNext, e); };
            m_btnAccept.Click += (s, e) => { if (_page != null) _page.OnButtonAcceptClicked(m_btnAccept, e); };
            m_btnCancel.Click += OnBtnCancel_Click;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // the page fills the room above the wizard buttons (and below the step buttons)
            int top = _pnlSteps.Visible ? _pnlSteps.Bottom + 3 : 3;
            _pnlSteps.Width = ClientSize.Width - 6;
            _pnlPage.SetBounds(3, top, ClientSize.Width - 6, Math.Max(0, m_btnBack.Parent.Top - top - 3));
        }

        /// <summary>
        /// Adds a button that jumps to a step; the buttons appear in the order added.
        /// </summary>
        public void AddStepButton(TeachInSteps step, string text)
        {
            var button = new Button { Text = text, Size = new Size(150, 32), Tag = step, Name = "_btnStep" + step };
            button.Click += OnStepButton_Click;
            _stepButtons[step] = button;
            _pnlSteps.Controls.Add(button);
            _pnlSteps.Visible = true;
            PerformLayout();
        }

        public void SetStepEnabled(TeachInSteps step, bool enabled)
        {
            Button button;
            if (_stepButtons.TryGetValue(step, out button))
            {
                button.Enabled = enabled;
            }
        }

        /// <summary>
        /// Marks the step whose page is shown.
        /// </summary>
        public void SetCurrentStep(TeachInSteps step)
        {
            foreach (var pair in _stepButtons)
            {
                pair.Value.Font = new Font(pair.Value.Font, pair.Key == step ? FontStyle.Bold : FontStyle.Regular);
            }
        }

        /// <summary>
        /// Shows the page (a control implementing ITeachInModeGUI) in place of the one before; the
        /// page before is unhooked and removed, not de-initialised or disposed (its run does
        /// that). All four buttons start enabled.
        /// </summary>
        public void ShowPage(ITeachInModeGUI page)
        {
            RemovePage();
            _page = page;
            NextButton(true);
            BackButton(true);
            AcceptButton(true);
            CancelButton(true);
            if (page == null)
            {
                return;
            }
            page.BackButtonEnabledChanged += BackButtonEnabledChanged;
            page.NextButtonEnabledChanged += NextButtonEnabledChanged;
            page.AcceptButtonEnabledChanged += AcceptButtonEnabledChanged;
            page.CancelButtonEnabledChanged += OnPageCancelButtonEnabledChanged;
            page.TeachInModeButtonChanged += OnPageTeachInModeButtonChanged;
            page.Finished += OnPageFinished;

            var control = (Control)page;
            control.Dock = DockStyle.Fill;
            _pnlPage.Controls.Add(control);
        }

        /// <summary>
        /// Unhooks and removes the page shown.
        /// </summary>
        public void RemovePage()
        {
            if (_page == null)
            {
                return;
            }
            _page.BackButtonEnabledChanged -= BackButtonEnabledChanged;
            _page.NextButtonEnabledChanged -= NextButtonEnabledChanged;
            _page.AcceptButtonEnabledChanged -= AcceptButtonEnabledChanged;
            _page.CancelButtonEnabledChanged -= OnPageCancelButtonEnabledChanged;
            _page.TeachInModeButtonChanged -= OnPageTeachInModeButtonChanged;
            _page.Finished -= OnPageFinished;
            _pnlPage.Controls.Remove((Control)_page);
            _page = null;
        }

        private void OnPageCancelButtonEnabledChanged(object sender, ButtonEnabledEventArgs e)
        {
            CancelButton(e.Enabled);
        }

        private void OnPageTeachInModeButtonChanged(object sender, TeachInModeEventArgs e)
        {
            SetStepEnabled(e.Step, e.Enabled);
        }

        private void OnPageFinished(object sender, ModeFinishedEventArgs e)
        {
            OnFinished(e);
        }

        private void OnBtnCancel_Click(object sender, EventArgs e)
        {
            if (_page != null)
            {
                _page.OnButtonCancelClicked(m_btnCancel, e);
            }
            OnAborted(new ModeAbortedEventArgs());
        }

        private void OnStepButton_Click(object sender, EventArgs e)
        {
            var step = (TeachInSteps)((Button)sender).Tag;
            if (_page != null)
            {
                _page.OnChangeTeachInModeClicked(sender, e);
            }
            var handler = StepSelected;
            if (handler != null) handler(this, new TeachInModeEventArgs(step, true));
        }
    }
}
