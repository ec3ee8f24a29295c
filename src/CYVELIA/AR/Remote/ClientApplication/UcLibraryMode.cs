/*
 * Lists, deletes and opens the instrument's stored scan results through the ILibraryMode that
 * FrmMain hands over via Mode, and re-analyses a result with another assay. Each button handler
 * calls the mode inside try/catch, and SetErrorLog turns any failure, including a missing
 * selection, into a log entry and a message box. An image is shown in two steps: OpenSelectedImage
 * opens it on the mode, and GetImageData then fetches the whole image or one region as raw pixels
 * for an 8 bpp bitmap. Re-analysis reports back through a callback that is moved onto the UI
 * thread before it touches the controls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using CYVELIA.AR.Remote.Base;
using CYVELIA.AR.Remote.Client;
using CYVELIA.AR.Remote.Client.Helper;

namespace CYVELIA.AR.Remote.ClientApplication
{
    /// <summary>
    /// Library mode: the scan results stored on the instrument. Lists, deletes and opens results,
    /// shows their images and re-analyses a result with another assay.
    /// </summary>
    internal partial class UcLibraryMode : UserControl, IModeControl
    {
        /// <summary>
        /// Null until a library mode is set; because every handler that uses it runs inside
        /// try/catch, a null here surfaces as an error message box rather than an unhandled
        /// exception.
        /// </summary>
        private ILibraryMode _mode;

        public UcLibraryMode()
        {
            InitializeComponent();
        }

        #region IModeControl
        public event LogReceivedEvent LogReceived;

        public void OnLogReceived(LogReceivedEventArgs args)
        {
            // With no subscriber the message is dropped.
            if (LogReceived != null)
                LogReceived(this, args);
        }

        /// <summary>
        /// Setting a started mode lists its results.
        /// </summary>
        public IMode Mode
        {
            get { return _mode; }
            set
            {
                // A mode of any other type yields null through the as cast, so nothing is listed
                // and no exception is thrown.
                _mode = value as ILibraryMode;
                if (_mode != null)
                    BtnRefreshClick(this, EventArgs.Empty);
            }
        }

        public Type ModeType
        {
            get { return typeof (ILibraryMode); }
        }

        public void Init()
        {
            // Clears only the lists and the progress bar; the mode and the picture shown are left
            // as they are.
            _lstResults.Items.Clear();
            _lstImageIds.Items.Clear();
            _progressBar.Value = 0;
        }
        #endregion

        private void SetLog(string message)
        {
            OnLogReceived(new LogReceivedEventArgs { Message = message });
        }

        private void SetErrorLog(string activity, Exception ex)
        {
            // The box shows only the short text, while the log also gets the stack trace.
            var message = string.Format("Error {0}: {1}", activity, ex.Message);
            SetLog(message + Environment.NewLine + ex.StackTrace);
            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private string SelectedResultId()
        {
            // Callers catch this, so with no selection a delete shows "Error deleting result:
            // Please select a result."
            if (_lstResults.SelectedItem == null)
                throw new InvalidOperationException("Please select a result.");
            return _lstResults.SelectedItem.ToString();
        }

        private void BtnRefreshClick(object sender, EventArgs e)
        {
            try
            {
                _lstResults.Items.Clear();
                // Ids are stored as returned, and SelectedResultId reads them back through
                // ToString.
                foreach (var id in _mode.QueryScanjobResultIds)
                    _lstResults.Items.Add(id);
                SetLog(string.Format("LibraryMode: {0} results.", _lstResults.Items.Count));
            }
            catch (Exception ex)
            {
                SetErrorLog("listing results", ex);
            }
        }

        private void BtnDeleteClick(object sender, EventArgs e)
        {
            try
            {
                var resultId = SelectedResultId();
                // The image list is cleared after the delete because it may list images of the
                // deleted result, then the list is queried again.
                _mode.DeleteScanjobResult(resultId);
                SetLog("LibraryMode: deleted " + resultId);
                _lstImageIds.Items.Clear();
                BtnRefreshClick(sender, e);
            }
            catch (Exception ex)
            {
                SetErrorLog("deleting result", ex);
            }
        }

        /// <summary>
        /// Lists the result's images as "experiment.channel.type.name" -> image id.
        /// </summary>
        private void BtnGetResultClick(object sender, EventArgs e)
        {
            try
            {
                var result = _mode.GetScanjobResult(SelectedResultId());
                _lstImageIds.Items.Clear();
                // Four nested levels; for example experiment "E1", channel "C2", type "raw" and
                // image "img" give the key "E1.C2.raw.img" paired with that image's id.
                foreach (var experiment in result.ScanImageIds)
                    foreach (var channel in experiment.Value)
                        foreach (var imageType in channel.Value)
                            foreach (var image in imageType.Value)
                                _lstImageIds.Items.Add(new KeyValuePair<string, string>(
                                    experiment.Key + "." + channel.Key + "." + imageType.Key + "." + image.Key, image.Value));
            }
            catch (Exception ex)
            {
                SetErrorLog("getting result", ex);
            }
        }

        private ImageInfo OpenSelectedImage()
        {
            if (_lstImageIds.SelectedItem == null)
                throw new InvalidOperationException("Please select an image.");
            // Unboxes the KeyValuePair added by BtnGetResultClick; its Value is the image id,
            // opened together with the currently selected result.
            var image = (KeyValuePair<string, string>) _lstImageIds.SelectedItem;
            var info = _mode.OpenImage(SelectedResultId(), image.Value);
            _txtImageWidth.Text = info.Width.ToString(CultureInfo.InvariantCulture);
            _txtImageHeight.Text = info.Height.ToString(CultureInfo.InvariantCulture);
            return info;
        }

        private void BtnOpenImageClick(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                var info = OpenSelectedImage();
                // GetImageData without arguments reads the image just opened by OpenSelectedImage,
                // so the open must come first.
                _imageView.Image = ImageTools.ConvertRawImg2Bitmap8Bpp(info, _mode.GetImageData());
            }
            catch (Exception ex)
            {
                SetErrorLog("opening image", ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void BtnOpenImageRoiClick(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                var info = OpenSelectedImage();
                // The region keeps the full image's bit depth and resolution but takes its size
                // from the text boxes; the defaults 0, 0, 100, 100 read a 100 by 100 block from
                // the top-left corner. A negative or non-numeric size makes uint.Parse throw,
                // which is shown as an error.
                var roiInfo = new ImageInfo(uint.Parse(_txtRoiWidth.Text), uint.Parse(_txtRoiHeight.Text),
                    info.Bitdepth, info.ResolutionPixelPerMm);
                var data = _mode.GetImageData(int.Parse(_txtRoiX.Text), int.Parse(_txtRoiY.Text),
                    (int) roiInfo.Width, (int) roiInfo.Height);
                _imageView.Image = ImageTools.ConvertRawImg2Bitmap8Bpp(roiInfo, data);
            }
            catch (Exception ex)
            {
                SetErrorLog("opening image ROI", ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void BtnCloseImageClick(object sender, EventArgs e)
        {
            try
            {
                // The picture already shown stays in the view.
                _mode.CloseImage();
            }
            catch (Exception ex)
            {
                SetErrorLog("closing image", ex);
            }
        }

        private void BtnReanalyzeClick(object sender, EventArgs e)
        {
            try
            {
                _progressBar.Value = 0;
                // Progress comes back later through OnReanalyzeProgress, so this call only starts
                // the work.
                _mode.StartReAnalyzeResult(SelectedResultId(), _txtAssay.Text, OnReanalyzeProgress);
                SetLog("LibraryMode: re-analysis started.");
            }
            catch (Exception ex)
            {
                SetErrorLog("starting re-analysis", ex);
            }
        }

        /// <summary>
        /// Comes on a thread of the connection.
        /// </summary>
        private void OnReanalyzeProgress(ReanalyzeResult result)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the same call on the UI thread and returns at once, so the
                // connection thread does not wait for the UI.
                BeginInvoke((MethodInvoker) (() => OnReanalyzeProgress(result)));
                return;
            }
            // A null Status counts as progress, not as failure.
            if (result.Status != null && result.Status.Exception != null)
            {
                _progressBar.Value = 0;
                SetLog("LibraryMode: re-analysis failed: " + result.Status.ErrorMessage);
                return;
            }
            // ProgressBar throws outside its 0 to 100 range, so for example 120 is shown as 100
            // and -5 as 0.
            _progressBar.Value = Math.Max(0, Math.Min(100, result.Progress));
            SetLog(string.Format("LibraryMode: re-analysed {0}, {1}%", result.WellId, result.Progress));
        }

        private void BtnAbortReanalyzeClick(object sender, EventArgs e)
        {
            try
            {
                // The progress bar keeps its last value after an abort.
                _mode.AbortReAnalysis();
                SetLog("LibraryMode: re-analysis aborted.");
            }
            catch (Exception ex)
            {
                SetErrorLog("aborting re-analysis", ex);
            }
        }
    }
}
