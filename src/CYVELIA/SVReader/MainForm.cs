/*
 * Hosts the reader GUI control in a borderless window and ties its lifetime to the IReader's
 * startup and shutdown events. Closing works in two phases. The first close request stops the
 * controller, cancels the close and asks the reader to deinitialize. When the reader reports
 * completion, the handler moves onto the UI thread, sets the shutdown flag, unsubscribes, closes
 * the reader and calls Close again, which now passes. Startup completion closes the splash screen,
 * enables the GUI and unsubscribes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CYVELIA.SVReader.Controller;
using CYVELIA.SVReader.UserControls;
using CYVELIA.SVReader.Utils;

namespace CYVELIA.SVReader
{
    /// <summary>
    /// The main form.
    /// </summary>
    public sealed class MainForm : Form
    {
        #region Members

        /// <summary>
        /// May be null; then closing is not deferred, and no startup or shutdown callbacks arrive.
        /// </summary>
        private readonly IReader m_reader;

        private readonly AppController m_appController;

        /// <summary>
        /// Set only on the UI thread in OnShutdownCompleted; once true, FormClosing lets the close
        /// proceed without another shutdown round.
        /// </summary>
        private bool m_shutdownFinished;

        private IContainer components;

        private SVCAReaderGUI m_ReaderGUI;

        #endregion Members


        #region Constructors

        /// <summary>
        /// Constructor of MainForm.
        /// </summary>
        /// <param name="reader">The IReader instance.</param>
        /// <param name="appController">The AppController instance.</param>
        public MainForm(IReader reader, AppController appController)
        {
            m_reader = reader;
            m_appController = appController;

            if (m_reader != null)
            {
                // These events may fire on another thread, so both handlers marshal themselves
                // onto the UI thread.
                m_reader.OnShutdownCompleted += OnShutdownCompleted;
                m_reader.OnInitDoneEx += OnStartupFinished;
            }

            InitializeComponent();
        }

        #endregion Constructors
        
        #region Events

        /// <summary>
        /// Main form is closing.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (m_shutdownFinished == false)
                {
                    m_appController.Stop(1000);
                    if (m_reader != null)
                    {
                        // Keeps the form open until the reader reports shutdown;
                        // OnShutdownCompleted then closes it again.
                        e.Cancel = true;
                        m_reader.DeInit(false);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Exception");
                // The exception is shown and then rethrown, so it still propagates out of the
                // closing event.
                throw;
            }
        }

        /// <summary>
        /// Invoked when the reader shutdown already finished.
        /// </summary>
        private void OnShutdownCompleted()
        {
            if (InvokeRequired)
            {
                // Invoke blocks until the UI thread runs the handler; if the form is already
                // disposed, the exception is ignored and nothing else happens.
                try
                {
                    // Callback from other thread.
                    Invoke(new ShutdownCompletedHandler(OnShutdownCompleted));
                }
                catch (ObjectDisposedException)
                {
                    // Sometimes try to invoke another thread disposed application object.
                }
            }
            else
            {
                // Executed on views thread.
                m_appController.Stop(1000);

                // Must be set before Close below, otherwise FormClosing would cancel again and
                // start another deinitialization.
                m_shutdownFinished = true;

                if (m_reader != null)
                {
                    // Unsubscribing prevents a later completion event from reaching this closed
                    // form.
                    m_reader.OnShutdownCompleted -= OnShutdownCompleted;
                   
                    m_reader.Close();
                }

                Close();
            }
        }

        /// <summary>
        /// Invoked when the reader startup already finished.
        /// </summary>
        private void OnStartupFinished(Exception err)
        {
            if (InvokeRequired)
            {
                // Callback from other thread.
                Invoke(new StartupFinishedHandlerEx(OnStartupFinished), err);
            }
            else
            {
                // The splash screen is closed both here and in Load, whichever runs first.
                Splasher.Close();

                if (m_ReaderGUI != null)
                {
                    // Enable GUI.
                    m_ReaderGUI.EnableGUI(true);
                }

                // The reader is not null here, because this handler is only subscribed when a
                // reader was given.
                m_reader.OnInitDoneEx -= OnStartupFinished;
            }
        }
        
        /// <summary>
        /// Main form is loaded.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            Splasher.Close();
            // The designer starts the window minimized, so activating it gives it focus once it is
            // loaded.
            Activate();
        }

        #endregion Events

        #region Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(MainForm));
            m_ReaderGUI = new SVCAReaderGUI();
            SuspendLayout();
            // 
            // m_ReaderGUI
            // 
            m_ReaderGUI.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_ReaderGUI.BackColor = SystemColors.Control;
            m_ReaderGUI.Location = new Point(2, 2);
            m_ReaderGUI.Name = "m_ReaderGUI";
            m_ReaderGUI.Size = new Size(798, 597);
            m_ReaderGUI.TabIndex = 0;
            // 
            // MainForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 600);
            Controls.Add(m_ReaderGUI);
            FormBorderStyle = FormBorderStyle.None;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "MainForm";
            StartPosition = FormStartPosition.CenterScreen;
            WindowState = FormWindowState.Minimized;
            MinimumSize = new Size(800, 600);
            FormClosing += MainForm_FormClosing;
            Load += MainForm_Load;
            ResumeLayout(false);
        }

        #endregion Designer
    }
}
