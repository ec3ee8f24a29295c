using System;
using System.Windows.Forms;
using CYVELIA.SVReader.Experiment;

namespace CYVELIA.SVReader.Modes.Scan
{
    public partial class UcScanInfo : UserControl
    {
        public UcScanInfo()
        {
            InitializeComponent();
        }

        #region Public interface
        /// <summary> set the elapsed scan time for displaying </summary>
        /// <param name="elapsedTimeInS">elapsed time of the scan job in seconds</param>
        public void SetTime(double elapsedTimeInS)
        {
            // Shows one decimal, e.g. 12.34 gives "12.3 s".
            _labelScanTime.Text = String.Format("{0:0.0} s", elapsedTimeInS);
        }
        
        /// <summary> get the currently displayed progress </summary>
        /// <returns>progress with a value between 0 and 100</returns>
        public double GetProgress()
        {
            // Returns the bar's rounded integer, not the last value passed in.
            return _progressBar.Value;
        }
        /// <summary> set the current progress to display </summary>
        /// <param name="progressInPercent">progress can have values between 0 and 100</param>
        public void SetProgress(double progressInPercent)
        {
            try
            {
                // Rounds half to even (0.5 gives 0, 99.5 gives 100); NaN or values beyond the int
                // range throw and are ignored.
                int percent = Convert.ToInt32(progressInPercent);
                // Out-of-range input leaves bar and label unchanged; the check uses the rounded
                // value, so 100.4 passes and shows "100.4 %" beside a full bar.
                if (percent >= 0 && percent <= 100)
                {
                    _progressBar.Value = percent;
                    _labelProgressPercent.Text = progressInPercent.ToString("0.0") + " %";
                }
            }
            catch { }
        }

        /// <summary> Update the displayed result information </summary>
        /// <param name="result">the result to display</param>
        public void SetWellInfo(SVExperimentChannelResult result)
        {
            _txtWellId.Text = result.ExperimentID;
            _txtAssayType.Text = result.ExperimentName;
            _txtResultStatus.Text = result.ErrorMessage;
        }

        /// <summary> Update the displayed scan job information </summary>
        /// <param name="jobId">the scanjob ID of the current scanjob</param>
        public void SetScanInfo(string jobId, string rackName, string mountId)
        {
            _txtScanJobID.Text = jobId;
            _txtRackType.Text = rackName;
            _txtRackMount.Text = mountId;
        }
        #endregion

    }
}
