/*
 * Teach-in screen for a rack's reference position. It shows the acquired images with a sharpness
 * gauge, lets the operator step the Z axis and move X/Y on a travel pad, edit the reference
 * configuration in a property grid, and pick a mount rack and scan area. It moves no hardware
 * itself: clicks and grid edits become OnPositionChanged, OnReferencePosChanged,
 * OnAcquisitionConfigChanged and OnLayoutConfigChanged events, and the stage controls stay locked
 * until SetRackAxisStatus reports the axes idle. The expected order is OnTeachInStepStarted
 * (stores the config and locks the stages), then the RackScanArea setter, then UpdateImageDisplay
 * with a buffer, which unlocks the grid and fills the image list. Back and Accept run
 * SaveButtonClicked and then raise Finished with a result built from the grid's config.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WinFormsControls;
using CYVELIA.SVReader.Modes.TeachIn.DialogForms;
using CYVELIA.SVReader.Modes.TeachIn.Helper;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.PlateHolderClasses;
using CYVELIA.SVReader.RackClasses;
using CYVELIA.Imaging;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;

namespace CYVELIA.SVReader.Modes.TeachIn.RackTeachIn
{
    internal partial class SVRackReferencePosGUI : UserControl, ITeachInModeGUI, IRunGui
    {
        #region constants

        /// <summary>
        /// These strings are both the combo box items and the keys of both step dictionaries,
        /// because each move handler looks up the combo's selected text, so the three sets must
        /// match exactly.
        /// </summary>
        private const string Fine = "FINE";
        private const string Medium = "MEDIUM";
        private const string Coarse = "COARSE";

        #endregion

        #region events

        public event EventHandler<ButtonEnabledEventArgs> BackButtonEnabledChanged;

        public event EventHandler<ButtonEnabledEventArgs> NextButtonEnabledChanged;

        public event EventHandler<ButtonEnabledEventArgs> AcceptButtonEnabledChanged;

        public event EventHandler<ButtonEnabledEventArgs> CancelButtonEnabledChanged;

        public event EventHandler<TeachInModeEventArgs> TeachInModeButtonChanged;

        public event EventHandler<ModeFinishedEventArgs> Finished;

        public event EventHandler<AcquisitionConfigEventArgs> OnAcquisitionConfigChanged;
        public event EventHandler<LayoutConfigEventArgs> OnLayoutConfigChanged;
        public event EventHandler<ReferencePosEventArgs> OnReferencePosChanged;
        public event EventHandler<PositionChangedEventArgs> OnPositionChanged;

        /// <summary>
        /// A public delegate field, not an event, so any holder can replace or clear it; a null
        /// value just skips saving in the Back, Accept and mode-change handlers.
        /// </summary>
        public Action SaveButtonClicked;

        #endregion

        #region private variables
        private double _sharpness;
        private double _maxSharpness;
        /// <summary>
        /// Factor that maps raw sharpness onto the progress bar range; it stays 0 until
        /// MaxSharpness is first set to a non-zero value, so until then Sharpness always shows 0.
        /// </summary>
        private double _sharpnessScaling;
        private CSVImage _image;
        private SVImageBuffer _images;

        private bool _axesBusy;

        /// <summary>
        /// Step sizes in mm keyed by Fine/Medium/Coarse; Z uses 0.02/0.1/1 and XY uses 0.1/0.5/1.
        /// </summary>
        private readonly Dictionary<string, double> _rackMoveZSteps;
        private readonly Dictionary<string, double> _rackMoveXySteps;

        private PlateHolder _plateHolder;
        private string _scanAreaId;
        private int _mountId;
        /// <summary>
        /// Target of the center button, taken from the scan area and replaced only when a new
        /// RackScanArea is assigned.
        /// </summary>
        private PointF _centerPosMm;
        private RackLayoutConfig _rackLayoutConfig;
        // the grid item's value when it was selected or last changed: Mono's property grid hands the new value as OldValue
        private object _selectedValue;

        #endregion

        /// <summary>
        /// Write-only. The travel pad is placed at the middle of AreaMm, not at CenterPosMm; for
        /// example, an area at X=10, Y=20 with W=30, H=40 puts the pad at (25, 40). The camera view
        /// rectangle comes from the first image sensor's size in mm.
        /// </summary>
        public RackScanArea RackScanArea
        {
            set
            {
                _scanAreaId = value.AreaId;
                _mountId = value.MountId;
                _centerPosMm = value.CenterPosMm;
                SetPlateButtonText();
                RectangleF selectedArea = value.AreaMm;
                SVLogger.Debug("Travel pad area: " + selectedArea);
                _xyTravelPadControl.SetActiveArea(selectedArea);
                _xyTravelPadControl.SetCameraViewRect(Globals.HalArrayReader.ImageSensors[0].Size_mm);
                _xyTravelPadControl.SetPos(new PointF(selectedArea.X + selectedArea.Width / 2, selectedArea.Y + selectedArea.Height / 2));
            }
        }

        /// <summary>
        /// Nothing to release here; teardown happens in Dispose.
        /// </summary>
        public void DeInit()
        {
        }

        public double Sharpness
        {
            get { return _sharpness; }
            set
            {
                _sharpness = value;
                // Maps sharpness to bar units: with scaling 0.35 and Maximum 1000, a sharpness of
                // 1.5 gives (int)525. The result is truncated and then clamped to
                // Minimum..Maximum, so values far above the maximum pin the bar at full.
                int progressBarValue = (int)(_sharpness * _sharpnessScaling * _lineProgressBarPanel.ProgressBar.Maximum);
                if (progressBarValue < _lineProgressBarPanel.ProgressBar.Minimum)
                {
                    progressBarValue = _lineProgressBarPanel.ProgressBar.Minimum;
                }
                else if (progressBarValue > _lineProgressBarPanel.ProgressBar.Maximum)
                {
                    progressBarValue = _lineProgressBarPanel.ProgressBar.Maximum;
                }
                _lineProgressBarPanel.ProgressBar.Value = progressBarValue;
            }
        }

        public double MaxSharpness
        {
            get { return _maxSharpness; }
            set
            {
                // Near-zero maxima are ignored, which also keeps 0.7 / value from dividing by
                // zero.
                if (Math.Abs(value) < 1e-6) return;
                // The scaling is recomputed only when it is unset or the new maximum would land
                // outside 70–85 % of the bar. Max 2 gives scaling 0.35 and a line at 700; max 2.3
                // stays inside the band (805), while max 2.5 (875) rescales to 0.28 and puts the
                // line back at 700. A rescale leaves the bar value unchanged until Sharpness is
                // next set.
                if (Math.Abs(_sharpnessScaling) < 1e-6 || value * _sharpnessScaling > 0.85 || value * _sharpnessScaling < 0.7)
                {
                    // set scaling in that way that the next value will be at target position in Progressbar
                    _sharpnessScaling = 0.7 / value;
                }
                _maxSharpness = value;
                _lineProgressBarPanel.LineValue = (int)(_maxSharpness * _sharpnessScaling * _lineProgressBarPanel.ProgressBar.Maximum);
            }
        }

        /// <summary>
        /// Drawn as a blue overlay each time UpdateImageDisplay refreshes, so a new rectangle
        /// appears only on the next refresh.
        /// </summary>
        public Rectangle SharpnessRect { get; set; }

        public SVRackReferencePosGUI()
        {
            InitializeComponent();
            _imageDisplay.MouseLBtnMode = SVImageDisplayControl.eMouseLBtnMode.NONE;
            _imageDisplay.MouseRBtnMode = SVImageDisplayControl.eMouseRBtnMode.NONE;
            
            Utils.Utils.SetupImageDisplay(_imageDisplay);
            // _image is a working copy owned by this control; the display always points to it, and
            // UpdateImageDisplay refills it in place.
            _image = CSVImageFactory.Create();
            _imageDisplay.Image = _image;
            _rackMoveZSteps = new Dictionary<string, double>
                                            {{Fine, 0.02},
                                             {Medium, 0.1},
                                             {Coarse, 1},};
            _rackMoveXySteps = new Dictionary<string, double>
                                            {{Fine, 0.1},
                                             {Medium, 0.5},
                                             {Coarse, 1},};
            _cboRackMoveSteps.Items.Add(Fine);
            _cboRackMoveSteps.Items.Add(Medium);
            _cboRackMoveSteps.Items.Add(Coarse);
            // Both combos start at MEDIUM, so a first click moves 0.1 mm on Z or 0.5 mm on X/Y.
            _cboRackMoveSteps.SelectedIndex = 1;
            _cboXYMoveSteps.Items.Add(Fine);
            _cboXYMoveSteps.Items.Add(Medium);
            _cboXYMoveSteps.Items.Add(Coarse);
            _cboXYMoveSteps.SelectedIndex = 1;

            _propConfig.Visible = true;

            _xyTravelPadControl.OnMovementChanged += OnXYMovementChanged;
            // Remembers the value of the newly selected grid item, or null when there is none, so
            // PropConfig_PropertyValueChanged can recover the true old value.
            _propConfig.SelectedGridItemChanged += (s, e) => _selectedValue = e.NewSelection?.Value;

            // The Intensity property of RackAcquisitionConfig is made browsable only for users
            // whose rights are not NORMAL_USER.
            bool enableIntensity = Globals.SysConfig.UserRights != eUserRights.NORMAL_USER;
            WinFormsControls.Utils.SetBrowsable(typeof(RackAcquisitionConfig), "Intensity", enableIntensity);
            // The 0..1000 range is the resolution both Sharpness and MaxSharpness scale into.
            _lineProgressBarPanel.ProgressBar.Minimum = 0;
            _lineProgressBarPanel.ProgressBar.Maximum = 1000;
            // Starts the overlay visibility in step with the checkbox's initial state.
            _imageDisplay.ShowGOOs = _chkShowArea.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The working image is disposed and nulled, and the display is disposed directly,
                // in addition to the designer container.
                if (_image != null)
                {
                    _image.Dispose();
                    _image = null;
                }
                if (_imageDisplay != null)
                {
                    _imageDisplay.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid stays disabled until the first UpdateImageDisplay(images) call, and both stage
        /// groups stay disabled until SetRackAxisStatus reports the axes idle. When the travel pad
        /// is inactive, the XY buttons and step combo are disabled one by one, so they stay off
        /// even after their group is re-enabled.
        /// </summary>
        public void OnTeachInStepStarted(PlateHolder plateHolder, RackReferencePosConfig rackReferencePosConfig, RackLayoutConfig rackLayoutConfig)
        {
            _plateHolder = plateHolder;
            _rackLayoutConfig = rackLayoutConfig;
            _propConfig.Enabled = false;
            _propConfig.SelectedObject = rackReferencePosConfig;
            SVPropertyGridHelper.MoveSplitterToLongestDisplayName(_propConfig, 80);
            _propConfig.ExpandAllGridItems();
            if (!_xyTravelPadControl.IsActive)
            {
                _cboXYMoveSteps.Enabled = false;
                _btnCenter.Enabled = false;
                _btnRackBackward.Enabled = false;
                _btnRackForward.Enabled = false;
                _btnRackLeft.Enabled = false;
                _btnRackRight.Enabled = false;
            }
            _grpBoxZStage.Enabled = false;
            _grpBoxXYStage.Enabled = false;
        }

        /// <summary>
        /// Keeps only a reference to the buffer; the image list is built on the first call only,
        /// and later calls just refresh the picture.
        /// </summary>
        public void UpdateImageDisplay(SVImageBuffer images)
        {
            _propConfig.Enabled = true;
            _images = images;
            UpdateImageSelCombo();
            UpdateImageDisplay();
        }

        /// <summary>
        /// Busy state locks the Z group, the XY group and the plate button together, so no new move
        /// or reference change can start while the axes travel.
        /// </summary>
        private void SetAxisBusyStatus(bool status)
        {
            _axesBusy = status;
            _grpBoxZStage.Enabled = !_axesBusy;
            _grpBoxXYStage.Enabled = !_axesBusy;
            _btnPlate.Enabled = !_axesBusy;
        }

        /// <summary>
        /// Busy or not, Z reports also write the position as "0.00" text; a Z call without
        /// positionMm therefore shows 0.00. That text is later parsed back as OffsetZMm when a
        /// layout property changes.
        /// </summary>
        public void SetRackAxisStatus(AxesControl.eAxis axis, bool busy, double positionMm = 0)
        {
            SetAxisBusyStatus(busy);
            if (_axesBusy)
            {
                _xyTravelPadControl.UpdateDisplayPosition();
            }

            if (axis == AxesControl.eAxis.Z)
            {
                _txtAxisZPosMm.Text = positionMm.ToString("0.00");
            }
        }

        public void ErrorDisplay(Exception e)
        {
            MessageBox.Show(this, e.Message, "Axes Error", MessageBoxButtons.OK,
                                        MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }

        #region tray open/close events
        public event DialogForms.TrayActionHandler OnTrayOpened;

        public event DialogForms.TrayActionHandler OnTrayClosed;

        #endregion

        private void OnComboImageToDisplay_SelectionChanged(object sender, EventArgs args)
        {
            UpdateImageDisplay();
        }

        private void ShowAreaCheckBox_CheckedChanged(object sender, EventArgs args)
        {
            _imageDisplay.ShowGOOs = _chkShowArea.Checked;
        }
        
        private void UpdateImageDisplay()
        {
            // The buffer is indexed by the selected combo text, so a buffer must be stored and an
            // item selected before this runs.
            CSVImage tempImage = _images[_cboImageToDisp.SelectedItem as string];
            // An empty source clears the working image so the previous frame is not left on
            // screen.
            if (tempImage.IsEmpty())
            {
                _image.Empty();
            }
            else
            {
                _image.Create(tempImage);
                _image.AddGOORect(SharpnessRect, Color.Blue, 1, Color.Transparent);
            }
            _imageDisplay.UpdateDisplay();
        }
               
        private void ResetButton_Click(object sender, EventArgs args)
        {
            // Makes the current reading the new maximum; through the MaxSharpness setter this may
            // rescale the bar so the marker returns to 70 %.
            MaxSharpness = Sharpness;
        }

        private void UpdateImageSelCombo()
        {
            // The list is filled once; buffers passed later with other names do not change it.
            if (_cboImageToDisp.Items.Count == 0)
            {
                foreach (string referenceName in _images.Names)
                {
                    CSVImage tempName = _images[referenceName];
                    // Only images with a positive handle and content are listed; admins see every
                    // such image, and other users see only PREPROCESSED.
                    if (tempName.GetHandle() > 0 && !tempName.IsEmpty())
                    {
                        // do not display normal image in service mode by default
                        if (Globals.SysConfig.UserRights == eUserRights.ADMIN ||
                            referenceName == ImageTypes.PREPROCESSED.ToString())
                        {
                            _cboImageToDisp.Items.Add(referenceName);
                        }
                    }
                }
                // Selecting an item raises SelectedIndexChanged, which triggers the first image
                // refresh.
                _cboImageToDisp.SelectedItem = ImageTypes.PREPROCESSED.ToString();
            }
        }

        /// <summary>
        /// If saving throws, Finish is skipped and the error is shown, so the step stays open.
        /// </summary>
        public void OnButtonBackClicked(Object sender, EventArgs args)
        {
            try
            {
                if (SaveButtonClicked != null) SaveButtonClicked();
                Finish(eModeNextStep.BACK);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK,
                                                MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Intentionally empty.
        /// </summary>
        public void OnButtonNextClicked(Object sender, EventArgs args)
        {
        }

        public void OnButtonAcceptClicked(Object sender, EventArgs args)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (SaveButtonClicked != null) SaveButtonClicked();
                Finish(eModeNextStep.FINISHED);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK,
                                                MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Saves but does not raise Finished. An ObjectDisposedException is swallowed silently,
        /// while any other error is shown.
        /// </summary>
        public void OnChangeTeachInModeClicked(Object sender, EventArgs args)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (SaveButtonClicked != null) SaveButtonClicked();
            }
            catch (ObjectDisposedException)
            {
                // catch possible exception if AcquisitionResult is disposed somewehere in framework
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK,
                                                MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Intentionally empty.
        /// </summary>
        public void OnButtonCancelClicked(Object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Nothing happens without a subscriber. The cast requires the grid to hold the
        /// RackReferencePosConfig given to OnTeachInStepStarted, and only its Illumination goes
        /// into the result, together with the current scan area and mount.
        /// </summary>
        private void Finish(eModeNextStep modeNextStep)
        {
            if (Finished != null)
            {
                RackReferencePosConfig rackReferencePosConfig = (RackReferencePosConfig)_propConfig.SelectedObject;
                SVRackReferencePosResult result = new SVRackReferencePosResult(rackReferencePosConfig.AcquisitionConfig.Illumination, _scanAreaId, _mountId);
                Finished(this, new ModeFinishedEventArgs(result, modeNextStep));
            }
        }

        private void BtnZoomOut_Click(object sender, EventArgs args)
        {
            // Halving is allowed only above 0.5, so starting from 1 the smallest reachable zoom is
            // 0.5; zooming in doubles with no upper bound.
            if (_imageDisplay.ZoomFactor > 0.5)
            {
                _imageDisplay.ZoomFactor *= 0.5;
            }
        }

        private void BtnZoomIn_Click(object sender, EventArgs args)
        {
            _imageDisplay.ZoomFactor *= 2;
        }

        private void OnBtnRackUp_Click(object sender, EventArgs args)
        {
            // PositionChangedEventArgs takes an array; a Z move has one element. A key missing
            // from the dictionary leaves the step at 0.
            double[] relMoveMm = { 0 };
            _rackMoveZSteps.TryGetValue(_cboRackMoveSteps.SelectedItem as string, out relMoveMm[0]);
            if (OnPositionChanged != null)
            {
                // The controls lock only when a subscriber exists to perform the move; otherwise
                // nothing is sent and nothing is locked.
                SetAxisBusyStatus(true);
                OnPositionChanged(this, new PositionChangedEventArgs(AxesControl.eAxis.Z, relMoveMm, ePosMode.Rel));
            }
        }

        private void OnBtnRackDown_Click(object sender, EventArgs args)
        {
            double[] relMoveMm = { 0 };
            _rackMoveZSteps.TryGetValue(_cboRackMoveSteps.SelectedItem as string, out relMoveMm[0]);
            // Down is the same step with its sign flipped, for example MEDIUM gives -0.1 mm.
            relMoveMm[0] *= -1;
            if (OnPositionChanged != null)
            {
                SetAxisBusyStatus(true);
                OnPositionChanged(this, new PositionChangedEventArgs(AxesControl.eAxis.Z, relMoveMm, ePosMode.Rel));
            }
        }

        private void BtnCenter_Click(object sender, EventArgs args)
        {
            // The controls are locked before the pad moves, without checking for an
            // OnPositionChanged subscriber.
            SetAxisBusyStatus(true);
            _xyTravelPadControl.SetPos(new PointF(_centerPosMm.X, _centerPosMm.Y));
        }

        /// <summary>
        /// Forward decreases the pad's Y, Backward increases it; Left and Right decrease and
        /// increase X by the XY step.
        /// </summary>
        private void BtnRackForward_Click(object sender, EventArgs args)
        {
            double xyMove;
            _rackMoveXySteps.TryGetValue(_cboXYMoveSteps.SelectedItem as string, out xyMove);
            SetAxisBusyStatus(true);
            PointF pos = _xyTravelPadControl.GetPos();
            pos.Y -= (float)xyMove;
            _xyTravelPadControl.SetPos(pos);
        }

        private void BtnRackLeft_Click(object sender, EventArgs args)
        {
            double xyMove;
            _rackMoveXySteps.TryGetValue(_cboXYMoveSteps.SelectedItem as string, out xyMove);
            SetAxisBusyStatus(true);
            PointF pos = _xyTravelPadControl.GetPos();
            pos.X -= (float)xyMove;
            _xyTravelPadControl.SetPos(pos);
        }

        private void BtnRackRight_Click(object sender, EventArgs args)
        {
            double xyMove;
            _rackMoveXySteps.TryGetValue(_cboXYMoveSteps.SelectedItem as string, out xyMove);
            SetAxisBusyStatus(true);
            PointF pos = _xyTravelPadControl.GetPos();
            pos.X += (float)xyMove;
            _xyTravelPadControl.SetPos(pos);
        }

        private void BtnRackBackward_Click(object sender, EventArgs args)
        {
            double xyMove;
            _rackMoveXySteps.TryGetValue(_cboXYMoveSteps.SelectedItem as string, out xyMove);
            SetAxisBusyStatus(true);
            PointF pos = _xyTravelPadControl.GetPos();
            pos.Y += (float)xyMove;
            _xyTravelPadControl.SetPos(pos);
        }

        private void PropConfig_PropertyValueChanged(object sender, PropertyValueChangedEventArgs args)
        {
            try
            {
                // Works around a grid that reports the new value as OldValue: when the two are
                // equal, the value remembered at selection or at the last change is used as the
                // old value.
                if (Equals(args.OldValue, args.ChangedItem.Value)) args = new PropertyValueChangedEventArgs(args.ChangedItem, _selectedValue);
                // Updated after every change, so a second edit of the same item compares against
                // the first edit's result.
                _selectedValue = args.ChangedItem.Value;
                var illum = (args.ChangedItem.Label == "Illumination");
                // Only Illumination and ExposureTimeMs count as acquisition settings; the flag
                // tells the subscriber which one changed, and the old value is passed along,
                // presumably so a rejected change can be undone.
                if (illum || (args.ChangedItem.Label == "ExposureTimeMs"))
                {
                    if (OnAcquisitionConfigChanged != null)
                    {
                        if (!args.ChangedItem.Value.Equals(args.OldValue))
                        {
                            OnAcquisitionConfigChanged(this, new AcquisitionConfigEventArgs(illum, args.OldValue));
                        }
                    }
                }
                else
                {
                    if (OnLayoutConfigChanged != null)
                    {
                        if (!args.ChangedItem.Value.Equals(args.OldValue))
                        {
                            var layoutConfig = ((RackReferencePosConfig)_propConfig.SelectedObject).LayoutConfig;
                            // Before a layout change is reported, OffsetZMm is overwritten with
                            // the Z position shown in the text box, which SetRackAxisStatus
                            // formatted with the current culture.
                            layoutConfig.OffsetZMm = Convert.ToDouble(_txtAxisZPosMm.Text);
                            OnLayoutConfigChanged(this, new LayoutConfigEventArgs(layoutConfig, _scanAreaId, _mountId));
                        }
                    }
                }
            }
            catch(RackAreaException e)
            {
                // Only RackAreaException is caught here; other errors leave the handler.
                MessageBox.Show(e.Message, @"Rack not valid.");
            }
        }

        private void SetPlateButtonText()
        {
            // Format arguments: {0} is a newline, {1} the mount, {2} a run of spaces, {3} the
            // area. Mount 2 and area A1 give two lines, "Mount Rack: 2" and "Scan Position: A1",
            // each indented past the image aligned middle left.
            _btnPlate.Text = String.Format("{2}Mount Rack: {1}{0}{2}Scan Position: {3}", Environment.NewLine, _mountId, "             ", _scanAreaId);
        }

        private void PlateButtonClick(object sender, EventArgs args)
        {
            try
            {
                // The rack is validated before the dialog opens, so an invalid rack shows an error
                // and no dialog.
                _rackLayoutConfig.Rack.Validate();
                PlateDialog plateDialog = new PlateDialog(_rackLayoutConfig.Rack, _plateHolder, _scanAreaId, _mountId);
                // Inside the class, OnTrayOpened is the current delegate list, so the dialog gets
                // a snapshot of today's subscribers; the finally block removes that same snapshot.
                plateDialog.OnTrayOpened += OnTrayOpened;
                plateDialog.OnTrayClosed += OnTrayClosed;
                try
                {
                    if (plateDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // Only an OK result changes the selection, locks the axes and asks the
                        // subscriber to move to the new reference position.
                        _scanAreaId = plateDialog.ScanAreaId;
                        _mountId = plateDialog.MountId;
                        SetPlateButtonText();
                        if (OnReferencePosChanged != null)
                        {
                            SetAxisBusyStatus(true);
                            OnReferencePosChanged(this, new ReferencePosEventArgs(_scanAreaId, _mountId));
                        }
                    }
                }
                finally
                {
                    plateDialog.OnTrayOpened -= OnTrayOpened;
                    plateDialog.OnTrayClosed -= OnTrayClosed;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK,
                                    MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Travel pad moves become an absolute XY move with a two-element {X, Y} array; unlike the
        /// Z buttons, this handler does not set the busy state itself.
        /// </summary>
        private void OnXYMovementChanged(object sender, SVXYTravelPadControl.XYMovementChangeEventArgs args)
        {
            if (OnPositionChanged != null)
            {
                double[] position = { args.XYPosition.X, args.XYPosition.Y };
                OnPositionChanged(this,
                    new PositionChangedEventArgs(AxesControl.eAxis.XY, position, ePosMode.Abs));
            }
        }
    }
}
