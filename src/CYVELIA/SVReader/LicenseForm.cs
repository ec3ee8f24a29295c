using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using CYVELIA.Lib.Logging;
using CYVELIA.SVReader.Properties;

namespace CYVELIA.SVReader
{
    /// <summary>
    /// LicenseForm.
    /// </summary>
    internal class LicenseForm : Form
    {
        #region Members

        /// <summary>
        /// Mirrors the check box and reaches the config only through Accept, so ticking the box and
        /// then declining still leaves AutoCloseLicense false.
        /// </summary>
        private bool _autoClose;

        private readonly string _licenseFilePath;

        private readonly AppConfig _appConfig;

        private IContainer components;

        private Label _lblPatent;

        private Button btnOK;

        private Label _lblApplicationName;

        private Label _lblCopyright;

        private Button btnNotAccept;

        private CheckBox checkBox1;

        private Panel _logoPanel;

        private TextBox _txtLicense;

        #endregion Members


        #region Constructors

        /// <summary>
        /// Constructor of LicenseForm.
        /// </summary>
        public LicenseForm(AppConfig appConfig, Image companyLogo, string licenseFilePath)
        {
            InitializeComponent();

            _licenseFilePath = licenseFilePath;
            _appConfig = appConfig;

            // A null logo keeps the background image the designer loads from resources.
            if (companyLogo != null)
            {
                _logoPanel.BackgroundImage = companyLogo;
            }
        }        

        #endregion Constructors


        #region Events

        /// <summary>
        /// Set product label and copyright label.
        /// </summary>
        private void LicenseForm_Load(object sender, EventArgs e)
        {
            try
            {
                _lblApplicationName.Text = _appConfig.ReaderModel;

                _lblPatent.Text = "is a generic reader, independent of the application.  The user is informed that the use of this product ";
                _lblPatent.Text += "in combination with third party intellectual property may have implications according to patent law.  ";
                _lblPatent.Text += "Known examples:  EP 1 467 815 B1, when used with a reaction vessel according to claims 1 to 12.   EP 1 179 180 B2 and ";
                _lblPatent.Text += "US 7,321,829 B2, when used with the claimed diagnostic/quantification method involving metallic precipitation. ";
                _lblPatent.Text += "In such cases, we advise the user to procure the appropriate licensing. ";

                // Empty text means there is nothing to show: a missing file, a read failure
                // (logged as a warning only) or an empty file all leave the text box hidden and
                // the form at its designer size.
                var licenseText = "";
                if (File.Exists(_licenseFilePath))
                {
                    try
                    {
                        using (var streamReader = new StreamReader(_licenseFilePath))
                        {
                            licenseText = streamReader.ReadToEnd();
                        }
                    }
                    catch (Exception ex)
                    {
                        SVLogger.Warning("The file could not be read:", ex);
                    }
                }

                if (licenseText != "")
                {
                    _txtLicense.Text = licenseText;
                    _txtLicense.Visible = true;

                    // With the designer values, a text box height of 240 plus a vertical padding
                    // of 10 (Padding(5) top and bottom) grows the form and its minimum height by
                    // 250, so the minimum goes from 350 to 600.
                    Height += _txtLicense.Height + Padding.Vertical;
                    MinimumSize =
                        new Size(MinimumSize.Width, MinimumSize.Height + _txtLicense.Height + Padding.Vertical);
                    // Moving the form up by half the box height, 120 here, keeps the taller form
                    // roughly where CenterScreen placed it.
                    Location = new Point(Location.X, Location.Y - _txtLicense.Height/2);
                }
                    
                var buildDate = Resources.BuildDate.Trim();

                var format = @"dd.MM.yyyy HH:mm:ss,ff";

                DateTime d;
                if (DateTime.TryParseExact(buildDate, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                {
                    // Only the year of the parsed build date is shown.
                    _lblCopyright.Text = String.Format("(C) {0:yyyy} Valrarix AG", d);
                    SVLogger.Info("Builddate: " + buildDate, null);
                }
            }
            catch (Exception ex)
            {
                // Any other failure during loading is logged and shown to the user, and the form
                // still opens with whatever was set before the failure.
                SVLogger.Error("LicenseForm_Load", ex);
                MessageBox.Show("Error:" + ex.Message + "//" + ex.StackTrace);
            }
        }

        /// <summary>
        /// OK button event - close form.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            _appConfig.AutoCloseLicense = _autoClose;
            // OK lets the caller tell acceptance apart from Abort, which Decline sets.
            DialogResult = DialogResult.OK;

            Close();
        }

        private void btnNotAccept_Click(object sender, EventArgs e)
        {
            // Declining clears the auto-close setting whatever the check box shows.
            _appConfig.AutoCloseLicense = false;
            DialogResult = DialogResult.Abort;

            Close();
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            _autoClose = checkBox1.Checked;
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
            var resources = new ComponentResourceManager(typeof(LicenseForm));
            _lblPatent = new Label();
            btnOK = new Button();
            _lblApplicationName = new Label();
            _lblCopyright = new Label();
            btnNotAccept = new Button();
            checkBox1 = new CheckBox();
            _logoPanel = new Panel();
            _txtLicense = new TextBox();
            SuspendLayout();
            // 
            // _lblPatent
            // 
            _lblPatent.BackColor = SystemColors.Control;
            _lblPatent.BorderStyle = BorderStyle.Fixed3D;
            _lblPatent.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _lblPatent.Location = new Point(12, 141);
            _lblPatent.Name = "_lblPatent";
            _lblPatent.Size = new Size(634, 104);
            _lblPatent.TabIndex = 0;
            _lblPatent.Tag = "";
            _lblPatent.Text = "patents";
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnOK.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnOK.Image = (Image)resources.GetObject("btnOK.Image");
            btnOK.ImageAlign = ContentAlignment.MiddleLeft;
            btnOK.Location = new Point(12, 405);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(161, 44);
            btnOK.TabIndex = 1;
            btnOK.Text = "Accept";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // _lblApplicationName
            // 
            _lblApplicationName.BackColor = SystemColors.Control;
            _lblApplicationName.BorderStyle = BorderStyle.Fixed3D;
            _lblApplicationName.Font = new Font("Microsoft Sans Serif", 20.25F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 0);
            _lblApplicationName.Location = new Point(229, 90);
            _lblApplicationName.Name = "_lblApplicationName";
            _lblApplicationName.Size = new Size(190, 33);
            _lblApplicationName.TabIndex = 2;
            _lblApplicationName.Text = "label 2";
            _lblApplicationName.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // _lblCopyright
            // 
            _lblCopyright.Location = new Point(460, 105);
            _lblCopyright.Name = "_lblCopyright";
            _lblCopyright.Size = new Size(186, 15);
            _lblCopyright.TabIndex = 4;
            _lblCopyright.Text = "(C)2014 Valrarix AG";
            _lblCopyright.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // btnNotAccept
            // 
            btnNotAccept.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnNotAccept.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnNotAccept.Image = (Image)resources.GetObject("btnNotAccept.Image");
            btnNotAccept.ImageAlign = ContentAlignment.MiddleLeft;
            btnNotAccept.Location = new Point(179, 405);
            btnNotAccept.Name = "btnNotAccept";
            btnNotAccept.Size = new Size(161, 44);
            btnNotAccept.TabIndex = 5;
            btnNotAccept.Text = "Decline";
            btnNotAccept.UseVisualStyleBackColor = true;
            btnNotAccept.Click += btnNotAccept_Click;
            // 
            // checkBox1
            // 
            checkBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            checkBox1.AutoSize = true;
            checkBox1.Location = new Point(12, 382);
            checkBox1.Name = "checkBox1";
            checkBox1.Size = new Size(156, 17);
            checkBox1.TabIndex = 6;
            checkBox1.Text = "Automatically accept notice";
            checkBox1.UseVisualStyleBackColor = true;
            checkBox1.CheckedChanged += checkBox1_CheckedChanged;
            // 
            // _logoPanel
            // 
            _logoPanel.BackgroundImage = Resources._140128_Valrarix_Logo;
            _logoPanel.BackgroundImageLayout = ImageLayout.Zoom;
            _logoPanel.Location = new Point(460, 12);
            _logoPanel.Name = "_logoPanel";
            _logoPanel.Size = new Size(186, 85);
            _logoPanel.TabIndex = 7;
            // 
            // _txtLicense
            // 
            _txtLicense.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _txtLicense.Location = new Point(12, 248);
            _txtLicense.Multiline = true;
            _txtLicense.Name = "_txtLicense";
            _txtLicense.ReadOnly = true;
            _txtLicense.ScrollBars = ScrollBars.Vertical;
            _txtLicense.Size = new Size(634, 240);
            _txtLicense.TabIndex = 9;
            _txtLicense.Visible = false;
            // 
            // LicenseForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnNotAccept;
            ClientSize = new Size(660, 461);
            ControlBox = false;
            Controls.Add(_logoPanel);
            Controls.Add(checkBox1);
            Controls.Add(btnNotAccept);
            Controls.Add(_lblCopyright);
            Controls.Add(_lblApplicationName);
            Controls.Add(btnOK);
            Controls.Add(_lblPatent);
            Controls.Add(_txtLicense);
            MinimumSize = new Size(676, 350);
            Name = "LicenseForm";
            Padding = new Padding(5);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "License";
            Load += LicenseForm_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion Designer
    }
}
