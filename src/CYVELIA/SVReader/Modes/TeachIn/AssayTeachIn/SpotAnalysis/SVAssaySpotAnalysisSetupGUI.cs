/*
 * Runs the spot analysis step of an assay teach-in: it shows a scan's images per channel, draws
 * the microarray grid over them, lists spot results that can be renamed in place, and lets the
 * user edit the analysis config in a property grid. StartAssayTeachInStep must come first: it
 * binds the config, sets up the display and opens the progress dialog. ApplyExperimentResult then
 * takes the channel image buffers and results, fills the channel combo and closes the dialog.
 * Choosing a channel loads that channel's image buffer and result rows. The host supplies the
 * actual work through the AnalyzeClicked, AreaClicked and SaveButtonClicked delegates and hears
 * back through the events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.Imaging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.SpotAnalysis.Model;
using CYVELIA.SVReader.Modes.View;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.SpotAnalysis
{
    internal partial class SVAssaySpotAnalysisSetupGUI : UserControl, ITeachInModeGUI
    {
        //Fields
        private readonly List<MicroarrayGridItem> _microarrayGridRects = new List<MicroarrayGridItem>();
        /// <summary>
        /// Row index of the result item highlighted after a click on a grid rectangle; -1 means no
        /// row is highlighted. Reset whenever the result rows are rebuilt for another channel.
        /// </summary>
        private int _lastActiveGridRect = -1;
        // Properties
        public SVExperimentResult ExperimentResult { get; private set; }

        /// <summary>
        /// The four button events tell the host wizard whether its navigation buttons should be
        /// enabled; they are raised when results arrive and when a scan is cancelled.
        /// </summary>
        public event EventHandler<ButtonEnabledEventArgs> BackButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs> NextButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs> AcceptButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs> CancelButtonEnabledChanged;
        /// <summary>
        /// Declared for the teach-in mode interface; nothing in this control raises it.
        /// </summary>
        public event EventHandler<TeachInModeEventArgs> TeachInModeButtonChanged;
        /// <summary>
        /// Raised by the Back, Next and Accept handlers with the next wizard step and no payload.
        /// </summary>
        public event EventHandler<ModeFinishedEventArgs> Finished;

        /// <summary>
        /// Source of the assay's experiment config, read each time the grid is drawn or spot names
        /// are saved.
        /// </summary>
        private DataLayer.DataLayer2 _dataLayer;
        /// <summary>
        /// Index of the selected channel; it indexes the channel combo, _channelImageBuffers and
        /// ExperimentResult alike, so all three must list channels in the same order.
        /// </summary>
        private int _channelId;
        /// <summary>
        /// The single image object bound to the display; other images are loaded into it rather
        /// than replacing it.
        /// </summary>
        private CSVImage _image;
        /// <summary>
        /// Image buffer of the selected channel, keyed by image name.
        /// </summary>
        private SVImageBuffer _images;
        /// <summary>
        /// One buffer per channel, owned here once handed over: ApplyExperimentResult disposes the
        /// old ones by default.
        /// </summary>
        private List<SVImageBuffer> _channelImageBuffers;
        /// <summary>
        /// Set only by a successful SaveImages; while false and the scan was not aborted, Back asks
        /// whether to save.
        /// </summary>
        private bool _imagesSaved;
        private Interfaces.IImagerParams _imagerParams;
        /// <summary>
        /// Set by Escape in the edit box so the following Leave discards the typed text.
        /// </summary>
        private bool _editResultsCancelEdit;
        private ListViewItem.ListViewSubItem _editResultsCurrentSubitem = new ListViewItem.ListViewSubItem();
        private ListViewItem _editResultsCurrentItem = new ListViewItem();
        private ConfigSetProxy _cfgProxy;
        private bool _scanAborted;
        /// <summary>
        /// Replaced by a fresh instance each time it is closed, because a closed modeless form
        /// cannot be shown again.
        /// </summary>
        private DlgProgressBar _progressDialog = new DlgProgressBar();
        public event EventHandler<EventArgs> ScanCanceled;
        /// <summary>
        /// Host callbacks: AnalyzeClicked runs on a worker thread, while AreaClicked and
        /// SaveButtonClicked run on the UI thread.
        /// </summary>
        public Action AnalyzeClicked = null;
        public Action AreaClicked = null;
        public Action SaveButtonClicked = null;

        public SVAssaySpotAnalysisSetupGUI()
        {
            // Builds the controls and wires their event handlers.
            InitializeComponent();
        }

        /// <summary>
        /// Opens the step: shows the progress dialog at 10%, attaches the config to the property
        /// grid and leaves an empty image until results arrive through ApplyExperimentResult, which
        /// closes the dialog.
        /// </summary>
        public void StartAssayTeachInStep(
            SVReader.DataLayer.DataLayer2 dataLayer, SVReader.Imager.FromFileOrOtherImagerParams parameters, 
            ConfigSetProxy cfg)
        {
            // A new step starts unaborted, so the Back prompt and control enabling behave normally
            // again.
            _scanAborted = false;

            _image = new CSVImage();
            _imageDisplay.Image = _image;
            // Shared display setup is applied first, then IGOO display is forced on so the drawn
            // grid is visible.
            Utils.Utils.SetupImageDisplay(_imageDisplay);
            _imageDisplay.ShowIGOOs = true;
            UpdateProgressDlg(true, 10.0);

            _dataLayer = dataLayer;

            //Attach cfg to the property grid
            _cfgProxy = cfg;
            // The grid edits the proxy object directly; its changes are persisted only when
            // SaveConfig runs the host's save callback.
            _propGridSpotAnalysis.SelectedObject = cfg;

            // Widens the name column to fit the longest property name, with 100 passed as the
            // helper's extra argument.
            WinFormsControls.SVPropertyGridHelper.MoveSplitterToLongestDisplayName(_propGridSpotAnalysis, 100);
            _propGridSpotAnalysis.ExpandAllGridItems();

            _imagerParams = parameters.OtherImager.ImagerParams;
            // Choosing a plate position only makes sense for this imager type; for other
            // parameters the button stays disabled.
            _btnMicroArrayPosition.Enabled = (_imagerParams is SelviRel.Imager.SelviRelImagerParams);

            // Clears any image left from an earlier run before results come in.
            _image.Empty();
            _imageDisplay.UpdateDisplay();
        }

        /// <summary>
        /// Takes new results and per-channel buffers, refreshes the channel list, enables Accept
        /// and closes the progress dialog. Pass disposeImages false when the previous buffers must
        /// stay alive, for example because the caller still uses them.
        /// </summary>
        public void ApplyExperimentResult(ExperimentResult result, List<SVImageBuffer> expImageBuffers, bool disposeImages = true)
        {
            // The cast means callers must pass an SVExperimentResult; any other ExperimentResult
            // throws InvalidCastException.
            ExperimentResult = (SVExperimentResult)result;
            if((disposeImages) && (_channelImageBuffers != null))
            {
                for(int i = 0; i < _channelImageBuffers.Count; ++i)
                {
                    // Each old buffer is disposed and its slot nulled before the field is pointed
                    // at the new list.
                    _channelImageBuffers[i].Dispose();
                    _channelImageBuffers[i] = null;
                }
            }

            _channelImageBuffers = expImageBuffers;
            // Rebuilding the combo reselects a channel, which loads that channel's images and
            // results.
            UpdateChannelSelectCombo();
            if(AcceptButtonEnabledChanged != null)
                AcceptButtonEnabledChanged(this, new ButtonEnabledEventArgs(true));
            UpdateProgressDlg(false, 100.0);
        }

        #region Private Event Handlers
        /// <summary>
        /// Looks up the image named in the image combo within the current channel's buffer and
        /// loads it into the displayed image, or empties it if that image has no content.
        /// </summary>
        private void UpdateImageDisplay()
        {
            CSVImage image = _images[(string)_cboImageToDisp.SelectedItem];
            if(image.IsEmpty()) _image.Empty();
            else _image.Create(image);
            _imageDisplay.UpdateDisplay();
        }

        /// <summary>
        /// Fills the image combo only while it is empty, so the list is built once from the first
        /// channel shown and kept for later channels. Users whose rights equal the factory's User
        /// value see every non-empty image; anyone else sees only the preprocessed and microarray
        /// images.
        /// </summary>
        private void UpdateImageSelCombo()
        {
            if(_cboImageToDisp.Items.Count == 0)
            {
                foreach(string name in _images.Names)
                {
                    if(!_images[name].IsEmpty())
                    {
                        if((Globals.SysConfig.UserRights
                            == (eUserRights)SVSpotDetectionFactory.UserRights.User) ||
                            (name == SVExperiment2.eImages.PREPROCESSED.ToString()) ||
                            (name == SVExperiment2.eImages.MICROARRAY.ToString()))
                        {
                            _cboImageToDisp.Items.Add(name);
                        }
                    }
                }

                // Shows the microarray image by default, since grid drawing and hit testing need
                // it.
                _cboImageToDisp.SelectedItem = SVExperiment2.eImages.MICROARRAY.ToString();
            }
        }

        /// <summary>
        /// Returns the index of the grid rectangle containing an image coordinate, or -1 when none
        /// does or when another image is shown. The index is used directly as a result row index,
        /// so rectangles and rows must share order.
        /// </summary>
        private int HitTestIdx(Point mouseCoord)
        {
            if(_cboImageToDisp.Text != SVExperiment2.eImages.MICROARRAY.ToString()) return (-1);
            return _microarrayGridRects.FindIndex(gi => gi.GridRectangle.Contains(mouseCoord));
        }
        #endregion

        #region Event Handlers - View 
        /// <summary>
        /// Saves the config, offers to save images if they are unsaved and the scan was not
        /// aborted, then asks the host to go back. A failed config save still allows going back.
        /// </summary>
        public void OnButtonBackClicked(object sender, EventArgs e)
        {
            SaveConfig();
            if(!_imagesSaved && !_scanAborted)
            {
                if(MessageBox.Show(
                    this,
                    "Images have not been saved. Would you like to save them?", "Save Images?",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    Cursor.Current = Cursors.WaitCursor;
                    SaveImages();
                }
            }
            if(Finished != null) Finished(this, new ModeFinishedEventArgs(null, eModeNextStep.BACK));
        }
        /// <summary>
        /// Unlike Accept, Next proceeds even when the config save fails; the error has already been
        /// shown.
        /// </summary>
        public void OnButtonNextClicked(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            SaveConfig();
            if(Finished != null) Finished(this, new ModeFinishedEventArgs(null, eModeNextStep.NEXT));
        }

        /// <summary>
        /// Saves the config, then writes the edited spot ids and names into the assay's microarray
        /// spot list and finishes the mode.
        /// </summary>
        public void OnButtonAcceptClicked(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            // SaveConfig returns true on failure, so a failed save keeps the user on this step.
            if(SaveConfig()) return; // NOTE: If saving experiment fails we abort here!

            // NOTE: If no spots are searched within this channel we don't have results to save!
            if(_resultListView.Items.Count > 0)
            {
                // Save spotnames in experiment
                DataLayer.DataLayer2.Assay assay = _dataLayer.AssayGet(ExperimentResult.ExperimentName);
                SVExperimentConfig expCfg = assay.GetExperimentConfig();

                foreach(ListViewItem item in _resultListView.Items.Cast<ListViewItem>())
                {
                    // Each row's main text must be the integer spot number; any other text makes
                    // Convert.ToInt32 throw.
                    int number = Convert.ToInt32(item.Text);
                    Spot spot = expCfg.MicroArray.Spots.List.FirstOrDefault(x => x.Number == number);
                    // NOTE: If spot miss sth is detected when searching the spots that item does not exist in expCfg.MicroArray.Spots
                    if(spot == null)
                    {
                        spot = new Spot { Number = number };
                        expCfg.MicroArray.Spots.List.Add(spot);
                    }

                    // Only sub-items named Id and Name are copied; other columns are read-only
                    // results.
                    foreach(ListViewItem.ListViewSubItem subitem in item.SubItems)
                    {
                        if(subitem.Name == "Id") spot.Id = subitem.Text;
                        if(subitem.Name == "Name") spot.Name = subitem.Text;
                    }
                }

                expCfg.MicroArray.Spots.Save();
            }
            if(Finished != null) Finished(this, new ModeFinishedEventArgs(null, eModeNextStep.FINISHED));
        }

        /// <summary>
        /// Runs the host's save callback and shows any exception it throws. Returns true when
        /// saving failed and false when it succeeded or no callback is set.
        /// </summary>
        private bool SaveConfig()
        {
            if(SaveButtonClicked != null)
            {
                try
                {
                    SaveButtonClicked();
                }
                catch(Exception e)
                {
                    MessageBox.Show(this, e.Message, "Save config error", MessageBoxButtons.OK,
                        MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return true;
                }
            }
            return false;
        }

        public void OnChangeTeachInModeClicked(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            SaveConfig();
        }

        public void OnButtonCancelClicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Loads the chosen image and, for the microarray image, redraws the grid over it; the
        /// rectangle list passed to DrawGrid is the one HitTestIdx searches.
        /// </summary>
        private void OnComboImageToDisplay_SelectionChanged(object sender, EventArgs e)
        {
            UpdateImageDisplay();
            if(_cboImageToDisp.Text == SVExperiment2.eImages.MICROARRAY.ToString())
            {
                SVExperimentConfig expCfg
                    = _dataLayer.AssayGet(ExperimentResult.ExperimentName).GetExperimentConfig();
                ViewHelper.DrawGrid(
                    _image, ExperimentResult,
                    expCfg.MicroArray,
                    _cfgProxy.Config.AlgoSpotFindingConfigStd.SpotShape, _cfgProxy.Config.AlgoArrayAnalysisConfig, _microarrayGridRects,
                    _channelId, transform: ExperimentResult[_channelId].Transform);
            }
            _imageDisplay.UpdateDisplay();
        }

        private void OnToolStripBtnZoomIn_Click(object sender, EventArgs e)
        {
            // Each click doubles the zoom: 1, 2, 4 and so on.
            _imageDisplay.ZoomFactor *= 2;
        }

        private void OnToolStripBtnZoomOut_Click(object sender, EventArgs e)
        {
            // Halving stops once the factor is no longer above 0.2: from 1 it goes 0.5, 0.25,
            // 0.125, after which further clicks do nothing.
            if(_imageDisplay.ZoomFactor > 0.2)
                _imageDisplay.ZoomFactor *= 0.5;
        }

        #endregion

        /// <summary>
        /// On a left click over a grid rectangle, moves the highlight in the result list from the
        /// previous row to the matching row and scrolls to it.
        /// </summary>
        private void m_ImageDisplay_MouseInteraction(object sender, SVImageDisplayControl.SVMouseEventArgs e)
        {
            if(e.MouseBtn == (int)SVImageDisplayControl.eMouseButtons.MouseBtn1)
            {
                Point mouseCoord = e.MousePtImgCoords;
                int hit = HitTestIdx(mouseCoord);
                if(hit >= 0)
                {
                    // Restores the previous row's background and selection before marking the new
                    // one.
                    if(_lastActiveGridRect >= 0)
                    {
                        _resultListView.Items[_lastActiveGridRect].BackColor
                            = _resultListView.BackColor;
                        _resultListView.Items[_lastActiveGridRect].Selected = false;
                    }

                    if(_cboImageToDisp.Text == SVExperiment2.eImages.MICROARRAY.ToString())
                    {
                        SVExperimentConfig expCfg
                            = _dataLayer.AssayGet(ExperimentResult.ExperimentName).GetExperimentConfig();

                        // The grid is redrawn on the microarray image before the display is
                        // refreshed.
                        ViewHelper.DrawGrid(
                            _image, ExperimentResult,
                            expCfg.MicroArray,
                            _cfgProxy.Config.AlgoSpotFindingConfigStd.SpotShape, _cfgProxy.Config.AlgoArrayAnalysisConfig, _microarrayGridRects,
                            _channelId, transform: ExperimentResult[_channelId].Transform);
                    }

                    _imageDisplay.UpdateDisplay();

                    // to obtain a visual feedback of mark
                    _resultListView.Items[hit].BackColor = Color.Yellow; // more eye-catching than Hot Track ( blue)
                    _resultListView.Items[hit].Selected = true;
                    // scroll to this item
                    _resultListView.Items[hit].EnsureVisible();
                    _resultListView.Update();
                    // Remembered so the next click can clear this highlight.
                    _lastActiveGridRect = hit;
                }
            }
        }

        /// <summary>
        /// Switches every view to the chosen channel. _images must be set first, because the image
        /// combo and display both read from it.
        /// </summary>
        private void OnChannelSelectChanged(object sender, EventArgs e)
        {
            _channelId = _cboChannelConfig.SelectedIndex;
            _images = _channelImageBuffers[_channelId];
            UpdateImageSelCombo();
            UpdateImageDisplay();
            // The result rows are rebuilt for this channel, so the old highlight index no longer
            // applies.
            ViewHelper.UpdateResultListView(_resultListView, ExperimentResult[_channelId]);
            _lastActiveGridRect = -1;
            if(_cboImageToDisp.Text == SVExperiment2.eImages.MICROARRAY.ToString())
            {
                SVExperimentConfig expCfg
                    = _dataLayer.AssayGet(ExperimentResult.ExperimentName).GetExperimentConfig();

                ViewHelper.DrawGrid(
                    _image, ExperimentResult,
                    expCfg.MicroArray,
                    _cfgProxy.Config.AlgoSpotFindingConfigStd.SpotShape, _cfgProxy.Config.AlgoArrayAnalysisConfig, _microarrayGridRects,
                    _channelId, transform: ExperimentResult[_channelId].Transform);
            }
            _imageDisplay.UpdateDisplay();
        }

        /// <summary>
        /// Lists one entry per channel as its number, filter display name and exposure time, for
        /// example "2: &lt;filter&gt;, 250 ms" for an exposure of 249.6 ms, since F0 rounds to
        /// whole milliseconds.
        /// </summary>
        private void UpdateChannelSelectCombo()
        {
            _cboChannelConfig.Items.Clear();
            if(!ExperimentResult.IsEmpty())
            {
                SVExperimentConfig expCfg =
                    _dataLayer.AssayGet(ExperimentResult.ExperimentName).GetExperimentConfig();

                for(int i = 0; i < ExperimentResult.Count(); ++i)
                {
                    string filterName =
                        Experiment.IlluminationIdConverter.FilterToDisplayName[expCfg.Channels[i].Description];
                    _cboChannelConfig.Items.Add(
                        $"{i + 1}: {filterName}, {expCfg.Channels[i].ExposureTimeMs:F0} ms");
                }
            }
            // Keeps the previous channel if it still exists: with three entries and _channelId 1,
            // index 1 is reselected; with one entry and _channelId 2, it falls back to 0.
            // Assigning SelectedIndex raises SelectedIndexChanged, which runs
            // OnChannelSelectChanged.
            if(_cboChannelConfig.Items.Count >= _channelId + 1)
            {
                _cboChannelConfig.SelectedIndex = _channelId;
            }
            else
            {
                if(_cboChannelConfig.Items.Count > 0) _cboChannelConfig.SelectedIndex = 0;
            }
        }

        #region Result Editing

        // Handles the KeyPress event of the txtEditResults control.
        private void txtEditResults_KeyPress(object sender, KeyPressEventArgs e)
        {
            // If ESC pressed then cancel the edit process
            if(e.KeyChar == Convert.ToChar(Keys.Return))
            {
                // Return keeps the typed text; hiding the box moves focus away, so
                // txtEditResults_Leave commits it.
                _editResultsCancelEdit = false;
                e.Handled = true;
                _txtEditResults.Hide();
            }
            if(e.KeyChar == Convert.ToChar(Keys.Escape))
            {
                // Escape sets the cancel flag so the Leave handler drops the typed text.
                _editResultsCancelEdit = true;
                e.Handled = true;
                _txtEditResults.Hide();
            }
        }

        /// <summary>
        /// Opens the hidden text box over a clicked Id or Name cell so it can be edited; clicks on
        /// other columns or empty space do nothing.
        /// </summary>
        private void m_ResultListView_MouseClick(object sender, MouseEventArgs e)
        {
            // Get the row that was clicked
            _editResultsCurrentItem = _resultListView.GetItemAt(e.X, e.Y);
            if(_editResultsCurrentItem == null) return;

            // Get the column that was clicked
            _editResultsCurrentSubitem = _editResultsCurrentItem.GetSubItemAt(e.X, e.Y);
            if(_editResultsCurrentSubitem.Name == "Id" || _editResultsCurrentSubitem.Name == "Name")
            {
                // Cell bounds are relative to the list view, so the list view's own offset inside
                // the group box is added; the extra 2 pixels shift the box right.
                int left = _editResultsCurrentSubitem.Bounds.Left + 2;
                int width = _editResultsCurrentSubitem.Bounds.Width;

                _txtEditResults.SetBounds(left + _resultListView.Left,
                    _editResultsCurrentSubitem.Bounds.Top + _resultListView.Top, width,
                        _editResultsCurrentSubitem.Bounds.Height);
                _txtEditResults.Text = _editResultsCurrentSubitem.Text;
                _txtEditResults.Show();
                _txtEditResults.Focus();
            }
        }

        // Handles the Leave event of the txtEditResults control.
        private void txtEditResults_Leave(object sender, EventArgs e)
        {
            // Commits the edit unless Escape cancelled it; leaving by clicking elsewhere also
            // commits. The flag is cleared so the next edit starts uncancelled.
            _txtEditResults.Hide();
            if(_editResultsCancelEdit)
            {
                _editResultsCancelEdit = false;
            }
            else
            {
                _editResultsCurrentSubitem.Text = _txtEditResults.Text;
            }
            _resultListView.Focus();
        }

        #endregion Result Editing

        #region SaveImages

        /// <summary>
        /// Shows save errors in a message box instead of letting them escape the click handler.
        /// </summary>
        private void m_saveImagesButton_Click(object sender, EventArgs e)
        {
            try
            {
                SaveImages();
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Save images error", MessageBoxButtons.OK,
                    MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Asks for an empty folder and saves the preprocessed image of each channel that has one.
        /// Repeats until saving succeeds, the folder dialog is cancelled or the user declines to
        /// retry.
        /// </summary>
        private void SaveImages()
        {
            do
            {
                FolderBrowserDialog fbd = new FolderBrowserDialog {
                    SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                };
                if(fbd.ShowDialog() != DialogResult.OK) break;
                MultiChannelImageFromDisk mcIfd = new MultiChannelImageFromDisk(fbd.SelectedPath);
                // A non-empty folder is refused and the loop asks for another folder.
                if(!mcIfd.CheckBeforeSave())
                {
                    if(MessageBox.Show(this, "Directory is not empty. Please choose a different one.", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1) != DialogResult.OK) break;
                }
                else
                {
                    // Channels without a preprocessed image are skipped, so the saved list can be
                    // shorter than the channel count.
                    List<CSVImage> images
                        = (from imageBuffer in _channelImageBuffers
                           where imageBuffer.Contains(SVExperiment2.eImages.PREPROCESSED.ToString())
                           select imageBuffer[SVExperiment2.eImages.PREPROCESSED.ToString()]).ToList();
                    _imagesSaved = mcIfd.Save(images);

                    if(!_imagesSaved)
                    {
                        string msg = "Saving images has failed. Would you like to try again?";
                        if(MessageBox.Show(this, msg, "Try again?", MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No) break;
                    }
                }
            } while(!_imagesSaved);
        }

        #endregion SaveImages

        #region ArrayPosition View

        // - UC for MicroArray Position
        private void m_microArrayPositionButton_Click(object sender, EventArgs e)
        {
            // Lets the user pick a new scan area and plate holder mount, writes them into the
            // imager parameters and has the host rescan via AreaClicked.
            try
            {
                SelviRel.Imager.SelviRelImagerParams imgPar = _imagerParams as SelviRel.Imager.SelviRelImagerParams;
                if(imgPar != null)
                {
                    PlateHolderClasses.PlateHolder plateHolder =
                        _dataLayer.PlateHolderGet(imgPar.Rack.PlateHolderName);
                    PlateDialog plateDialog = new PlateDialog(imgPar.Rack, plateHolder, imgPar.ScanAreaId,
                        imgPar.PlateHolderMount);
                    if(plateDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // The progress dialog opened here stays until ApplyExperimentResult or the
                        // error path closes it.
                        UpdateProgressDlg(true, 10.0);
                        imgPar.ScanAreaId = plateDialog.ScanAreaId;
                        imgPar.PlateHolderMount = plateDialog.MountId;
                        Cursor.Current = Cursors.WaitCursor;
                        if(AreaClicked != null)
                        {
                            // The old image is cleared so it is not shown while the new scan runs.
                            _image.Empty();
                            _imageDisplay.UpdateDisplay();
                            AreaClicked();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Closes the progress dialog on error so the parent form is enabled again.
                UpdateProgressDlg(false, 100.0);
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
        }
        #endregion

        private void m_toolStripBtnSave_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            SaveConfig();
        }

        /// <summary>
        /// Runs the host's analysis on a worker thread while the progress dialog blocks the form;
        /// AnalyzeFinished then runs back on the UI thread.
        /// </summary>
        private void m_applyChangesButton_Click(object sender, EventArgs e)
        {
            if(AnalyzeClicked != null)
            {
                UpdateProgressDlg(true, 10.0);
                Task.Factory.StartNew(() => AnalyzeClicked())
                    .ContinueWith(AnalyzeFinished, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Closes the progress dialog and shows the task's exception message when the analysis
        /// failed.
        /// </summary>
        private void AnalyzeFinished(Task t)
        {
            UpdateProgressDlg(false, 100.0);
            if(t.IsFaulted)
            {
                string msg = string.Empty;
                if(t.Exception != null)
                {
                    msg = t.Exception.Message;
                }

                MessageBox.Show(this, msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Shows the selected property's description in the help box; category rows have no
        /// property descriptor and leave it empty.
        /// </summary>
        private void _propGridSpotAnalysis_SelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
        {
            _txtPropertyGridHelp.Text = string.Empty;
            if(e.NewSelection.PropertyDescriptor != null)
                _txtPropertyGridHelp.Text = e.NewSelection.PropertyDescriptor.Description;
        }


        #region Helpers
        /// <summary>
        /// Shows, advances or closes the shared progress dialog. Opening disables the parent form
        /// and starts at 10%; the value only rises, so a call with 30 while at 40 leaves 40.
        /// Closing re-enables the parent form and enables or disables this step's controls
        /// depending on whether the scan was aborted.
        /// </summary>
        public void UpdateProgressDlg(bool show, double progressInpercent, string hint = null)
        {
            if(show)
            {
                if(!_progressDialog.Visible)
                {
                    if(ParentForm != null)
                        ParentForm.Enabled = false;
                    // Each newly shown dialog starts a fresh, unaborted acquisition.
                    _scanAborted = false;
                    _progressDialog.SetHint("Acquisition progress");
                    _progressDialog.ButtonEnabled = true;
                    // Subscribed when shown and unsubscribed on close, so the handler is attached
                    // once per dialog.
                    _progressDialog.CancelClicked += ProgressDialogOnCancelClicked;
                    _progressDialog.TopMost = true;
                    _progressDialog.StartPosition = FormStartPosition.CenterScreen;
                    _progressDialog.ProgressValue = 10.0;
                    _progressDialog.Show();
                }

                if(_progressDialog.ProgressValue < progressInpercent)
                {
                    _progressDialog.ProgressValue = progressInpercent;
                }

                if(!string.IsNullOrEmpty(hint))
                {
                    _progressDialog.SetHint(hint);
                }
            }
            else
            {
                if(ParentForm != null)
                    ParentForm.Enabled = true;

                _progressDialog.CancelClicked -= ProgressDialogOnCancelClicked;
                _progressDialog.Close();
                _progressDialog = new DlgProgressBar();

                // After an aborted scan the editing and saving controls stay disabled; otherwise
                // they are re-enabled.
                _propGridSpotAnalysis.Enabled = !_scanAborted;
                _txtPropertyGridHelp.Enabled = !_scanAborted;
                _btnSaveImages.Enabled = !_scanAborted;
                _btnSaveResult.Enabled = !_scanAborted;
                _btnApplyChanges.Enabled = !_scanAborted;
                _btnSave.Enabled = !_scanAborted;
                _toolStrip1.Enabled = !_scanAborted;
                _imageDisplay.Enabled = !_scanAborted;
            }
        }

        /// <summary>
        /// Cancels the running scan as if the dialog's cancel button were pressed, then closes the
        /// dialog.
        /// </summary>
        public void Cancel()
        {
            ProgressDialogOnCancelClicked(this, new EventArgs());
            UpdateProgressDlg(false, 0.0);
        }

        /// <summary>
        /// Acts only when someone listens to ScanCanceled: marks the scan aborted, disables the
        /// dialog's button and the host's Next and Accept buttons, then notifies the host.
        /// </summary>
        private void ProgressDialogOnCancelClicked(object sender, EventArgs eventArgs)
        {
            if(ScanCanceled != null)
            {
                _scanAborted = true;
                _progressDialog.ButtonEnabled = false;
                _progressDialog.SetHint("Aborting acquisition");
                NextButtonEnabledChanged(this, new ButtonEnabledEventArgs(false));
                AcceptButtonEnabledChanged(this, new ButtonEnabledEventArgs(false));
                ScanCanceled(this, EventArgs.Empty);
            }
        }
        #endregion          
    }
}
