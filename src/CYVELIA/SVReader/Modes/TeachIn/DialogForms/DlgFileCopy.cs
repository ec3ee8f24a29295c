/*
 * A dialog that proposes a free name for a copy and checks the name the user types before it
 * closes with OK. The constructor turns the taken names into a case-insensitive set and picks the
 * first default name not in it. The OK handler checks the trimmed text, and the caller reads
 * NewFileName after ShowDialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CYVELIA.SVReader.Modes.TeachIn.DialogForms
{
    /// <summary>
    /// Asks for the name of a copy of a file (assay, rack). OK is taken only for a name that is
    /// not empty, holds no character a file name cannot hold, and is none of the names taken.
    /// </summary>
    internal class DlgFileCopy : Form
    {
        private readonly HashSet<string> _takenNames;
        private Label _lblSource;
        private TextBox _txtNewName;
        private Button _btnOk;
        private Button _btnCancel;

        public DlgFileCopy(string title, string existingFileName, IEnumerable<string> takenNames)
        {
            // The comparison ignores case, so "Assay" and "assay" count as the same name.
            _takenNames = new HashSet<string>(takenNames, StringComparer.OrdinalIgnoreCase);
            InitializeComponent();
            Text = title;
            _lblSource.Text = string.Format("Copy '{0}' to:", existingFileName);

            string name = "Copy of " + existingFileName;
            // If "Copy of A" and "Copy (2) of A" are both taken, the proposal becomes "Copy (3) of
            // A".
            for (int i = 2; _takenNames.Contains(name); i++)
            {
                name = string.Format("Copy ({0}) of {1}", i, existingFileName);
            }
            _txtNewName.Text = name;
        }

        /// <summary>
        /// The name the user gave the copy (valid after OK).
        /// </summary>
        public string NewFileName
        {
            // Trimmed, so surrounding spaces are dropped and validation sees the same value the
            // caller gets.
            get { return _txtNewName.Text.Trim(); }
        }

        private void OnBtnOk_Click(object sender, EventArgs e)
        {
            string name = NewFileName;
            string error = null;
            // The checks run in order and the first failure wins: empty name, then a character
            // from the platform's invalid list or the fixed set, then a clash with a taken name.
            if (name.Length == 0)
            {
                error = "Please enter a name.";
            }
            else if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Any(c => "\\/:*?\"<>|".IndexOf(c) >= 0))
            {
                error = "The name holds characters that a file name cannot hold.";
            }
            else if (_takenNames.Contains(name))
            {
                error = "A file with the given name already exists.";
            }

            if (error != null)
            {
                // On error the dialog stays open and focus returns to the name box.
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                _txtNewName.Focus();
                return;
            }
            // The OK button has no DialogResult of its own, so the dialog closes only here, after
            // the checks; pressing Enter also comes here through AcceptButton.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            _lblSource = new Label();
            _txtNewName = new TextBox();
            _btnOk = new Button();
            _btnCancel = new Button();
            SuspendLayout();
            // 
            // _lblSource
            // 
            _lblSource.AutoEllipsis = true;
            _lblSource.Location = new Point(12, 15);
            _lblSource.Name = "_lblSource";
            _lblSource.Size = new Size(360, 20);
            // 
            // _txtNewName
            // 
            _txtNewName.Location = new Point(12, 40);
            _txtNewName.Name = "_txtNewName";
            _txtNewName.Size = new Size(360, 20);
            _txtNewName.TabIndex = 0;
            // 
            // _btnOk
            // 
            _btnOk.Location = new Point(216, 75);
            _btnOk.Name = "_btnOk";
            _btnOk.Size = new Size(75, 25);
            _btnOk.TabIndex = 1;
            _btnOk.Text = "OK";
            _btnOk.Click += OnBtnOk_Click;
            // 
            // _btnCancel
            // 
            _btnCancel.DialogResult = DialogResult.Cancel;
            _btnCancel.Location = new Point(297, 75);
            _btnCancel.Name = "_btnCancel";
            _btnCancel.Size = new Size(75, 25);
            _btnCancel.TabIndex = 2;
            _btnCancel.Text = "Cancel";
            // 
            // DlgFileCopy
            // 
            AcceptButton = _btnOk;
            CancelButton = _btnCancel;
            ClientSize = new Size(384, 112);
            Controls.Add(_lblSource);
            Controls.Add(_txtNewName);
            Controls.Add(_btnOk);
            Controls.Add(_btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DlgFileCopy";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
