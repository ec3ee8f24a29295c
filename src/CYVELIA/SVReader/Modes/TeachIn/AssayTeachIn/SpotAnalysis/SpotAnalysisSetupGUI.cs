/*
 * Lets the user check and tune spot analysis results: it shows per-channel images with a spot grid
 * drawn over them, lists per-spot results in an editable list view, and binds a configuration
 * proxy to a property grid. The host calls Init first and then ApplyExperimentResult with the
 * result and one image buffer per channel. The channel combo picks a buffer by index and the image
 * combo picks a named image inside it. Save, re-analysis and scan-area changes run through the
 * host-supplied actions SaveButtonClicked, AnalyzeClicked and AreaClicked, and navigation is
 * reported through Finished. UpdateProgressDlg shows and closes a progress dialog whose cancel
 * path sets _scanAborted, which later decides whether the editing controls are re-enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.Imaging;
using CYVELIA.Lib.Logging;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Imager;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.SpotAnalysis.Model;
using CYVELIA.SVReader.Modes.TeachIn.DialogForms;
using CYVELIA.SVReader.Modes.View;
using CYVELIA.SVReader.Properties;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Grid;
using CYVELIA.SVReader.Utils.Mode;
using CYVELIA.LORROLIO;
using WinFormsControls;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Timer = System.Windows.Forms.Timer;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.SpotAnalysis
{

    /// <summary>
    /// View for spot analysis part in assay teach-in
    /// </summary>
    internal partial class SpotAnalysisSetupGUI : UserControl, ITeachInModeGUI, IRunGui
    {
        #region Events

        /// <summary>
        /// This event is triggered when the enabled state of the back button should change
        /// </summary>
        public event EventHandler<ButtonEnabledEventArgs> BackButtonEnabledChanged;

        /// <summary>
        /// This event is triggered when the enabled state of the next button should change
        /// </summary>
        public event EventHandler<ButtonEnabledEventArgs> NextButtonEnabledChanged;

        /// <summary>
        /// This event is triggered when the enabled state of the accept button should change
        /// </summary>
        public event EventHandler<ButtonEnabledEventArgs> AcceptButtonEnabledChanged;

        /// <summary>
        /// This event is triggered when the enabled state of the cancel button should change
        /// </summary>
        public event EventHandler<ButtonEnabledEventArgs> CancelButtonEnabledChanged;

        /// <summary>
        /// This event is triggered when the user selects to change teach in mode in the teach in mode widget
        /// </summary>
        public event EventHandler<TeachInModeEventArgs> TeachInModeButtonChanged;

        /// <summary>
        ///  This event is triggered when we are finished
        /// </summary>
        public event EventHandler<ModeFinishedEventArgs> Finished;

        /// <summary>
        /// This event is triggered when the scan is canceled
        /// </summary>
        public event EventHandler<EventArgs> ScanCanceled;
        #endregion

        #region Private member
        /// <summary>
        /// Source of assay configurations (for grid drawing, channel names and saving spots) and of
        /// teach-in and plate holder settings.
        /// </summary>
        private DataLayer2 _dataLayer;
        /// <summary>
        /// Index of the current channel, used for both _channelImageBuffers and ExperimentResult;
        /// OnChannelSelectChanged sets it from the channel combo's SelectedIndex.
        /// </summary>
        private int _channelId;
        /// <summary>
        /// Either _emptyImage or an image taken from _imageBuffer; DrawGrid draws onto whatever
        /// this refers to.
        /// </summary>
        private CSVImage _displayedImage;
        /// <summary>
        /// Named images of the current channel; it is always one entry of _channelImageBuffers.
        /// </summary>
        private SVImageBuffer _imageBuffer;
        /// <summary>
        /// One buffer per channel in channel order; ApplyExperimentResult disposes the images of
        /// the old list before replacing it with a new one.
        /// </summary>
        private List<SVImageBuffer> _channelImageBuffers;
        /// <summary>
        /// Set only by SaveImages; OnButtonBackClicked offers to save while it is false.
        /// </summary>
        private bool _imagesSaved;
        private IImagerParams _imagerParams;

        /// <summary>
        /// Grid cells of the microarray image, handed to the grid drawing; HitTestIdx searches it
        /// and expects cell i to match result list row i.
        /// </summary>
        private readonly List<MicroarrayGridItem> _microarrayGridRects = new List<MicroarrayGridItem>();
        /// <summary>
        /// Index of the highlighted result row, or -1 when none; reset on every channel change.
        /// </summary>
        private int _lastActiveGridRect = -1;
        /// <summary>
        /// Placeholder shown until results arrive; Init shows it and Dispose releases it.
        /// </summary>
        private readonly CSVImage _emptyImage = CSVImageFactory.Create();
        /// <summary>
        /// Subitem being edited in place; the edit box writes its text back here when it loses
        /// focus.
        /// </summary>
        private ListViewItem.ListViewSubItem _editResultsCurrentSubitem = new ListViewItem.ListViewSubItem();
        private ListViewItem _editResultsCurrentItem = new ListViewItem();
        /// <summary>
        /// Set by Escape in the edit box so that the following Leave discards the typed text; Leave
        /// clears it again.
        /// </summary>
        private bool _editResultsCancelEdit;
        /// <summary>
        /// Replaced with a new instance every time it is closed, because a modeless form that has
        /// been closed cannot be shown again.
        /// </summary>
        private DlgProgressBar _progressDialog = new DlgProgressBar();
        private ConfigSetProxy _cfgProxy;
        /// <summary>
        /// True once the user cancels a scan; reset in Init and when the progress dialog opens
        /// again, and used to keep controls disabled and to skip the save-images prompt.
        /// </summary>
        private bool _scanAborted;

        /// <summary>
        /// This action is called when the apply changes button is clicked
        /// </summary>
        public Action AnalyzeClicked;
        /// <summary>
        /// This action is called when a new scan area has been selected
        /// </summary>
        public Action AreaClicked;
        /// <summary>
        /// This action is called when the config is saved
        /// </summary>
        public Action SaveButtonClicked;
        #endregion

        #region Public ctor and member functions

        /// <summary>
        /// Result of the last analysis, indexed by channel; UpdateChannelSelectCombo builds one
        /// combo entry per element.
        /// </summary>
        public SVExperimentResult ExperimentResult { get; private set; }

        public SpotAnalysisSetupGUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispose image used
        /// </summary>
        public void DeInit()
        {
            // A handle of zero or less marks an image without a native image behind it, so nothing
            // is removed from it.
            if (_displayedImage != null && _displayedImage.GetHandle() > 0)
                _displayedImage.RemoveAllGOOs();

            if (_imageBuffer != null)
            {
                // Releases every image of the current buffer that has a handle and content; empty
                // or handle-less entries are skipped.
                foreach (var name in _imageBuffer.Names)
                {
                    if (_imageBuffer[name].GetHandle() > 0 && !_imageBuffer[name].IsEmpty())
                    {
                        _imageBuffer[name].RemoveAllGOOs();
                        SVLogger.Debug(string.Format("SpotAnalysisSetupGUI: Dispose Image with handle={0}", _imageBuffer[name].GetHandle()), null);
                        _imageBuffer[name].Dispose();
                    }
                }
            }

            // Does the same for each channel buffer, skipping null buffers and null, handle-less
            // or empty images.
            if (_channelImageBuffers != null)
            {
                foreach (var imageBuffer in _channelImageBuffers)
                {
                    if (imageBuffer == null)
                        continue;

                    foreach (var name in imageBuffer.Names)
                    {
                        if (imageBuffer[name] == null || imageBuffer[name].GetHandle() <= 0 ||
                            imageBuffer[name].IsEmpty())
                            continue;

                        imageBuffer[name].RemoveAllGOOs();
                        imageBuffer[name].Dispose();
                    }
                }
            }
            // Detaches the display so it no longer refers to images that were just disposed.
            _imageDisplay.Image = null;
        }

        /// <summary>
        /// Shows the empty placeholder and opens the progress dialog at 10 % before loading data.
        /// The plate button text comes from the teach-in configuration named "default", and the
        /// position button is enabled only when the imager parameters are SelviRelImagerParams, the
        /// only type its click handler can use.
        /// </summary>
        public void Init(DataLayer2 dataLayer, FromFileOrOtherImagerParams parameters, ConfigSetProxy cfg)
        {
            _scanAborted = false;
            _displayedImage = _emptyImage;
            _imageDisplay.Image = _displayedImage;
            Utils.Utils.SetupImageDisplay(_imageDisplay);
            _imageDisplay.ShowIGOOs = true;

            UpdateProgressDlg(true, 10);

            _dataLayer = dataLayer;
            _cfgProxy = cfg;
            var plateHolderConfig = _dataLayer.TeachInConfigGet("default");
            SetPlateButtonText(plateHolderConfig.PlateHolderMount, plateHolderConfig.AreaId);

            _propGridSpotAnalysis.SelectedObject = cfg;
            // Widens the name column of the grid to fit the longest property name before expanding
            // all items.
            SVPropertyGridHelper.MoveSplitterToLongestDisplayName(_propGridSpotAnalysis, 100);
            _propGridSpotAnalysis.ExpandAllGridItems();

            _imagerParams = parameters.OtherImager.ImagerParams;
            _btnMicroArrayPosition.Enabled = _imagerParams is SelviRel.Imager.SelviRelImagerParams;

            _displayedImage.Empty();
            _imageDisplay.UpdateDisplay();
        }

        private void SetPlateButtonText(int mountId, string areaId)
        {
            _btnMicroArrayPosition.Text = "             Mount Rack: " + mountId + Environment.NewLine +
                                          "             Scan Position: " + areaId;
        }

        /// <summary>
        /// When new buffers are passed and old ones exist, the images of the old list are disposed
        /// first and the list is then replaced. The current buffer is then picked by _channelId.
        /// Refilling the channel combo sets its selection, which can trigger OnChannelSelectChanged
        /// to fill the image combo, the result list and the grid. The progress dialog is closed at
        /// the end.
        /// </summary>
        public void ApplyExperimentResult(SVExperimentResult result, List<SVImageBuffer> expImageBuffers  = null)
        {
            ExperimentResult = result;
            if (expImageBuffers != null && _channelImageBuffers != null)
            {
                foreach (var imageBuffer in _channelImageBuffers)
                {
                    if (imageBuffer == null)
                        continue;

                    foreach (var name in imageBuffer.Names)
                    {
                        if (imageBuffer[name] == null || imageBuffer[name].GetHandle() <= 0 ||
                            imageBuffer[name].IsEmpty())
                            continue;

                        imageBuffer[name].RemoveAllGOOs();
                        imageBuffer[name].Dispose();
                    }
                }
            }
            if (expImageBuffers != null)
                _channelImageBuffers = expImageBuffers;
            // Without new buffers the list from an earlier call is reused for the new result.
            _imageBuffer = _channelImageBuffers[_channelId];                      
            
            UpdateImageDisplay();
            UpdateChannelSelectCombo();

            // On every change enable the accept button
            if (AcceptButtonEnabledChanged != null)
                AcceptButtonEnabledChanged(this, new ButtonEnabledEventArgs(true));

            UpdateProgressDlg(false, 100);
        }

        /// <summary>
        /// Does nothing while no image name is selected, for example before the image combo has
        /// been filled.
        /// </summary>
        private void UpdateImageDisplay()
        {          
            if (_cboImageToDisp.SelectedItem == null)
                return;

            var image = _imageBuffer[(string)_cboImageToDisp.SelectedItem];

            _displayedImage = image;           
            _imageDisplay.Image = _displayedImage;
            _imageDisplay.UpdateDisplay();
        }

        /// <summary>
        /// Fills the combo only while it is empty, so the names come from the first buffer seen and
        /// stay the same across channel switches. Admins get every image that has a handle and
        /// content; other users get only MICROARRAY. MICROARRAY is then preselected.
        /// </summary>
        private void UpdateImageSelCombo()
        {
            if (_cboImageToDisp.Items.Count == 0)
            {
                foreach (var name in _imageBuffer.Names)
                {                    
                    if (Globals.SysConfig.UserRights == eUserRights.ADMIN || 
                        name == SVExperiment2.eImages.MICROARRAY.ToString())
                    {
                        if (_imageBuffer[name].GetHandle() > 0 && !_imageBuffer[name].IsEmpty())
                        {                           
                            _cboImageToDisp.Items.Add(name);
                        }
                    }
                }

                _cboImageToDisp.SelectedItem = SVExperiment2.eImages.MICROARRAY.ToString();
            }

        }

        /// <summary>
        /// Returns -1 unless the MICROARRAY image is shown, otherwise the index of the first grid
        /// cell containing the point in image coordinates, or -1 if no cell contains it.
        /// </summary>
        private int HitTestIdx(Point mouseCoord)
        {
            if (_cboImageToDisp.Text != SVExperiment2.eImages.MICROARRAY.ToString())
                return -1;

            var idx = _microarrayGridRects.FindIndex(gi => gi.GridRectangle.Contains(mouseCoord));

            return idx;
        }

        #endregion

        #region ITeachInMode implementation
        /// <summary>
        /// The result of SaveConfig is ignored here, so the step is left even if saving failed. The
        /// save prompt is skipped after an aborted scan because there are no complete images then.
        /// </summary>
        public void OnButtonBackClicked(object sender, EventArgs e)
        {
            SaveConfig();
            if(!_imagesSaved && !_scanAborted)
            {
                if (MessageBox.Show(this, "Images have not been saved. " + "Would you like to save them?", "Save Images?",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    Cursor.Current = Cursors.WaitCursor;

                    SaveImages();
                }
            }
            if (Finished != null)
                Finished(this, new ModeFinishedEventArgs(null, eModeNextStep.BACK));
        }

        /// <summary>
        /// Saves the configuration and moves on whether or not saving succeeded.
        /// </summary>
        public void OnButtonNextClicked(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            SaveConfig();

            if (Finished != null)
            {
                Finished(this, new ModeFinishedEventArgs(null, eModeNextStep.NEXT));
            }
        }

        /// <summary>
        /// Stops without finishing when SaveConfig reports a failure, so the user stays in this
        /// step.
        /// </summary>
        public void OnButtonAcceptClicked(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            if (SaveConfig())
            {
                return;
            }

            // Only save results if result list is not empty
            if (_resultListView.Items.Count > 0)
            {
                var assay = _dataLayer.AssayGet(ExperimentResult.ExperimentName);
                var experimentConfig = assay.GetExperimentConfig();


                // Each row's text is the spot number and must parse as an integer, or
                // Convert.ToInt32 throws. Example: a row "12" with an Id subitem "A1" sets Id "A1"
                // on spot 12, and a spot with number 12 is first added if none exists.
                foreach (ListViewItem listItem in _resultListView.Items.Cast<ListViewItem>())
                {
                    int number = Convert.ToInt32(listItem.Text);
                    var spot = experimentConfig.MicroArray.Spots.List.FirstOrDefault(x => x.Number == number);

                    if (spot == null)
                    {
                        spot = new Spot() { Number = number };
                        experimentConfig.MicroArray.Spots.List.Add(spot);
                    }

                    foreach (ListViewItem.ListViewSubItem subItem in listItem.SubItems)
                    {
                        if (subItem.Name == "Id")
                            spot.Id = subItem.Text;
                        if (subItem.Name == "Name")
                            spot.Name = subItem.Text;
                    }
                }

                // Only rows that are present are written; spots without a row keep their stored
                // values.
                experimentConfig.MicroArray.Spots.Save();
            }


            if (Finished != null)
            {
                Finished(this, new ModeFinishedEventArgs(null, eModeNextStep.FINISHED));
            }
        }

        /// <summary>
        /// Saves the spot analysis config
        /// </summary>
        /// <returns>true, if save fails</returns>
        private bool SaveConfig()
        {
            if (SaveButtonClicked != null)
            {
                try
                {
                    SaveButtonClicked();
                }
                catch (Exception e)
                {
                    MessageBox.Show(this, e.Message, "Save config error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return true;
                }
            }
            return false;
        }

        public void OnButtonCancelClicked(object sender, EventArgs e)
        {
            //  Do nothing
        }

        public void OnChangeTeachInModeClicked(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            SaveConfig();
        }

        #endregion

        #region private event member function

        /// <summary>
        /// Redraws the grid after switching images because DrawGrid draws onto the image that has
        /// just become _displayedImage.
        /// </summary>
        private void OnComboImageToDisplay_SelectionChanged(object sender, EventArgs e)
        {
            UpdateImageDisplay();

            DrawGrid();
            _imageDisplay.UpdateDisplay();
        }

        private void OnToolStripBtnZoomIn_Click(object sender, EventArgs e)
        {
            // Each click doubles the zoom; no upper limit is enforced here.
            _imageDisplay.ZoomFactor *= 2.0;
        }

        private void OnToolStripBtnZoomOut_Click(object sender, EventArgs e)
        {
            // Halves only while the zoom is above 0.2: from 1 the steps are 0.5, 0.25, 0.125, and
            // then it stops.
            if (_imageDisplay.ZoomFactor > 0.2)
                _imageDisplay.ZoomFactor *= 0.5;
        }

        /// <summary>
        /// A left click on a grid cell highlights the list row with the same index. The previous
        /// row is reset first and the grid is redrawn before the new row is marked yellow, selected
        /// and scrolled into view.
        /// </summary>
        private void m_ImageDisplay_MouseInteraction(object sender, SVImageDisplayControl.SVMouseEventArgs e)
        {
            if (e.MouseBtn == (int)SVImageDisplayControl.eMouseBtn.LEFT)
            {
                var idx = HitTestIdx(e.MousePtImgCoords);

                if (idx >= 0)
                {
                    if (_lastActiveGridRect >= 0)
                    {
                        _resultListView.Items[_lastActiveGridRect].BackColor = _resultListView.BackColor;
                        _resultListView.Items[_lastActiveGridRect].Selected = false;
                    }

                    DrawGrid();
                    _imageDisplay.UpdateDisplay();

                    _resultListView.Items[idx].BackColor = Color.Yellow;
                    _resultListView.Items[idx].Selected = true;
                    _resultListView.Items[idx].EnsureVisible();
                    _resultListView.Update();

                    _lastActiveGridRect = idx;
                }
            }
        }

        /// <summary>
        /// Switching channels swaps the buffer, refreshes the image and result list from
        /// ExperimentResult for that channel, and clears the highlight because row indices now
        /// refer to other spots.
        /// </summary>
        private void OnChannelSelectChanged(object sender, EventArgs e)
        {
            _channelId = _cboChannelConfig.SelectedIndex;
            _imageBuffer = _channelImageBuffers[_channelId];

            UpdateImageSelCombo();
            UpdateImageDisplay();

            ViewHelper.UpdateResultListView(_resultListView, ExperimentResult[_channelId]);
            _lastActiveGridRect = -1;

            DrawGrid();
            _imageDisplay.UpdateDisplay();
        }

        #endregion

        #region private  member functions

        /// <summary>
        /// Draws only on the MICROARRAY image, so other images stay unmarked and HitTestIdx returns
        /// -1 for them. The spot shape and array analysis settings come from the current proxy, and
        /// the channel's transform from its result.
        /// </summary>
        private void DrawGrid()
        {
            if (_cboImageToDisp.Text != SVExperiment2.eImages.MICROARRAY.ToString())
                return;

            var assay = _dataLayer.AssayGet(ExperimentResult.ExperimentName);
            var experimentConfig = assay.GetExperimentConfig();

            Utils.Grid.DrawGrid.Process(_displayedImage, 
                                    ExperimentResult,
                                    experimentConfig.MicroArray,
                                    _cfgProxy.Config.AlgoSpotFindingConfigStd.SpotShape, 
                                    _cfgProxy.Config.AlgoArrayAnalysisConfig,
                                    _microarrayGridRects,
                                    _channelId,
                                    -1,
                                    ExperimentResult[_channelId].Transform);
        }

        /// <summary>
        /// Builds one entry per result channel, e.g. "1: &lt;filter name&gt;, 150 ms"; {2:F0}
        /// rounds the exposure time, so 149.6 ms shows as 150.
        /// </summary>
        private void UpdateChannelSelectCombo()
        {
            _cboChannelConfig.Items.Clear();

            if (!ExperimentResult.IsEmpty())
            {
                SVExperimentConfig experimentConfig = _dataLayer.AssayGet(ExperimentResult.ExperimentName).GetExperimentConfig();
                for (int idx = 0; idx < ExperimentResult.Count(); idx++)
                {
                    var filterName =
                        IlluminationIdConverter.FilterToDisplayName[experimentConfig.Channels[idx].Description];
                    _cboChannelConfig.Items.Add(string.Format("{0}: {1}, {2:F0} ms", idx + 1, filterName,
                        experimentConfig.Channels[idx].ExposureTimeMs));
                }
            }

            // Keeps the current channel if it still exists, otherwise falls back to the first;
            // e.g. _channelId 2 with two entries gives 2 >= 3 false, so index 0 is chosen and
            // OnChannelSelectChanged updates _channelId.
            if (_cboChannelConfig.Items.Count >= _channelId + 1)
            {
                _cboChannelConfig.SelectedIndex = _channelId;
            }
            else if (_cboChannelConfig.Items.Count > 0)
            {
                _cboChannelConfig.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Errors from saving are shown to the user instead of being thrown back into the UI event
        /// loop.
        /// </summary>
        private void m_saveImagesButton_Click(object sender, EventArgs e)
        {
            try
            {
                SaveImages();
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, exception.Message, "Save images error", MessageBoxButtons.OK,
                    MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Loops until images are saved or the user gives up: cancelling the folder dialog ends it,
        /// a non-empty directory asks for another folder, and a failed save offers a retry.
        /// </summary>
        private void SaveImages()
        {
            while (true)
            {
                //Saving images to same directory
                var folderBrowserDialog = new FolderBrowserDialog
                {
                    SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                };

                if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
                    break;

                var multiChannelImageFromDisk = new MultiChannelImageFromDisk(folderBrowserDialog.SelectedPath);

                if (!multiChannelImageFromDisk.CheckBeforeSave())
                {
                    if ((MessageBox.Show(this, "Directory is not empty. Please choose a different one.", "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1) != DialogResult.OK))

                    {
                        break;
                    }
                    continue;
                }

                // Collects only the MICROARRAY image of each channel buffer, in channel order;
                // buffers without that image are skipped.
                var channelImages =
                    _channelImageBuffers.Where(imageBuffer => imageBuffer.Contains(SVExperiment2.eImages.MICROARRAY.ToString()))
                                        .Select(imageBuffer => imageBuffer[SVExperiment2.eImages.MICROARRAY.ToString()]).ToList();

                _imagesSaved = multiChannelImageFromDisk.Save(channelImages);

                if (!_imagesSaved)
                {
                    var message = "Saving images has failed. Would you like to try again?";
                    if (MessageBox.Show(this, message, "Error", MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
                        break;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Return keeps the text and Escape discards it; hiding the focused box moves focus away,
        /// and txtEditResults_Leave then applies or drops the text according to
        /// _editResultsCancelEdit.
        /// </summary>
        private void txtEditResults_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == Convert.ToChar(Keys.Return))
            {
                _editResultsCancelEdit = false;
                e.Handled = true;
                _txtEditResults.Hide();
            }

            if (e.KeyChar == Convert.ToChar(Keys.Escape))
            {
                _editResultsCancelEdit = true;
                e.Handled = true;
                _txtEditResults.Hide();
            }
        }

        /// <summary>
        /// Only the Id and Name subitems can be edited, matching the subitems OnButtonAcceptClicked
        /// copies into the spots.
        /// </summary>
        private void m_ResultListView_MouseClick(object sender, MouseEventArgs e)
        {
            _editResultsCurrentItem = _resultListView.GetItemAt(e.X, e.Y);
            if (_editResultsCurrentItem != null)
            {
                _editResultsCurrentSubitem = _editResultsCurrentItem.GetSubItemAt(e.X, e.Y);
                if (_editResultsCurrentSubitem.Name == "Id" || _editResultsCurrentSubitem.Name == "Name")
                {
                    int i, j;
                    // The subitem bounds are relative to the list view, so the list view's offset
                    // is added to place the edit box over the cell; the extra 2 pixels shift it
                    // just right of the cell's edge.
                    i = _editResultsCurrentSubitem.Bounds.Left + 2;
                    j = _editResultsCurrentSubitem.Bounds.Width;
                    _txtEditResults.SetBounds(i + _resultListView.Left, _editResultsCurrentSubitem.Bounds.Top + _resultListView.Top,
                                             j, _editResultsCurrentSubitem.Bounds.Height);
                    _txtEditResults.Text = _editResultsCurrentSubitem.Text;
                    _txtEditResults.Show();
                    _txtEditResults.Focus();
                }
            }
        }

        /// <summary>
        /// Writes the text into the subitem remembered at click time, unless Escape cancelled the
        /// edit.
        /// </summary>
        private void txtEditResults_Leave(object sender, EventArgs e)
        {
            _txtEditResults.Hide();
            if (_editResultsCancelEdit)
                _editResultsCancelEdit = false;
            else
                _editResultsCurrentSubitem.Text = _txtEditResults.Text;
            _resultListView.Focus();
        }

        /// <summary>
        /// Lets the user pick another rack mount and scan area, stores them in the imager
        /// parameters and clears the image before AreaClicked starts a new acquisition. On an
        /// exception the progress dialog opened here is closed again.
        /// </summary>
        private void m_microArrayPositionButton_Click(object sender, EventArgs e)
        {
            try
            {
                var arImagerParams = _imagerParams as SelviRel.Imager.SelviRelImagerParams;
                if (arImagerParams != null)
                {
                    var rack = _dataLayer.PlateHolderGet(arImagerParams.Rack.PlateHolderName);
                    var dlg = new PlateDialog(arImagerParams.Rack, rack, arImagerParams.ScanAreaId,
                        arImagerParams.PlateHolderMount);
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        UpdateProgressDlg(true, 10);

                        arImagerParams.ScanAreaId = dlg.ScanAreaId;
                        arImagerParams.PlateHolderMount = dlg.MountId;
                        SetPlateButtonText(dlg.MountId, dlg.ScanAreaId);

                        Cursor.Current = Cursors.WaitCursor;

                        if (AreaClicked != null)
                        {
                            _displayedImage.Empty();
                            _imageDisplay.UpdateDisplay();
                            AreaClicked();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateProgressDlg(false, 100);
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// A failure from SaveConfig is already shown by SaveConfig itself.
        /// </summary>
        private void m_toolStripBtnSave_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            SaveConfig();
        }

        /// <summary>
        /// Runs the host's analysis with a wait cursor and shows any exception as a message,
        /// restoring the cursor on both paths.
        /// </summary>
        private void m_applyChangesButton_Click(object sender, EventArgs e)
        {
            if (AnalyzeClicked != null)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    AnalyzeClicked();
                }
                catch (Exception ex)
                {
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1);
                    return;
                }

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Shows the description of the selected property, or clears the box for entries such as
        /// categories that have no property descriptor.
        /// </summary>
        void _propGridSpotAnalysis_SelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
        {
            _txtPropertyGridHelp.Text = string.Empty;
            if (e.NewSelection.PropertyDescriptor != null)
                _txtPropertyGridHelp.Text = e.NewSelection.PropertyDescriptor.Description;
        }

        #endregion


        #region IRunGui implementation

        /// <summary>
        /// Calls from other threads are passed to the UI thread through Invoke. On the first show
        /// the parent form is disabled, the abort flag is cleared and the cancel handler is
        /// subscribed. Progress only rises: with the bar at 10, a call with 5 changes nothing and a
        /// call with 40 sets 40.
        /// </summary>
        public void UpdateProgressDlg(bool show, double progressInpercent, string hint = null)
        {
            MethodInvoker methodInvoker = null;
            if (InvokeRequired)
            {
                if (methodInvoker == null)
                {
                    methodInvoker = () => UpdateProgressDlg(show, progressInpercent, hint);
                }
                Invoke(methodInvoker);
                return;
            }

            if (show)
            {
                if (!_progressDialog.Visible)
                {
                    if (ParentForm != null)
                        ParentForm.Enabled = false;

                    _scanAborted = false;
                    _progressDialog.SetHint("Acquisition progress");
                    _progressDialog.ButtonEnabled = true;
                    _progressDialog.CancelClicked += ProgressDialogOnCancelClicked;
                    _progressDialog.TopMost = true;
                    _progressDialog.StartPosition = FormStartPosition.CenterScreen;
                    _progressDialog.ProgressValue = 10;
                    _progressDialog.Show();
                }

                if (progressInpercent > _progressDialog.ProgressValue)
                    _progressDialog.ProgressValue = progressInpercent;

                if (!string.IsNullOrEmpty(hint))
                    _progressDialog.SetHint(hint);
            }
            else
            {
                // Closing re-enables the parent, unsubscribes the handler and creates a fresh
                // dialog for the next show. After an aborted scan the editing and image controls
                // stay disabled because the images are incomplete.
                if (ParentForm != null)
                    ParentForm.Enabled = true;
                _progressDialog.CancelClicked -= ProgressDialogOnCancelClicked;
                _progressDialog.Close();
                _progressDialog = new DlgProgressBar();

                // Enable buttons of GUI after progress is closed
                _propGridSpotAnalysis.Enabled = (!_scanAborted);
                _txtPropertyGridHelp.Enabled = (!_scanAborted);
                _btnSaveImages.Enabled = (!_scanAborted);
                _btnApplyChanges.Enabled = (!_scanAborted);
                _btnSave.Enabled = (!_scanAborted);
                _toolStrip1.Enabled = (!_scanAborted);
                _imageDisplay.Enabled = (!_scanAborted);
            }
        }

        /// <summary>
        /// Runs the same abort path as the dialog's cancel button and then closes the dialog, for
        /// when another step is chosen while a scan is running.
        /// </summary>
        public void Cancel()
        {
            // The dialog is open and the user selects another step the function is called without pressing cancel
            // Therefore the aborting has to be executed, too 
            ProgressDialogOnCancelClicked(this, new EventArgs());
            UpdateProgressDlg(false, 0);
        }

        /// <summary>
        /// Acts only when something listens to ScanCanceled. It sets the abort flag, disables the
        /// cancel button and the Next and Accept buttons, and then raises ScanCanceled.
        /// </summary>
        private void ProgressDialogOnCancelClicked(object sender, EventArgs eventArgs)
        {
            if (ScanCanceled != null)
            {
                _scanAborted = true;
                // Disable the cancel button as it wont cancel as fast as hoped for
                _progressDialog.ButtonEnabled = false;
                _progressDialog.SetHint("Aborting acquisition");

                //Disable navigation buttons while operation is aborted
                NextButtonEnabledChanged(this, new ButtonEnabledEventArgs(false));
                AcceptButtonEnabledChanged(this, new ButtonEnabledEventArgs(false));

                ScanCanceled(this, EventArgs.Empty);
            }
        }


        #endregion
    }
}
