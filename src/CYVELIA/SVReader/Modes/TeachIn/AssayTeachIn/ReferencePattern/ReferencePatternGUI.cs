/*
 * Implements a teach-in step in two phases, switched by whether the blue grid overlay exists:
 * first the user tunes the binarization threshold and edits the red reference-shape markers, then
 * drags the microarray grid into place. The owner drives the control in order:
 * OnAssayTeachInStepStarted disables it, OnRefPatternUpdateImageDisplay hands over the image
 * buffer, and OnRefPatternResult hands over the detection result that most later steps read. User
 * actions come back to the owner through the public Action fields, and step changes go out through
 * Finished. UpdateProgressDlg and the cancel handler run a modal-like progress dialog that locks
 * the parent form during acquisition.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CYVELIA.ArrayReaderImaging;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.Imaging;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes.TeachIn.Helper;
using CYVELIA.SVReader.Modes.View;
using CYVELIA.SVReader.Properties;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;
using WinFormsControls;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.ReferencePattern
{
    // inside the namespace, so that 001's RefPatternResult wins over 041's empty CYVELIA.SVReader.RefPatternResult
    using CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.ReferencePattern.Model;

    /// <summary>
    /// Teach-in step in which the user sets the binarization threshold, reviews and deletes
    /// detected reference shapes and then places the microarray grid over the image. The control
    /// only raises events and callbacks; the owner performs acquisition, detection and saving and
    /// reports back through the public OnXxx and UpdateProgressDlg methods.
    /// </summary>
    internal class ReferencePatternGUI : UserControl, ITeachInModeGUI, IRunGui
    {
        /// <summary>
        /// Backing delegates for the explicit events below; the class raises them directly, some
        /// with a null check and some without.
        /// </summary>
        private EventHandler<ButtonEnabledEventArgs> _backButtonEnabledChanged;
        private EventHandler<ButtonEnabledEventArgs> _nextButtonEnabledChanged;
        private EventHandler<ButtonEnabledEventArgs> _acceptButtonEnabledChanged;
        private EventHandler<ButtonEnabledEventArgs> _cancelButtonEnabledChanged;
        private EventHandler<TeachInModeEventArgs> _teachInModeButtonChanged;
        private EventHandler<ModeFinishedEventArgs> _finished;
        private EventHandler<EventArgs> _scanCanceled;

        /// <summary>
        /// Callbacks the owner assigns. The control only invokes them and never does the work
        /// itself. SaveButtonClicked is reached from Back, the second Next click, Accept, the
        /// mode-change button and the Save tool button.
        /// </summary>
        public Action SaveButtonClicked;
        /// <summary>
        /// Receives the new threshold in percent, within (0, 100).
        /// </summary>
        public Action<double> BinarizationValueChanged;
        /// <summary>
        /// Receives the clicked point in image coordinates; it is raised only while no grid overlay
        /// exists.
        /// </summary>
        public Action<Point> NewRefSpotClicked;
        /// <summary>
        /// Receives the layout taken from the MicroarrayLayoutCollection shown in the lower
        /// property grid.
        /// </summary>
        public Action<MicroArrayLayout> MicroArrayLayoutChanged;

        /// <summary>
        /// Step for the +/- buttons, in percent.
        /// </summary>
        private const double BinarizationStep = 1.0;
        /// <summary>
        /// Set by OnRefPatternUpdateImageDisplay and indexed by the image names listed in the combo
        /// box; DeInit disposes its images.
        /// </summary>
        private SVImageBuffer _imageBuffer;
        /// <summary>
        /// The buffer entry currently shown; CreateAndDisplayMicroArrayGrid uses its size to check
        /// the grid position.
        /// </summary>
        private CSVImage _displayedImage;
        /// <summary>
        /// Threshold in percent, shared by the +/- buttons and the text box.
        /// </summary>
        private double _binarizationThreshold;
        /// <summary>
        /// Null until OnRefPatternResult. Next and Accept return early while it is null, and Back
        /// skips saving.
        /// </summary>
        private RefPatternResult _refPatternResult;

        /// <summary>
        /// Red marker overlay, rebuilt from scratch on every PlaceMarkers call.
        /// </summary>
        private IGOOReferencePattern _refPatternIgoo;
        /// <summary>
        /// Null during the shape-editing phase and set once the grid is placed; while set, clicks
        /// no longer add reference spots.
        /// </summary>
        private IGOOMicroArrayGrid2 _microArrayGridIgoo;
        /// <summary>
        /// Set by the cancel handler and reset when the progress dialog opens; it decides whether
        /// the control is re-enabled when the dialog closes.
        /// </summary>
        private bool _scanAborted;

        private IContainer components;
        private SplitContainer _splitContainer1;
        private GroupBox _grpBoxControl;
        private Label _lblPercent;
        private TextBox _txtBinThreshold;
        private Button _btnBinThresholdDown;
        private Button _btnBinThresholdUp;
        private ToolStrip _toolStripRefPattern;
        private ToolStripLabel _toolStripLblRefPattern;
        private ToolStripSeparator _toolStripSeparator1;
        private PropertyGrid _prpGridRefPattern;
        private ToolStripButton _btnSave;
        private ToolStrip _toolStrip1;
        private ToolStripButton _btnZoomOut;
        private ToolStripButton _btnZoomIn;
        private ToolStripComboBox _cboImageToDisp;
        private SVImageDisplayControl _imageDisplay;
        private ToolStripSeparator _toolStripSeparator4;
        private ToolStripButton _btnDelete;
        private ToolStripSeparator _toolStripSeparator3;
        private CheckBox _chkShowSaturation;
        private Panel _pnlSaturation;
        private PropertyGrid _propGridArrayLayout;
        private SplitContainer _splitContainer2;
        private Panel _pnlMicroarrayPosition;
        private Label _lblMicroarrayMountId;
        private Label _lblMicroarrayAreaId;

        /// <summary>
        /// Each event adds to or removes from its backing field. Removing the last handler sets the
        /// field back to null, which the null checks at the raise sites depend on.
        /// </summary>
        public event EventHandler<ButtonEnabledEventArgs> BackButtonEnabledChanged
        {
            add => _backButtonEnabledChanged = (EventHandler<ButtonEnabledEventArgs>) Delegate.Combine(_backButtonEnabledChanged, value);
            remove => _backButtonEnabledChanged = (EventHandler<ButtonEnabledEventArgs>)Delegate.Remove(_backButtonEnabledChanged, value);
        }

        public event EventHandler<ButtonEnabledEventArgs> NextButtonEnabledChanged
        {
            add => _nextButtonEnabledChanged = (EventHandler<ButtonEnabledEventArgs>) Delegate.Combine(_nextButtonEnabledChanged, value);
            remove => _nextButtonEnabledChanged = (EventHandler<ButtonEnabledEventArgs>)Delegate.Remove(_nextButtonEnabledChanged, value);
        }

        public event EventHandler<ButtonEnabledEventArgs> AcceptButtonEnabledChanged
        {
            add => _acceptButtonEnabledChanged = (EventHandler<ButtonEnabledEventArgs>) Delegate.Combine(_acceptButtonEnabledChanged, value);
            remove => _acceptButtonEnabledChanged = (EventHandler<ButtonEnabledEventArgs>)Delegate.Remove(_acceptButtonEnabledChanged, value);
        }

        public event EventHandler<ButtonEnabledEventArgs> CancelButtonEnabledChanged
        {
            add => _cancelButtonEnabledChanged = (EventHandler<ButtonEnabledEventArgs>) Delegate.Combine(_cancelButtonEnabledChanged, value);
            remove => _cancelButtonEnabledChanged = (EventHandler<ButtonEnabledEventArgs>)Delegate.Remove(_cancelButtonEnabledChanged, value);
        }

        public event EventHandler<TeachInModeEventArgs> TeachInModeButtonChanged
        {
            add => _teachInModeButtonChanged = (EventHandler<TeachInModeEventArgs>) Delegate.Combine(_teachInModeButtonChanged, value);
            remove => _teachInModeButtonChanged = (EventHandler<TeachInModeEventArgs>)Delegate.Remove(_teachInModeButtonChanged, value);
        }

        public event EventHandler<ModeFinishedEventArgs> Finished
        {
            add => _finished = (EventHandler<ModeFinishedEventArgs>) Delegate.Combine(_finished, value);
            remove => _finished = (EventHandler<ModeFinishedEventArgs>)Delegate.Remove(_finished, value);
        }

        public event EventHandler<EventArgs> ScanCanceled
        {
            add => _scanCanceled = (EventHandler<EventArgs>)Delegate.Combine(_scanCanceled, value);
            remove => _scanCanceled = (EventHandler<EventArgs>)Delegate.Remove(_scanCanceled, value);
        }

        /// <summary>
        /// Placeholder shown until the first buffer arrives; only Dispose releases it.
        /// </summary>
        private readonly CSVImage _emptyImage = CSVImageFactory.Create();

        /// <summary>
        /// Replaced by a new instance each time the dialog is closed in UpdateProgressDlg.
        /// </summary>
        private DlgProgressBar _progressDialog = new DlgProgressBar();

        public ReferencePatternGUI()
        {
            // Must run first, because it creates _imageDisplay and every other control used below.
            InitializeComponent();

            // This overrides the designer modes, pan and context menu, so that left drags move the
            // grid overlay.
            _imageDisplay.MouseLBtnMode = SVImageDisplayControl.eMouseLBtnMode.INTERACTION;
            _imageDisplay.MouseRBtnMode = SVImageDisplayControl.eMouseRBtnMode.NONE;

            // Gives the display a valid image before any buffer exists.
            _imageDisplay.Image = _emptyImage;
            
            // These global overlay settings must be set before overlays are added, and
            // SetupImageDisplay may override the display defaults applied here.
            _imageDisplay.SetGlobalIGOOFeatures(15, 15, Color.White, Color.Black, true);
            // DeInit removes this subscription again.
            _imageDisplay.IGOOInteraction += OnImageDisplayIGOOInteraction;

            Utils.Utils.SetupImageDisplay(_imageDisplay);
        }

        public void DeInit()
        {
            // Overlay objects are removed from the display before they are disposed, so the
            // display never draws a disposed IGOO. The images in the buffer are disposed here,
            // although the buffer itself is handed in by the owner.
            if (_microArrayGridIgoo != null)
            {
                _imageDisplay.RemoveIGOO(_microArrayGridIgoo.ID);
                _microArrayGridIgoo.Dispose();
            }
            if (_refPatternIgoo != null)
            {
                _imageDisplay.RemoveIGOO(_refPatternIgoo.ID);
                _refPatternIgoo.Dispose();
            }
            // A handle of 0 or less is treated as an image that no longer exists, so removing GOOs
            // is skipped for it.
            if (_displayedImage != null && _displayedImage.GetHandle() > 0)
            {
                _displayedImage.RemoveAllGOOs();
            }
            if (_imageBuffer != null)
            {
                // Only images with a positive handle that are not empty are cleaned and disposed;
                // all other entries are left as they are.
                foreach (string imageLongName in _imageBuffer.Names)
                {
                    if (_imageBuffer[imageLongName] != null && _imageBuffer[imageLongName].GetHandle() > 0 && !_imageBuffer[imageLongName].IsEmpty())
                    {
                        _imageBuffer[imageLongName].RemoveAllGOOs();
                        _imageBuffer[imageLongName].Dispose();
                    }
                }
            }
            // The Image reference is cleared after the images are disposed so the display stops
            // pointing at them.
            _imageDisplay.Image = null;
            // Detaches the grab-end handler so that later overlay interactions no longer reach
            // this control.
            _imageDisplay.IGOOInteraction -= OnImageDisplayIGOOInteraction;
        }

        /// <summary>
        /// With disposing true it also releases the display, the placeholder, the shown image and
        /// the buffer; with false only the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_imageDisplay != null)
                {
                    _imageDisplay.Dispose();
                }
                _emptyImage.Dispose();
                _displayedImage?.Dispose();
                _imageBuffer?.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Back saves only when a result exists, but it raises Finished with BACK in every case.
        /// </summary>
        public void OnButtonBackClicked(object sender, EventArgs args)
        {
            // Save the reference pattern
            if (_refPatternResult != null)
            {
                SaveButtonClicked?.Invoke();
            }
            _finished?.Invoke(this, new ModeFinishedEventArgs(null, eModeNextStep.BACK));
        }

        /// <summary>
        /// Next works in two clicks. The first click builds the grid and switches the view to the
        /// preprocessed image; the second click saves and raises Finished with NEXT.
        /// </summary>
        public void OnButtonNextClicked(object sender, EventArgs args)
        {
            if (_refPatternResult == null)
            {
                return;
            }
            Cursor.Current = Cursors.WaitCursor;

            
            // When the pattern was not found, CreateAndDisplayMicroArrayGrid returns without a
            // grid, so Next stays on this branch and never advances.
            if (_microArrayGridIgoo == null)
            {
                CreateAndDisplayMicroArrayGrid();
                // Now that the grid exists, Draw redraws the markers, rebuilds the grid once more
                // and refreshes the image.
                Draw();
                // Changing the selection raises SelectedIndexChanged, which collapses the
                // threshold panel, since this is not the marker-detection image, and redisplays.
                _cboImageToDisp.SelectedItem = ImageTypes.PREPROCESSED.ToString();
            }
            else
            {
                SaveButtonClicked?.Invoke();
                _finished?.Invoke(this, new ModeFinishedEventArgs(null, eModeNextStep.NEXT));
            }
        }

        /// <summary>
        /// Accept skips the grid phase. It saves and finishes with FINISHED, provided a result
        /// exists.
        /// </summary>
        public void OnButtonAcceptClicked(object sender, EventArgs args)
        {
            if (_refPatternResult == null)
            {
                return;
            }
            Cursor.Current = Cursors.WaitCursor;

            // Save the reference pattern
            SaveButtonClicked?.Invoke();
            _finished?.Invoke(this, new ModeFinishedEventArgs(null, eModeNextStep.FINISHED));
        }

        /// <summary>
        /// Only saves; it raises no Finished event, so the step change itself is left to the owner.
        /// </summary>
        public void OnChangeTeachInModeClicked(object sender, EventArgs args)
        {
            Cursor.Current = Cursors.WaitCursor;
            // Save the reference pattern
            SaveButtonClicked?.Invoke();
        }

        public void OnButtonCancelClicked(object sender, EventArgs args)
        {
            // not supported in this mode
        }

        /// <summary>
        /// The first call of the step; the control stays disabled until UpdateProgressDlg(false,
        /// ...) re-enables it.
        /// </summary>
        public void OnAssayTeachInStepStarted(double binarizationValue, MicroarrayLayoutCollection microarrayCollection)
        {
            _binarizationThreshold = binarizationValue;
            // ToString and the later double.TryParse both use the current culture, so the shown
            // text parses back to the same value.
            _txtBinThreshold.Text = _binarizationThreshold.ToString();

            // disable the whole teach in control during acquisition
            Enabled = false;
            // Next and Accept are enabled again only by PlaceMarkers, once at least two shapes
            // exist.
            _nextButtonEnabledChanged(this, new ButtonEnabledEventArgs(false));
            _acceptButtonEnabledChanged(this, new ButtonEnabledEventArgs(false));

            // Edits in this grid raise PropGridArrayLayout_PropertyValueChanged, which casts
            // SelectedObject back to this collection type.
            _propGridArrayLayout.SelectedObject = microarrayCollection;
            SVPropertyGridHelper.MoveSplitterToLongestDisplayName(_propGridArrayLayout, 100);
            _propGridArrayLayout.ExpandAllGridItems();
        }

        /// <summary>
        /// Also ends the +/- button lockout that a threshold step started.
        /// </summary>
        public void OnRefPatternUpdateImageDisplay(SVImageBuffer images)
        {
            Cursor.Current = Cursors.WaitCursor;

            _btnBinThresholdDown.Enabled = true;
            _btnBinThresholdUp.Enabled = true;

            _imageBuffer = images;
            // The combo box must be filled and have a selection before UpdateImageDisplay reads
            // SelectedItem as a buffer key.
            UpdateImageSelCombo();
            UpdateImageDisplay();
        }

        /// <summary>
        /// When a grid already exists, UpdateRefPattern writes its current pose into the new
        /// result's pattern, so the user's placement carries over to a new detection.
        /// </summary>
        public void OnRefPatternResult(RefPatternResult refPattern)
        {
            Cursor.Current = Cursors.WaitCursor;

            _refPatternResult = refPattern;
            if (_microArrayGridIgoo != null)
            {
                UpdateRefPattern();
            }
            // PlaceMarkers reads ReferencePattern and SysResolutionPixPerMm, so a null refPattern
            // throws here.
            UpdatePropertyGrid();
            PlaceMarkers(_refPatternResult.SysResolutionPixPerMm);
        }

        private void OnComboImageToDisplay_SelectionChanged(object sender, EventArgs args)
        {
            // The side panel is shown only for the marker-detection image. Saturation false-colour
            // applies only to the other images.
            var collapsed = ((string)_cboImageToDisp.SelectedItem != ImageTypes.MARKER_DETECTION.ToString());
            _splitContainer1.Panel2Collapsed = collapsed;
            // Reloads the image and reapplies the saturation mode for the newly selected entry.
            UpdateImageDisplay();
        }

        /// <summary>
        /// Reacts only to the end of a drag on the grid overlay; drags on the marker overlay are
        /// ignored.
        /// </summary>
        private void OnImageDisplayIGOOInteraction(object sender, CSVEventIGOOInteraction args)
        {
            CSVEventIGOOInteraction.eAction action = args.Action;
            if (action == CSVEventIGOOInteraction.eAction.GRAB_END)
            {
                if (_microArrayGridIgoo != null && args.IGOOID == _microArrayGridIgoo.ID)
                {
                    // The pose must be copied first, because Draw rebuilds the grid from the
                    // stored pattern values.
                    UpdateRefPattern();
                    UpdatePropertyGrid();
                    Draw();
                }
            }
        }

        /// <summary>
        /// Shows the pattern's shapes; OnstripBtnDelete_Click reads the selected row from this
        /// grid.
        /// </summary>
        private void UpdatePropertyGrid()
        {
            _prpGridRefPattern.SelectedObject = _refPatternResult.ReferencePattern;
            SVPropertyGridHelper.MoveSplitterToLongestDisplayName(_prpGridRefPattern, 30);
            _prpGridRefPattern.ExpandAllGridItems();
        }

        /// <summary>
        /// Worked example: offset (5, 3) mm and grid position (2, 1) mm store (3, 2) mm. On the
        /// next rebuild, (5, 3) − (3, 2) gives the zero position (2, 1) mm again.
        /// </summary>
        private void UpdateRefPattern()
        {
            // This is the inverse of the zero-position formula in CreateAndDisplayMicroArrayGrid.
            // After the user drags the grid, storing offset minus grid position lets the grid be
            // rebuilt at the same place.
            _refPatternResult.ReferencePattern.Array2RefPatternMm =
                _refPatternResult.ReferencePattern.ReferencePointOffsetMm - _microArrayGridIgoo.ReferencePointPosMm;
            _refPatternResult.ReferencePattern.Array2RefPatternScalingFactorSet = _microArrayGridIgoo.Scaling;
            _refPatternResult.ReferencePattern.Array2RefPatternRotationAngleSet = _microArrayGridIgoo.RotationAngleDeg;
        }

        /// <summary>
        /// The bounds are half-open. For a 1000-pixel-wide image, x = 999 is inside and x = 1000 is
        /// outside; negative coordinates are always outside.
        /// </summary>
        private static bool IsPointInImage(SVVec2D pt, CSVImage img)
        {
            return !(pt.X < 0) && !(pt.X >= img.GetWidth()) && !(pt.Y < 0) && !(pt.Y >= img.GetHeight());
        }

        /// <summary>
        /// With no result or no found pattern it returns early, and an existing grid is then left
        /// in place unchanged.
        /// </summary>
        private void CreateAndDisplayMicroArrayGrid()
        {
            if (_refPatternResult == null)
            {
                return;
            }
            if (!_refPatternResult.PatternFound)
            {
                return;
            }
            if (_microArrayGridIgoo != null)
            {
                _imageDisplay.RemoveIGOO(_microArrayGridIgoo.ID);
                _microArrayGridIgoo.Dispose();
            }
            // Angle and scale come from the stored pattern, not from the current grid. Rebuilding
            // the grid through Draw therefore resets any rotation or scaling that UpdateRefPattern
            // has not yet copied back.
            double angle = _refPatternResult.ReferencePattern.Array2RefPatternRotationAngle;
            double scale = _refPatternResult.ReferencePattern.Array2RefPatternScalingFactor;
            // zero position of the microarray grid
            var zeroPosMm = _refPatternResult.ReferencePattern.ReferencePointOffsetMm -
                            _refPatternResult.ReferencePattern.Array2RefPatternMm;
            // Converts millimetres to pixels, e.g. (2, 1) mm at 50 pix/mm gives (100, 50) px.
            var zeroPosPix = zeroPosMm * _refPatternResult.SysResolutionPixPerMm;
            // This needs _displayedImage to be set, so an image must already have been shown
            // through OnRefPatternUpdateImageDisplay.
            if (!IsPointInImage(zeroPosPix, _displayedImage))
            {
           	    // arbitrarly position
                zeroPosMm = new SVVec2D(100, 100) / _refPatternResult.SysResolutionPixPerMm;
                // The fallback is also written into the pattern so that later rebuilds start from
                // the same spot. At 50 pix/mm, 100 px becomes a zero position of (2, 2) mm.
                _refPatternResult.ReferencePattern.Array2RefPatternMm = _refPatternResult.ReferencePattern.ReferencePointOffsetMm - zeroPosMm;
            }

            // The grid works in millimetres and takes the resolution to map to pixels; blue sets
            // it apart from the red markers.
            _microArrayGridIgoo = new IGOOMicroArrayGrid2(_refPatternResult.ReferencePattern,
                _refPatternResult.MicroArrayLayout, zeroPosMm, angle, scale,
                _refPatternResult.SysResolutionPixPerMm, Color.Blue);
            // Both DeInit and the next rebuild remove this overlay by its ID.
            _imageDisplay.AddUserIGOO(_microArrayGridIgoo);
        }

        /// <summary>
        /// Looks up the image by the selected combo name, so a name missing from the current buffer
        /// cannot be shown.
        /// </summary>
        private void UpdateImageDisplay()
        {
            var selectedImage = _imageBuffer[(string)_cboImageToDisp.SelectedItem];
            _displayedImage = selectedImage;
            _imageDisplay.Image = _displayedImage; // set the reference
            _imageDisplay.UpdateDisplay();
            // The second UpdateDisplay below draws the image with the false-colour mode set here.
            UpdateSaturation();

            _imageDisplay.UpdateDisplay();
        }

        private void ShowSaturationCheckBox_CheckedChanged(object sender, EventArgs args)
        {
            UpdateSaturation();
        }

        /// <summary>
        /// Saturation colouring is on only when a non-marker-detection image is shown and the box
        /// is checked; every other combination sets NONE.
        /// </summary>
        private void UpdateSaturation()
        {
            bool showSaturation = ((string) _cboImageToDisp.SelectedItem != ImageTypes.MARKER_DETECTION.ToString());
            _imageDisplay.FalseColorMode = showSaturation && _chkShowSaturation.Checked ? SVImageDisplayControl.eFalseColorMode.SATURATION : SVImageDisplayControl.eFalseColorMode.NONE;
        }

        private void UpdateImageSelCombo()
        {
            // The combo is filled only once, from the first buffer. Later buffers must contain
            // those same names or the indexer lookup in UpdateImageDisplay fails.
            if (_cboImageToDisp.Items.Count == 0)
            {
                foreach (string imageLongName in _imageBuffer.Names)
                {
                    // Images with a handle of 0 or less, or empty images, are never offered.
                    if (_imageBuffer[imageLongName].GetHandle() > 0 && !_imageBuffer[imageLongName].IsEmpty())
                    {
                        // all other users only see the preprocessed and the marker detection image
                        if (Globals.SysConfig.UserRights == eUserRights.ADMIN ||
                            imageLongName == ImageTypes.PREPROCESSED.ToString() ||
                            imageLongName == ImageTypes.MARKER_DETECTION.ToString())
                        {
                            _cboImageToDisp.Items.Add(imageLongName);
                        }
                    }
                }
                // Setting SelectedItem raises SelectedIndexChanged, which already calls
                // UpdateImageDisplay once before the caller does.
                _cboImageToDisp.SelectedItem = ImageTypes.MARKER_DETECTION.ToString();
            }
        }

        /// <summary>
        /// Rebuilds the red markers from the current result and then re-evaluates whether Next and
        /// Accept may be used.
        /// </summary>
        private void PlaceMarkers(double sysResPixPerMm)
        {
            if (_refPatternIgoo != null)
            {
                _imageDisplay.RemoveIGOO(_refPatternIgoo.ID);
                _refPatternIgoo.Dispose();
                _refPatternIgoo = null;
            }
            bool registerOk = false;
            if (_refPatternResult.ReferencePattern.NOfShapes > 0)
            {
                // One entry per shape, taken from Shapes by index, so Shapes must hold at least
                // NOfShapes items.
                var refSpotPixels = new IGOOReferencePattern.RefSpotPix[_refPatternResult.ReferencePattern.NOfShapes];
                for (int i = 0; i < refSpotPixels.Length; i++)
                {
                    var shape = _refPatternResult.ReferencePattern.Shapes[i];
                    // Shape positions are relative to the reference point, so the offset is added
                    // in pixels. Each product is truncated toward zero by the int cast, which can
                    // shift a marker by up to one pixel.
                    var posPix = new Point((int)(shape.ReferencePositionMm.X * sysResPixPerMm), (int)(shape.ReferencePositionMm.Y * sysResPixPerMm));
                    var sizePix = new Size((int)(shape.FerretSizeMm.Width * sysResPixPerMm), (int)(shape.FerretSizeMm.Height * sysResPixPerMm));

                    var offsetMm = _refPatternResult.ReferencePattern.ReferencePointOffsetMm;
                    var pt = new Point((int)(offsetMm.X * sysResPixPerMm), (int)(offsetMm.Y * sysResPixPerMm));
                    posPix.Offset(pt);
                    refSpotPixels[i] = new IGOOReferencePattern.RefSpotPix(posPix, sizePix, shape.Type);
                }
                // marks the second shape as primary shape
                int selected = 0;
                if (refSpotPixels.Length > 1)
                {
                    // With a single shape, index 0 is marked instead.
                    selected = 1;
                }
                _refPatternIgoo = new IGOOReferencePattern(refSpotPixels, false, 0, selected, Color.Red);
                _imageDisplay.AddUserIGOO(_refPatternIgoo);

                // Next and Accept are enabled only with at least two shapes. With zero shapes this
                // method still runs and disables both.
                if (_refPatternResult.ReferencePattern.NOfShapes >= 2)
                {
                    registerOk = true;
                }
            }
            // These handlers are invoked without a null check, so the owner must subscribe before
            // any result arrives, or a NullReferenceException is thrown.
            _nextButtonEnabledChanged(this, new ButtonEnabledEventArgs(registerOk));
            _acceptButtonEnabledChanged(this, new ButtonEnabledEventArgs(registerOk));
        }

        /// <summary>
        /// Draw reads _refPatternResult without a check, so it needs a result to exist. The grid is
        /// rebuilt only when it already exists and at least one shape remains.
        /// </summary>
        private void Draw()
        {
            PlaceMarkers(_refPatternResult.SysResolutionPixPerMm);
            if (_microArrayGridIgoo != null && _refPatternResult.ReferencePattern.NOfShapes > 0)
            {
                CreateAndDisplayMicroArrayGrid();
                UpdateImageDisplay();
            }
        }

        /// <summary>
        /// Deletes the shape behind the selected property row and then redraws the markers.
        /// </summary>
        private void OnstripBtnDelete_Click(object sender, EventArgs args)
        {
            Cursor.Current = Cursors.WaitCursor;
            // If nothing is selected, SelectedGridItem is null and nothing is deleted. A
            // selected top-level item has a null Parent, so when the first test fails the else
            // branch removes nothing.
            GridItem selectedItem = _prpGridRefPattern.SelectedGridItem;
            if (selectedItem == null || _refPatternResult == null)
            {
                return;
            }
            GridItem parentItem = selectedItem.Parent;
            // The user may select either a shape row or one of its child properties; in both cases
            // the owning shape is removed.
            if (selectedItem.Value is MicroArrayRefPattern2.Shape shape)
            {
                _refPatternResult.ReferencePattern.RemoveShape(shape);
            }
            else if (parentItem?.Value is MicroArrayRefPattern2.Shape shape1)
            {
                _refPatternResult.ReferencePattern.RemoveShape(shape1);
            }
            // The grid is refreshed first so it shows the remaining shapes before the markers are
            // rebuilt.
            UpdatePropertyGrid();
            // Once the last shape is removed, the grid is rebuilt from the stored pattern values.
            // Draw skips rebuilding when there are no shapes.
            if (_microArrayGridIgoo != null && _refPatternResult.ReferencePattern.NOfShapes == 0)
            {
                CreateAndDisplayMicroArrayGrid();
            }
            // Re-checks the shape count, so deleting down to one shape disables Next and Accept.
            PlaceMarkers(_refPatternResult.SysResolutionPixPerMm);
        }

        private void ToolStripBtnSave_Click(object sender, EventArgs args)
        {
            Cursor.Current = Cursors.WaitCursor;
            // Save the reference pattern
            SaveButtonClicked?.Invoke();
        }

        /// <summary>
        /// Example: from 98 the threshold steps to 99, but from 99 it stays, because 100 &lt; 100
        /// is false.
        /// </summary>
        private void OnBtnBinThresholdUp_Click(object sender, EventArgs args)
        {
            // Stepping keeps the threshold strictly inside (0, 100); typing on the Return key
            // allows 100 itself. The +/- buttons stay disabled until
            // OnRefPatternUpdateImageDisplay re-enables them, which prevents overlapping
            // recalculations.
            if ((_binarizationThreshold + BinarizationStep) < 100.0)
            {
                _btnBinThresholdDown.Enabled = false;
                _btnBinThresholdUp.Enabled = false;
                _binarizationThreshold += BinarizationStep;
                _txtBinThreshold.Text = _binarizationThreshold.ToString();
                BinarizationValueChanged?.Invoke(_binarizationThreshold);
            }
        }

        private void OnBtnBinThresholdDown_Click(object sender, EventArgs args)
        {
            // Example: from 2 the threshold steps to 1, but from 1 it stays, because 0 > 0 is
            // false.
            if ((_binarizationThreshold - BinarizationStep) > 0.0)
            {
                _btnBinThresholdDown.Enabled = false;
                _btnBinThresholdUp.Enabled = false;
                _binarizationThreshold -= BinarizationStep;
                _txtBinThreshold.Text = _binarizationThreshold.ToString();
                BinarizationValueChanged?.Invoke(_binarizationThreshold);
            }
        }

        /// <summary>
        /// Accepts any value in (0, 100] in the current culture's number format. For example, 12.5
        /// is accepted and the buttons then step from it to 13.5 or 11.5, while "0" or text that is
        /// not a number shows the message.
        /// </summary>
        private void TxtBinThreshold_KeyDown(object sender, KeyEventArgs args)
        {
            if (args.KeyCode == Keys.Return)
            {
                // Typed values are not locked out this way, and the text box is not reformatted
                // after the change.
                if (double.TryParse(_txtBinThreshold.Text, out double val) && val <= 100.0 && val > 0.0)
                {
                    _binarizationThreshold = val;
                    BinarizationValueChanged?.Invoke(_binarizationThreshold);
                }
                else
                {
                    MessageBox.Show("Please check input of binarization threshold. Only numbers between 0 and 100 are allowed.", "Validation error", MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// Example: 1.0 goes to 0.5 and then stops there.
        /// </summary>
        private void StripBtnZoomOut_Click(object sender, EventArgs args)
        {
            // The zoom never halves below 0.5, so 0.5 is reached from 1.0 and no further; zoom-in
            // has no upper bound.
            if (_imageDisplay.ZoomFactor > 0.5)
            {
                _imageDisplay.ZoomFactor *= 0.5;
            }
        }

        private void StripBtnZoomIn_Click(object sender, EventArgs args)
        {
            // Each click doubles the zoom: 1 → 2 → 4.
            _imageDisplay.ZoomFactor *= 2.0;
        }

        /// <summary>
        /// The owner decides what a clicked point means; this control only forwards it.
        /// </summary>
        private void ImageDisplay_MouseInteraction(object sender, SVImageDisplayControl.SVMouseEventArgs args)
        {
            // No new reference spot can be set iff already a microarray grid exists.
            if (_microArrayGridIgoo != null)
            {
                return;
            }
            // Only MouseBtn 1 adds a spot.
            if (args.MouseBtn == 1)
            {
                NewRefSpotClicked?.Invoke(args.MousePtImgCoords);
            }
        }

        /// <summary>
        /// The layout change goes to the owner first, and Draw then rebuilds markers and grid from
        /// _refPatternResult. Draw needs a result, so a result must exist before the layout grid is
        /// edited.
        /// </summary>
        private void PropGridArrayLayout_PropertyValueChanged(object s, PropertyValueChangedEventArgs args)
        {
            if (MicroArrayLayoutChanged != null)
            {
                // SelectedObject must still be the collection set in OnAssayTeachInStepStarted, or
                // this cast throws.
                MicroArrayLayoutChanged(((MicroarrayLayoutCollection)_propGridArrayLayout.SelectedObject).MicroArrayLayout);
                Draw();
            }
        }

        /// <summary>
        /// The first show call initializes the dialog; later show calls only advance progress and
        /// hint. The hide call closes it and re-enables the forms.
        /// </summary>
        public void UpdateProgressDlg(bool show, double progressInpercent, string hint = null)
        {
            if (show)
            {
                // do we need to initialize the progress dialog?
                if (!_progressDialog.Visible)
                {
                    //disable parent form
                    if (ParentForm != null)
                    {
                        ParentForm.Enabled = false;
                    }
                    _scanAborted = false;
                    _progressDialog.SetHint("Acquisition progress");
                    _progressDialog.ButtonEnabled = true;
                    _progressDialog.CancelClicked += ProgressDialogOnCancelClicked;
                    _progressDialog.TopMost = true;
                    _progressDialog.StartPosition = FormStartPosition.CenterScreen;
                    // fake progress to easier to see that the acquisition is starting
                    _progressDialog.ProgressValue = 10;
                    _progressDialog.Show();
                }
                // update progressbar
                if (progressInpercent > _progressDialog.ProgressValue)
                {
                    _progressDialog.ProgressValue = progressInpercent;
                }
                // change hint
                if (!string.IsNullOrEmpty(hint))
                {
                    // A null or empty hint keeps the previous text.
                    _progressDialog.SetHint(hint);
                }
            }
            else
            {
                //enable parent form
                if (ParentForm != null)
                {
                    ParentForm.Enabled = true;
                }
                // A closed form cannot be shown again, so a fresh dialog is created for the next
                // scan. The handler is removed first so the old instance holds no reference to
                // this control.
                _progressDialog.CancelClicked -= ProgressDialogOnCancelClicked;
                _progressDialog.Close();
                // The new instance is not yet visible, so the next show call runs the
                // initialization again, including the cancel subscription.
                _progressDialog = new DlgProgressBar();
                // After an abort the control stays disabled, because the buttons were switched off
                // in the cancel handler.
                Enabled = !_scanAborted;
            }
        }

        public void Cancel()
        {
            // Cancel runs the same path as the dialog button and then closes the dialog. This has
            // an effect only if someone subscribes to ScanCanceled.
            ProgressDialogOnCancelClicked(this, new EventArgs());
            UpdateProgressDlg(false, 0);
        }

        /// <summary>
        /// Example: mount 3 and area "B2" show "Mount Rack: 3" and "Scan Position: B2".
        /// </summary>
        public void SetMicroarrayInfo(int mountId, string areaId)
        {
            _lblMicroarrayMountId.Text = string.Format("Mount Rack: {0}", mountId);
            _lblMicroarrayAreaId.Text = string.Format("Scan Position: {0}", areaId);
        }

        /// <summary>
        /// Turns off Next, Accept and both teach-in step buttons and then notifies the owner. The
        /// dialog stays open with its button disabled until UpdateProgressDlg(false, ...) is
        /// called.
        /// </summary>
        private void ProgressDialogOnCancelClicked(object sender, EventArgs eventArgs)
        {
            // Without a ScanCanceled subscriber, a cancel click does nothing and the dialog stays
            // open.
            if (_scanCanceled != null)
            {
                _scanAborted = true;
                _progressDialog.ButtonEnabled = false;
                _progressDialog.SetHint("Aborting acquisition");
                _nextButtonEnabledChanged(this, new ButtonEnabledEventArgs(false));
                _acceptButtonEnabledChanged(this, new ButtonEnabledEventArgs(false));
                _teachInModeButtonChanged(this, new TeachInModeEventArgs(TeachInSteps.REFERENCE_PATTERN, false));
                _teachInModeButtonChanged(this, new TeachInModeEventArgs(TeachInSteps.SPOT_ANALYSIS, false));
                _scanCanceled(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the layout. The image display sits on the left under a toolbar with the zoom
        /// buttons, the image combo box and the saturation check box. On the right, split
        /// containers hold the reference-pattern toolbar and property grid, the layout grid and the
        /// threshold group. Every handler used above is wired here.
        /// </summary>
        private void InitializeComponent()
        {
            _splitContainer1 = new SplitContainer();
            _splitContainer2 = new SplitContainer();
            _pnlMicroarrayPosition = new Panel();
            _lblMicroarrayAreaId = new Label();
            _lblMicroarrayMountId = new Label();
            _toolStripRefPattern = new ToolStrip();
            _toolStripLblRefPattern = new ToolStripLabel();
            _toolStripSeparator1 = new ToolStripSeparator();
            _btnDelete = new ToolStripButton();
            _toolStripSeparator3 = new ToolStripSeparator();
            _btnSave = new ToolStripButton();
            _prpGridRefPattern = new PropertyGrid();
            _propGridArrayLayout = new PropertyGrid();
            _grpBoxControl = new GroupBox();
            _lblPercent = new Label();
            _txtBinThreshold = new TextBox();
            _btnBinThresholdDown = new Button();
            _btnBinThresholdUp = new Button();
            _toolStrip1 = new ToolStrip();
            _btnZoomOut = new ToolStripButton();
            _btnZoomIn = new ToolStripButton();
            _toolStripSeparator4 = new ToolStripSeparator();
            _cboImageToDisp = new ToolStripComboBox();
            _imageDisplay = new SVImageDisplayControl();
            _chkShowSaturation = new CheckBox();
            _pnlSaturation = new Panel();
            ((ISupportInitialize)_splitContainer1).BeginInit();
            _splitContainer1.Panel1.SuspendLayout();
            _splitContainer1.Panel2.SuspendLayout();
            _splitContainer1.SuspendLayout();
            ((ISupportInitialize)_splitContainer2).BeginInit();
            _splitContainer2.Panel1.SuspendLayout();
            _splitContainer2.Panel2.SuspendLayout();
            _splitContainer2.SuspendLayout();
            _pnlMicroarrayPosition.SuspendLayout();
            _toolStripRefPattern.SuspendLayout();
            _grpBoxControl.SuspendLayout();
            _toolStrip1.SuspendLayout();
            _pnlSaturation.SuspendLayout();
            SuspendLayout();
            // 
            // _splitContainer1
            // 
            _splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            _splitContainer1.FixedPanel = FixedPanel.Panel2;
            _splitContainer1.IsSplitterFixed = true;
            _splitContainer1.Location = new Point(678, 0);
            _splitContainer1.Margin = new Padding(4, 5, 4, 5);
            _splitContainer1.Name = "_splitContainer1";
            _splitContainer1.Orientation = Orientation.Horizontal;
            _splitContainer1.Panel1.Controls.Add(_splitContainer2);
            _splitContainer1.Panel1MinSize = 75;
            _splitContainer1.Panel2.Controls.Add(_grpBoxControl);
            _splitContainer1.Size = new Size(300, 798);
            _splitContainer1.SplitterDistance = 717;
            _splitContainer1.SplitterWidth = 3;
            _splitContainer1.TabIndex = 48;
            // 
            // _splitContainer2
            // 
            _splitContainer2.Dock = DockStyle.Fill;
            _splitContainer2.FixedPanel = FixedPanel.Panel2;
            _splitContainer2.Location = new Point(0, 0);
            _splitContainer2.Margin = new Padding(4, 5, 4, 5);
            _splitContainer2.Name = "_splitContainer2";
            _splitContainer2.Orientation = Orientation.Horizontal;
            _splitContainer2.Panel1.Controls.Add(_pnlMicroarrayPosition);
            _splitContainer2.Panel1.Controls.Add(_toolStripRefPattern);
            _splitContainer2.Panel1.Controls.Add(_prpGridRefPattern);
            _splitContainer2.Panel2.Controls.Add(_propGridArrayLayout);
            _splitContainer2.Size = new Size(300, 717);
            _splitContainer2.SplitterDistance = 552;
            _splitContainer2.SplitterWidth = 3;
            _splitContainer2.TabIndex = 41;
            // 
            // _pnlMicroarrayPosition
            // 
            _pnlMicroarrayPosition.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _pnlMicroarrayPosition.Controls.Add(_lblMicroarrayAreaId);
            _pnlMicroarrayPosition.Controls.Add(_lblMicroarrayMountId);
            _pnlMicroarrayPosition.Location = new Point(0, 34);
            _pnlMicroarrayPosition.Margin = new Padding(0);
            _pnlMicroarrayPosition.Name = "_pnlMicroarrayPosition";
            _pnlMicroarrayPosition.Size = new Size(301, 22);
            _pnlMicroarrayPosition.TabIndex = 40;
            // 
            // _lblMicroarrayAreaId
            // 
            _lblMicroarrayAreaId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _lblMicroarrayAreaId.Location = new Point(170, 0);
            _lblMicroarrayAreaId.Name = "_lblMicroarrayAreaId";
            _lblMicroarrayAreaId.Size = new Size(124, 20);
            _lblMicroarrayAreaId.TabIndex = 1;
            _lblMicroarrayAreaId.Text = "lblMicroarrayAreaId";
            // 
            // _lblMicroarrayMountId
            // 
            _lblMicroarrayMountId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _lblMicroarrayMountId.Location = new Point(0, 0);
            _lblMicroarrayMountId.Name = "_lblMicroarrayMountId";
            _lblMicroarrayMountId.Size = new Size(155, 20);
            _lblMicroarrayMountId.TabIndex = 0;
            _lblMicroarrayMountId.Text = "lblMicroarrayMountId";
            // 
            // _toolStripRefPattern
            // 
            _toolStripRefPattern.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _toolStripRefPattern.AutoSize = false;
            _toolStripRefPattern.Dock = DockStyle.None;
            _toolStripRefPattern.GripStyle = ToolStripGripStyle.Hidden;
            _toolStripRefPattern.Items.AddRange(new ToolStripItem[] { _toolStripLblRefPattern, _toolStripSeparator1, _btnDelete, _toolStripSeparator3, _btnSave });
            _toolStripRefPattern.Location = new Point(0, 0);
            _toolStripRefPattern.Name = "_toolStripRefPattern";
            _toolStripRefPattern.Padding = new Padding(0, 0, 2, 0);
            _toolStripRefPattern.Size = new Size(299, 30);
            _toolStripRefPattern.TabIndex = 39;
            _toolStripRefPattern.Text = "toolStrip1";
            // 
            // _toolStripLblRefPattern
            // 
            _toolStripLblRefPattern.Font = new Font("Tahoma", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            _toolStripLblRefPattern.ForeColor = SystemColors.HotTrack;
            _toolStripLblRefPattern.Name = "_toolStripLblRefPattern";
            _toolStripLblRefPattern.Size = new Size(195, 27);
            _toolStripLblRefPattern.Text = "Reference Pattern";
            // 
            // _toolStripSeparator1
            // 
            _toolStripSeparator1.Name = "_toolStripSeparator1";
            _toolStripSeparator1.Size = new Size(6, 30);
            // 
            // _btnDelete
            // 
            _btnDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _btnDelete.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _btnDelete.Image = Resources.remove_ref_point_24x24;
            _btnDelete.ImageScaling = ToolStripItemImageScaling.None;
            _btnDelete.ImageTransparentColor = Color.Magenta;
            _btnDelete.Name = "_btnDelete";
            _btnDelete.Size = new Size(28, 27);
            _btnDelete.Text = "Delete";
            _btnDelete.Click += OnstripBtnDelete_Click;
            // 
            // _toolStripSeparator3
            // 
            _toolStripSeparator3.Name = "_toolStripSeparator3";
            _toolStripSeparator3.Size = new Size(6, 30);
            // 
            // _btnSave
            // 
            _btnSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _btnSave.Image = Resources.save_24x241;
            _btnSave.ImageScaling = ToolStripItemImageScaling.None;
            _btnSave.ImageTransparentColor = Color.Magenta;
            _btnSave.Name = "_btnSave";
            _btnSave.Size = new Size(28, 27);
            _btnSave.Text = "Save";
            _btnSave.Click += ToolStripBtnSave_Click;
            // 
            // _prpGridRefPattern
            // 
            _prpGridRefPattern.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _prpGridRefPattern.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _prpGridRefPattern.HelpVisible = false;
            _prpGridRefPattern.LineColor = Color.Lavender;
            _prpGridRefPattern.Location = new Point(0, 59);
            _prpGridRefPattern.Margin = new Padding(4, 5, 4, 5);
            _prpGridRefPattern.Name = "_prpGridRefPattern";
            _prpGridRefPattern.PropertySort = PropertySort.NoSort;
            _prpGridRefPattern.Size = new Size(300, 488);
            _prpGridRefPattern.TabIndex = 38;
            _prpGridRefPattern.ToolbarVisible = false;
            // 
            // _propGridArrayLayout
            // 
            _propGridArrayLayout.BackColor = SystemColors.Control;
            _propGridArrayLayout.Dock = DockStyle.Fill;
            _propGridArrayLayout.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _propGridArrayLayout.LineColor = Color.LightSteelBlue;
            _propGridArrayLayout.Location = new Point(0, 0);
            _propGridArrayLayout.Margin = new Padding(0);
            _propGridArrayLayout.Name = "_propGridArrayLayout";
            _propGridArrayLayout.PropertySort = PropertySort.Alphabetical;
            _propGridArrayLayout.Size = new Size(300, 162);
            _propGridArrayLayout.TabIndex = 40;
            _propGridArrayLayout.ToolbarVisible = false;
            _propGridArrayLayout.ViewBackColor = Color.Beige;
            _propGridArrayLayout.PropertyValueChanged += PropGridArrayLayout_PropertyValueChanged;
            // 
            // _grpBoxControl
            // 
            _grpBoxControl.Controls.Add(_lblPercent);
            _grpBoxControl.Controls.Add(_txtBinThreshold);
            _grpBoxControl.Controls.Add(_btnBinThresholdDown);
            _grpBoxControl.Controls.Add(_btnBinThresholdUp);
            _grpBoxControl.Dock = DockStyle.Fill;
            _grpBoxControl.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _grpBoxControl.Location = new Point(0, 0);
            _grpBoxControl.Margin = new Padding(0);
            _grpBoxControl.Name = "_grpBoxControl";
            _grpBoxControl.Padding = new Padding(0);
            _grpBoxControl.Size = new Size(300, 78);
            _grpBoxControl.TabIndex = 47;
            _grpBoxControl.TabStop = false;
            _grpBoxControl.Text = "Binarization Threshold";
            // 
            // _lblPercent
            // 
            _lblPercent.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            _lblPercent.Location = new Point(183, 36);
            _lblPercent.Margin = new Padding(4, 0, 4, 0);
            _lblPercent.Name = "_lblPercent";
            _lblPercent.Size = new Size(31, 25);
            _lblPercent.TabIndex = 4;
            _lblPercent.Text = "%";
            // 
            // _txtBinThreshold
            // 
            _txtBinThreshold.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            _txtBinThreshold.Location = new Point(95, 33);
            _txtBinThreshold.Margin = new Padding(4, 5, 4, 5);
            _txtBinThreshold.Name = "_txtBinThreshold";
            _txtBinThreshold.Size = new Size(80, 30);
            _txtBinThreshold.TabIndex = 3;
            _txtBinThreshold.KeyDown += TxtBinThreshold_KeyDown;
            // 
            // _btnBinThresholdDown
            // 
            _btnBinThresholdDown.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            _btnBinThresholdDown.Location = new Point(27, 32);
            _btnBinThresholdDown.Margin = new Padding(4, 5, 4, 5);
            _btnBinThresholdDown.Name = "_btnBinThresholdDown";
            _btnBinThresholdDown.Size = new Size(60, 33);
            _btnBinThresholdDown.TabIndex = 2;
            _btnBinThresholdDown.Text = "-";
            _btnBinThresholdDown.UseVisualStyleBackColor = true;
            _btnBinThresholdDown.Click += OnBtnBinThresholdDown_Click;
            // 
            // _btnBinThresholdUp
            // 
            _btnBinThresholdUp.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            _btnBinThresholdUp.Location = new Point(222, 32);
            _btnBinThresholdUp.Margin = new Padding(4, 5, 4, 5);
            _btnBinThresholdUp.Name = "_btnBinThresholdUp";
            _btnBinThresholdUp.Size = new Size(60, 33);
            _btnBinThresholdUp.TabIndex = 1;
            _btnBinThresholdUp.Text = "+";
            _btnBinThresholdUp.UseVisualStyleBackColor = true;
            _btnBinThresholdUp.Click += OnBtnBinThresholdUp_Click;
            // 
            // _toolStrip1
            // 
            _toolStrip1.AutoSize = false;
            _toolStrip1.Dock = DockStyle.None;
            _toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            _toolStrip1.Items.AddRange(new ToolStripItem[] { _btnZoomOut, _btnZoomIn, _toolStripSeparator4, _cboImageToDisp });
            _toolStrip1.Location = new Point(0, 0);
            _toolStrip1.Name = "_toolStrip1";
            _toolStrip1.Padding = new Padding(0, 0, 2, 0);
            _toolStrip1.Size = new Size(329, 30);
            _toolStrip1.TabIndex = 50;
            _toolStrip1.Text = "toolStrip1";
            // 
            // _btnZoomOut
            // 
            _btnZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _btnZoomOut.Image = Resources.zoom_out_24x24;
            _btnZoomOut.ImageScaling = ToolStripItemImageScaling.None;
            _btnZoomOut.ImageTransparentColor = Color.Magenta;
            _btnZoomOut.Name = "_btnZoomOut";
            _btnZoomOut.Size = new Size(28, 27);
            _btnZoomOut.Text = "Zoom -";
            _btnZoomOut.Click += StripBtnZoomOut_Click;
            // 
            // _btnZoomIn
            // 
            _btnZoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _btnZoomIn.Image = Resources.zoom_in_24x24;
            _btnZoomIn.ImageScaling = ToolStripItemImageScaling.None;
            _btnZoomIn.ImageTransparentColor = Color.Magenta;
            _btnZoomIn.Name = "_btnZoomIn";
            _btnZoomIn.Size = new Size(28, 27);
            _btnZoomIn.Text = "Zoom +";
            _btnZoomIn.Click += StripBtnZoomIn_Click;
            // 
            // _toolStripSeparator4
            // 
            _toolStripSeparator4.Name = "_toolStripSeparator4";
            _toolStripSeparator4.Size = new Size(6, 30);
            // 
            // _cboImageToDisp
            // 
            _cboImageToDisp.DropDownStyle = ComboBoxStyle.DropDownList;
            _cboImageToDisp.Name = "_cboImageToDisp";
            _cboImageToDisp.Size = new Size(208, 30);
            _cboImageToDisp.SelectedIndexChanged += OnComboImageToDisplay_SelectionChanged;
            // 
            // _imageDisplay
            // 
            _imageDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _imageDisplay.FalseColorMode = SVImageDisplayControl.eFalseColorMode.NONE;
            _imageDisplay.Location = new Point(0, 35);
            _imageDisplay.Margin = new Padding(6, 8, 6, 8);
            _imageDisplay.MouseLBtnMode = SVImageDisplayControl.eMouseLBtnMode.PAN;
            _imageDisplay.MouseRBtnMode = SVImageDisplayControl.eMouseRBtnMode.CONTEXT_MENU;
            _imageDisplay.MouseWheelMode = SVImageDisplayControl.eMouseWheelMode.ZOOM;
            _imageDisplay.Name = "_imageDisplay";
            _imageDisplay.OptimizationMode = SVImageDisplayControl.eOptimizationMode.NONE;
            _imageDisplay.ShowGOOs = true;
            _imageDisplay.ShowIGOOs = true;
            _imageDisplay.ShowInfoText = false;
            _imageDisplay.ShowOptimizationCombo = false;
            _imageDisplay.ShowUserLimitEdits = false;
            _imageDisplay.Size = new Size(673, 760);
            _imageDisplay.TabIndex = 49;
            _imageDisplay.ZoomFactor = 1.0;
            _imageDisplay.MouseInteraction += ImageDisplay_MouseInteraction;
            // 
            // _chkShowSaturation
            // 
            _chkShowSaturation.AutoSize = true;
            _chkShowSaturation.Location = new Point(4, 11);
            _chkShowSaturation.Margin = new Padding(4, 5, 4, 5);
            _chkShowSaturation.Name = "_chkShowSaturation";
            _chkShowSaturation.Size = new Size(153, 24);
            _chkShowSaturation.TabIndex = 51;
            _chkShowSaturation.Text = "Show Saturation";
            _chkShowSaturation.UseVisualStyleBackColor = true;
            _chkShowSaturation.CheckedChanged += ShowSaturationCheckBox_CheckedChanged;
            // 
            // _pnlSaturation
            // 
            _pnlSaturation.BackColor = Color.WhiteSmoke;
            _pnlSaturation.Controls.Add(_chkShowSaturation);
            _pnlSaturation.Location = new Point(333, 0);
            _pnlSaturation.Margin = new Padding(4, 5, 4, 5);
            _pnlSaturation.Name = "_pnlSaturation";
            _pnlSaturation.Size = new Size(172, 30);
            _pnlSaturation.TabIndex = 52;
            // 
            // ReferencePatternGUI
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BorderStyle = BorderStyle.Fixed3D;
            Controls.Add(_imageDisplay);
            Controls.Add(_splitContainer1);
            Controls.Add(_toolStrip1);
            Controls.Add(_pnlSaturation);
            Margin = new Padding(0);
            MinimumSize = new Size(452, 229);
            Name = "ReferencePatternGUI";
            Size = new Size(982, 803);
            _splitContainer1.Panel1.ResumeLayout(false);
            _splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)_splitContainer1).EndInit();
            _splitContainer1.ResumeLayout(false);
            _splitContainer2.Panel1.ResumeLayout(false);
            _splitContainer2.Panel2.ResumeLayout(false);
            ((ISupportInitialize)_splitContainer2).EndInit();
            _splitContainer2.ResumeLayout(false);
            _pnlMicroarrayPosition.ResumeLayout(false);
            _toolStripRefPattern.ResumeLayout(false);
            _toolStripRefPattern.PerformLayout();
            _grpBoxControl.ResumeLayout(false);
            _grpBoxControl.PerformLayout();
            _toolStrip1.ResumeLayout(false);
            _toolStrip1.PerformLayout();
            _pnlSaturation.ResumeLayout(false);
            _pnlSaturation.PerformLayout();
            ResumeLayout(false);
        }
    }
}
