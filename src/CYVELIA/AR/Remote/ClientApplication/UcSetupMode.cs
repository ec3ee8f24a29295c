/*
 * Drives a setup-mode object through a user control: the user names a microplate on the server or
 * opens a local file, and BtnInitClick passes the name or a read-only stream to the mode's Init,
 * then fills the combo boxes and scales the exposure and Z sliders from the ranges the mode
 * reports. After that the user can move the Z axis, move within or to a scan area, pick an
 * illumination, set exposure time, and acquire single or continuous images. The flags _initialized
 * and _cameraStarted are the state UpdateGui reads to enable controls, so each handler that
 * changes them calls UpdateGui afterwards. Completion callbacks and image callbacks from the mode
 * are marshalled with Invoke before they touch controls, and all messages leave through the
 * LogReceived event.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using CYVELIA.AR.Remote.Base;
using CYVELIA.AR.Remote.Client;
using CYVELIA.AR.Remote.Client.Helper;
using MessageBox = System.Windows.Forms.MessageBox;

namespace CYVELIA.AR.Remote.ClientApplication
{
    internal partial class UcSetupMode : UserControl, IModeControl
    {
        /// <summary>
        /// Set only through Mode; stays null when the assigned mode is not an ISetupMode.
        /// </summary>
        private ISetupMode _mode;
        private bool _initialized;
        private bool _cameraStarted;
        /// <summary>
        /// Read by GetBitmap for every image, so toggling the check box affects the next image
        /// acquired, including during continuous acquisition.
        /// </summary>
        private bool _enhancedImageMode;

        public UcSetupMode()
        {
            InitializeComponent();
            // Runs after InitializeComponent because UpdateGui reads and writes the created
            // controls.
            Init();
        }

        #region IModeControl
        public IMode Mode
        {
            get { return _mode; }
            // The "as" cast means a mode of another type leaves the control with no mode instead
            // of throwing.
            set { _mode = value as ISetupMode; }
        }

        public Type ModeType
        {
            get { return typeof (ISetupMode); }
        }

        public void Init()
        {
            // Resets to the uninitialized state, which disables movement, options and acquisition
            // buttons until BtnInitClick succeeds.
            _initialized = false;
            _cameraStarted = false;
            UpdateGui();
        }
        #endregion

        #region Event - from IModeControl

        public event LogReceivedEvent LogReceived;

        public void OnLogReceived(LogReceivedEventArgs args)
        {
            if (LogReceived != null)
            {
                LogReceived(this, args);
            }
        }
        #endregion

        private void BtnInitClick(object sender, EventArgs e)
        {
            try
            {
                // The server option passes the microplate name as text; the upload option opens
                // the path in the text box and hands the stream to Init, closing it when Init
                // returns.
                if (_rbMicroplateServer.Checked)
                {
                    _mode.Init(_txtMicroplate.Text);
                }
                else
                {
                    using (var fs = new FileStream(_txtMicroplate.Text, FileMode.Open, FileAccess.Read))
                        _mode.Init(fs);
                }
                ImageCounter = 0;
                // Assigning a DataSource can raise SelectedIndexChanged, which can start a
                // scan-area move or set the illumination while this method is still running.
                _cboScanarea.DataSource = _mode.AvailableScanAreas;
                _cboIllumination.DataSource = _mode.AvailableIlluminations;
                _cboMount.DataSource = _mode.AvailableMounts;
                // Exposure slider units are milliseconds times 1000; for example a maximum of
                // 25000 ms is capped to 10000 ms, giving Maximum 10000000, and a current 50 ms
                // gives Value 50000.
                _tbExpTimeMs.Minimum = Convert.ToInt32(_mode.ExposureTimeRangeMinMs * 1000);
                float maxMs = _mode.ExposureTimeRangeMaxMs;
                if (maxMs > 10000) // limit to 10sec in ui
                    maxMs = 10000;
                _tbExpTimeMs.Maximum = Convert.ToInt32(maxMs * 1000);
                // Maximum is set before Value so the value falls inside the range; a TrackBar
                // throws ArgumentOutOfRangeException for a value outside Minimum..Maximum, which
                // lands in the catch below and leaves _initialized false.
                _tbExpTimeMs.Value = Convert.ToInt32(_mode.CurExposureTimeMs * 1000);
                _tbExpTimeMs.SmallChange = 1000;
                _tbExpTimeMs.LargeChange = 10000;
                _tbExpTimeMs.TickFrequency = 1000;
                // Z slider units are hundredths of a millimetre: a current Z of 1.234 mm becomes
                // Value 123.
                _tbZPosition.Minimum = Convert.ToInt32(_mode.GetZRangeMinMm * 100);
                _tbZPosition.Maximum = Convert.ToInt32(_mode.GetZRangeMaxMm * 100);
                _tbZPosition.Value = Convert.ToInt32(_mode.CurZPosMm * 100);
                // Reached only when every step above succeeded, so a failed Init keeps the
                // controls disabled.
                _initialized = true;
                _cameraStarted = false;
                UpdateGui();
            }
            catch (Exception ex)
            {
                SetErrorLog("initialization", ex);
            }
        }

        private void UpdateGui()
        {
            _btnStartCamera.Enabled = _initialized && !_cameraStarted;
            _btnFreezeCamera.Enabled = _initialized && _cameraStarted;
            _btnSingleImage.Enabled = _initialized && !_cameraStarted;
            _grpMovement.Enabled = _initialized;
            _grpOther.Enabled = _initialized;
            // The file browse button only makes sense for the upload option, so it follows that
            // radio button.
            _btnOpenfile.Visible = _rbMicroplateUpload.Checked;
        }

        private void SetLog(string message)
        {
            #region Event call
            LogReceivedEventArgs _LogReceivedEventArgs = new LogReceivedEventArgs();
            _LogReceivedEventArgs.Message = message;
            OnLogReceived(_LogReceivedEventArgs);
            #endregion
        }

        /// <summary>
        /// The log line gets the stack trace; the message box shows only the short message and can
        /// be suppressed for calls made repeatedly.
        /// </summary>
        private void SetErrorLog(string activity, Exception ex, bool showMessageBox = true)
        {
            var msg = string.Format("Error {0}: {1}", activity, ex.Message);
            SetLog(msg + Environment.NewLine + ex.StackTrace);
            if (showMessageBox)
                MessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void BtnMoveZPositionClick(object sender, EventArgs e)
        {
            try
            {
                // Converts the slider back to millimetres, e.g. Value 123 becomes 1.23 mm.
                _mode.StartMoveZ(_tbZPosition.Value / 100f, OnZMoveDone);
            }
            catch (Exception ex)
            {
                SetErrorLog("move Z position", ex);
            }
        }

        private void OnZMoveDone(AsyncStatus asyncStatus)
        {
            if (asyncStatus.Exception == null)
                SetLog("Z move done.");
            else
                SetErrorLog("while z-moving", asyncStatus.Exception);
        }

        /// <summary>
        /// Slider values are offsets in hundredths of a millimetre from the scan area origin:
        /// origin X 10 mm and slider 250 give an absolute X of 12.5 mm.
        /// </summary>
        private void BtnMoveXyPositionClick(object sender, EventArgs e)
        {
            try
            {
                var pos = new PointF(_mode.ScanAreaMm.X + (_tbXPosition.Value / 100f),
                    _mode.ScanAreaMm.Y + (_tbYPosition.Value / 100f));
                _mode.StartMoveWithinScanArea(pos, OnXYMoveDone);
            }
            catch (Exception ex)
            {
                SetErrorLog("moveXY position", ex);
            }
        }

        private void OnXYMoveDone(AsyncStatus asyncStatus)
        {
            // The completion may arrive off the UI thread, so the call is re-run on the UI thread
            // before logging.
            if (InvokeRequired)
            {
                MethodInvoker updater = () => OnXYMoveDone(asyncStatus);
                Invoke(updater);
                return;
            }
            if (asyncStatus.Exception == null)
                SetLog("XY move done.");
            else
                SetErrorLog("while xy-moving", asyncStatus.Exception);
        }

        private void CboScanareaSelectedIndexChanged(object sender, EventArgs e)
        {
            SelectMountAndScanPos();
        }

        private void CboMountSelectedIndexChanged(object sender, EventArgs e)
        {
            SelectMountAndScanPos();
        }

        /// <summary>
        /// Both combo boxes feed this method; it waits until both have text, so filling the first
        /// one during Init does not start a move on its own.
        /// </summary>
        private void SelectMountAndScanPos()
        {
            try
            {
                if (string.IsNullOrEmpty(_cboMount.Text) || string.IsNullOrEmpty(_cboScanarea.Text))
                    return;
                // The mount text must parse as an integer; a FormatException is reported like any
                // move error.
                _mode.StartMoveToScanArea(int.Parse(_cboMount.Text), _cboScanarea.Text, OnAreaMoveDone);
            }
            catch (Exception ex)
            {
                SetErrorLog("selecting scan area", ex);
            }
        }

        private void OnAreaMoveDone(AsyncStatus asyncStatus)
        {
            if (InvokeRequired)
            {
                MethodInvoker updater = () => OnAreaMoveDone(asyncStatus);
                Invoke(updater);
                return;
            }
            // The X and Y slider ranges depend on the scan area reached, so they are rebuilt only
            // after a successful move.
            if (asyncStatus.Exception == null)
            {
                try
                {
                    _tbXPosition.Minimum = 0;
                    // Width is floored but height is rounded by Convert: a width of 12.345 mm
                    // gives Maximum 1234, and a height of 8.765 mm gives 876.5, which Convert
                    // rounds to the even 876.
                    _tbXPosition.Maximum = Convert.ToInt32(Math.Floor(_mode.ScanAreaMm.Width * 100)); 
                    _tbYPosition.Minimum = 0;
                    _tbYPosition.Maximum = Convert.ToInt32(_mode.ScanAreaMm.Height * 100);
                    // Centres each slider with integer halving, e.g. 1234 becomes 617.
                    _tbXPosition.Value = _tbXPosition.Maximum / 2;
                    _tbYPosition.Value = _tbYPosition.Maximum / 2;
                    SetLog("Area move done.");
                }
                catch (Exception ex)
                {
                    SetErrorLog("OnAreaMoveDone", ex);
                }
            }
            else
                SetErrorLog("while area moving", asyncStatus.Exception);
        }

        private void CboIlluminationSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // SelectedItem is null when the list is empty, in which case ToString throws and
                // the error is shown.
                _mode.SelectIlluminiation(_cboIllumination.SelectedItem.ToString());
                SetLog("Illumination set.");
            }
            catch (Exception ex)
            {
                SetErrorLog("selecting illumination", ex);
            }
        }

        private void TbXPositionValueChanged(object sender, EventArgs e)
        {
            // Shows the slider in millimetres with two decimals in the current culture, e.g. 123
            // as 1.23.
            _lblXPositionCur.Text = string.Format("{0:F}", _tbXPosition.Value / 100f);
        }

        private void TbYPositionValueChanged(object sender, EventArgs e)
        {
            _lblYPositionCur.Text = string.Format("{0:F}", _tbYPosition.Value / 100f);
        }

        private void TbZPositionValueChanged(object sender, EventArgs e)
        {
            _lblZPositionCur.Text = string.Format("{0:F}", _tbZPosition.Value / 100f);
        }

        private void BtnStartCameraClick(object sender, EventArgs e)
        {
            try
            {
                ImageCounter = 0;
                _mode.StartContinuousAcquisition(ImageAcquired);
                SetLog("Camera started.");
            }
            catch (Exception ex)
            {
                SetErrorLog("starting camera", ex);
            }
            // Set after the try block, so the buttons switch to the running state whether or not
            // the start call threw.
            _cameraStarted = true;
            UpdateGui();
        }

        /// <summary>
        /// Called by the mode for each new image id; a null result skips the image without counting
        /// it.
        /// </summary>
        private void ImageAcquired(AsyncStatus asyncStatus, long imageId)
        {
            ImageInfo imageInfo;
            byte[] imageData;
            try
            {
                var imgResult = _mode.GetImageData(imageId);
                if (imgResult == null)
                    return;
                imageInfo = imgResult.ImageInfo;
                imageData = imgResult.ImageData;
            }
            catch (Exception ex)
            {
                // Runs once per image during continuous acquisition, so only the log is written.
                SetErrorLog("acquiring image", ex, false); // don't show message box in loop
                return;
            }

            var bm = GetBitmap(imageInfo, imageData);
            UpdateImageView(bm);
        }

        private Bitmap GetBitmap(ImageInfo imgInfo, byte[] imgData)
        {
            Bitmap bitmap;
            if (_enhancedImageMode)
            {
                ushort minPix;
                ushort maxPix;
                // Enhanced mode stretches the measured minimum and maximum pixel values across the
                // 8-bit output; otherwise the default conversion is used.
                ImageTools.GetMinMaxPixValue(imgInfo, imgData, out minPix, out maxPix, 1);
                bitmap = ImageTools.ConvertRawImg2Bitmap8Bpp(imgInfo, imgData, minPix, maxPix);
            }
            else
                bitmap = ImageTools.ConvertRawImg2Bitmap8Bpp(imgInfo, imgData);

            return bitmap;
        }

        private void UpdateImageView(Bitmap img)
        {
            // The bitmap is built on the calling thread, and only the swap into the picture box
            // and the counter update are moved to the UI thread.
            if (InvokeRequired)
            {
                MethodInvoker updater = () => UpdateImageView(img);
                Invoke(updater);
                return;
            }
            // The old image is disposed only after the new one is assigned, so the picture box
            // never shows a disposed bitmap.
            var toDispose = _pbImage.Image;
            _pbImage.Image = img;
            if (toDispose != null)
                toDispose.Dispose();
            ImageCounter++;
        }

        private void BtnFreezeCameraClick(object sender, EventArgs e)
        {
            try
            {
                _mode.StopAcquisition();
                SetLog("Camera stopped.");
                // Only cleared when the stop call succeeds, so after a failure the stop button
                // stays enabled for another try.
                _cameraStarted = false;
            }
            catch (Exception ex)
            {
                SetErrorLog("freezing camera", ex);
            }
            UpdateGui();
        }

        private void BtnSingleImageClick(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Blocks the UI thread for up to the five-second timeout, hence the wait cursor
                // restored in finally.
                var img = _mode.SingleImageAcquisiton(TimeSpan.FromSeconds(5));
                var bm = GetBitmap(img.ImageInfo, img.ImageData);
                // Reset before the update, so a single image always leaves the counter at 1.
                ImageCounter = 0;
                UpdateImageView(bm);
            }
            catch (Exception ex)
            {
                SetErrorLog("single image", ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void ChkEnhancedImageModeCheckedChanged(object sender, EventArgs e)
        {
            _enhancedImageMode = _chkEnhancedImageMode.Checked;
        }

        private void RadioButtonCheckedChanged(object sender, EventArgs e)
        {
            UpdateGui();
        }

        private void BtnOpenfileClick(object sender, EventArgs e)
        {
            try
            {
                _openFileDialog1.DefaultExt = "svmpd";
                _openFileDialog1.Filter = "Microplate files (*.svmpd)|*.svmpd|All files (*.*)|*.*";
                if (_openFileDialog1.ShowDialog() == DialogResult.OK)
                    _txtMicroplate.Text = _openFileDialog1.FileName;
            }
            catch (Exception ex)
            {
                SetErrorLog("opening file", ex);
            }
        }

        private void TbExpTimeMsValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Converts slider units back to whole milliseconds with Convert rounding to even:
                // 12500 gives 12 and 13500 gives 14; the mode receives the rounded value.
                var timeMs = Convert.ToInt32(_tbExpTimeMs.Value / 1000.0);
                _mode.SetExposureTime(timeMs);
                _lblExpTimeMsCur.Text = timeMs.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                SetErrorLog("setting exposure time", ex);
            }
        }

        private long _imageCounter;
        /// <summary>
        /// Every assignment also refreshes the counter label, so it must be set on the UI thread.
        /// </summary>
        private long ImageCounter
        {
            get { return _imageCounter; }
            set { _imageCounter = value; _lblImageCounter.Text = _imageCounter.ToString(CultureInfo.InvariantCulture); }
        }
    }
}
