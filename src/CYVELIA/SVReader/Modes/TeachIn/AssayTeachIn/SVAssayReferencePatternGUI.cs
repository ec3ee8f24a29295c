/*
 * Runs the reference-pattern step of an assay teach-in: it shows the scan images, lets the user
 * tune the binarization threshold, draws the detected reference-pattern shapes, and later overlays
 * a draggable microarray grid. The host calls OnAssayTeachInStepStarted first, which disables the
 * control. It then drives UpdateProgressDlg during acquisition and afterwards supplies images
 * through OnRefPatternUpdateImageDisplay and the detected pattern through OnRefPatternResult. User
 * actions go back to the host through the public delegates and the button-enabled events. Whether
 * _microArrayGridIgoo exists splits the step into two phases: before it exists, left clicks add
 * reference spots and Next builds the grid; after it exists, grid drags re-run drawing and Next
 * saves and finishes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using CYVELIA.ArrayReaderImaging;
using CYVELIA.ArrayReaderImaging.MicroArray;

using CYVELIA.Hal.Interfaces;

using CYVELIA.Imaging;

using CYVELIA.LORROLIO;


using CYVELIA.SVLib;
using CYVELIA.SVLib.FileListingHelper;
using CYVELIA.SVReader;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes;
using CYVELIA.SVReader.Modes.View;
using CYVELIA.SVReader.Utils.Mode;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.WizardPages;

using WinFormsControls;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn
{
	// -----------------------------------------------------------------
	/// <summary>
	/// GUI for the Assay Step: Ref. Pattern Teach In.
	/// </summary>
	// -----------------------------------------------------------------
	internal partial class SVAssayReferencePatternGUI
		: UserControl
		, ITeachInModeGUI
	{
        /// <summary>
        /// Margin for the bounds checks in the +/- threshold handlers. The handlers themselves
        /// change the value with ++ and --, so each click moves the threshold by exactly 1.
        /// </summary>
        private const double BinarizationStep = 1;

        // parent controls
		public	Action					SaveButtonClicked;
		/// <summary>
		/// Receives the new threshold in percent after a +/- click or after Enter in the text box.
		/// After a +/- click, both buttons stay disabled until OnRefPatternUpdateImageDisplay turns
		/// them back on.
		/// </summary>
		public	Action<double>			BinarizationValueChanged;
		/// <summary>
		/// Receives the clicked point in image coordinates. It is raised only for left clicks, and
		/// only while no microarray grid exists.
		/// </summary>
		public	Action<Point>			NewRefSpotClicked;

        /// <summary>
        /// Receives the MicroArrayLayout of the collection shown in _propGridArrayLayout each time
        /// a property there is edited.
        /// </summary>
        public Action<MicroArrayLayout> MicroArrayLayoutChanged;

        // button enabled
        public event EventHandler<ButtonEnabledEventArgs>   BackButtonEnabledChanged;
        /// <summary>
        /// Next and Accept are always switched together. They are disabled when the step starts and
        /// when a scan is cancelled, and enabled only when PlaceMarkers finds at least two shapes.
        /// </summary>
        public event EventHandler<ButtonEnabledEventArgs>   NextButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs>   AcceptButtonEnabledChanged;
        public event EventHandler<ButtonEnabledEventArgs>   CancelButtonEnabledChanged;
        /// <summary>
        /// On cancel this is raised twice, once for REFERENCE_PATTERN and once for SPOT_ANALYSIS,
        /// both with false.
        /// </summary>
        public event EventHandler<TeachInModeEventArgs>     TeachInModeButtonChanged;
		// mode finished event
		public event EventHandler<ModeFinishedEventArgs>	Finished;
        // canceled event
        public event EventHandler<EventArgs>                ScanCanceled;

        // --------------------------------------------------------
        // Members
        // --------------------------------------------------------
        private readonly CSVImage _displayedImage = new CSVImage();

        /// <summary>
        /// A new instance is created every time the dialog is closed in UpdateProgressDlg, so each
        /// acquisition shows a fresh dialog.
        /// </summary>
        private DlgProgressBar _progressDialog = new DlgProgressBar();

        /// <summary>
        /// Named image set, keyed by the strings listed in _cboImageToDisp. It must be set before
        /// UpdateImageDisplay or UpdateImageSelCombo runs, because both index it.
        /// </summary>
        private SVImageBuffer _aImages;

        /// <summary>
        /// Threshold in percent. The +/- buttons keep it strictly between 0 and 100, while typed
        /// values are accepted in the range (0, 100].
        /// </summary>
        private double _binarizationThreshold;

        // results
        private SVRefPatternResult  _refPatternResult;

        // igoos
        private IGOOReferencePattern    _refPatternIgoo;
        /// <summary>
        /// Null until the first successful Next press. Its presence turns Next into the save stage,
        /// ignores ref-spot clicks, and makes Draw rebuild the grid.
        /// </summary>
        private IGOOMicroArrayGrid2   _microArrayGridIgoo;

        /// <summary>
        /// Set by the cancel handler and read when the progress dialog closes, to decide whether
        /// this control is re-enabled.
        /// </summary>
        private bool                    _scanAborted;


        // -----------------------------------------------------------------
        public SVAssayReferencePatternGUI()
		{
			// The designer controls must exist before the display settings below override their
			// designer values.
			InitializeComponent();

            // Replaces the designer's PanMode so that left clicks reach IGOO dragging and
            // m_ImageDisplay_MouseInteraction.
            _imageDisplay.MouseLBtnMode                     = SVImageDisplayControl.eMouseLBtnMode.InteractionMode;
            _imageDisplay.MouseRBtnMode                     = SVImageDisplayControl.eMouseRBtnMode.None;
            _imageDisplay.Image                             = _displayedImage;
            // The optimization combo, the user limit edits and the info text are shown only for
            // the UsbVarioLS model.
            _imageDisplay.ShowOptimizationCombo             = Globals.HalArrayReader.Model == Model.UsbVarioLS;
            _imageDisplay.ShowUserLimitEdits                = Globals.HalArrayReader.Model == Model.UsbVarioLS;
            _imageDisplay.ShowInfoText                      = Globals.HalArrayReader.Model == Model.UsbVarioLS;
            _imageDisplay.SetGlobalIGOOFeatures(15, 15, Color.White, Color.Black, true);
            // Grid drags are picked up here, and only their MoveFinished action triggers
            // recalculation.
            _imageDisplay.IGOOInteraction  += OnImageDisplayIGOOInteraction;
		}


		// --------------------------------------------------------------------
		/// <summary>
		/// Cleans up all used resources.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		// --------------------------------------------------------------------
		protected override void Dispose(
			bool disposing)
		{
			// The IGOOs and the displayed image are released only on an explicit dispose, not when
			// called from a finalizer.
			if(disposing)
			{
				if(components != null)
					components.Dispose();

                // Either IGOO is still null if no pattern was ever drawn or the grid was never
                // created, hence the null-tolerant helper.
                DisposeUtils.DisposeIfNotNull(_refPatternIgoo);
                DisposeUtils.DisposeIfNotNull(_microArrayGridIgoo);

                DisposeUtils.DisposeIfNotNull(_displayedImage);
			}
			base.Dispose(disposing);
		}



		//---------------------------
		//---------------------------
		// Teach In Interface
		//---------------------------
		//---------------------------


        // -----------------------------------------------------------------
        public void OnButtonBackClicked(
            object      sender,
            EventArgs   args)
        {
            // Back saves only when a pattern result exists, but it reports BACK in every case.
            if(_refPatternResult != null)
            {
                // save ref pattern if there is a result
                if( (SaveButtonClicked != null) )
                {
                    SaveButtonClicked();
                }
            }

            if(Finished != null)
                Finished(this, new ModeFinishedEventArgs(null, eModeNextStep.BACK));
        }


        // -----------------------------------------------------------------
        public void OnButtonNextClicked(
            object      sender,
            EventArgs   args)
        {

            // Without a detected pattern, neither stage of Next can do anything.
            if(_refPatternResult == null)
                return;

            //make sure the wait cursor is displayed
            Cursor.Current = Cursors.WaitCursor;

            // CreateAndDisplayMicroArrayGrid returns without creating a grid when PatternFound is
            // false. The grid then stays null, so the next press repeats stage one instead of
            // saving.
            if(_microArrayGridIgoo == null)
            {
                // first create microarray grid, then run detection
                CreateAndDisplayMicroArrayGrid();

                // ... run detection now
                Draw();

                // display differently the marker detection image after first run is completed
                _cboImageToDisp.SelectedItem = ImageTypes.PREPROCESSED.ToString();
            }
            else
            {
                // second stage save results

                // save ref pattern and microarray grid
                if( (SaveButtonClicked != null) )
                {
                    SaveButtonClicked();
                }

                // NEXT carries no result object; the pattern and grid reach the host only through
                // SaveButtonClicked.
                IModeResult results = null;

                if(Finished != null)
                    Finished(this, new ModeFinishedEventArgs(results, eModeNextStep.NEXT));
            }
        }


        // -----------------------------------------------------------------
        public void OnButtonAcceptClicked(
            object      sender,
            EventArgs   args)
        {

            // Unlike Next, Accept skips the grid stage: it saves at once and reports FINISHED.
            if(_refPatternResult == null)
                return;

            //make sure the wait cursor is displayed
            Cursor.Current = Cursors.WaitCursor;

            // save ref pattern and microarray grid
            if( (SaveButtonClicked != null) )
            {
                SaveButtonClicked();
            }

            if(Finished != null)
                Finished(this, new ModeFinishedEventArgs(null, eModeNextStep.FINISHED));
        }


        // -----------------------------------------------------------------
        public void OnChangeTeachInModeClicked(
            object      sender,
            EventArgs   args)
        {
            //make sure the wait cursor is displayed
            Cursor.Current = Cursors.WaitCursor;

            // save ref pattern and microarray grid
            if( (SaveButtonClicked != null) )
            {
                SaveButtonClicked();
            }
        }


        // -----------------------------------------------------------------
        public void OnButtonCancelClicked(
                object      sender,
                EventArgs   args)
        {
        }



        //--------------------------------------------
        public void OnAssayTeachInStepStarted(
            double                      binarizationValue,
            MicroarrayLayoutCollection  microarrayCollection)
        {
            // The threshold is mirrored into the text box so that later +/- clicks start from the
            // host's value.
            _binarizationThreshold = binarizationValue;

            _txtBinThreshold.Text = _binarizationThreshold.ToString();

            // disable gui for waiting for scan to take place
            this.Enabled        = false;

            // Both stay off until PlaceMarkers counts at least two shapes in a result.
            NextButtonEnabledChanged.Invoke(this, new ButtonEnabledEventArgs(false));
            AcceptButtonEnabledChanged.Invoke(this, new ButtonEnabledEventArgs(false));

            // Edits in this grid raise m_propGridArrayLayout_PropertyValueChanged, which forwards
            // the layout and redraws.
            _propGridArrayLayout.SelectedObject = microarrayCollection;
            SVPropertyGridHelper.MoveSplitterToLongestDisplayName(
                _propGridArrayLayout, 100);
            // expand all gridItems
            _propGridArrayLayout.ExpandAllGridItems();

        }


		//--------------------------------------------
        // update Image display after pattern recognition step is done
        // but without starting spot recognition
        //
        public void OnRefPatternUpdateImageDisplay(
            SVImageBuffer       aImages)
        {

            //make sure the wait cursor is displayed
            Cursor.Current              = Cursors.WaitCursor;

            // Turns the +/- buttons back on after the threshold handlers disabled them, so the
            // user can step the threshold again once new images arrive.
            _btnBinThresholdDown.Enabled= true;
            _btnBinThresholdUp.Enabled  = true;

            // Stored first because both calls below index this buffer by name.
            _aImages                    = aImages;

            // The combo is filled only when it is empty, so later updates keep the user's current
            // selection.
            UpdateImageSelCombo();
            UpdateImageDisplay();
        }


		//--------------------------------------------
        // update Image display after pattern recognition step is done
        // including starting spot recognition
        //
        public void OnRefPatternResult(
            RefPatternResult refPattern)
        {

            //make sure the wait cursor is displayed
            Cursor.Current          = Cursors.WaitCursor;

            // save result here
            _refPatternResult       = (SVRefPatternResult)refPattern;

            // update the microarray grid, if already created
            if(_microArrayGridIgoo != null)
                UpdateRefPattern();

            // update the property grid
            this.UpdatePropertyGrid();

			// display the markers of the reference pattern
			this.PlaceMarkers(_refPatternResult.SysResolutionPixPerMm);
        }


        // -----------------------------------------------------------------
        #region Events raised by ComboBoxSelection
        // -----------------------------------------------------------------
        private void OnComboImageToDisplay_SelectionChanged(
            object      sender,
            EventArgs   args)
        {

            // The lower panel of _splitContainer1 holds the binarization threshold group. It is
            // shown only while the MARKER_DETECTION image is selected.
            bool hideTheReflCoeff = ((string)_cboImageToDisp.SelectedItem != ImageTypes.MARKER_DETECTION.ToString());

            _splitContainer1.Panel2Collapsed = hideTheReflCoeff;

            // Reloads the chosen buffer into the shared display image and reapplies the saturation
            // colouring for the new selection.
            UpdateImageDisplay();

        }
        #endregion


        // -----------------------------------------------------------------
        #region event igoo changed
        // -----------------------------------------------------------------
        private void OnImageDisplayIGOOInteraction(
            object                      sender,
            CSVEventIGOOInteraction     args)
        {
            // Only MoveFinished is handled, so intermediate drag positions never trigger
            // recalculation; all other actions are ignored.
            switch (args.Action)
            {
                case CSVEventIGOOInteraction.eAction.MoveFinished:

                    // update only if the microarray grid was changed
                    if(    (_microArrayGridIgoo != null)
                        && (args.IGOOID == _microArrayGridIgoo.ID))
                    {

                        // update the ref pattern from the grid position, scaling and rotation
                        UpdateRefPattern();

                        // update the displayed values
                        UpdatePropertyGrid();

                        // run algorithm
                        Draw();
                    }

                    // This point is reached both for handled moves and for moves of other IGOOs,
                    // such as the reference-pattern markers.
                    break;
            }
        }
        #endregion
        // -----------------------------------------------------------------

        // -----------------------------------------------------------------
        private void UpdatePropertyGrid()
        {
            // Requires a pattern result. Each caller reaches here only after _refPatternResult has
            // been set.
            _prpGridRefPattern.SelectedObject = _refPatternResult.ReferencePattern;

            // adjust splitter and expand grids
            SVPropertyGridHelper.MoveSplitterToLongestDisplayName(
                _prpGridRefPattern, 30);
            // Expanded so the individual shapes are visible as child items, which the delete
            // button relies on through SelectedGridItem.
            _prpGridRefPattern.ExpandAllGridItems();
        }

        // -----------------------------------------------------------------
        private void UpdateRefPattern()
        {
            // This is the inverse of the offset computed in CreateAndDisplayMicroArrayGrid, so a
            // rebuilt grid lands where the user left it. Example: a reference offset of (5,3) mm
            // with the grid reference point at (2,1) mm stores (3,2); a rebuild then computes
            // (5,3)-(3,2) = (2,1) again.
            _refPatternResult.ReferencePattern.Array2RefPatternMm			= _refPatternResult.ReferencePattern.ReferencePointOffsetMm - _microArrayGridIgoo.ReferencePointPosMm;
            // Scaling and rotation are copied from the grid as dragged, together with the position
            // above.
            _refPatternResult.ReferencePattern.Array2RefPatternScalingFactorSet				= _microArrayGridIgoo.Scaling;
            _refPatternResult.ReferencePattern.Array2RefPatternRotationAngleSet				= _microArrayGridIgoo.RotationAngleDeg;
        }

        // -----------------------------------------------------------------
        private static bool IsPointInImage(
            SVVec2D     pt,
            CSVImage    img)
        {
            // Valid pixels lie in [0,width) by [0,height). For a width of 640, x = 639.9 is inside
            // and x = 640 is outside.
            return ! ( (pt.X<0)
                || (pt.X>=img.GetWidth())
                || (pt.Y<0)
                || (pt.Y>=img.GetHeight()));
        }

        // -----------------------------------------------------------------
        private void CreateAndDisplayMicroArrayGrid()
        {
            // A grid needs a pattern result to take its pose, layout and resolution from.
            if(_refPatternResult == null)
                return;

            // Without a found pattern, the existing grid, if any, is kept unchanged.
            if(!_refPatternResult.PatternFound)
            {
                return;
            }

            // remove and dispose the igoo
            if(_microArrayGridIgoo != null)
            {
                // The old grid is taken off the display before disposal; a new one replaces it
                // below.
                _imageDisplay.RemoveIGOO(_microArrayGridIgoo.ID);
                _microArrayGridIgoo.Dispose();
            }

            // map the array to pixel values

            double angleDeg    = _refPatternResult.ReferencePattern.Array2RefPatternRotationAngle;
            // Angle and scaling come from the stored pattern, so after UpdateRefPattern a rebuild
            // keeps the dragged pose.
            double scaling     = _refPatternResult.ReferencePattern.Array2RefPatternScalingFactor;

            // Grid reference point in mm, obtained by undoing the offset that UpdateRefPattern
            // stored.
            var p0offsetmm   = _refPatternResult.ReferencePattern.ReferencePointOffsetMm -
                                 _refPatternResult.ReferencePattern.Array2RefPatternMm;

            // Pixel coordinates are used only for the bounds check; the grid itself is built in
            // mm.
            var p0offset   = p0offsetmm * _refPatternResult.SysResolutionPixPerMm;

            // Checked against the currently displayed image, so the allowed area depends on which
            // buffer is selected.
            if(!IsPointInImage(p0offset, _displayedImage))
            {
                // Fallback places the grid reference point at pixel (100,100), for example (5,5)
                // mm at 20 px/mm. Array2RefPatternMm is rewritten to match, so later rebuilds
                // reproduce this position.
                p0offsetmm = new SVVec2D(100, 100) / _refPatternResult.SysResolutionPixPerMm;

                _refPatternResult.ReferencePattern.Array2RefPatternMm =
                                 _refPatternResult.ReferencePattern.ReferencePointOffsetMm -
                                 p0offsetmm;
            }

            // The grid is drawn in blue, in contrast to the red reference-pattern markers.
            _microArrayGridIgoo =  new IGOOMicroArrayGrid2(
                _refPatternResult.ReferencePattern,
                _refPatternResult.MicroArrayLayout,
                p0offsetmm,
                angleDeg,
                scaling,
                _refPatternResult.SysResolutionPixPerMm,
                Color.Blue);

            // Once added, drags of this grid come back as MoveFinished events carrying its ID.
            _imageDisplay.AddUserIGOO(_microArrayGridIgoo);
        }

        // -----------------------------------------------------------------
        private void UpdateImageDisplay()
        {
            // Looks the image up by the combo's selected string, so _aImages and a selection must
            // both exist.
            CSVImage aDispToken     = _aImages[(string)_cboImageToDisp.SelectedItem];

            // An empty source empties the display image instead of copying from it.
            if(aDispToken.IsEmpty())
            {
                _displayedImage.Empty();
            }
            else
            {
                // The copy goes into the same CSVImage that the display has held since the
                // constructor, so the display never needs a new image reference.
                _displayedImage.Create(aDispToken);
            }

            // Refreshed once for the new pixels and once more below, after the false-colour mode
            // may have changed.
            _imageDisplay.UpdateDisplay();

            // Saturation colouring depends on the current selection, so it is re-evaluated after
            // every image switch.
            UpdateSaturation();
            _imageDisplay.UpdateDisplay();
        }

        // -----------------------------------------------------------------
        private void m_showSaturationCheckBox_CheckedChanged(
            object      sender,
            EventArgs   args)
        {
            // Only the mode is changed here; the display is not refreshed in this handler.
            UpdateSaturation();
        }

        // -----------------------------------------------------------------
        // UpdateSaturation
        // -----------------------------------------------------------------
        private void UpdateSaturation()
        {
            // Saturation false colour never applies to the MARKER_DETECTION image, even when the
            // checkbox is ticked.
            bool showSaturation = ((string)_cboImageToDisp.SelectedItem != ImageTypes.MARKER_DETECTION.ToString());

            _imageDisplay.FalseColorMode = (showSaturation && _chkShowSaturation.Checked)
                ? SVImageDisplayControl.eFalseColorMode.Saturation
                : SVImageDisplayControl.eFalseColorMode.None;
        }

        // --------------------------------------------------------
        private void UpdateImageSelCombo()
        {
            // Runs only while the combo is empty, so the list is built once from the first image
            // set.
            if(_cboImageToDisp.Items.Count==0)
            {
                // add image to display combo box
                var aDisplayImageNames = _aImages.Names;

                // Empty buffers are skipped, so only images that actually exist can be selected.
                foreach(string aName in aDisplayImageNames)
                {
                    // omit empty buffers
                    if(_aImages[aName].IsEmpty()) continue;

                    // Vendor developers see every non-empty buffer; all other users see only
                    // PREPROCESSED and MARKER_DETECTION.
                    if( (Globals.SysConfig.UserRights == eUserRights.VendorDeveloper)
                         || (aName == ImageTypes.PREPROCESSED.ToString())
                         || (aName == ImageTypes.MARKER_DETECTION.ToString()))
                    {
                        // Adding an item does not change the selection, so no SelectionChanged
                        // fires until the explicit selection below.
                        _cboImageToDisp.Items.Add(aName);
                    }
                }
                // string pattern
                _cboImageToDisp.SelectedItem = ImageTypes.MARKER_DETECTION.ToString();
            }
        }
        


        // visualize the ferrets
		// ------------------------------------
		// PlaceMarkers
		// ------------------------------------
		private void PlaceMarkers(
			double	sysResPixPerMm)
		{
			// create the ferret markers igoo
			if(_refPatternIgoo != null)
			{
				// The previous markers are removed and disposed before new ones are built.
				_imageDisplay.RemoveIGOO(_refPatternIgoo.ID);
				_refPatternIgoo.Dispose();
				// Nulled so that, if no shapes remain, no disposed IGOO is referenced later.
				_refPatternIgoo	= null;
			}

			// With zero shapes this stays false, which disables Next and Accept below.
			bool	enableNext	= false;
			if( _refPatternResult.ReferencePattern.NOfShapes > 0)
			{
				// One marker per shape, built in the same order as Shapes.
				IGOOReferencePattern.RefSpotPix[] aShapes	= new IGOOReferencePattern.RefSpotPix[_refPatternResult.ReferencePattern.NOfShapes];
				for(int i=0; i<aShapes.Length; ++i)
				{
					MicroArrayRefPattern2.Shape aFerrShape	= _refPatternResult.ReferencePattern.Shapes[i];

					var centerubmm = aFerrShape.ReferencePositionMm;

					// Millimetres are converted to pixels and truncated by the int cast. With 0.15
					// mm for both the shape and the offset at 10 px/mm, each becomes 1 px, so the
					// marker lands at 2 px, not 3.
					Point p		= new Point(
						(int)( centerubmm.X*sysResPixPerMm),
						(int)(aFerrShape.ReferencePositionMm.Y*sysResPixPerMm));

					// The ferret size is converted the same way, so sizes below one pixel become
					// 0.
					var sz		= new Size  (
						(int)( aFerrShape.FerretSizeMm.Width*sysResPixPerMm),
						(int)( aFerrShape.FerretSizeMm.Height*sysResPixPerMm));
	
					var offsetm = _refPatternResult.ReferencePattern.ReferencePointOffsetMm;
					Point pOffset = new Point(
						(int)(offsetm.X * sysResPixPerMm),
						(int)(_refPatternResult.ReferencePattern.ReferencePointOffsetMm.Y * sysResPixPerMm));

					// Shape positions are relative to the reference point, so the reference offset
					// in pixels is added.
					p.Offset(pOffset);

					aShapes[i]	= new IGOOReferencePattern.RefSpotPix(p, sz, aFerrShape.Type);
				}

				// create the GOO
				int refObjInd	= 0;
				// The second shape becomes the reference object when there are two or more;
				// otherwise the only shape is used.
				if(aShapes.Length > 1)
					refObjInd	= 1;

				// Markers are drawn in red.
				_refPatternIgoo		= new IGOOReferencePattern(aShapes, false, 0, refObjInd, Color.Red);

				_imageDisplay.AddUserIGOO(_refPatternIgoo);
				
				// enable next button
				if(_refPatternResult.ReferencePattern.NOfShapes >= 2)
					enableNext	= true;
			}

            // enable buttons next and acccept accordingly
            NextButtonEnabledChanged.Invoke(this, new ButtonEnabledEventArgs(enableNext));
            // Both buttons get the same flag: true only when there are at least two shapes.
            AcceptButtonEnabledChanged.Invoke(this, new ButtonEnabledEventArgs(enableNext));
            // Refreshed even when no shapes exist, so removed markers disappear from the view.
            _imageDisplay.UpdateDisplay();
		}




        // --------------------------------------------------------------------
        /// <summary>
        /// Redraws the reference pattern markers and, if the microarray grid
        /// already exists and shapes are present, recreates the grid and
        /// refreshes the image display.
        /// </summary>
        // --------------------------------------------------------------------
        private void Draw()
        {
            // remove and dispose the Ferret igoo and show new
            PlaceMarkers(_refPatternResult.SysResolutionPixPerMm);

            // create and display microarray grid
            if((_microArrayGridIgoo!=null) && (_refPatternResult.ReferencePattern.NOfShapes >0))
            {
                // The grid is rebuilt from Array2RefPatternMm and the stored pose, which the IGOO
                // handler updates from the dragged grid before calling Draw.
                CreateAndDisplayMicroArrayGrid();

                // Reloads the image and saturation state after the grid has been replaced.
                UpdateImageDisplay();
            }
        }



		//---------------------------
		// Events
		//---------------------------


        #region Buttons delete & save into reference file tab
        // ----------------------------------------------
		private void OnstripBtnDelete_Click(
			object		sender,
			EventArgs	args)
		{
            //make sure the wait cursor is displayed
            Cursor.Current          = Cursors.WaitCursor;

            // The selection may be a shape itself or one of its child properties; the parent check
            // below covers the second case.
            GridItem                selGridItem = _prpGridRefPattern.SelectedGridItem;
            // Nothing can be deleted before a pattern result exists or while nothing is selected
            // in the grid.
            if(selGridItem == null || _refPatternResult == null)
                return;
            // Read before the removal, while the selected item is still attached to its parent.
            GridItem                parent      = selGridItem.Parent;

            // If any other item is selected, nothing is removed, but the grids and markers are
            // still refreshed.
            if(selGridItem.Value is MicroArrayRefPattern2.Shape)
                _refPatternResult.ReferencePattern.RemoveShape((MicroArrayRefPattern2.Shape)selGridItem.Value);
            else if(parent != null && parent.Value is MicroArrayRefPattern2.Shape)
                _refPatternResult.ReferencePattern.RemoveShape((MicroArrayRefPattern2.Shape)parent.Value);

            // The property grid is rebound so that the removed shape no longer appears.
            UpdatePropertyGrid();

            // update microarrayGrid if changed here
            if(_microArrayGridIgoo!=null && _refPatternResult.ReferencePattern.NOfShapes == 0)
            {
                // Rebuilds the grid when the last shape has just been removed.
                CreateAndDisplayMicroArrayGrid();
            }

            // Deleting down to a single shape disables Next and Accept again through PlaceMarkers.
            PlaceMarkers(_refPatternResult.SysResolutionPixPerMm);
		}


		// ----------------------------------------------
        private void m_toolStripBtnSave_Click(
            object      sender,
            EventArgs   args)
        {
            //make sure the wait cursor is displayed
            Cursor.Current          = Cursors.WaitCursor;

            if( (SaveButtonClicked != null) )
            {
                SaveButtonClicked();
            }
        }
        #endregion


        #region Events raised by buttons in the ref pattern tab
        // ----------------------------------------------
        private void OnBtnBinThresholdUp_Click(
            object      sender,
            EventArgs   args)
        {
            // Upper bound check: 98 can go to 99, but at 99, 99 + 1 = 100 is not below 100, so 99
            // is the highest value reachable with the buttons.
            if (_binarizationThreshold + BinarizationStep < 100)
            {
                // Both buttons stay off until OnRefPatternUpdateImageDisplay runs, so further
                // clicks are ignored until new images arrive.
                _btnBinThresholdDown.Enabled = false;
                _btnBinThresholdUp.Enabled = false;

                _binarizationThreshold++;
                _txtBinThreshold.Text = _binarizationThreshold.ToString();

                if (BinarizationValueChanged != null)
                {
                    BinarizationValueChanged(_binarizationThreshold);
                }
            }
        }


        // ----------------------------------------------
        private void OnBtnBinThresholdDown_Click(
            object      sender,
            EventArgs   args)
        {
            // Lower bound check: at 1, 1 - 1 = 0 is not above 0, so 1 is the lowest value
            // reachable with the buttons.
            if (_binarizationThreshold - BinarizationStep > 0)
            {
                _btnBinThresholdDown.Enabled = false;
                _btnBinThresholdUp.Enabled = false;

                _binarizationThreshold--;
                _txtBinThreshold.Text = _binarizationThreshold.ToString();

                if (BinarizationValueChanged != null)
                {
                    BinarizationValueChanged(_binarizationThreshold);
                }
            }
        }


		// ----------------------------------------------
		private void m_txtBoxBinThreshold_KeyDown(
			object				sender,
			KeyEventArgs	args)
		{
			// Only Enter applies the typed value. Other keys just edit the text.
			if(args.KeyCode == Keys.Return)
			{
				double	binThreshold;
				// Text that does not parse is ignored and left in the box, and the stored
				// threshold is unchanged.
				if(!double.TryParse(_txtBinThreshold.Text, out binThreshold))
					return;

                // Typed values may reach 100, which the buttons cannot. Out-of-range entries are
                // silently dropped.
                if(binThreshold <= 100 && binThreshold > 0)
				{
					_binarizationThreshold	= binThreshold;

					if (BinarizationValueChanged != null)
					{
						BinarizationValueChanged(_binarizationThreshold);
					}
				}
			}
		}
        #endregion

       #region Events raised by ToolStrip buttons
        // ----------------------------------------------
		private void m_stripBtnZoomOut_Click(
			object		sender,
			EventArgs	args)
		{
			// Halving stops once the factor reaches 0.5 from the default 1, so 0.5 is the smallest
			// factor reached this way. Zooming in doubles with no upper limit here.
			if(_imageDisplay.ZoomFactor > 0.5)
				_imageDisplay.ZoomFactor	*= 0.5;
		}


		// ----------------------------------------------
		private void m_stripBtnZoomIn_Click(
			object		sender,
			EventArgs	args)
		{
			_imageDisplay.ZoomFactor	*= 2;
		}
        #endregion

        #region Events raised by Image Display Windwow
        // ----------------------------------------------
        private void m_ImageDisplay_MouseInteraction(
            object                              sender,
            SVImageDisplayControl.SVMouseEventArgs    args)
        {
            // Special mode for Assay: Adding additional ref spot in the reference pattern
            if (_microArrayGridIgoo != null)
                return;

            // 1: left mouse button
            if((args.MouseBtn == 1) && NewRefSpotClicked != null)
            {
                // The point is passed in image coordinates, as reported by the display control.
                NewRefSpotClicked(args.MousePtImgCoords);
            }
        }
        #endregion


        #region Events raised by property grid
        // ----------------------------------------------
        private void m_propGridArrayLayout_PropertyValueChanged(object                          s,
                                                            PropertyValueChangedEventArgs   args)
        {
            // callback function (propagates new array layout to wizard page Assay
            if (MicroArrayLayoutChanged != null)
            {
                // The cast assumes the grid still shows the MicroarrayLayoutCollection set in
                // OnAssayTeachInStepStarted.
                MicroArrayLayoutChanged(
					((MicroarrayLayoutCollection)_propGridArrayLayout.SelectedObject).MicroArrayLayout);

				// Redraws only when a listener exists, so the markers and grid follow the edited
				// layout.
				this.Draw();
            }
        }
        #endregion


        //--------------------------------------------
        public void UpdateProgressDlg(
            bool    show, 
            double  progressInpercent, 
            string  hint = null)
        {
            // The first call with show set creates and shows the dialog; later calls only raise
            // the progress and update the hint.
            if (show)
            {
                if (!_progressDialog.Visible)
                {
                    if (this.ParentForm != null)
                    {
                        // The parent form is locked while the dialog is open and unlocked in the
                        // hide branch.
                        this.ParentForm.Enabled         = false;
                    }
                    // The abort flag is reset for every new acquisition.
                    _scanAborted                        = false;
                    _progressDialog.SetHint("Acquisition progress");
                    _progressDialog.ButtonEnabled       = true;

                    // This subscription is paired with the unsubscribe in the hide branch.
                    _progressDialog.CancelClicked      += ProgressDialogOnCancelClicked;

                    _progressDialog.TopMost             = true;
                    _progressDialog.StartPosition       = FormStartPosition.CenterScreen;

                    // The dialog always starts at 10 percent.
                    _progressDialog.ProgressValue       = 10.0;
                    _progressDialog.Show();
                }

                // Progress only ever grows: after 30, a report of 25 keeps 30, and reports below
                // the initial 10 are ignored.
                if(progressInpercent > _progressDialog.ProgressValue)
                    _progressDialog.ProgressValue = progressInpercent;

                // A null or empty hint keeps the current text.
                if (!string.IsNullOrEmpty(hint))
                {
                    _progressDialog.SetHint(hint);
                }
            }
            else
            {
                // Hiding unlocks the parent form even if the dialog was never shown.
                if (this.ParentForm != null)
                {
                    this.ParentForm.Enabled     = true;
                }

                // Unsubscribed before closing, so a cancel on the discarded dialog cannot reach
                // this control.
                _progressDialog.CancelClicked   -= ProgressDialogOnCancelClicked;

                // The dialog is closed and replaced with a fresh one, and the control is
                // re-enabled only if the scan was not aborted.
                _progressDialog.Close();
                _progressDialog                 = new DlgProgressBar();
                // enable this teachInControl unless the scan was aborted
                Enabled                         = ! _scanAborted;
            }
        }


        //--------------------------------------------
        public void Cancel()
        {
            // Runs the same abort path as the dialog's cancel button, then hides the dialog. If
            // the abort flag was set, the control stays disabled.
            ProgressDialogOnCancelClicked(this, new EventArgs());
            // just close progress dialog
            UpdateProgressDlg(false, 0.0);
        }


        // ------------------------------------------
        private void ProgressDialogOnCancelClicked(
            object      sender,
            EventArgs   eventArgs)
        {
            // error event handling
            if (ScanCanceled != null)
            {
                // Everything in this block runs only when ScanCanceled has a listener; otherwise
                // the flag stays false and nothing changes.
                _scanAborted = true;

                // disable cancel button
                _progressDialog.ButtonEnabled   = false;

                // Cancel is disabled and the hint changed so the user sees the abort is in
                // progress.
                _progressDialog.SetHint(
                        "Aborting acquisition");

                // Next and Accept are both disabled while the scan is being aborted.
                NextButtonEnabledChanged.Invoke(this, new ButtonEnabledEventArgs(false));
                AcceptButtonEnabledChanged.Invoke(this, new ButtonEnabledEventArgs(false));

                // Both teach-in steps are marked unavailable, not just the current one.
                TeachInModeButtonChanged.Invoke(this, new TeachInModeEventArgs(
                                                        AssayTeachInSteps.REFERENCE_PATTERN,
                                                        false));
                TeachInModeButtonChanged.Invoke(this, new TeachInModeEventArgs(
                                                        AssayTeachInSteps.SPOT_ANALYSIS,
                                                        false));

                // The host is notified last, after the dialog and button states already reflect
                // the abort.
                ScanCanceled(this, EventArgs.Empty);
            }
        }
    }
}
