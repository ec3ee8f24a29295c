/*
 * Shows one stored scan job as a chain of three choices: the well list drives the channel combo,
 * the channel drives the image combo and the result list, and the image combo drives the loaded
 * image with the grid drawn over it. OnViewModeStarted must run first, because it takes the mode
 * that supplies the wells, the job folder for image paths and the assay lookup. Each Show step
 * refills its list under _filling and then calls the next step itself, so one change runs the
 * chain once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.Experiment;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.View
{
    /// <summary>
    /// The page of the view mode: the wells of the scan job, per well and channel the stored
    /// images with the grid of the result drawn over them, and the result list. A click on a grid
    /// cell selects its spot in the list, and a selected spot's label is highlighted.
    /// </summary>
    public class SVViewModeGUI : UserControl
    {
        private Label m_lblScanJobInfo;
        private ListView m_lstWells;
        private ColumnHeader m_colWell;
        private ColumnHeader m_colAssay;
        private ColumnHeader m_colStatus;
        private Label m_lblChannel;
        private ComboBox m_cboChannel;
        private Label m_lblImage;
        private ComboBox m_cboImage;
        private Button m_btnBack;
        private SVImageDisplayControl m_ImageDisplay;
        private ListView m_lstResults;

        private SVViewMode _mode;
        /// <summary>
        /// The loaded image belongs to this page: it is disposed whenever another image replaces
        /// it, and in Dispose.
        /// </summary>
        private CSVImage _image;
        /// <summary>
        /// The grid cells handed to the grid drawing for the image shown; cleared with each new
        /// image and searched on a mouse click, where a cell's index is also its index in the
        /// result list.
        /// </summary>
        private readonly List<MicroarrayGridItem> _gridItems = new List<MicroarrayGridItem>();
        /// <summary>
        /// Assay configurations by experiment name, so each assay is looked up once per page; a
        /// failed lookup is kept as null and not tried again.
        /// </summary>
        private readonly Dictionary<string, SVExperimentConfig> _assayConfigs = new Dictionary<string, SVExperimentConfig>();
        // Set while the lists are filled here, so their change events do not fill them again.
        private bool _filling;

        public event EventHandler<ModeFinishedEventArgs> Finished;

        public SVViewModeGUI()
        {
            InitializeComponent();

            Utils.Utils.SetupImageDisplay(m_ImageDisplay);
        }

        private SVExperimentResult SelectedWell
        {
            // The Tag of each well item is the well's SVExperimentResult, set in
            // OnViewModeStarted.
            get { return m_lstWells.SelectedItems.Count > 0 ? (SVExperimentResult)m_lstWells.SelectedItems[0].Tag : null; }
        }

        /// <summary>
        /// Called on the GUI thread when the mode starts: lists the job's wells and shows the first.
        /// A job without results shows the message and goes back to the choice.
        /// </summary>
        public void OnViewModeStarted(SVViewMode mode)
        {
            _mode = mode;
            var result = mode.ScanJobResult;
            if (result == null)
            {
                m_lblScanJobInfo.Text = "Scanjob: " + mode.ScanJobId + "   " + SVViewMode.NO_RESULTS_MESSAGE;
                // Queued with BeginInvoke, so the message box and the BACK finish come after
                // OnViewModeStarted has returned rather than inside it.
                BeginInvoke(new MethodInvoker(() =>
                {
                    MessageBox.Show(FindForm(), SVViewMode.NO_RESULTS_MESSAGE, mode.ScanJobId, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    RaiseFinished(eModeNextStep.BACK);
                }));
                return;
            }
            m_lblScanJobInfo.Text = string.Format("Scanjob: {0}   Rack: {1}   Start: {2:yyyy-MM-dd HH:mm:ss}", result.ScanJobID, result.RackName, result.StartTime);
            m_lstWells.BeginUpdate();
            foreach (var well in mode.WellResults)
            {
                var item = m_lstWells.Items.Add(well.ExperimentID);
                item.SubItems.Add(well.ExperimentName);
                item.SubItems.Add(well.Succeeded() ? "OK" : "Error");
                item.Tag = well;
            }
            m_lstWells.EndUpdate();
            if (m_lstWells.Items.Count > 0)
            {
                // Selecting item 0 raises SelectedIndexChanged; the flag keeps that handler out,
                // and ShowWell is then called once directly.
                _filling = true;
                m_lstWells.Items[0].Selected = true;
                _filling = false;
                ShowWell();
            }
        }

        private void ShowWell()
        {
            var well = SelectedWell;
            _filling = true;
            m_cboChannel.Items.Clear();
            // A null well leaves the channel combo empty; otherwise item i stands for well[i], so
            // the later steps use the combo index as the channel index.
            for (int i = 0; well != null && i < well.Count(); i++)
            {
                m_cboChannel.Items.Add("ChannelConfig" + well[i].ChannelID);
            }
            if (m_cboChannel.Items.Count > 0)
            {
                m_cboChannel.SelectedIndex = 0;
            }
            _filling = false;
            ShowChannel();
        }

        private void ShowChannel()
        {
            var well = SelectedWell;
            int channelIdx = m_cboChannel.SelectedIndex;
            // Clearing the image combo can raise its change event; the flag keeps ShowImage from
            // running before the channel's images are listed.
            _filling = true;
            m_cboImage.Items.Clear();
            _filling = false;
            if (well == null || channelIdx < 0)
            {
                // With no well or channel, the result list and the image are both emptied;
                // ListView.Clear removes the columns as well as the items.
                m_lstResults.Clear();
                ShowImage();
                return;
            }
            var channelResult = well[channelIdx];
            ViewHelper.UpdateResultListView(m_lstResults, channelResult);

            // The channel's stored images, by kind and name; the analysed image first.
            var files = new List<string>();
            if (!string.IsNullOrEmpty(channelResult.StoredImageFileName))
            {
                files.Add(channelResult.StoredImageFileName);
            }
            if (channelResult.StoredImageFileNames != null)
            {
                // StoredImageFileNames is a map of maps; every inner name is taken, in the maps'
                // enumeration order.
                files.AddRange(channelResult.StoredImageFileNames.Values.SelectMany(names => names.Values));
            }
            _filling = true;
            // Distinct keeps the first occurrence, so a name that is both the analysed image and a
            // stored one is listed once, at the top: ["a.tif", "b.tif", "a.tif"] gives a.tif,
            // b.tif.
            foreach (var file in files.Distinct())
            {
                m_cboImage.Items.Add(file);
            }
            if (m_cboImage.Items.Count > 0)
            {
                m_cboImage.SelectedIndex = 0;
            }
            _filling = false;
            ShowImage();
        }

        /// <summary>
        /// Loads the chosen image of the channel and draws the grid of its result over it.
        /// </summary>
        private void ShowImage()
        {
            // The display lets go of the old image before it is disposed; the new one, or null, is
            // set at the end.
            m_ImageDisplay.Image = null;
            if (_image != null)
            {
                _image.Dispose();
                _image = null;
            }
            _gridItems.Clear();
            var well = SelectedWell;
            var file = m_cboImage.SelectedItem as string;
            if (well != null && file != null)
            {
                // Image names are relative to the job folder; a missing file is only logged and
                // leaves the display empty.
                var path = Path.Combine(_mode.ScanJobFolder, file);
                if (File.Exists(path))
                {
                    _image = CSVImageFactory.Create();
                    _image.Create(path);
                    DrawGrid(-1);
                }
                else
                {
                    SVLogger.Warning("SVViewModeGUI: image not found: " + path);
                }
            }
            m_ImageDisplay.Image = _image;
            m_ImageDisplay.UpdateDisplay();
        }

        private void DrawGrid(int selectedIdx)
        {
            var well = SelectedWell;
            int channelIdx = m_cboChannel.SelectedIndex;
            if (_image == null || well == null || channelIdx < 0 || well[channelIdx].Transform == null)
            {
                return;
            }
            SVExperimentConfig config;
            if (!_assayConfigs.TryGetValue(well.ExperimentName, out config))
            {
                try
                {
                    config = _mode.GetExperimentConfig(well);
                }
                catch (Exception ex)
                {
                    // Without its assay the well's images are shown without the grid.
                    SVLogger.Warning("SVViewModeGUI: assay " + well.ExperimentName + " not available", ex);
                }
                _assayConfigs[well.ExperimentName] = config;
            }
            if (config == null)
            {
                return;
            }
            // selectedIdx is the result list index of the spot to highlight, or -1 for none.
            Utils.Grid.DrawGrid.Process(_image, well, config.MicroArray, config.AlgoSpotFindingConfig.SpotShape,
                                        config.AlgoArrayAnalysisConfig, _gridItems, channelIdx, selectedIdx, well[channelIdx].Transform);
        }

        private void RaiseFinished(eModeNextStep nextStep)
        {
            if (Finished != null) Finished(this, new ModeFinishedEventArgs(null, nextStep));
        }

        private void OnBtnBack_Click(object sender, EventArgs e)
        {
            RaiseFinished(eModeNextStep.BACK);
        }

        private void OnLstWells_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A ListView raises SelectedIndexChanged also when the old item is deselected, with
            // nothing selected; the null check skips that call.
            if (!_filling && SelectedWell != null) ShowWell();
        }

        private void OnCboChannel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_filling) ShowChannel();
        }

        private void OnCboImage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_filling) ShowImage();
        }

        private void OnLstResults_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no image loaded there is no grid to redraw.
            if (_image == null) return;
            // The grid is drawn again onto the same image with the selected spot as the
            // highlighted cell, then the display is refreshed.
            DrawGrid(m_lstResults.SelectedIndices.Count > 0 ? m_lstResults.SelectedIndices[0] : -1);
            m_ImageDisplay.UpdateDisplay();
        }

        /// <summary>
        /// A left click into a grid cell selects the cell's spot in the result list (the grid cells
        /// are in the order of the result items).
        /// </summary>
        private void OnImageDisplay_MouseInteraction(object sender, SVImageDisplayControl.SVMouseEventArgs e)
        {
            if (e.MouseBtn != (int)SVImageDisplayControl.eMouseBtn.LEFT) return;
            // The first grid cell whose rectangle holds the clicked point in image coordinates; a
            // click outside every cell gives -1 and is ignored.
            int idx = _gridItems.FindIndex(item => item.GridRectangle.Contains(e.MousePtImgCoords));
            // The index must also exist in the result list, since cells and result items are
            // matched only by position.
            if (idx < 0 || idx >= m_lstResults.Items.Count) return;
            // Selecting the item raises the result list's change event, which redraws the grid
            // with that spot highlighted.
            m_lstResults.SelectedIndices.Clear();
            m_lstResults.Items[idx].Selected = true;
            m_lstResults.EnsureVisible(idx);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _image != null)
            {
                // The display drops its reference first so it does not paint a disposed image.
                m_ImageDisplay.Image = null;
                _image.Dispose();
                _image = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            m_lblScanJobInfo = new Label();
            m_lstWells = new ListView();
            m_colWell = new ColumnHeader();
            m_colAssay = new ColumnHeader();
            m_colStatus = new ColumnHeader();
            m_lblChannel = new Label();
            m_cboChannel = new ComboBox();
            m_lblImage = new Label();
            m_cboImage = new ComboBox();
            m_btnBack = new Button();
            m_ImageDisplay = new SVImageDisplayControl();
            m_lstResults = new ListView();
            SuspendLayout();
            // 
            // m_lblScanJobInfo
            // 
            m_lblScanJobInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_lblScanJobInfo.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            m_lblScanJobInfo.ForeColor = Color.MidnightBlue;
            m_lblScanJobInfo.Location = new Point(8, 8);
            m_lblScanJobInfo.Name = "m_lblScanJobInfo";
            m_lblScanJobInfo.Size = new Size(776, 20);
            // 
            // m_lstWells
            // 
            m_lstWells.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            m_lstWells.Columns.AddRange(new[] { m_colWell, m_colAssay, m_colStatus });
            m_lstWells.FullRowSelect = true;
            m_lstWells.HideSelection = false;
            m_lstWells.Location = new Point(8, 32);
            m_lstWells.MultiSelect = false;
            m_lstWells.Name = "m_lstWells";
            m_lstWells.Size = new Size(220, 376);
            m_lstWells.TabIndex = 0;
            m_lstWells.View = System.Windows.Forms.View.Details;
            m_lstWells.SelectedIndexChanged += OnLstWells_SelectedIndexChanged;
            m_colWell.Text = "Well";
            m_colWell.Width = 50;
            m_colAssay.Text = "Assay";
            m_colAssay.Width = 110;
            m_colStatus.Text = "Status";
            m_colStatus.Width = 50;
            // 
            // m_lblChannel, m_cboChannel
            // 
            m_lblChannel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_lblChannel.Location = new Point(8, 420);
            m_lblChannel.Size = new Size(60, 20);
            m_lblChannel.Text = "Channel";
            m_cboChannel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_cboChannel.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cboChannel.Location = new Point(70, 417);
            m_cboChannel.Name = "m_cboChannel";
            m_cboChannel.Size = new Size(158, 21);
            m_cboChannel.TabIndex = 1;
            m_cboChannel.SelectedIndexChanged += OnCboChannel_SelectedIndexChanged;
            // 
            // m_lblImage, m_cboImage
            // 
            m_lblImage.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_lblImage.Location = new Point(8, 450);
            m_lblImage.Size = new Size(60, 20);
            m_lblImage.Text = "Image";
            m_cboImage.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_cboImage.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cboImage.Location = new Point(70, 447);
            m_cboImage.Name = "m_cboImage";
            m_cboImage.Size = new Size(158, 21);
            m_cboImage.TabIndex = 2;
            m_cboImage.SelectedIndexChanged += OnCboImage_SelectedIndexChanged;
            // 
            // m_btnBack
            // 
            m_btnBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_btnBack.ForeColor = Color.MidnightBlue;
            m_btnBack.Location = new Point(8, 497);
            m_btnBack.Name = "m_btnBack";
            m_btnBack.Size = new Size(114, 41);
            m_btnBack.TabIndex = 3;
            m_btnBack.Text = "Back";
            m_btnBack.UseVisualStyleBackColor = true;
            m_btnBack.Click += OnBtnBack_Click;
            // 
            // m_ImageDisplay
            // 
            m_ImageDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_ImageDisplay.Location = new Point(236, 32);
            m_ImageDisplay.Name = "m_ImageDisplay";
            m_ImageDisplay.Size = new Size(548, 330);
            m_ImageDisplay.MouseLBtnMode = SVImageDisplayControl.eMouseLBtnMode.NONE;
            m_ImageDisplay.MouseRBtnMode = SVImageDisplayControl.eMouseRBtnMode.CONTEXT_MENU;
            m_ImageDisplay.MouseWheelMode = SVImageDisplayControl.eMouseWheelMode.ZOOM;
            m_ImageDisplay.FalseColorMode = SVImageDisplayControl.eFalseColorMode.NONE;
            m_ImageDisplay.ShowGOOs = true;
            m_ImageDisplay.ShowInfoText = true;
            m_ImageDisplay.MouseInteraction += OnImageDisplay_MouseInteraction;
            // 
            // m_lstResults
            // 
            m_lstResults.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_lstResults.FullRowSelect = true;
            m_lstResults.HideSelection = false;
            m_lstResults.Location = new Point(236, 368);
            m_lstResults.MultiSelect = false;
            m_lstResults.Name = "m_lstResults";
            m_lstResults.Size = new Size(548, 170);
            m_lstResults.TabIndex = 4;
            m_lstResults.View = System.Windows.Forms.View.Details;
            m_lstResults.SelectedIndexChanged += OnLstResults_SelectedIndexChanged;
            // 
            // SVViewModeGUI
            // 
            Controls.Add(m_lblScanJobInfo);
            Controls.Add(m_lstWells);
            Controls.Add(m_lblChannel);
            Controls.Add(m_cboChannel);
            Controls.Add(m_lblImage);
            Controls.Add(m_cboImage);
            Controls.Add(m_btnBack);
            Controls.Add(m_ImageDisplay);
            Controls.Add(m_lstResults);
            Name = "SVViewModeGUI";
            Size = new Size(792, 550);
            ResumeLayout(false);
        }
    }
}
