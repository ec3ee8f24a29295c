using System;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.UserControls;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
    /// <summary>
    /// The rack teach-in wizard: shows the page of the current step above the wizard buttons and
    /// hands the buttons' clicks to that page. Cancel aborts the wizard.
    /// </summary>
    internal class SVRackTeachInGUI : WizardBaseForm
    {
        private readonly Panel _pagePanel;
        private ITeachInModeGUI _page;

        public SVRackTeachInGUI()
        {
            _pagePanel = new Panel
            {
                Location = new Point(0, 0),
                Size = new Size(Width, Height - 65),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            Controls.Add(_pagePanel);
            m_btnBack.Text = "Back";
            m_btnNext.Text = "Next";
            m_btnAccept.Text = "Accept";
            m_btnCancel.Text = "Cancel";
            m_btnBack.Click += (s, e) => { if (_page != null) _page.OnButtonBackClicked(m_btnBack, e); };
            m_btnNext.Click += (s, e) => { if (_page != null) _page.OnButtonNextClicked(m_btnNext, e); };
            m_btnAccept.Click += (s, e) => { if (_page != null) _page.OnButtonAcceptClicked(m_btnAccept, e); };
            m_btnCancel.Click += (s, e) =>
            {
                if (_page != null) _page.OnButtonCancelClicked(m_btnCancel, e);
                OnAborted(new ModeAbortedEventArgs());
            };
        }

        /// <summary>
        /// Replaces the shown page (the old one is de-initialised and disposed) and sets which
        /// buttons the step offers.
        /// </summary>
        public T ShowPage<T>(bool back, bool next, bool accept) where T : Control, ITeachInModeGUI, new()
        {
            RemovePage();
            var page = new T { Dock = DockStyle.Fill };
            _page = page;
            _page.BackButtonEnabledChanged += BackButtonEnabledChanged;
            _page.NextButtonEnabledChanged += NextButtonEnabledChanged;
            _page.AcceptButtonEnabledChanged += AcceptButtonEnabledChanged;
            _pagePanel.Controls.Add(page);
            BackButton(back);
            NextButton(next);
            AcceptButton(accept);
            m_btnAccept.Visible = accept;
            return page;
        }

        public void RemovePage()
        {
            if (_page == null)
            {
                return;
            }
            var old = (Control)_page;
            _page.BackButtonEnabledChanged -= BackButtonEnabledChanged;
            _page.NextButtonEnabledChanged -= NextButtonEnabledChanged;
            _page.AcceptButtonEnabledChanged -= AcceptButtonEnabledChanged;
            _page.DeInit();
            _page = null;
            _pagePanel.Controls.Remove(old);
            old.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemovePage();
            }
            base.Dispose(disposing);
        }
    }
}
