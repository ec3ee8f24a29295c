/*
 * Lets the user run scans through an IScanMode and browse what they produce. A scan starts either
 * from a zip method file or from parameters entered in a ScanParamterFrm dialog. Its per-position
 * and final callbacks are marshalled onto the UI thread to update the progress bar, the log and
 * the result list. From a selected result the user can list image ids, then open image info, the
 * full image or a region of it, and close it again. The _scanning flag gates the start buttons,
 * and the stored file name or parameter dialog lets a finished scan restart itself when "Repeat
 * scan" is checked.
 */
using System;
using System.Windows.Forms;
using System.IO;
using CYVELIA.AR.Remote.Client;
using CYVELIA.AR.Remote.Client.Helper;
using CYVELIA.AR.Remote.Base;
using System.Globalization;

namespace CYVELIA.AR.Remote.ClientApplication
{
    internal partial class UcScanMode : UserControl, IModeControl
    {
        /// <summary>
        /// Assigned only through the Mode setter; a value that is not an IScanMode leaves this
        /// null, and later calls through it then throw inside the handlers' try blocks.
        /// </summary>
        private IScanMode _mode;
        /// <summary>
        /// True from a start whose StartScan call did not throw until OnFinishedHandler runs; while
        /// true, UpdateGui disables both start buttons and the results group.
        /// </summary>
        bool _scanning;

        /// <summary>
        /// Set only when a file is picked with "Repeat scan" checked; a non-empty value makes the
        /// next file start and every finished scan reuse it without a dialog, until ClearRepeatScan
        /// empties it.
        /// </summary>
        private string _scanFileName;
        /// <summary>
        /// Set to 1 when a repeat source is first stored and incremented on each reuse; it is only
        /// logged, never used to stop repeating.
        /// </summary>
        private int _scanRepeatCounter = 0;

        /// <summary>
        /// The accepted dialog kept for repeat scans; its ScanJobId, Microplate, MountId and
        /// ScanPositions are read again on each restart.
        /// </summary>
        private ScanParamterFrm _scanParameter;

        /// <summary>
        /// Filled by the image info handler and read by both open handlers to size the bitmap; null
        /// after Close Image.
        /// </summary>
        private ImageInfo ImgInfo
        {
            get;
            set;
        }

        public UcScanMode()
        {
            this.InitializeComponent();
        }

        #region IModeControl implementation
        public event LogReceivedEvent LogReceived;

        /// <summary>
        /// Raised with this control as sender; with no subscribers the message is dropped.
        /// </summary>
        public void OnLogReceived(LogReceivedEventArgs args)
        {
            if (this.LogReceived != null)
            {
                this.LogReceived(this, args);
            }
        }

        public IMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value as IScanMode;
            }
        }

        public Type ModeType
        {
            get { return typeof(IScanMode); }
        }

        /// <summary>
        /// Puts the control back in the idle state: not scanning, progress 0, both lists empty,
        /// start buttons enabled.
        /// </summary>
        public void Init()
        {
            _scanning = false;
            this.ResetGui();
            UpdateGui();
        }
        #endregion

        /// <summary>
        /// Runs on every successful start, so results and image ids from the previous scan vanish
        /// from the lists.
        /// </summary>
        void ResetGui()
        {
            _progressBar.Value = 0;

            this._lstBoxResults.Items.Clear();
            this._lstBoxImageIds.Items.Clear();
        }

        void UpdateGui()
        {
            _grpBoxResults.Enabled = !_scanning;
            _btnStartScan1.Enabled = !_scanning;
            _btnStartScan2.Enabled = !_scanning;
        }

        private void SetLog(string message)
        {
            this.OnLogReceived(new LogReceivedEventArgs() { Message = message });
        }

        /// <summary>
        /// The log gets the message plus the stack trace, while the message box shows only the
        /// message.
        /// </summary>
        private void SetErrorLog(string activity, Exception ex)
        {
            string message = string.Format("Error {0}: {1}", activity, ex.Message);
            this.SetLog(message + Environment.NewLine + ex.StackTrace);
            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Without a usable stored file name a dialog is shown; cancelling it leaves fileName
        /// empty, so nothing starts and the GUI state stays as it was.
        /// </summary>
        private void _btnStartScan1_Click(object sender, EventArgs e)
        {
            try
            {
                this._progressBar.Value = 0;

                var fileName = string.Empty;

                if (_chkRepeatScan.Checked && !string.IsNullOrWhiteSpace(_scanFileName))
                {
                    _scanRepeatCounter++;
                    fileName = _scanFileName;
                }
                else
                {
                    FileDialog d = new OpenFileDialog();
                    d.Filter = "Zip Files (*.zip)|*.zip";
                    d.Title = "Please select a method file";
                    if (d.ShowDialog(this) == DialogResult.OK)
                    {
                        fileName = d.FileName;
                        if (_chkRepeatScan.Checked)
                        {
                            this._scanRepeatCounter = 1;
                            this._scanFileName = d.FileName;    
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    // The stream is disposed as soon as StartScan returns, so StartScan has only
                    // that call to read it.
                    using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        this._mode.StartScan(this._txtScanjob.Text, fs, OnScanPosFinishedHandler, OnFinishedHandler);
                    }
                    // Reached only if StartScan did not throw; otherwise the catch reports the
                    // error and the control stays idle.
                    _scanning = true;
                    ResetGui();
                    UpdateGui();
                }
            }
            catch (Exception ex)
            {
                SetErrorLog("start scan", ex);
            }
        }

        private void _btnStartScan2_Click(object sender, EventArgs e)
        {
            try
            {
                this._progressBar.Value = 0;

                ScanParamterFrm scanFrm = null;

                // Reuse happens only while the checkbox is still checked; unchecking it keeps the
                // stored dialog, which is used again once the box is re-checked.
                if (this._chkRepeatScan.Checked && this._scanParameter != null)
                {
                    this._scanRepeatCounter++;
                    scanFrm = this._scanParameter;
                }
                else
                {
                    // The dialog is prefilled with the job id box, and on start the id from the
                    // dialog is copied back into that box.
                    var paramFrm = new ScanParamterFrm() { ScanJobId = this._txtScanjob.Text };
                    paramFrm.ShowDialog(this);
                    if (paramFrm.DialogResult == DialogResult.OK)
                    {
                        scanFrm = paramFrm;
                        if (this._chkRepeatScan.Checked)
                        {
                            this._scanRepeatCounter = 1;
                            this._scanParameter = paramFrm;
                        }
                    }
                }

                if (scanFrm != null)
                {
                    this._txtScanjob.Text = scanFrm.ScanJobId;
                    this._mode.StartScan(scanFrm.ScanJobId, scanFrm.Microplate, scanFrm.MountId, scanFrm.ScanPositions, OnScanPosFinishedHandler, OnFinishedHandler);
                    _scanning = true;
                    ResetGui();
                    UpdateGui();
                }
            }
            catch (Exception ex)
            {
                SetErrorLog("start scan", ex);
            }
        }

        /// <summary>
        /// Called from the scan mode, possibly on another thread; Invoke re-enters this method
        /// synchronously on the UI thread and the early return stops the original call from
        /// touching controls.
        /// </summary>
        private void OnFinishedHandler(ScanFinishedResult args)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    this.OnFinishedHandler(args);
                }));

                return;
            }
            this._scanning = false;
            this.UpdateGui();
            if (args.Status.Exception != null)
            {
                // A failed scan drops the repeat sources, so the restart block below finds nothing
                // to restart.
                this.ClearRepeatScan();
                this._progressBar.Value = 0;
                this._txtLogging.AppendText("ScanMode: OnFinishedHandler: Error during scanning: " + Environment.NewLine);
                this._txtLogging.AppendText(args.Status.ErrorMessage + Environment.NewLine);
            }
            else if (args.WasAborted)
            {
                this._progressBar.Value = 0;
                this._txtLogging.AppendText("ScanMode: OnFinishedHandler: Scan was aborted." + Environment.NewLine);
            }
            else
            {
                this._progressBar.Value = 100;
                this._lstBoxResults.Items.Add(args.ResultId);
                this._txtLogging.AppendText(string.Format("ScanMode: OnFinishedHandler: resultId={0} ", args.ResultId) + Environment.NewLine);
            }

            // Each stored repeat source calls its start handler, which increments the counter. For
            // example, pick a file with repeat checked (counter 1); when it finishes, "Count: 1"
            // is logged and the file starts again (counter 2).
            if (this._chkRepeatScan.Checked)
            {
                this._txtLogging.AppendText(string.Format("RepeatScanJob Count: {0}", this._scanRepeatCounter) + Environment.NewLine);

                if (!string.IsNullOrWhiteSpace(this._scanFileName))
                {
                    this._btnStartScan1_Click(this, new EventArgs());
                }

                if (this._scanParameter != null)
                {
                    this._btnStartScan2_Click(this, new EventArgs());
                }
            }

        }

        private void ClearRepeatScan()
        {
            this._scanFileName = string.Empty;
            this._scanParameter = null;
        }

        /// <summary>
        /// args.Progress goes straight into the progress bar, which keeps its default 0–100 range,
        /// so values outside it throw here on the UI thread.
        /// </summary>
        private void OnScanPosFinishedHandler(ScanPositionResult args)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    this.OnScanPosFinishedHandler(args);
                }));

                return;
            }
            this._progressBar.Value = args.Progress;
            if (args.Status.Exception != null)
            {
                this._txtLogging.AppendText("ScanMode: OnFinishedHandler: Error during scanning: " + Environment.NewLine);
                this._txtLogging.AppendText(args.Status.ErrorMessage + Environment.NewLine);
            }
            else
            {
                this._txtLogging.AppendText(string.Format("ScanMode: OnScanPosFinishedHandler: scanPosId ={0}; resultId ={1}{2}", args.ScanPosId, args.ResultId,Environment.NewLine));
                // Per-position result ids go into the same list as the final result id, so any of
                // them can be picked for Get Result.
                this._lstBoxResults.Items.Add(args.ResultId);

            }
        }

        private void _btnAbortScan_Click(object sender, EventArgs e)
        {
            // Cleared before AbortScan, and even if it throws, so the aborted scan's finished
            // callback does not start another run.
            this.ClearRepeatScan();
            try
            {
                this._mode.AbortScan();
            }
            catch (Exception ex)
            {
                this.SetErrorLog("abort scan", ex);
            }
        }

        private void _btnClearStatusLog_Click(object sender, EventArgs e)
        {
            this._txtLogging.Text = "";
        }

        /// <summary>
        /// Flattens the four nested dictionaries of ScanImageIds into one list keyed by the joined
        /// keys, e.g. keys "A","1","x","0" give "A.1.x.0" mapped to the innermost image id.
        /// </summary>
        private void _btnGetResult_Click(object sender, EventArgs e)
        {
            try
            {
                if (this._lstBoxResults.SelectedItem == null)
                {
                    MessageBox.Show(this, "Please select a result.");
                    return;
                }
                Cursor.Current = Cursors.WaitCursor;

                ScanResult result = this._mode.GetScanResult(this._lstBoxResults.SelectedItem.ToString());

                var imgIdDic = new System.Collections.Generic.Dictionary<string, string>();

                foreach (var idA in result.ScanImageIds)
                {
                    foreach (var idB in idA.Value)
                    {
                        foreach (var idC in idB.Value)
                        {
                            foreach (var idD in idC.Value)
                            {
                                var key = idA.Key + "." + idB.Key + "." + idC.Key + "." + idD.Key;
                                // Dictionary.Add throws on a repeated dotted key; the catch shows
                                // it, and because the list is cleared only after this loop, the
                                // old image ids stay.
                                imgIdDic.Add(key, idD.Value);
                            }
                        }
                    }
                }

                this._lstBoxImageIds.Items.Clear();
                foreach (var i in imgIdDic)
                {
                    // Items are KeyValuePair<string, string>; the image info handler casts the
                    // selection back to that type.
                    this._lstBoxImageIds.Items.Add(i);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void _btnOpenImage_Click(object sender, EventArgs e)
        {
            try
            {
                if (this._lstBoxImageIds.SelectedItem == null)
                {
                    MessageBox.Show(this, "Please select an image.");
                    return;
                }
                Cursor.Current = Cursors.WaitCursor;

                // Opens the selected image and refreshes ImgInfo first; that handler shows its own
                // errors and does not rethrow, so this handler goes on to GetImageData either way.
                this._btnGetImageInfo_Click(this, null);

                // No id is passed, so the data comes from the image that the call above opened
                // through the mode.
                byte[] data = this._mode.GetImageData();
                this._imageView.Image = ImageTools.ConvertRawImg2Bitmap8Bpp(this.ImgInfo, data);

            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void _btnGetImageInfo_Click(object sender, EventArgs e)
        {
            try
            {
                if (this._lstBoxImageIds.SelectedItem == null)
                {
                    MessageBox.Show(this, "Please select an image.");
                    return;
                }
                Cursor.Current = Cursors.WaitCursor;
                // The pair's Value, not the dotted key, is the id sent to OpenImage.
                var selectImg = (System.Collections.Generic.KeyValuePair<string, string>)_lstBoxImageIds.SelectedItem;

                this.ImgInfo = _mode.OpenImage(selectImg.Value);

                this._txtImageWidth.Text = this.ImgInfo.Width.ToString(CultureInfo.InvariantCulture);
                this._txtImageHeight.Text = this.ImgInfo.Height.ToString(CultureInfo.InvariantCulture);

            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The ROI uses the text boxes as given; a non-numeric or negative width or height fails
        /// uint.Parse, and the catch shows the error.
        /// </summary>
        private void _btnOpenImageRoi_Click(object sender, EventArgs e)
        {
            try
            {
                if (this._lstBoxImageIds.SelectedItem == null)
                {
                    MessageBox.Show(this, "Please select an image.");
                    return;
                }
                Cursor.Current = Cursors.WaitCursor;

                this._btnGetImageInfo_Click(this, null);


                // Bit depth and resolution come from the full image, while the size comes from the
                // ROI boxes, so the bitmap matches the requested region: a 100x50 ROI at (10,20)
                // asks for GetImageData(10, 20, 100, 50) and builds a 100x50 image.
                ImageInfo roiInfo = new ImageInfo(uint.Parse(this._txtImgRoiWidth.Text),
                                                uint.Parse(this._txtImgRoiHeight.Text),
                                                this.ImgInfo.Bitdepth,
                                                this.ImgInfo.ResolutionPixelPerMm);

                byte[] data = this._mode.GetImageData(int.Parse(this._txtImgRoiX.Text),
                                                    int.Parse(this._txtImgRoiY.Text),
                                                    (int)roiInfo.Width,
                                                    (int)roiInfo.Height);
                this._imageView.Image = ImageTools.ConvertRawImg2Bitmap8Bpp(roiInfo, data);

            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void _btnCloseImage_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                this._mode.CloseImage();
                // With ImgInfo null, no image info is cached; both open handlers reopen through
                // the image info handler anyway.
                this.ImgInfo = null;

            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

    }
}
