#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Forms;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Properties;
using CYVELIA.SVReader.Utils.Mode;

#endregion

namespace CYVELIA.SVReader.UserControls
{
    /// <summary>
    /// Base form for all wizards
    /// </summary>
    public class WizardBaseForm : UserControl
    {
        #region Events

        /// <summary>
        /// Return an event if the mode was aborted (button "abort")
        /// </summary>
        public event EventHandler<ModeAbortedEventArgs> Aborted;

        /// <summary>
        /// Return an event if the mode was finished (button "accept")
        /// </summary>
        public event EventHandler<ModeFinishedEventArgs> Finished;

        #endregion

        #region Constructors
        /// <summary>
        /// Parameterless constructor
        /// </summary>
        protected WizardBaseForm()
        {
            // The constructor is protected, so only derived wizards build the button panel.
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Enables the next button
        /// </summary>
        /// <param name="enable"> if set to <c>true</c> [enable]. </param>
        public void NextButton(bool enable)
        {
            // Windows Forms controls must be changed on the UI thread. Nothing here marshals the
            // call, so callers on other threads have to use Invoke.
            m_btnNext.Enabled = enable;
        }

        /// <summary>
        /// Enables the back button
        /// </summary>
        /// <param name="enable"> if set to <c>true</c> [enable]. </param>
        public void BackButton(bool enable)
        {
            m_btnBack.Enabled = enable;
        }

        /// <summary>
        /// Enables the accept button
        /// </summary>
        /// <param name="enable"> if set to <c>true</c> [enable]. </param>
        public void AcceptButton(bool enable)
        {
            // Only Enabled changes here. The accept button starts with Visible false, so a wizard
            // must also make it visible for it to appear.
            m_btnAccept.Enabled = enable;
        }
        
        /// <summary>
        /// Enables the cancel button
        /// </summary>
        /// <param name="enable"></param>
        public void CancelButton(bool enable)
        {
            m_btnCancel.Enabled = enable;
        }

        /// <summary>
        /// Handles the EnabledChanged event of the nextButton control.
        /// Enables the next button, if the event was raised
        /// </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> The <see cref="CYVELIA.SVReader.Interfaces.ButtonEnabledEventArgs" /> instance containing the event data. </param>
        protected void NextButtonEnabledChanged(object sender, ButtonEnabledEventArgs e)
        {
            // Lets a wizard step's ButtonEnabledEventArgs event be wired straight to the button
            // state.
            NextButton(e.Enabled);
        }

        /// <summary>
        /// Handles the EnabledChanged event of the BackButton control.
        /// Enables the back button, if the event was raised
        /// </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> The <see cref="CYVELIA.SVReader.Interfaces.ButtonEnabledEventArgs" /> instance containing the event data. </param>
        protected void BackButtonEnabledChanged(object sender, ButtonEnabledEventArgs e)
        {
            BackButton(e.Enabled);
        }

        /// <summary>
        /// Handles the EnabledChanged event of the AcceptButton control.
        /// Enables the accept button, if the event was raised
        /// </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> The <see cref="CYVELIA.SVReader.Interfaces.ButtonEnabledEventArgs" /> instance containing the event data. </param>
        protected void AcceptButtonEnabledChanged(object sender, ButtonEnabledEventArgs e)
        {
            AcceptButton(e.Enabled);
        }

        #endregion

        #region Dispatcher Methods

        /// <summary>
        /// Raises the <see cref="E:Aborted"/> event.
        /// </summary>
        /// <param name="e">The <see cref="CYVELIA.SVReader.Utils.Mode.ModeAbortedEventArgs" /> instance containing the event data.</param>
        protected void OnAborted(ModeAbortedEventArgs e)
        {
            // Copying the delegate first means a subscriber removing itself between the null check
            // and the call cannot cause a NullReferenceException. Handlers run synchronously on
            // the calling thread.
            EventHandler<ModeAbortedEventArgs> handler = Aborted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:Finished"/> event.
        /// </summary>
        /// <param name="e">The <see cref="CYVELIA.SVReader.Utils.Mode.ModeFinishedEventArgs" /> instance containing the event data.</param>
        protected void OnFinished(ModeFinishedEventArgs e)
        {
            // Same local copy as OnAborted. With no subscribers nothing happens.
            EventHandler<ModeFinishedEventArgs> handler = Finished;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"><c>true</c> if managed resources should be disposed; otherwise, <c>false</c>.</param>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so it is usually null. The
            // buttons are disposed by base.Dispose through the Controls collection.
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Vom Designer generiert
        private IContainer components;
        private Panel m_panCtrlButons;
        private Label label1;
        /// <summary>
        /// The buttons are protected so derived wizards can attach Click handlers and change text
        /// or visibility.
        /// </summary>
        protected Button m_btnBack;
        protected Button m_btnCancel;
        protected Button m_btnNext;
        protected Button m_btnAccept;

        #region Allgemeine Methoden
        #region InitializeComponent
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            m_panCtrlButons = new Panel();
            m_btnAccept = new Button();
            m_btnBack = new Button();
            m_btnCancel = new Button();
            m_btnNext = new Button();
            label1 = new Label();
            m_panCtrlButons.SuspendLayout();
            SuspendLayout();
            // 
            // m_panCtrlButons
            // 
            m_panCtrlButons.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_panCtrlButons.Controls.Add(m_btnAccept);
            m_panCtrlButons.Controls.Add(m_btnBack);
            m_panCtrlButons.Controls.Add(m_btnCancel);
            m_panCtrlButons.Controls.Add(m_btnNext);
            m_panCtrlButons.Controls.Add(label1);
            m_panCtrlButons.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ));
            m_panCtrlButons.Location = new System.Drawing.Point(3, 533);
            m_panCtrlButons.Name = "m_panCtrlButons";
            m_panCtrlButons.Size = new System.Drawing.Size(791, 62);
            m_panCtrlButons.TabIndex = 1;
            // 
            // m_btnAccept
            // 
            m_btnAccept.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_btnAccept.Image = Resources.Accept_32x321;
            m_btnAccept.Location = new System.Drawing.Point(135, 15);
            m_btnAccept.Name = "m_btnAccept";
            m_btnAccept.Size = new System.Drawing.Size(88, 41);
            m_btnAccept.TabIndex = 4;
            m_btnAccept.TextImageRelation = TextImageRelation.ImageBeforeText;
            m_btnAccept.UseVisualStyleBackColor = true;
            m_btnAccept.Visible = false;
            // 
            // m_btnBack
            // 
            m_btnBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_btnBack.Image = Resources.button_blue_back_32x32;
            m_btnBack.Location = new System.Drawing.Point(565, 15);
            m_btnBack.Name = "m_btnBack";
            m_btnBack.Size = new System.Drawing.Size(88, 41);
            m_btnBack.TabIndex = 2;
            m_btnBack.TextImageRelation = TextImageRelation.ImageBeforeText;
            m_btnBack.UseVisualStyleBackColor = true;
            // 
            // m_btnCancel
            // 
            m_btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_btnCancel.Image = Resources.close_32x32;
            m_btnCancel.Location = new System.Drawing.Point(28, 15);
            m_btnCancel.Name = "m_btnCancel";
            m_btnCancel.Size = new System.Drawing.Size(88, 41);
            m_btnCancel.TabIndex = 3;
            m_btnCancel.TextImageRelation = TextImageRelation.ImageBeforeText;
            m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_btnNext
            // 
            m_btnNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_btnNext.Image = Resources.button_blue_next_32x32;
            m_btnNext.Location = new System.Drawing.Point(672, 15);
            m_btnNext.Name = "m_btnNext";
            m_btnNext.Size = new System.Drawing.Size(88, 41);
            m_btnNext.TabIndex = 1;
            m_btnNext.TextImageRelation = TextImageRelation.ImageBeforeText;
            m_btnNext.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label1.BackColor = System.Drawing.SystemColors.ActiveCaption;
            label1.Location = new System.Drawing.Point(3, 3);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(782, 5);
            label1.TabIndex = 0;
            // 
            // BaseForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_panCtrlButons);
            Name = "BaseForm";
            Size = new System.Drawing.Size(798, 598);
            m_panCtrlButons.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion InitializeComponent
        #endregion Allgemeine Methoden
        #endregion Vom Designer generiert
    }
}
